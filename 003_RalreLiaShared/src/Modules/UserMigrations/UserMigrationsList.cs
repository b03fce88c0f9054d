using System;
using System.Runtime.Serialization;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Common;

namespace RalreLia.Shared.Modules.UserMigrations;

/// <summary>
/// Compact grid row. The short DataMember names keep payloads small, and renaming one breaks
/// clients that read it. EmitDefaultValue = false drops zero counts, null values and false flags,
/// so readers must treat a missing key as the default.
/// </summary>
[DataContract]
public class UserMigrationsList : CommonGridViewProperties, IModuleBase, IHasItemName, ILinkCounts, IDeployUnitSlotInfo
{
    /// <summary>
    /// A zero count is left off the wire, so a row with no links carries none of these keys.
    /// </summary>
    [DataMember(Name = "ca", EmitDefaultValue = false)]
    public int AppCount { get; set; }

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
    /// "id" here is MigrationId. The inherited Id travels as "iid", so the two never clash.
    /// </summary>
    [DataMember(Name = "id", EmitDefaultValue = false)]
    public int MigrationId { get; set; }

    [DataMember(Name = "a", EmitDefaultValue = false)]
    public string FirstName { get; set; }

    [DataMember(Name = "b", EmitDefaultValue = false)]
    public string LastName { get; set; }

    [DataMember(Name = "c", EmitDefaultValue = false)]
    public string SamAccount { get; set; }

    [DataMember(Name = "d", EmitDefaultValue = false)]
    public string Domain { get; set; }

    [DataMember(Name = "d1", EmitDefaultValue = false)]
    public string UserPrincipalName { get; set; }

    [DataMember(Name = "d2", EmitDefaultValue = false)]
    public string EmployeeId { get; set; }

    [DataMember(Name = "e1", EmitDefaultValue = false)]
    public string Email { get; set; }

    [DataMember(Name = "e2", EmitDefaultValue = false)]
    public string Email2 { get; set; }

    [DataMember(Name = "f", EmitDefaultValue = false)]
    public string AdSid { get; set; }

    [DataMember(Name = "g", EmitDefaultValue = false)]
    public string AzObjectId { get; set; }

    [DataMember(Name = "h", EmitDefaultValue = false)]
    public string MigrationType { get; set; }

    [DataMember(Name = "p", EmitDefaultValue = false)]
    public string Priority { get; set; }

    [DataMember(Name = "s", EmitDefaultValue = false)]
    public string Status { get; set; }

    /// <summary>
    /// Only null is dropped for DeployUnitId, so a value of 0 would still be sent.
    /// </summary>
    [DataMember(Name = "du1", EmitDefaultValue = false)]
    public int? DeployUnitId { get; set; }

    [DataMember(Name = "du2", EmitDefaultValue = false)]
    public string DeployUnit { get; set; }

    [DataMember(Name = "du3", EmitDefaultValue = false)]
    public string DuShortLocation { get; set; }

    /// <summary>
    /// The local slot times (du4, du5) and the UTC slot times (du13, du14) are separate members.
    /// Nothing in this class derives one pair from the other.
    /// </summary>
    [DataMember(Name = "du4", EmitDefaultValue = false)]
    public DateTime? DeployUnitSlotStart { get; set; }

    [DataMember(Name = "du5", EmitDefaultValue = false)]
    public DateTime? DeployUnitSlotEnd { get; set; }

    /// <summary>
    /// These three flags are left off the wire when false, so a missing key means false.
    /// </summary>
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

    [DataMember(Name = "du11", EmitDefaultValue = false)]
    public DateTime? DeployUnitStartDate { get; set; }

    [DataMember(Name = "du12", EmitDefaultValue = false)]
    public string ExtSelfScheduleSlotNote { get; set; }

    [DataMember(Name = "du13", EmitDefaultValue = false)]
    public DateTime? DeployUnitUtcSlotStart { get; set; }

    [DataMember(Name = "du14", EmitDefaultValue = false)]
    public DateTime? DeployUnitUtcSlotEnd { get; set; }

    [DataMember(Name = "i", EmitDefaultValue = false)]
    public DateTime? MigrationDate1 { get; set; }

    [DataMember(Name = "j", EmitDefaultValue = false)]
    public DateTime? MigrationDate2 { get; set; }

    /// <summary>
    /// First and last name; not part of the payload, and the setter ignores its input.
    /// </summary>
    public string ItemName
    {
        // Interpolation turns a null name into "", and Trim removes the spare space. FirstName
        // "Ann" with no LastName gives "Ann".
        get => $"{FirstName} {LastName}".Trim();
        set { }
    }
}
