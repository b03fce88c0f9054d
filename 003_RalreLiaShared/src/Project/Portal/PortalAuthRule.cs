/*
 * Holds one portal page's authentication rule for a project as a bindable model: text blocks and
 * button labels for each sign-in option, a flags value that picks the options, and a collection of
 * restrictions. The boolean Auth* properties are views over single bits of AuthenticationFlags.
 * Their setters go through UpdateAuthFlags into the AuthenticationFlags setter, which raises
 * notifications for every bool view and for both calculated strings. CalculatedDescription and
 * CalculatedWarnings are rebuilt on each read from the flags and from the id values of the
 * restrictions, so a bound UI refreshes them whenever the flags change. The other text properties
 * raise a notification only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalAuthRule : INotifyPropertyChanged
    {
        public int AuthRuleId { get; set; }
        public int ProjectId { get; set; }

        private string _label;
        /// <summary>
        /// MaxLength is a validation attribute; the setter itself neither truncates nor rejects
        /// longer text.
        /// </summary>
        [MaxLength(256)]
        public string Label
        {
            get => _label;
            set
            {
                // C# string == is ordinal equality, so an identical value, including null over
                // null, returns before any notification.
                if (value == _label) return;
                _label = value;
                OnPropertyChanged();
            }
        }

        private bool _requireAuthentication;
        /// <summary>
        /// CalculatedDescription short-circuits on this value, but this setter raises only its own
        /// name and not CalculatedDescription.
        /// </summary>
        public bool RequireAuthentication
        {
            get => _requireAuthentication;
            set
            {
                if (value == _requireAuthentication) return;
                _requireAuthentication = value;
                OnPropertyChanged();
            }
        }
        private PortalAuthRuleFlag _authenticationFlags;
        public PortalAuthRuleFlag AuthenticationFlags
        {
            get => _authenticationFlags;
            set
            {
                // There is no equality check here: every assignment, even of the same value,
                // raises all eleven notifications below.
                _authenticationFlags = value;
                OnPropertyChanged();
                // Each bool view and both calculated strings derive from this field, so bindings
                // to them only refresh because these names are raised here.
                OnPropertyChanged(nameof(AuthMsAccNative));
                OnPropertyChanged(nameof(AuthMsAccWindows));
                OnPropertyChanged(nameof(AuthMsAccAzure));
                OnPropertyChanged(nameof(AuthOneTimePass));
                OnPropertyChanged(nameof(AuthMsUserWindows));
                OnPropertyChanged(nameof(AuthMsUserAzure));
                OnPropertyChanged(nameof(AuthAnyUserWindows));
                OnPropertyChanged(nameof(AuthAnyUserAzure));
                OnPropertyChanged(nameof(CalculatedDescription));
                OnPropertyChanged(nameof(CalculatedWarnings));
            }
        }

        private string _headerBlock;
        [MaxLength(4000)]
        public string HeaderBlock
        {
            get => _headerBlock;
            set
            {
                if (value == _headerBlock) return;
                _headerBlock = value;
                OnPropertyChanged();
            }
        }

        private string _subHeaderBlock;
        [MaxLength(4000)]
        public string SubHeaderBlock
        {
            get => _subHeaderBlock;
            set
            {
                if (value == _subHeaderBlock) return;
                _subHeaderBlock = value;
                OnPropertyChanged();
            }
        }


        private bool _disableAuthMessage;
        public bool DisableAuthMessage
        {
            get => _disableAuthMessage;
            set
            {
                if (value == _disableAuthMessage) return;
                _disableAuthMessage = value;
                OnPropertyChanged();
            }
        }


        private string _nativeAuthBlock;
        [MaxLength(1000)]
        public string NativeAuthBlock
        {
            get => _nativeAuthBlock;
            set
            {
                if (value == _nativeAuthBlock) return;
                _nativeAuthBlock = value;
                OnPropertyChanged();
            }
        }

        private string _nativeAuthButtonLabel;
        [MaxLength(256)]
        public string NativeAuthButtonLabel
        {
            get => _nativeAuthButtonLabel;
            set
            {
                if (value == _nativeAuthButtonLabel) return;
                _nativeAuthButtonLabel = value;
                OnPropertyChanged();
            }
        }
       
        private string _windowsAuthBlock;
        [MaxLength(1000)]
        public string WindowsAuthBlock
        {
            get => _windowsAuthBlock;
            set
            {
                if (value == _windowsAuthBlock) return;
                _windowsAuthBlock = value;
                OnPropertyChanged();
            }
        }

        private string _windowsAuthButtonLabel;
        [MaxLength(256)]
        public string WindowsAuthButtonLabel
        {
            get => _windowsAuthButtonLabel;
            set
            {
                if (value == _windowsAuthButtonLabel) return;
                _windowsAuthButtonLabel = value;
                OnPropertyChanged();
            }
        }



        private string _azureAuthBlock;
        [MaxLength(1000)]
        public string AzureAuthBlock
        {
            get => _azureAuthBlock;
            set
            {
                if (value == _azureAuthBlock) return;
                _azureAuthBlock = value;
                OnPropertyChanged();
            }
        }

        private string _azureAuthButtonLabel;
        [MaxLength(256)]
        public string AzureAuthButtonLabel
        {
            get => _azureAuthButtonLabel;
            set
            {
                if (value == _azureAuthButtonLabel) return;
                _azureAuthButtonLabel = value;
                OnPropertyChanged();
            }
        }


        private string _otpAuthBlock;
        [MaxLength(1000)]
        public string OTPAuthBlock
        {
            get => _otpAuthBlock;
            set
            {
                if (value == _otpAuthBlock) return;
                _otpAuthBlock = value;
                OnPropertyChanged();
            }
        }

        private string _otpAuthButtonLabel;
        [MaxLength(256)]
        public string OTPAuthButtonLabel
        {
            get => _otpAuthButtonLabel;
            set
            {
                if (value == _otpAuthButtonLabel) return;
                _otpAuthButtonLabel = value;
                OnPropertyChanged();
            }
        }


        private string _signUpBlock;
        [MaxLength(1000)]
        public string SignUpBlock
        {
            get => _signUpBlock;
            set
            {
                if (value == _signUpBlock) return;
                _signUpBlock = value;
                OnPropertyChanged();
            }
        }

        private string _signUpButtonLabel;
        [MaxLength(256)]
        public string SignUpButtonLabel
        {
            get => _signUpButtonLabel;
            set
            {
                if (value == _signUpButtonLabel) return;
                _signUpButtonLabel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Nullable; the == check treats null against null as equal, so clearing an id that is
        /// already null raises nothing.
        /// </summary>
        private int? _signUpId;

        public int? SignUpId
        {
            get => _signUpId;
            set
            {
                if (value == _signUpId) return;
                _signUpId = value;
                OnPropertyChanged();
            }
        }


        private string _footerBlock;
        [MaxLength(4000)]
        public string FooterBlock
        {
            get => _footerBlock;
            set
            {
                if (value == _footerBlock) return;
                _footerBlock = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Plain auto-properties with no change notification.
        /// </summary>
        public DateTime LastModifiedDate { get; set; }
        public Guid LastModifiedById { get; set; }


        /// <summary>
        /// Starts as an empty collection so the Any calls in the calculated properties have
        /// something to enumerate; assigning null would make those reads throw.
        /// </summary>
        private ObservableCollection<PortalAuthRuleRestriction> _portalAuthRuleRestrictions = new ObservableCollection<PortalAuthRuleRestriction>();
        public ObservableCollection<PortalAuthRuleRestriction> PortalAuthRuleRestrictions { 
            get => _portalAuthRuleRestrictions;
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check:
                // only assigning a different instance raises, while adding, removing or editing
                // items raises nothing from this class.
                if (Equals(value, _portalAuthRuleRestrictions)) return;
                _portalAuthRuleRestrictions = value;
                OnPropertyChanged();
                // CalculatedDescription also reads the restrictions but is not raised here.
                OnPropertyChanged(nameof(CalculatedWarnings));
            } }


        /// <summary>
        /// Each Auth* view masks AuthenticationFlags with one bit, and a non-zero result means set;
        /// setting it goes through UpdateAuthFlags, which reassigns the whole flags value.
        /// </summary>
        public bool AuthOneTimePass
        {
            get => (AuthenticationFlags & PortalAuthRuleFlag.AuthGridUserOneTimePass) != 0;
            set => UpdateAuthFlags(PortalAuthRuleFlag.AuthGridUserOneTimePass, value);
        }
        public bool AuthMsAccNative
        {
            get => (AuthenticationFlags & PortalAuthRuleFlag.AuthMsAccNative) != 0;
            set => UpdateAuthFlags(PortalAuthRuleFlag.AuthMsAccNative, value);
        }
        public bool AuthMsAccWindows
        {
            get => (AuthenticationFlags & PortalAuthRuleFlag.AuthMsAccWindows) != 0;
            set => UpdateAuthFlags(PortalAuthRuleFlag.AuthMsAccWindows, value);
        }
        public bool AuthMsAccAzure
        {
            get => (AuthenticationFlags & PortalAuthRuleFlag.AuthMsAccAzure) != 0;
            set => UpdateAuthFlags(PortalAuthRuleFlag.AuthMsAccAzure, value);
        }
        /// <summary>
        /// AuthMsUserWindows and AuthMsUserAzure read and write the AuthGridUserWindows and
        /// AuthGridUserAzure bits.
        /// </summary>
        public bool AuthMsUserWindows
        {
            get => (AuthenticationFlags & PortalAuthRuleFlag.AuthGridUserWindows) != 0;
            set => UpdateAuthFlags(PortalAuthRuleFlag.AuthGridUserWindows, value);
        }
        public bool AuthMsUserAzure
        {
            get => (AuthenticationFlags & PortalAuthRuleFlag.AuthGridUserAzure) != 0;
            set => UpdateAuthFlags(PortalAuthRuleFlag.AuthGridUserAzure, value);
        }
        
        public bool AuthAnyUserWindows
        {
            get => (AuthenticationFlags & PortalAuthRuleFlag.AuthAnyUserWindows) != 0;
            set => UpdateAuthFlags(PortalAuthRuleFlag.AuthAnyUserWindows, value);
        }
        
        public bool AuthAnyUserAzure
        {
            get => (AuthenticationFlags & PortalAuthRuleFlag.AuthAnyUserAzure) != 0;
            set => UpdateAuthFlags(PortalAuthRuleFlag.AuthAnyUserAzure, value);
        }


        /// <summary>
        /// Example: with flags AuthMsAccNative | AuthMsAccAzure, clearing AuthMsAccNative ANDs with
        /// its complement and leaves only AuthMsAccAzure. Both branches assign through the
        /// AuthenticationFlags property, not the field, so the full set of notifications fires.
        /// </summary>
        private void UpdateAuthFlags(PortalAuthRuleFlag flag, bool setTo)
        {
            if (setTo)
            {
                AuthenticationFlags |= flag;
            }
            else
            {
                AuthenticationFlags = AuthenticationFlags & ~flag;
            }
        }


        /// <summary>
        /// Appends one CRLF-ended line per set flag in a fixed order (MsAcc, AnyUser, grid and
        /// one-time pass), then up to two restriction lines, and passes the text through TrimSafe.
        /// Example: RequireAuthentication true, AuthMsAccAzure set and one restriction with RoleId
        /// 4 give the Azure login line followed by the role restriction line.
        /// </summary>
        public string CalculatedDescription
        {
            get
            {
                // When authentication is not required, flags and restrictions are ignored and a
                // fixed sentence is returned.
                if (!RequireAuthentication)
                {
                    return "No Authentication has been set on this page";
                }
                string result = "";
                if (AuthMsAccNative)
                {
                    result += "RalreLia Login with Native MS Auth\r\n";
                }
                if (AuthMsAccWindows)
                {
                    result += "RalreLia Login with Local AD Auth\r\n";
                }
                if (AuthMsAccAzure)
                {
                    result += "RalreLia Login with Azure AD Auth\r\n";
                }
                if (AuthAnyUserWindows)
                {
                    result += "Any User approved Local AD  Auth\r\n";
                }
                if (AuthAnyUserAzure)
                {
                    result += "Any User approved Azure Auth\r\n";
                }
                if (AuthMsUserWindows)
                {
                    result += "User Grid with approved Local AD Auth\r\n";
                }
                if (AuthMsUserAzure)
                {
                    result += "User Grid with approved Azure Auth\r\n";
                }
                if(AuthOneTimePass)
                {
                    result += "User Grid with One-Time-Pass Code\r\n";
                }

                // Only ids above zero count, so zero marks an unset id; restrictions with
                // DeleteThis set are still counted.
                bool hasRs = PortalAuthRuleRestrictions.Any(x => x.RoleId > 0);
                // One restriction with any of the three ids is enough, and a restriction that also
                // has a RoleId sets both lines.
                bool hasDus = PortalAuthRuleRestrictions.Any(x => x.BlueprintId > 0) ||
                              PortalAuthRuleRestrictions.Any(x => x.BlueprintFolderId > 0) ||
                              PortalAuthRuleRestrictions.Any(x => x.DeployUnitId > 0); 
                if (hasRs)
                {
                    result += "MS User Account is restricted by Role(s).\r\n";
                }
                if (hasDus)
                {
                    result += "MS Grid User is restricted by Blueprint(s) / DeployUnit(s).\r\n";
                }

                return result.TrimSafe();
            }
        }


        /// <summary>
        /// Flags fall into three groups: RalreLia login (MsAcc*), any approved user (AnyUser*) and
        /// user grid (MsUser* and OneTimePass). Checking more than one group warns. For example,
        /// AuthMsAccNative with AuthAnyUserAzure gives groupCount 2. Unlike the description, this
        /// ignores RequireAuthentication.
        /// </summary>
        public string CalculatedWarnings
        {
            get
            {
                int groupCount = 0;
                string result = "";

                // Each group adds at most one to groupCount, so it ranges from 0 to 3.
                bool hasMsAuth = AuthMsAccNative || AuthMsAccWindows || AuthMsAccAzure;
                bool hasAdAuth = AuthAnyUserWindows || AuthAnyUserAzure;
                bool hasGridAuth = AuthMsUserWindows || AuthMsUserAzure || AuthOneTimePass;
                
                if (hasMsAuth)
                {
                    groupCount++;
                }
                if (hasAdAuth)
                {
                    groupCount++;
                }
                if (hasGridAuth)
                {
                    groupCount++;
                }

                // Zero or one group gives no warning here, so a rule with no flags set passes this
                // check.
                if (groupCount > 1)
                {
                    result += "Multiple Auth Levels are not supported, please only check items of the same level (on the same row).\r\n";
                }

                bool hasRs = PortalAuthRuleRestrictions.Any(x => x.RoleId > 0);
                bool hasDus = PortalAuthRuleRestrictions.Any(x => x.BlueprintId > 0) ||
                              PortalAuthRuleRestrictions.Any(x => x.BlueprintFolderId > 0) ||
                              PortalAuthRuleRestrictions.Any(x => x.DeployUnitId > 0);
                if (hasRs)
                {
                    // Role restrictions pass only when the RalreLia login group alone is checked.
                    // Having no flags at all also warns.
                    if (!hasMsAuth || hasAdAuth || hasGridAuth)
                    {
                        result += "Role Restrictions only work with the 'RalreLia Login' Auth Type.\r\n";
                    }
                }
                if (hasDus)
                {
                    // Passes only when the grid group is the sole group checked. Example:
                    // AuthOneTimePass alone passes; AuthOneTimePass with AuthAnyUserAzure warns
                    // here and also adds the multiple-levels warning.
                    if ((hasMsAuth || hasAdAuth) || !hasGridAuth)
                    {
                        result += "Blueprint/DU Restrictions only work with the 'User Grid w/ AD or Azure Login' Auth Type.\r\n";
                    }
                }
                return result.TrimSafe();
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name when a setter calls this without arguments; the
        /// explicit nameof calls above raise dependent properties.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when EqualityComparer&lt;T&gt;.Default finds the values
        /// equal, otherwise stores the value and raises the caller's name; the properties in this
        /// class use their own inline checks.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }


    }
}
