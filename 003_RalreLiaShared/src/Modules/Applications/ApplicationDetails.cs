/*
 * Editable model for one application record, holding its identity, naming, version, packaging,
 * ownership, deploy-unit scheduling and supersession data. Most settable properties go through a
 * backing field and set HasUpdates only when the new value differs. The id-paired display texts,
 * the deploy-unit fields and the result fields are plain properties that never set it. Create and
 * import flows pass data to and from a NewApplication through GetNewItem and FillFromNewItem,
 * check the name with RequiredFieldCheck, and match records on keys built by GetLookup. Trim and
 * Tidy clean strings through the same setters, so cleaning alone can mark the record as updated,
 * and SetUpdateAllFields marks every public property in FieldStatus as holding a value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Applications
{
    /// <summary>
    /// The class-level JsonConverter attribute makes Newtonsoft.Json use JsonFieldStatusConvertor
    /// for this type instead of its default object handling.
    /// </summary>
    [JsonConverter(typeof(JsonFieldStatusConvertor))]
    public class ApplicationDetails : CommonDetailsViewProperties, IModuleItemDetails, IHasItemName, IModuleBase, IModuleLockArchiveDelete, IId, IHasFieldStatus, IDetailHistory, ITrim, IDeployUnitSlotInfo, IImportModuleDetails
    {
        /// <summary>
        /// Change-tracking pattern used by most properties below: the setter compares the incoming
        /// value with the backing field and sets HasUpdates only when they differ. Assigning the
        /// same value leaves the flag as it was, and nothing in this class clears it again.
        /// </summary>
        private int? _legacyId;
        public int? LegacyId
        {
            get => _legacyId;
            set
            {
                if (_legacyId != value)
                {
                    HasUpdates = true;
                }
                _legacyId = value;
            }
        }

        private int? _supersededBy;

        /// <summary>
        /// AppId is a plain property, so changing it never sets HasUpdates. Id and SetId both write
        /// straight into it.
        /// </summary>
        public int AppId { get; set; }
        public int? SupersededBy
        {
            get => _supersededBy;
            set
            {               
                if (_supersededBy != value) { HasUpdates = true; }
                _supersededBy = value;
            }
        }

        /// <summary>
        /// Untracked text that SupersededByLabel returns when the record points at a different
        /// application.
        /// </summary>
        public string SupersededTo { get; set; }

        /// <summary>
        /// Yields an empty string when there is no successor or the successor id equals this
        /// record's own AppId. Otherwise it returns SupersededTo, which may itself be null. For
        /// example, with AppId 7 and SupersededBy 7 the label is empty, while SupersededBy 9 shows
        /// SupersededTo.
        /// </summary>
        public string SupersededByLabel 
        { 
            get
            {               
                if (SupersededBy == null)
                {
                    return "";
                }

                if (SupersededBy == AppId)
                {
                    // it's the currrent Id so don't show
                    return "";
                }

                return SupersededTo;                
            }
        }

        private string _customerId;
        [StringLength(256, ErrorMessage = "CustomerId Max Length is 256")]
        public string CustomerId
        {
            get => _customerId;
            set
            {
                if (_customerId != value) { HasUpdates = true; }
                _customerId = value;
            }
        }

        private string _appName;
        [StringLength(256, ErrorMessage = "AppName Max Length is 256")]
        public string AppName
        {
            get => _appName;
            set
            {
                if (_appName != value) { HasUpdates = true; }
                _appName = value;
            }
        }

        private string _appVendor;
        [StringLength(256, ErrorMessage = "AppVendor Max Length is 256")]
        public string AppVendor
        {
            get => _appVendor;
            set
            {
                if (_appVendor != value) { HasUpdates = true; }
                _appVendor = value;
            }
        }

        private string _appVersion;
        [StringLength(256, ErrorMessage = "AppVersion Max Length is 256")]
        public string AppVersion
        {
            get => _appVersion;
            set
            {
                if (_appVersion != value) { HasUpdates = true; }
                _appVersion = value;
            }
        }

        private string _alsoKnownAs;
        /// <summary>
        /// Uses a 1000-character limit, unlike the 256-character limit on the other text fields.
        /// </summary>
        [StringLength(1000, ErrorMessage = "AlsoKnownAs Max Length is 1000")]
        public string AlsoKnownAs
        {
            get => _alsoKnownAs;
            set
            {
                if (_alsoKnownAs != value) { HasUpdates = true; }
                _alsoKnownAs = value;
            }
        }

        private string _appEdition;
        [StringLength(256, ErrorMessage = "AppEdition Max Length is 256")]
        public string AppEdition
        {
            get => _appEdition;
            set
            {
                if (_appEdition != value) { HasUpdates = true; }
                _appEdition = value;
            }
        }

        private string _aceCategory;
        [StringLength(256, ErrorMessage = "AceCategory Max Length is 256")]
        public string AceCategory
        {
            get => _aceCategory;
            set
            {
                if (_aceCategory != value) { HasUpdates = true; }
                _aceCategory = value;
            }
        }
        
        private bool _aceMagnet;
        public bool AceMagnet
        {
            get => _aceMagnet;
            set
            {
                if (_aceMagnet != value) { HasUpdates = true; }
                _aceMagnet = value;
            }
        }

        private string _inTuneId;
        [StringLength(256, ErrorMessage = "InTuneId Max Length is 256")]
        public string InTuneId
        {
            get => _inTuneId;
            set
            {
                if (_inTuneId != value) { HasUpdates = true; }
                _inTuneId = value;
            }
        }

        private string _email;
        [StringLength(256, ErrorMessage = "Email Max Length is 256")]
        public string Email
        {
            get => _email;
            set
            {
                if (_email != value) { HasUpdates = true; }
                _email = value;
            }
        }

        private string _email2;
        [StringLength(256, ErrorMessage = "Email2 Max Length is 256")]
        public string Email2
        {
            get => _email2;
            set
            {
                if (_email2 != value) { HasUpdates = true; }
                _email2 = value;
            }
        }

        /// <summary>
        /// The version parts are nullable, so null and 0 are different values: changing null to 0
        /// counts as a change and sets HasUpdates.
        /// </summary>
        private int? _versionMajor;

        public int? VersionMajor
        {
            get => _versionMajor;
            set
            {
                if (_versionMajor != value) { HasUpdates = true; }
                _versionMajor = value;
            }
        }
        private int? _versionMinor;

        public int? VersionMinor
        {
            get => _versionMinor;
            set
            {
                if (_versionMinor != value) { HasUpdates = true; }
                _versionMinor = value;
            }
        }

        private int? _versionBuild;

        public int? VersionBuild
        {
            get => _versionBuild;
            set
            {
                if (_versionBuild != value) { HasUpdates = true; }
                _versionBuild = value;
            }
        }

        private int? _versionRevision;

        public int? VersionRevision
        {
            get => _versionRevision;
            set
            {
                if (_versionRevision != value) { HasUpdates = true; }
                _versionRevision = value;
            }
        }

        /// <summary>
        /// Lifted DateTime? equality treats two nulls as equal. DateTime equality compares ticks
        /// only, so assigning the same instant with a different DateTimeKind does not set
        /// HasUpdates.
        /// </summary>
        private DateTime? _endOfLifeDate;

        public DateTime? EndOfLifeDate
        {
            get => _endOfLifeDate;
            set
            {
                if (_endOfLifeDate != value) { HasUpdates = true; }
                _endOfLifeDate = value;
            }
        }

        private DateTime? _warrantyDate;

        public DateTime? WarrantyDate
        {
            get => _warrantyDate;
            set
            {
                if (_warrantyDate != value) { HasUpdates = true; }
                _warrantyDate = value;
            }
        }

        private DateTime? _requiredDate;

        public DateTime? RequiredDate
        {
            get => _requiredDate;
            set
            {
                if (_requiredDate != value) { HasUpdates = true; }
                _requiredDate = value;
            }
        }

        /// <summary>
        /// Lifted comparison gives false when DeployUnitId is null, so both null and 0 mean there
        /// is no deploy unit.
        /// </summary>
        public bool HasDeployUnit => DeployUnitId > 0;
        /// <summary>
        /// The deploy-unit and self-schedule fields are plain auto-properties, so changing any of
        /// them never sets HasUpdates.
        /// </summary>
        public int? DeployUnitId { get; set; }
        public string DeployUnit { get; set; }
        public string DuShortLocation { get; set; }
        public DateTime? DeployUnitSlotStart { get; set; }
        public DateTime? DeployUnitSlotEnd { get; set; }
        public DateTime? DeployUnitStartDate { get; set; }
        public DateTime? DeployUnitUtcSlotStart { get; set; }
        public DateTime? DeployUnitUtcSlotEnd { get; set; }
        public bool SelfScheduleIsLocked { get; set; }
        public bool AllowExpiredSelfSchedule { get; set; }
        public bool IsSchedulingException { get; set; }
        public string ExtSelfScheduleLink { get; set; }
        public string ExtSelfScheduleStatus { get; set; }
        public string ExtSelfScheduleSlotNote { get; set; }

        private string _packageVersion;

        public string PackageVersion
        {
            get => _packageVersion;
            set
            {
                if (_packageVersion != value) { HasUpdates = true; }
                _packageVersion = value;
            }
        }

        /// <summary>
        /// Unlike the nullable VersionMajor through VersionRevision, the package version parts are
        /// plain ints that default to 0.
        /// </summary>
        private int _pkgVerMajor;

        public int PkgVerMajor
        {
            get => _pkgVerMajor;
            set
            {
                if (_pkgVerMajor != value) { HasUpdates = true; }
                _pkgVerMajor = value;
            }
        }

        private int _pkgVerMinor;

        public int PkgVerMinor
        {
            get => _pkgVerMinor;
            set
            {
                if (_pkgVerMinor != value) { HasUpdates = true; }
                _pkgVerMinor = value;
            }
        }

        private int _pkgVerPatch;

        public int PkgVerPatch
        {
            get => _pkgVerPatch;
            set
            {
                if (_pkgVerPatch != value) { HasUpdates = true; }
                _pkgVerPatch = value;
            }
        }

        private bool _isCoreApp;
        
        public bool IsCoreApp
        {
            get => _isCoreApp;
            set
            {
                if (_isCoreApp != value) { HasUpdates = true; }
                _isCoreApp = value;
            }
        }

        private bool _isStoreApp;
        
        public bool IsStoreApp
        {
            get => _isStoreApp;
            set
            {
                if (_isStoreApp != value) { HasUpdates = true; }
                _isStoreApp = value;
            }
        }

        private int _appStatusId;
        
        public int AppStatusId
        {
            get => _appStatusId;
            set
            {
                if (_appStatusId != value) { HasUpdates = true; }
                _appStatusId = value;
            }
        }

        /// <summary>
        /// Only the id half of each id/text pair is tracked. Setting AppStatusId can set
        /// HasUpdates, but setting the AppStatus text never does, and the same holds for Priority,
        /// PackagingSite, PackageType, Localisation, Language, Complexity and Architecture.
        /// </summary>
        public string AppStatus { get; set; }

        private int? _priorityId;
        
        public int? PriorityId
        {
            get => _priorityId;
            set
            {
                if (_priorityId != value) { HasUpdates = true; }
                _priorityId = value;
            }
        }

        public string Priority { get; set; }

        private int? _packagingSiteId;
        
        public int? PackagingSiteId
        {
            get => _packagingSiteId;
            set
            {
                if (_packagingSiteId != value) { HasUpdates = true; }
                _packagingSiteId = value;
            }
        }

        public string PackagingSite { get; set; }

        private int? _packageTypeId;

        public int? PackageTypeId
        {
            get => _packageTypeId;
            set
            {
                if (_packageTypeId != value) { HasUpdates = true; }
                _packageTypeId = value;
            }
        }

        public string PackageType { get; set; }

        private int? _localisationId;

        public int? LocalisationId
        {
            get => _localisationId;
            set
            {
                if (_localisationId != value) { HasUpdates = true; }
                _localisationId = value;
            }
        }

        public string Localisation { get; set; }

        private int? _languageId;

        public int? LanguageId
        {
            get => _languageId;
            set
            {
                if (_languageId != value) { HasUpdates = true; }
                _languageId = value;
            }
        }

        public string Language { get; set; }

        private int? _complexityId;

        public int? ComplexityId
        {
            get => _complexityId;
            set
            {
                if (_complexityId != value) { HasUpdates = true; }
                _complexityId = value;
            }
        }

        public string Complexity { get; set; }

        private int? _architectureId;

        public int? ArchitectureId
        {
            get => _architectureId;
            set
            {
                if (_architectureId != value) { HasUpdates = true; }
                _architectureId = value;
            }
        }

        public string Architecture { get; set; }

        private string _ownedBy;
        
        public string OwnedBy
        {
            get => _ownedBy;
            set
            {
                if (_ownedBy != value) { HasUpdates = true; }
                _ownedBy = value;
            }
        }
        
        public string OwnedByDisplayName { get; set; }

        private string _packagedBy;

        public string PackagedBy
        {
            get => _packagedBy;
            set
            {
                if (_packagedBy != value) { HasUpdates = true; }
                _packagedBy = value;
            }
        }

        public string PackagedByDisplayName { get; set; }

        /// <summary>
        /// Neither chain dictionary is created in the constructor, so both stay null until
        /// something assigns them.
        /// </summary>
        public Dictionary<int, AppSupersededByChain> SupersededByChain { get; set; }

        public Dictionary<int, AppSupersededByChain> SupersededFromChain { get; set; }

        /// <summary>
        /// Builds the NewApplication from this record, then copies its ImportReference back here so
        /// both objects carry the same reference.
        /// </summary>
        public NewApplication GetNewItem()
        {
            var newApp = new NewApplication(this);
            ImportReference = newApp.ImportReference;
            return newApp;
        }

        public Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; }
        /// <summary>
        /// Creates HistoryToolTips, ExtraInfo and FieldStatus up front so they are non-null on
        /// every new instance.
        /// </summary>
        public ApplicationDetails()
        {
            this.HistoryToolTips = new Dictionary<string, string>();
            this.ExtraInfo = new Dictionary<string, List<DetailExtraInfo>>();
            this.FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
        } 

        /// <summary>
        /// Each trimmed value is written back through its tracked setter, so trimming away
        /// whitespace counts as a change and sets HasUpdates. AceCategory and the other non-listed
        /// strings are left as they are; TrimCommon handles the members it covers.
        /// </summary>
        public void Trim()
        {
            this.CustomerId = this.CustomerId.TrimSafe();
            this.AppName = this.AppName.TrimSafe();
            this.AppVendor = this.AppVendor.TrimSafe();
            this.AppVersion = this.AppVersion.TrimSafe();
            this.AlsoKnownAs = this.AlsoKnownAs.TrimSafe();
            this.AppEdition = this.AppEdition.TrimSafe();
            this.InTuneId = this.InTuneId.TrimSafe();
            this.Email = this.Email.TrimSafe();
            this.Email2 = this.Email2.TrimSafe();
            TrimCommon();
        }

        // This is to clone all values from create back into entity
        public void FillFromNewItem(NewApplication item)
        {
            // Copies only the id, legacy id, customer id, name, vendor and version. Every field
            // except AppId goes through a tracked setter, so any value that differs sets
            // HasUpdates.
            this.AppId = item.AppId;
            this.LegacyId = item.LegacyId;
            this.CustomerId = item.CustomerId;
            this.AppName = item.AppName;
            this.AppVendor = item.AppVendor;
            this.AppVersion = item.AppVersion;
        }

        /// <summary>
        /// Alias over AppId: reads and writes go straight through, with no change tracking.
        /// </summary>
        public int Id
        {
            get => AppId;
            set => AppId = value;
        }

        /// <summary>
        /// StatusMsg, IsSuccess and IsNewCreated are written on failure by RequiredFieldCheck; no
        /// other code here sets them.
        /// </summary>
        public string StatusMsg { get; set; }

        public bool IsSuccess { get; set; }

        public bool IsNewCreated { get; set; }

        public bool IsDuplicate { get; set; }

        public string ImportReference { get; set; }

        public string ItemName { get; set; }

        /// <summary>
        /// Key matching ignores case because the key is lowered first, and a null key throws
        /// NullReferenceException at that call. An unknown key throws ArgumentException. For
        /// "legacyid", a null LegacyId gives an empty string, because Nullable ToString returns ""
        /// when there is no value. The trailing null-coalescing turns any null result into "".
        /// </summary>
        public string GetLookup(string key)
        {
            switch (key.ToLower())
            {
                case "id":
                    return Id.ToString().ToLowerSafe() ?? "";
                case "legacyid":
                    return LegacyId.ToString().ToLowerSafe() ?? "";
                case "intuneid":
                    return InTuneId.ToLowerSafe() ?? "";
                case "customerid":
                    return CustomerId.ToLowerSafe() ?? "";
                case "appname":
                    // Joins vendor, name and version with hyphens. A null part becomes an empty
                    // slot, so with all three empty the text is exactly "--" and is reported as
                    // "". If only some parts are empty, their hyphens stay: for example, a name
                    // with no vendor or version gives a key shaped like "-name-".
                    var app = $"{AppVendor.ToLowerSafe()}-{AppName.ToLowerSafe()}-{AppVersion.ToLowerSafe()}";
                    return app == "--" ? "" : app;
                default:
                    throw new ArgumentException(@"Invalid Key: " + key);
            }
        }

        public void Tidy()
        {
            // The 256 passed here matches the StringLength limit on these four fields. Process and
            // SubProcess get no bound.
            AppName = AppName.TrimSafe(256);
            AppVendor = AppVendor.TrimSafe(256);
            AppVersion = AppVersion.TrimSafe(256);
            CustomerId = CustomerId.TrimSafe(256);
            Process = Process.TrimSafe();
            SubProcess = SubProcess.TrimSafe();
        }

        /// <summary>
        /// Passes whenever AppName is non-empty, so a whitespace-only name passes unless it was
        /// trimmed first. On success the status fields are left untouched. On failure it clears
        /// both success flags and sets the message before returning false.
        /// </summary>
        public bool RequiredFieldCheck()
        {
            if (!string.IsNullOrEmpty(AppName)) return true;
            IsSuccess = false;
            IsNewCreated = false;
            StatusMsg = "AppName is required";
            return false;
        }
        /// <summary>
        /// Same effect as setting Id: a plain write to AppId with no change tracking.
        /// </summary>
        public void SetId(int id)
        {
            this.AppId = id;
        }

        /// <summary>
        /// Replaces FieldStatus with a new dictionary, discarding earlier entries. It then adds one
        /// HasValue entry per public property of the runtime type. That includes inherited members
        /// and computed ones such as SupersededByLabel, HasDeployUnit and FieldStatus itself.
        /// </summary>
        public void SetUpdateAllFields()
        {
            FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
            foreach (var item in this.GetType().GetProperties())
            {                
                FieldStatus.Add(item.Name, FieldDeserializationStatus.HasValue);
            }
        }
    }
}
