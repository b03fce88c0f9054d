/*
 * Carries a portal's shared settings for one project and module: feature switches, grid view text,
 * columns, filters and custom code, survey ids, three parallel anonymous access slots and six
 * generated URLs. Each slot pairs a SurveyAuthFlag field with seven bool properties that read and
 * write single bits of it, so a UI can bind one checkbox per flag while storage keeps one combined
 * value. Setting a bool goes through the slot's Update method into the flags property, whose
 * setter calls OnPropertyChanged for the flags and every matching bool. Length limits come from
 * StringLength attributes and apply only when DataAnnotations validation runs.
 */
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalSharedConfig : Assets.ExtUpdateNotifyErrorInfo
    {
        /// <summary>
        /// ProjectId, ModuleId and the enable switches down to EnableDmrWebAnonEndpoint are plain
        /// auto-properties and call no OnPropertyChanged when changed.
        /// </summary>
        public int ProjectId { get; set; }

        public int ModuleId { get; set; }

        public bool IsEnabled { get; set; }

        public bool EnableSearch { get; set; }

        public bool EnableDmrEndPoints { get; set; }

        public bool EnableDmrAnonEndPoints { get; set; }

        public bool EnableDmrWebEndpoint { get; set; }

        public bool EnableDmrWebAnonEndpoint { get; set; }

        /// <summary>
        /// Backing field for EnableGridView. Its setter is the only one in this class that returns
        /// early on an unchanged value, so reassigning the same bool calls no OnPropertyChanged.
        /// The other notifying setters here call it on every assignment.
        /// </summary>
        private bool _enableGridView;
        public bool EnableGridView
        {
            get => _enableGridView;
            set
            {
                if (value == _enableGridView) return;
                _enableGridView = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The limit is not checked on assignment: a 1001-character header is stored as given and
        /// is reported with this message only when the object is validated.
        /// </summary>
        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string GridViewHeader { get; set; }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string GridViewSubHeader { get; set; }

        /// <summary>
        /// Description, custom CSS, custom JS and filter carry no StringLength attribute, so
        /// validation places no length bound on them.
        /// </summary>
        public string GridViewDescription { get; set; }

        /// <summary>
        /// Column definitions may reach 3000 characters under validation, three times the header
        /// limit.
        /// </summary>
        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string GridViewColumns { get; set; }

        public string GridViewCustomCss { get; set; }

        public string GridViewCustomJs { get; set; }

        public string GridViewFilter { get; set; }

        /// <summary>
        /// Both survey ids are nullable and default to null, which stays distinct from any id,
        /// including 0.
        /// </summary>
        public int? NewItemSurveyId { get; set; }

        public int? ViewItemSurveyId { get; set; }


        /// <summary>
        /// Start of the first anonymous slot. Anon2 and Anon3 repeat the same members with their
        /// own fields, so a change to one slot's shape has to be made in all three.
        /// </summary>
        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon1Note { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon1GridViewColumns { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon1GridViewFilter { get; set; }

        /// <summary>
        /// The access key accepts up to 256 characters under validation; like the other Anon
        /// strings, it is not checked when set.
        /// </summary>
        [StringLength(256, ErrorMessage = "Max Length is 256")]
        public string Anon1AccessKey { get; set; }

        /// <summary>
        /// Plain int with no range check in this class; it defaults to 0.
        /// </summary>
        public int Anon1AccessLevel { get; set; }

        public int? NewAnon1ItemSurveyId { get; set; }

        public int? ViewAnon1ItemSurveyId { get; set; }

        private bool _anon1GridViewIsAuthenticated;
        /// <summary>
        /// Calls OnPropertyChanged even when the new value equals the old one.
        /// </summary>
        public bool Anon1GridViewIsAuthenticated
        {
            get => _anon1GridViewIsAuthenticated;
            set
            {
                _anon1GridViewIsAuthenticated = value;
                OnPropertyChanged();
            }
        }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string Anon1UserBlueprintRestriction { get; set; }

        /// <summary>
        /// Single stored value behind the seven Anon1 bool properties below, which have no fields
        /// of their own.
        /// </summary>
        private SurveyAuthFlag _anon1GridViewIsAuthFlags;
        /// <summary>
        /// Assigning replaces the whole set of bits. The setter then passes the flags name and each
        /// of the seven derived bool names to OnPropertyChanged, because every one of those getters
        /// reads this field and has no notification of its own.
        /// </summary>
        public SurveyAuthFlag Anon1GridViewIsAuthFlags
        {
            get => _anon1GridViewIsAuthFlags;
            set
            {
                _anon1GridViewIsAuthFlags = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Anon1GridViewAuthMsAccNative));
                OnPropertyChanged(nameof(Anon1GridViewAuthMsAccWindows));
                OnPropertyChanged(nameof(Anon1GridViewAuthMsAccAzure));
                OnPropertyChanged(nameof(Anon1GridViewAuthMsUserWindows));
                OnPropertyChanged(nameof(Anon1GridViewAuthMsUserAzure));
                OnPropertyChanged(nameof(Anon1GridViewAuthAnyUserWindows));
                OnPropertyChanged(nameof(Anon1GridViewAuthAnyUserAzure));
            }
        }

        /// <summary>
        /// The getter is true when this flag's bits overlap the stored value. The setter turns only
        /// this flag on or off and leaves the others as they were.
        /// </summary>
        public bool Anon1GridViewAuthMsAccNative
        {
            get => (Anon1GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccNative) != 0;
            set => UpdateAnon1GridViewAuthFlags(SurveyAuthFlag.AuthMsAccNative, value);
        }

        public bool Anon1GridViewAuthMsAccWindows
        {
            get => (Anon1GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccWindows) != 0;
            set => UpdateAnon1GridViewAuthFlags(SurveyAuthFlag.AuthMsAccWindows, value);
        }

        public bool Anon1GridViewAuthMsAccAzure
        {
            get => (Anon1GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccAzure) != 0;
            set => UpdateAnon1GridViewAuthFlags(SurveyAuthFlag.AuthMsAccAzure, value);
        }

        public bool Anon1GridViewAuthMsUserWindows
        {
            get => (Anon1GridViewIsAuthFlags & SurveyAuthFlag.AuthMsUserWindows) != 0;
            set => UpdateAnon1GridViewAuthFlags(SurveyAuthFlag.AuthMsUserWindows, value);
        }

        public bool Anon1GridViewAuthMsUserAzure
        {
            get => (Anon1GridViewIsAuthFlags & SurveyAuthFlag.AuthMsUserAzure) != 0;
            set => UpdateAnon1GridViewAuthFlags(SurveyAuthFlag.AuthMsUserAzure, value);
        }

        public bool Anon1GridViewAuthAnyUserWindows
        {
            get => (Anon1GridViewIsAuthFlags & SurveyAuthFlag.AuthAnyUserWindows) != 0;
            set => UpdateAnon1GridViewAuthFlags(SurveyAuthFlag.AuthAnyUserWindows, value);
        }

        public bool Anon1GridViewAuthAnyUserAzure
        {
            get => (Anon1GridViewIsAuthFlags & SurveyAuthFlag.AuthAnyUserAzure) != 0;
            set => UpdateAnon1GridViewAuthFlags(SurveyAuthFlag.AuthAnyUserAzure, value);
        }

        /// <summary>
        /// Writes through the Anon1GridViewIsAuthFlags property rather than the field, so each bool
        /// change triggers the full notification list. Example: with AuthMsAccNative stored,
        /// setting Anon1GridViewAuthMsAccWindows = true gives AuthMsAccNative | AuthMsAccWindows;
        /// setting AuthMsAccNative to false then leaves only AuthMsAccWindows. Setting a flag that
        /// is already on still reassigns and notifies.
        /// </summary>
        private void UpdateAnon1GridViewAuthFlags(SurveyAuthFlag flag, bool setTo)
        {
            if (setTo) Anon1GridViewIsAuthFlags |= flag;
            else Anon1GridViewIsAuthFlags &= ~flag; // Use &= ~flag to remove the flag
        }

        /// <summary>
        /// Second anonymous slot, with the same shape and limits as Anon1 but separate fields, so
        /// settings here never affect Anon1 or Anon3.
        /// </summary>
        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon2Note { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon2GridViewColumns { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon2GridViewFilter { get; set; }

        /// <summary>
        /// The second slot's access key shares the 256-character validation limit.
        /// </summary>
        [StringLength(256, ErrorMessage = "Max Length is 256")]
        public string Anon2AccessKey { get; set; }
        public int Anon2AccessLevel { get; set; }
        public int? NewAnon2ItemSurveyId { get; set; }

        public int? ViewAnon2ItemSurveyId { get; set; }

        private bool _anon2GridViewIsAuthenticated;
        public bool Anon2GridViewIsAuthenticated
        {
            get => _anon2GridViewIsAuthenticated;
            set
            {
                _anon2GridViewIsAuthenticated = value;
                OnPropertyChanged();
            }
        }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string Anon2UserBlueprintRestriction { get; set; }

        private SurveyAuthFlag _anon2GridViewIsAuthFlags;
        /// <summary>
        /// The setter announces the flags and all seven Anon2 bool names, mirroring the Anon1
        /// pattern.
        /// </summary>
        public SurveyAuthFlag Anon2GridViewIsAuthFlags
        {
            get => _anon2GridViewIsAuthFlags;
            set
            {
                _anon2GridViewIsAuthFlags = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Anon2GridViewAuthMsAccNative));
                OnPropertyChanged(nameof(Anon2GridViewAuthMsAccWindows));
                OnPropertyChanged(nameof(Anon2GridViewAuthMsAccAzure));
                OnPropertyChanged(nameof(Anon2GridViewAuthMsUserWindows));
                OnPropertyChanged(nameof(Anon2GridViewAuthMsUserAzure));
                OnPropertyChanged(nameof(Anon2GridViewAuthAnyUserWindows));
                OnPropertyChanged(nameof(Anon2GridViewAuthAnyUserAzure));
            }
        }

        public bool Anon2GridViewAuthMsAccNative
        {
            get => (Anon2GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccNative) != 0;
            set => UpdateAnon2GridViewAuthFlags(SurveyAuthFlag.AuthMsAccNative, value);
        }

        public bool Anon2GridViewAuthMsAccWindows
        {
            get => (Anon2GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccWindows) != 0;
            set => UpdateAnon2GridViewAuthFlags(SurveyAuthFlag.AuthMsAccWindows, value);
        }

        public bool Anon2GridViewAuthMsAccAzure
        {
            get => (Anon2GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccAzure) != 0;
            set => UpdateAnon2GridViewAuthFlags(SurveyAuthFlag.AuthMsAccAzure, value);
        }

        public bool Anon2GridViewAuthMsUserWindows
        {
            get => (Anon2GridViewIsAuthFlags & SurveyAuthFlag.AuthMsUserWindows) != 0;
            set => UpdateAnon2GridViewAuthFlags(SurveyAuthFlag.AuthMsUserWindows, value);
        }

        public bool Anon2GridViewAuthMsUserAzure
        {
            get => (Anon2GridViewIsAuthFlags & SurveyAuthFlag.AuthMsUserAzure) != 0;
            set => UpdateAnon2GridViewAuthFlags(SurveyAuthFlag.AuthMsUserAzure, value);
        }

        public bool Anon2GridViewAuthAnyUserWindows
        {
            get => (Anon2GridViewIsAuthFlags & SurveyAuthFlag.AuthAnyUserWindows) != 0;
            set => UpdateAnon2GridViewAuthFlags(SurveyAuthFlag.AuthAnyUserWindows, value);
        }

        public bool Anon2GridViewAuthAnyUserAzure
        {
            get => (Anon2GridViewIsAuthFlags & SurveyAuthFlag.AuthAnyUserAzure) != 0;
            set => UpdateAnon2GridViewAuthFlags(SurveyAuthFlag.AuthAnyUserAzure, value);
        }

        /// <summary>
        /// Same set and clear logic as the Anon1 version, applied through Anon2GridViewIsAuthFlags
        /// so its notifications fire.
        /// </summary>
        private void UpdateAnon2GridViewAuthFlags(SurveyAuthFlag flag, bool setTo)
        {
            if (setTo) Anon2GridViewIsAuthFlags |= flag;
            else Anon2GridViewIsAuthFlags &= ~flag; // Use &= ~flag to remove the flag
        }


        /// <summary>
        /// Third anonymous slot. Its blueprint restriction sits after the flags property, but its
        /// members match the other two slots.
        /// </summary>
        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon3Note { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon3GridViewColumns { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string Anon3GridViewFilter { get; set; }

        [StringLength(256, ErrorMessage = "Max Length is 256")]
        public string Anon3AccessKey { get; set; }

        public int Anon3AccessLevel { get; set; }
        public int? NewAnon3ItemSurveyId { get; set; }

        public int? ViewAnon3ItemSurveyId { get; set; }

        private bool _anon3GridViewIsAuthenticated;
        public bool Anon3GridViewIsAuthenticated
        {
            get => _anon3GridViewIsAuthenticated;
            set
            {
                _anon3GridViewIsAuthenticated = value;
                OnPropertyChanged();
            }
        }

        private SurveyAuthFlag _anon3GridViewIsAuthFlags;
        /// <summary>
        /// Changing the combined Anon3 flags notifies for the flags and for their seven bool views.
        /// </summary>
        public SurveyAuthFlag Anon3GridViewIsAuthFlags
        {
            get => _anon3GridViewIsAuthFlags;
            set
            {
                _anon3GridViewIsAuthFlags = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Anon3GridViewAuthMsAccNative));
                OnPropertyChanged(nameof(Anon3GridViewAuthMsAccWindows));
                OnPropertyChanged(nameof(Anon3GridViewAuthMsAccAzure));
                OnPropertyChanged(nameof(Anon3GridViewAuthMsUserWindows));
                OnPropertyChanged(nameof(Anon3GridViewAuthMsUserAzure));
                OnPropertyChanged(nameof(Anon3GridViewAuthAnyUserWindows));
                OnPropertyChanged(nameof(Anon3GridViewAuthAnyUserAzure));
            }
        }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string Anon3UserBlueprintRestriction { get; set; }

        public bool Anon3GridViewAuthMsAccNative
        {
            get => (Anon3GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccNative) != 0;
            set => UpdateAnon3GridViewAuthFlags(SurveyAuthFlag.AuthMsAccNative, value);
        }

        public bool Anon3GridViewAuthMsAccWindows
        {
            get => (Anon3GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccWindows) != 0;
            set => UpdateAnon3GridViewAuthFlags(SurveyAuthFlag.AuthMsAccWindows, value);
        }

        public bool Anon3GridViewAuthMsAccAzure
        {
            get => (Anon3GridViewIsAuthFlags & SurveyAuthFlag.AuthMsAccAzure) != 0;
            set => UpdateAnon3GridViewAuthFlags(SurveyAuthFlag.AuthMsAccAzure, value);
        }

        public bool Anon3GridViewAuthMsUserWindows
        {
            get => (Anon3GridViewIsAuthFlags & SurveyAuthFlag.AuthMsUserWindows) != 0;
            set => UpdateAnon3GridViewAuthFlags(SurveyAuthFlag.AuthMsUserWindows, value);
        }

        public bool Anon3GridViewAuthMsUserAzure
        {
            get => (Anon3GridViewIsAuthFlags & SurveyAuthFlag.AuthMsUserAzure) != 0;
            set => UpdateAnon3GridViewAuthFlags(SurveyAuthFlag.AuthMsUserAzure, value);
        }

        public bool Anon3GridViewAuthAnyUserWindows
        {
            get => (Anon3GridViewIsAuthFlags & SurveyAuthFlag.AuthAnyUserWindows) != 0;
            set => UpdateAnon3GridViewAuthFlags(SurveyAuthFlag.AuthAnyUserWindows, value);
        }

        public bool Anon3GridViewAuthAnyUserAzure
        {
            get => (Anon3GridViewIsAuthFlags & SurveyAuthFlag.AuthAnyUserAzure) != 0;
            set => UpdateAnon3GridViewAuthFlags(SurveyAuthFlag.AuthAnyUserAzure, value);
        }

        /// <summary>
        /// Routes the bit change through Anon3GridViewIsAuthFlags; setting a bool view to false
        /// removes only that flag's bits.
        /// </summary>
        private void UpdateAnon3GridViewAuthFlags(SurveyAuthFlag flag, bool setTo)
        {
            if (setTo) Anon3GridViewIsAuthFlags |= flag;
            else Anon3GridViewIsAuthFlags &= ~flag; // Use &= ~flag to remove the flag
        }

        /// <summary>
        /// Backing field for the logged-in grid view URL. The URL properties here store whatever
        /// string is assigned, with no format check.
        /// </summary>
        private string _loggedInUserGridViewUrl;
        /// <summary>
        /// Like the other five URL properties, this setter has no equality guard, so it calls
        /// OnPropertyChanged on every assignment.
        /// </summary>
        public string LoggedInUserGridViewUrl
        {
            get => _loggedInUserGridViewUrl;
            set
            {
                _loggedInUserGridViewUrl = value;
                OnPropertyChanged();
            }
        }

        private string _loggedInUserNewItemUrl;
        public string LoggedInUserNewItemUrl
        {
            get => _loggedInUserNewItemUrl;
            set
            {
                _loggedInUserNewItemUrl = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// URL pair for the first anonymous slot; slots 2 and 3 follow with the same pattern.
        /// </summary>
        private string _anonUser1GridViewUrl;
        public string AnonUser1GridViewUrl
        {
            get => _anonUser1GridViewUrl;
            set
            {
                _anonUser1GridViewUrl = value;
                OnPropertyChanged();
            }
        }

        private string _anonUser1NewItemUrl;
        public string AnonUser1NewItemUrl
        {
            get => _anonUser1NewItemUrl;
            set
            {
                _anonUser1NewItemUrl = value;
                OnPropertyChanged();
            }
        }

        private string _anonUser2GridViewUrl;
        public string AnonUser2GridViewUrl
        {
            get => _anonUser2GridViewUrl;
            set
            {
                _anonUser2GridViewUrl = value;
                OnPropertyChanged();
            }
        }

        private string _anonUser2NewItemUrl;
        public string AnonUser2NewItemUrl
        {
            get => _anonUser2NewItemUrl;
            set
            {
                _anonUser2NewItemUrl = value;
                OnPropertyChanged();
            }
        }

        private string _anonUser3GridViewUrl;
        public string AnonUser3GridViewUrl
        {
            get => _anonUser3GridViewUrl;
            set
            {
                _anonUser3GridViewUrl = value;
                OnPropertyChanged();
            }
        }

        private string _anonUser3NewItemUrl;
        public string AnonUser3NewItemUrl
        {
            get => _anonUser3NewItemUrl;
            set
            {
                _anonUser3NewItemUrl = value;
                OnPropertyChanged();
            }
        }
    }
}
