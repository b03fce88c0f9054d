/*
 * Defines two device shapes. DeviceMigrationsList is a grid row serialized under short DataMember
 * names, carrying link counts, deployment-unit slot data and hardware and OS fields. NewDevice is
 * the item used when creating or importing a device. A NewDevice can be built from a DeviceDetails
 * record with a fresh import reference, normalised with Tidy, checked for a host name, matched
 * through GetLookup keys and given its stored id with SetId. Its Id is read-only and follows
 * DeviceId, which stays 0 until SetId runs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Common;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Devices;

/// <summary>
/// Because of DataContract, serializers that honour it use the short Name values as wire keys.
/// Renaming a C# property does not change the output, but changing a Name changes the key every
/// reader sees.
/// </summary>
[DataContract]
public class DeviceMigrationsList : CommonGridViewProperties, IModuleBase, IModuleLockArchiveDelete, IId, ILinkCounts, IDeployUnitSlotInfo
{
    // Counts
    [DataMember(Name = "ca", EmitDefaultValue = false)]
    public int AppCount { get; set; }

    /// <summary>
    /// With EmitDefaultValue false, a count of zero is left out of the output, so a reader must
    /// treat a missing key as 0. The same holds for null or false values of the du fields and of
    /// the two emails.
    /// </summary>
    [DataMember(Name = "cu", EmitDefaultValue = false)]
    public int UserCount { get; set; }

    [DataMember(Name = "cd", EmitDefaultValue = false)]
    public int DeviceCount { get; set; }

    [DataMember(Name = "cm", EmitDefaultValue = false)]
    public int MailboxCount { get; set; }

    [DataMember(Name = "cb", EmitDefaultValue = false)]
    public int BespokeCount { get; set; }

    [DataMember(Name = "tc", EmitDefaultValue = false)]
    public int TaskCount { get; set; }

    [DataMember(Name = "dc", EmitDefaultValue = false)]
    public int DefectCount { get; set; }

    /// <summary>
    /// Members without EmitDefaultValue, such as this id and the lettered fields, are always
    /// written, null values included.
    /// </summary>
    [DataMember(Name = "id")]
    public int DeviceId { get; set; }

    [DataMember(Name = "a")]
    public string HostName { get; set; }

    [DataMember(Name = "b")]
    public string Domain { get; set; }

    [DataMember(Name = "c")]
    public string AssetTag { get; set; }

    [DataMember(Name = "e1", EmitDefaultValue = false)]
    public string Email { get; set; }

    [DataMember(Name = "e2", EmitDefaultValue = false)]
    public string Email2 { get; set; }

    [DataMember(Name = "d")]
    public string AdSid { get; set; }

    [DataMember(Name = "d1")]
    public string AzObjectId { get; set; }

    [DataMember(Name = "d2")]
    public string InTuneId { get; set; }

    [DataMember(Name = "d3")]
    public string AzDeviceId { get; set; }

    [DataMember(Name = "e")]
    public string SmBiosGuid { get; set; }

    /// <summary>
    /// The du1 to du14 keys carry the device's deployment-unit assignment and slot. The Name values
    /// are not in property order (du12 is declared before du11), so the key, not the position,
    /// identifies each field.
    /// </summary>
    [DataMember(Name = "du1", EmitDefaultValue = false)]
    public int? DeployUnitId { get; set; }

    [DataMember(Name = "du2", EmitDefaultValue = false)]
    public string DeployUnit { get; set; }

    [DataMember(Name = "du3", EmitDefaultValue = false)]
    public string DuShortLocation { get; set; }

    [DataMember(Name = "du4", EmitDefaultValue = false)]
    public DateTime? DeployUnitSlotStart { get; set; }

    [DataMember(Name = "du5", EmitDefaultValue = false)]
    public DateTime? DeployUnitSlotEnd { get; set; }

    [DataMember(Name = "du6", EmitDefaultValue = false)]
    public bool SelfScheduleIsLocked { get; set; }

    [DataMember(Name = "du7", EmitDefaultValue = false)]
    public bool AllowExpiredSelfSchedule { get; set; }

    [DataMember(Name = "du8", EmitDefaultValue = false)]
    public bool IsSchedulingException { get; set; }

    [DataMember(Name = "du9", EmitDefaultValue = false)]
    public string ExtSelfScheduleLink { get; set; }

    [DataMember(Name = "du10", EmitDefaultValue = false)]
    public string ExtSelfScheduleStatus { get; set; }

    [DataMember(Name = "du12", EmitDefaultValue = false)]
    public string ExtSelfScheduleSlotNote { get; set; }

    [DataMember(Name = "du11", EmitDefaultValue = false)]
    public DateTime? DeployUnitStartDate { get; set; }

    [DataMember(Name = "du13", EmitDefaultValue = false)]
    public DateTime? DeployUnitUtcSlotStart { get; set; }

    [DataMember(Name = "du14", EmitDefaultValue = false)]
    public DateTime? DeployUnitUtcSlotEnd { get; set; }

    [DataMember(Name = "h")]
    public DateTime? MigrationDate1 { get; set; }

    [DataMember(Name = "i")]
    public DateTime? MigrationDate2 { get; set; }

    [DataMember(Name = "ea")]
    public string OsAceLabel { get; set; }

    [DataMember(Name = "eb")]
    public DateTime? OsEoLActiveSupportDate { get; set; }

    [DataMember(Name = "ec")]
    public DateTime? OsEoLSecuritySupportDate { get; set; }

    /// <summary>
    /// Nullable, so the row can carry an unset state distinct from a known false.
    /// </summary>
    [DataMember(Name = "ed")]
    public bool? OsIsPastEoL { get; set; }

    [DataMember(Name = "j")]
    public string DeviceType { get; set; }

    [DataMember(Name = "k")]
    public string Make { get; set; }

    [DataMember(Name = "l")]
    public string Model { get; set; }

    [DataMember(Name = "m")]
    public string Processor { get; set; }

    [DataMember(Name = "n")]
    public string Memory { get; set; }

    [DataMember(Name = "o")]
    public string DeviceArchitecture { get; set; }

    [DataMember(Name = "p")]
    public string OperatingSystem { get; set; }

    [DataMember(Name = "q")]
    public string ServicePack { get; set; }

    [DataMember(Name = "r")]
    public string BuildVersion { get; set; }

    [DataMember(Name = "t")]
    public string DeskNumber { get; set; }

    [DataMember(Name = "u")]
    public string FloorNumber { get; set; }

    [DataMember(Name = "v")]
    public string IpAddress { get; set; }

    [DataMember(Name = "w")]
    public string MacAddress { get; set; }

    [DataMember(Name = "x")]
    public string SerialNumber { get; set; }

    [DataMember(Name = "y")]
    public string MigrationType { get; set; }

    [DataMember(Name = "z")]
    public string Priority { get; set; }

    [DataMember(Name = "aa")]
    public string Status { get; set; }
}

/// <summary>
/// Item used to create or import a device. The StringLength limits of 256 match the TrimSafe(256)
/// calls in Tidy, while Description, Process and SubProcess carry no limit.
/// </summary>
public class NewDevice : INewModuleItem, IImportModuleDetails
{
    public int DeviceId { get; set; }
    public int? LegacyId { get; set; }

    [StringLength(256, ErrorMessage = "Hostname Max Length is 256")]
    public string HostName { get; set; }

    [StringLength(256, ErrorMessage = "Domain Max Length is 256")]
    public string Domain { get; set; }

    [StringLength(256, ErrorMessage = "OperatingSystem Max Length is 256")]
    public string OperatingSystem { get; set; }

    [StringLength(256, ErrorMessage = "AdSid Max Length is 256")]
    public string AdSid { get; set; }

    [StringLength(256, ErrorMessage = "AzObjectId Max Length is 256")]
    public string AzObjectId { get; set; }

    [StringLength(256, ErrorMessage = "AzDeviceId Max Length is 256")]
    public string AzDeviceId { get; set; }

    [StringLength(256, ErrorMessage = "InTuneId Max Length is 256")]
    public string InTuneId { get; set; }

    [StringLength(256, ErrorMessage = "SmBiosGuid Max Length is 256")]
    public string SmBiosGuid { get; set; }

    [StringLength(256, ErrorMessage = "AssetTag Max Length is 256")]
    public string AssetTag { get; set; }

    public string Description { get; set; }
    public string Process { get; set; }
    public string SubProcess { get; set; }

    public object Properties { get; set; }

    [JsonIgnore] public static readonly System.Collections.Generic.List<string> NewItemWindowFields = new() { "HostName", "OperatingSystem", "Description" };

    /// <summary>
    /// Returns the device's value for the named key, lowered before matching. Unknown keys throw
    /// ArgumentException, and a null key fails at ToLower.
    /// </summary>
    public string GetLookup(string key)
    {
        switch (key.ToLower())
        {
            case "id":
                return Id.ToString().ToLowerSafe() ?? "";
            case "legacyid":
                return LegacyId.ToString().ToLowerSafe() ?? "";
            case "hostname":
                return HostName.ToLowerSafe() ?? "";
            // Joins both parts with "-". If both lowered parts are null or empty, the
            // concatenation is just "-" and "" is returned. A host with no domain still keeps the
            // separator: HostName "PC01" with a null Domain gives the lowered host followed by
            // "-".
            case "hostnameanddomain":
                var retVal = HostName.ToLowerSafe() + "-" + Domain.ToLowerSafe();
                return retVal == "-" ? "" : retVal;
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
            case "assettag":
                return AssetTag.ToLowerSafe() ?? "";
            default:
                throw new ArgumentException("Invalid Key: " + key);
        }
    }

    /// <summary>
    /// Applies the 256 limit only to the fields that declare it; Description, Process and
    /// SubProcess are trimmed without a limit.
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
        AssetTag = AssetTag.TrimSafe(256);
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }

    /// <summary>
    /// Passes when HostName is neither null nor empty, whitespace included. On failure it clears
    /// IsSuccess and IsNewCreated and sets StatusMsg, leaving IsDuplicate unchanged.
    /// </summary>
    public bool RequiredFieldCheck()
    {
        if (!string.IsNullOrEmpty(HostName)) return true;
        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = "Hostname is required";
        return false;
    }

    public void SetId(int id)
    {
        DeviceId = id;
    }

    #region INewModuleItem

    /// <summary>
    /// Read-only view of DeviceId, so SetId is the only way this class changes it.
    /// </summary>
    public int Id => DeviceId;
    public string StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string ImportReference { get; set; }

    /// <summary>
    /// Leaves every flag false and ImportReference null, unlike the DeviceDetails constructor.
    /// </summary>
    public NewDevice()
    {
    }

    public NewDevice(string hostName)
    {
        HostName = hostName;
    }

    /// <summary>
    /// Copies the identity and descriptive fields from a DeviceDetails record but not its id, so
    /// DeviceId stays 0 until SetId. IsSuccess and IsNewCreated start true, and RequiredFieldCheck
    /// can clear them.
    /// </summary>
    public NewDevice(DeviceDetails item)
    {
        IsSuccess = true;
        IsNewCreated = true;
        LegacyId = item.LegacyId;
        HostName = item.HostName;
        Domain = item.Domain;
        OperatingSystem = item.OperatingSystem;
        AdSid = item.AdSid;
        AzObjectId = item.AzObjectId;
        AzDeviceId = item.AzDeviceId;
        InTuneId = item.InTuneId;
        SmBiosGuid = item.SmBiosGuid;
        AssetTag = item.AssetTag;
        Description = item.Description;
        Process = item.Process;
        SubProcess = item.SubProcess;
        // A new GUID is generated on every construction, so two NewDevice objects built from the
        // same details get different ImportReference values.
        ImportReference = Guid.NewGuid().ToString();
    }

    #endregion
}
