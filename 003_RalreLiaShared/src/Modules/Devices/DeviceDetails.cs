/*
 * Holds the editable record of one device: identifiers, hardware, operating system, location,
 * deploy unit scheduling and the outcome flags set while the item is imported or saved. Many
 * fields sit on private backing fields whose setters raise the inherited HasUpdates flag when the
 * new value differs. The deploy unit, display-name and outcome properties are plain
 * auto-properties that never raise it. Trim and Tidy write back through those setters, so any
 * value that trimming changes also marks the record as updated. GetLookup builds match strings
 * from a key name, RequiredFieldCheck gates on HostName, and FieldStatus keeps a per-field state
 * that SetUpdateAllFields can mark for every property at once.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Modules.Devices
{
    /// <summary>
    /// Serialization goes through a custom converter, which the class pairs with the FieldStatus
    /// dictionary declared further down.
    /// </summary>
    [JsonConverter(typeof(JsonFieldStatusConvertor))]
    public class DeviceDetails : CommonDetailsViewProperties, IModuleItemDetails
    {
        /// <summary>
        /// DeviceId is a plain auto-property with no change tracking; the Id property and SetId
        /// both write straight to it.
        /// </summary>
        public int DeviceId { get; set; }
        private int? _legacyId;
        public int? LegacyId
        {
            get => _legacyId;
            // The flag is only ever set, never cleared, and only when the value actually differs.
            // Assigning the same value, or null over null, leaves HasUpdates as it was. Every
            // tracked setter below follows this same pattern.
            set { if (_legacyId != value) { HasUpdates = true; } _legacyId = value; }
        }
        private string? _hostName;
        [StringLength(256, ErrorMessage = "HostName Max Length is 256")]
        public string? HostName
        {
            get => _hostName;
            set { if (_hostName != value) { HasUpdates = true; } _hostName = value; }
        }

        private string? _domain;
        [StringLength(256, ErrorMessage = "Domain Max Length is 256")]
        public string? Domain
        {
            get => _domain;
            set { if (_domain != value) { HasUpdates = true; } _domain = value; }
        }

        private string? _assetTag;
        [StringLength(256, ErrorMessage = "AssetTag Max Length is 256")]
        public string? AssetTag
        {
            get => _assetTag;
            set { if (_assetTag != value) { HasUpdates = true; } _assetTag = value; }
        }
        private string? _adSid;
        [StringLength(256, ErrorMessage = "AdSid Max Length is 256")]
        public string? AdSid
        {
            get => _adSid;
            set { if (_adSid != value) { HasUpdates = true; } _adSid = value; }
        }

        private string? _azObjectId;
        [StringLength(256, ErrorMessage = "AzObjectId Max Length is 256")]
        public string? AzObjectId
        {
            get => _azObjectId;
            set { if (_azObjectId != value) { HasUpdates = true; } _azObjectId = value; }
        }

        private string? _azDeviceId;
        [StringLength(256, ErrorMessage = "AzDeviceId Max Length is 256")]
        public string? AzDeviceId
        {
            get => _azDeviceId;
            set { if (_azDeviceId != value) { HasUpdates = true; } _azDeviceId = value; }
        }
        private string? _inTuneId;
        [StringLength(256, ErrorMessage = "InTuneId Max Length is 256")]
        public string? InTuneId
        {
            get => _inTuneId;
            set { if (_inTuneId != value) { HasUpdates = true; } _inTuneId = value; }
        }
        private string? _smBiosGuid;
        [StringLength(256, ErrorMessage = "SmBiosGuid Max Length is 256")]
        public string? SmBiosGuid
        {
            get => _smBiosGuid;
            set { if (_smBiosGuid != value) { HasUpdates = true; } _smBiosGuid = value; }
        }
        private string? _email;
        [StringLength(256, ErrorMessage = "Email Max Length is 256")]
        public string? Email
        {
            get => _email;
            set { if (_email != value) { HasUpdates = true; } _email = value; }
        }
        private string? _email2;
        [StringLength(256, ErrorMessage = "Email2 Max Length is 256")]
        public string? Email2
        {
            get => _email2;
            set { if (_email2 != value) { HasUpdates = true; } _email2 = value; }
        }

        private DateTime? _migrationDate1;
        public DateTime? MigrationDate1
        {
            get { return _migrationDate1; }
            // Nullable DateTime uses lifted equality, so null against a date counts as a change,
            // while two nulls do not.
            set { if (_migrationDate1 != value) { HasUpdates = true; } _migrationDate1 = value; }
        }
        private DateTime? _migrationDate2;
        public DateTime? MigrationDate2
        {
            get { return _migrationDate2; }
            set { if (_migrationDate2 != value) { HasUpdates = true; } _migrationDate2 = value; }
        }

        private string? _osAceLabel;
        [StringLength(256, ErrorMessage = "OsAceLabel Max Length is 256")]
        public string? OsAceLabel
        {
            get => _osAceLabel;
            set { if (_osAceLabel != value) { HasUpdates = true; } _osAceLabel = value; }
        }

        private DateTime? _osEoLActiveSupportDate;
        public DateTime? OsEoLActiveSupportDate
        {
            get { return _osEoLActiveSupportDate; }
            set { if (_osEoLActiveSupportDate != value) { HasUpdates = true; } _osEoLActiveSupportDate = value; }
        }

        private DateTime? _osEoLSecuritySupportDate;
        public DateTime? OsEoLSecuritySupportDate
        {
            get { return _osEoLSecuritySupportDate; }
            set { if (_osEoLSecuritySupportDate != value) { HasUpdates = true; } _osEoLSecuritySupportDate = value; }
        }

        private bool? _osIsPastEoL;
        public bool? OsIsPastEoL
        {
            get { return _osIsPastEoL; }
            set { if (_osIsPastEoL != value) { HasUpdates = true; } _osIsPastEoL = value; }
        }

        /// <summary>
        /// The lifted comparison yields false when DeployUnitId is null, so a null id, 0, or any
        /// negative id all mean there is no deploy unit.
        /// </summary>
        public bool HasDeployUnit => DeployUnitId > 0;
        /// <summary>
        /// The deploy unit and self-schedule values are untracked, so changing them leaves
        /// HasUpdates untouched.
        /// </summary>
        public int? DeployUnitId { get; set; }
        public string? DeployUnit { get; set; }
        public string? DuShortLocation { get; set; }
        public DateTime? DeployUnitSlotStart { get; set; }
        public DateTime? DeployUnitSlotEnd { get; set; }
        public DateTime? DeployUnitStartDate { get; set; }
        public DateTime? DeployUnitUtcSlotStart { get; set; }
        public DateTime? DeployUnitUtcSlotEnd { get; set; }
        public bool SelfScheduleIsLocked { get; set; }
        public bool AllowExpiredSelfSchedule { get; set; }
        public bool IsSchedulingException { get; set; }
        public string? ExtSelfScheduleLink { get; set; }
        public string? ExtSelfScheduleStatus { get; set; }
        public string? ExtSelfScheduleSlotNote { get; set; }

        private string? _make;
        [StringLength(256, ErrorMessage = "Make Max Length is 256")]
        public string? Make
        {
            get => _make;
            set { if (_make != value) { HasUpdates = true; } _make = value; }
        }
        private string? _model;
        [StringLength(256, ErrorMessage = "Model Max Length is 256")]
        public string? Model
        {
            get => _model;
            set { if (_model != value) { HasUpdates = true; } _model = value; }
        }
        private string? _processor;
        [StringLength(256, ErrorMessage = "Processor Max Length is 256")]
        public string? Processor
        {
            get => _processor;
            set { if (_processor != value) { HasUpdates = true; } _processor = value; }
        }


        private string? _memory;
        [StringLength(256, ErrorMessage = "Memory Max Length is 256")]
        public string? Memory
        {
            get => _memory;
            set { if (_memory != value) { HasUpdates = true; } _memory = value; }
        }

        private string? _deviceArchitecture;
        [StringLength(256, ErrorMessage = "DeviceArchitecture Max Length is 256")]
        public string? DeviceArchitecture
        {
            get => _deviceArchitecture;
            set { if (_deviceArchitecture != value) { HasUpdates = true; } _deviceArchitecture = value; }
        }
        private string? _operatingSystem;
        [StringLength(256, ErrorMessage = "OperatingSystem Max Length is 256")]
        public string? OperatingSystem
        {
            get => _operatingSystem;
            set { if (_operatingSystem != value) { HasUpdates = true; } _operatingSystem = value; }
        }
        private string? _servicePack;
        [StringLength(50, ErrorMessage = "ServicePack Max Length is 50")]
        public string? ServicePack
        {
            get => _servicePack;
            set { if (_servicePack != value) { HasUpdates = true; } _servicePack = value; }
        }
        private string? _buildVersion;
        [StringLength(256, ErrorMessage = "BuildVersion Max Length is 256")]
        public string? BuildVersion
        {
            get => _buildVersion;
            set { if (_buildVersion != value) { HasUpdates = true; } _buildVersion = value; }
        }
        private string? _deskNumber;
        [StringLength(256, ErrorMessage = "DeskNumber Max Length is 256")]
        public string? DeskNumber
        {
            get => _deskNumber;
            set { if (_deskNumber != value) { HasUpdates = true; } _deskNumber = value; }
        }
        private string? _floorNumber;
        [StringLength(256, ErrorMessage = "FloorNumber Max Length is 256")]
        public string? FloorNumber
        {
            get => _floorNumber;
            set { if (_floorNumber != value) { HasUpdates = true; } _floorNumber = value; }
        }

        private string? _ipAddress;
        [StringLength(100, ErrorMessage = "IpAddress Max Length is 100")]
        public string? IpAddress
        {
            get => _ipAddress;
            set { if (_ipAddress != value) { HasUpdates = true; } _ipAddress = value; }
        }

        private string? _macAddress;
        [StringLength(256, ErrorMessage = "MacAddress Max Length is 256")]
        public string? MacAddress
        {
            get => _macAddress;
            set { if (_macAddress != value) { HasUpdates = true; } _macAddress = value; }
        }
        private string? _serialNumber;
        [StringLength(256, ErrorMessage = "SerialNumber Max Length is 256")]
        public string? SerialNumber
        {
            get => _serialNumber;
            set { if (_serialNumber != value) { HasUpdates = true; } _serialNumber = value; }
        }

        private int? _deviceTypeId;
        public int? DeviceTypeId
        {
            get => _deviceTypeId;
            set { if (_deviceTypeId != value) { HasUpdates = true; } _deviceTypeId = value; }
        }
        /// <summary>
        /// DeviceType, MigrationType, Priority and Status are untracked text companions to their
        /// tracked id properties. Setting only the text does not flag an update.
        /// </summary>
        public string? DeviceType { get; set; }
        private int? _migrationTypeId;
        public int? MigrationTypeId
        {
            get => _migrationTypeId;
            set { if (_migrationTypeId != value) { HasUpdates = true; } _migrationTypeId = value; }
        }
        public string? MigrationType { get; set; }
        private int? _priorityId;
        public int? PriorityId
        {
            get => _priorityId;
            set { if (_priorityId != value) { HasUpdates = true; } _priorityId = value; }
        }
        public string? Priority { get; set; }
        private int? _statusId;
        public int? StatusId
        {
            get => _statusId;
            set { if (_statusId != value) { HasUpdates = true; } _statusId = value; }
        }
        public string? Status { get; set; }
        private int? _locationId;
        public int? LocationId
        {
            get => _locationId;
            set { if (_locationId != value) { HasUpdates = true; } _locationId = value; }
        }
        /// <summary>
        /// LocationId has no untracked name companion; ItemName is an untracked auto-property.
        /// </summary>
        public string? ItemName { get; set; }

        /// <summary>
        /// Builds the NewDevice first and then copies its ImportReference back onto this item, so
        /// both objects carry the same reference. Reading the reference before the NewDevice
        /// constructor runs would miss any value that constructor assigns.
        /// </summary>
        public NewDevice GetNewItem()
        {
            var newDevice = new NewDevice(this);
            ImportReference = newDevice.ImportReference;
            return newDevice;
        }
        public Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; }

        /// <summary>
        /// FieldStatus starts as an empty dictionary, so it is never null after construction.
        /// </summary>
        public DeviceDetails()
        {
            FieldStatus = new();
        }

        /// <summary>
        /// Each TrimSafe limit matches the StringLength attribute on the same property: 256 for
        /// most fields, 50 for ServicePack and 100 for IpAddress. The call then finishes with
        /// TrimCommon for the inherited fields.
        /// </summary>
        public void Trim()
        {
            HostName = HostName.TrimSafe(256);
            // Domain is the only field here that gets ToUpperSafe applied after trimming.
            Domain = Domain.TrimSafe(256).ToUpperSafe();
            AssetTag = AssetTag.TrimSafe(256);
            AdSid = AdSid.TrimSafe(256); 
            AzObjectId = AzObjectId.TrimSafe(256);
            AzDeviceId = AzDeviceId.TrimSafe(256);
            InTuneId = InTuneId.TrimSafe(256);
            SmBiosGuid = SmBiosGuid.TrimSafe(256); 
            Email = Email.TrimSafe(256);
            Email2 = Email2.TrimSafe(256);
            Make = Make.TrimSafe(256);
            Model = Model.TrimSafe(256);
            Processor = Processor.TrimSafe(256);
            Memory = Memory.TrimSafe(256);
            DeviceArchitecture = DeviceArchitecture.TrimSafe(256);
            OperatingSystem = OperatingSystem.TrimSafe(256);
            ServicePack = ServicePack.TrimSafe(50);
            BuildVersion = BuildVersion.TrimSafe(256);
            DeskNumber = DeskNumber.TrimSafe(256);
            FloorNumber = FloorNumber.TrimSafe(256);
            IpAddress = IpAddress.TrimSafe(100);
            MacAddress = MacAddress.TrimSafe(256);
            SerialNumber = SerialNumber.TrimSafe(256);
            TrimCommon();
        }


        #region IModuleBase

        /// <summary>
        /// Id is just another name for DeviceId, so reading or writing either one changes the same
        /// value.
        /// </summary>
        public int Id
        {
            get => DeviceId;
            set { DeviceId = value; }
        }
        public string? StatusMsg { get; set; }
        public bool IsSuccess { get; set; }
        public bool IsNewCreated { get; set; }
        public bool IsDuplicate { get; set; }
        public string? ImportReference { get; set; }

        /// <summary>
        /// The key is matched case-insensitively, because ToLower runs before the switch; for
        /// example "HostName" and "hostname" pick the same case. Any key not listed falls through
        /// to the ArgumentException below.
        /// </summary>
        public string GetLookup(string key)
        {
            switch (key.ToLower())
            {
                case "legacyid":
                    // When LegacyId has no value, the nullable ToString gives an empty string, so
                    // a missing id returns "" rather than throwing.
                    return LegacyId.ToString().ToLowerSafe() ?? "";
                case "hostname":
                    return HostName.ToLowerSafe() ?? "";
                case "id":
                    return Id.ToString().ToLowerSafe() ?? "";
                case "adsid":
                    return AdSid.ToLowerSafe() ?? "";
                case "azobjectid":
                    return AzObjectId.ToLowerSafe() ?? "";
                case "azdeviceid":
                    return AzDeviceId.ToLowerSafe() ?? "";
                case "intuneid":
                    return InTuneId.ToLowerSafe() ?? "";
                case "smbiosguid":
                    return SmBiosGuid.ToLowerSafe() ?? "";
                case "hostnameanddomain":
                    // String concatenation treats null parts as empty. HostName "pc01" with Domain
                    // "corp" gives "pc01-corp", while a missing domain gives "pc01-".
                    string value = HostName.ToLowerSafe() + "-" + Domain.ToLowerSafe();
                    // When both parts are empty, only the separator "-" is left, and that is
                    // turned into "" so the result doesn't look like a real match.
                    return value != "-" ? value : "";
            }

            // Unknown keys fail loudly here instead of returning an empty match string.
            throw new ArgumentException("Invalid Key: " + key);
        }

        /// <summary>
        /// Trims a smaller set of fields than Trim does, and does not uppercase Domain. It also
        /// trims the inherited Description, Process and SubProcess, using TrimSafe without a length
        /// argument. Like Trim, it assigns through the tracked setters.
        /// </summary>
        public void Tidy()
        {
            HostName = HostName.TrimSafe(256);
            Domain = Domain.TrimSafe(256);
            OperatingSystem = OperatingSystem.TrimSafe(256);
            Description = Description.TrimSafe();
            AdSid = AdSid.TrimSafe(256);
            AzObjectId = AzObjectId.TrimSafe(256);
            AzDeviceId = AzDeviceId.TrimSafe(256);
            InTuneId = InTuneId.TrimSafe(256);
            SmBiosGuid = SmBiosGuid.TrimSafe(256);
            Process = Process.TrimSafe();
            SubProcess = SubProcess.TrimSafe();
        }

        public bool RequiredFieldCheck()
        {
            // string.IsNullOrEmpty rejects only null and "", so a HostName made up of spaces still
            // passes this check.
            if (!string.IsNullOrEmpty(HostName) ) return true;
            // On failure, the outcome fields record the reason, so a caller can report the item
            // without throwing. The method never changes these fields on success.
            IsSuccess = false;
            IsNewCreated = false;
            StatusMsg = "Hostname is required";
            return false;
        }

        public void SetId(int id)
        {
            DeviceId = id;
        }

        /// <summary>
        /// Replaces the dictionary instead of clearing it, so any earlier per-field states are
        /// dropped before every property is marked.
        /// </summary>
        public void SetUpdateAllFields()
        {
            FieldStatus = new();
            // Reflection returns the public properties, including inherited ones, so FieldStatus
            // gets an entry keyed by each name. That includes non-data members such as FieldStatus
            // and HasDeployUnit.
            foreach (var prop in GetType().GetProperties())
            {
                FieldStatus.Add(prop.Name, FieldDeserializationStatus.HasValue);
            }
        }
        #endregion //IModuleBase
    }
}
