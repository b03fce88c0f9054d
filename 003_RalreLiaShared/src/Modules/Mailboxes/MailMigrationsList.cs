/*
 * Carries one row of a mailbox migration grid, serialized through DataContract under short member
 * names. Besides its own fields it holds link counts and deploy-unit slot details. Members marked
 * EmitDefaultValue = false are left out of the output when they hold 0, null or false, so a reader
 * falls back to the default. The id, the three names, type, priority, status and both migration
 * dates are always written, even when null.
 */
using System;
using System.Runtime.Serialization;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;

namespace RalreLia.Shared.Modules.Mailboxes;

/// <summary>
/// With [DataContract], only members marked [DataMember] are serialized, so a new property needs
/// that attribute to be sent at all.
/// </summary>
[DataContract]
public class MailMigrationsList : Project.Common.CommonGridViewProperties, IModuleBase, IModuleLockArchiveDelete, IId, ILinkCounts, IDeployUnitSlotInfo
{

    #region Properties

    /// <summary>
    /// A count of 0 is not written, so a reader that finds the member absent keeps the default 0.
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
    /// Written even when 0, because EmitDefaultValue keeps its default of true here.
    /// </summary>
    [DataMember(Name = "id")]
    public int MailId { get; set; }

    [DataMember(Name = "a")]
    public string? MailName1 { get; set; }

    [DataMember(Name = "b")]
    public string? MailName2 { get; set; }

    [DataMember(Name = "c")]
    public string? MailName3 { get; set; }

    [DataMember(Name = "e1", EmitDefaultValue = false)]
    public string? Email { get; set; }

    [DataMember(Name = "e2", EmitDefaultValue = false)]
    public string? Email2 { get; set; }

    [DataMember(Name = "d")]
    public string? MigrationType { get; set; }

    [DataMember(Name = "e")]
    public string? Priority { get; set; }

    [DataMember(Name = "f")]
    public string? Status { get; set; }

    /// <summary>
    /// The deploy-unit members are left out when null, or when the flags below are false.
    /// </summary>
    [DataMember(Name = "du1", EmitDefaultValue = false)]
    public int? DeployUnitId { get; set; }
    [DataMember(Name = "du2", EmitDefaultValue = false)]
    public string? DeployUnit { get; set; }
    [DataMember(Name = "du3", EmitDefaultValue = false)]
    public string? DuShortLocation { get; set; }
    /// <summary>
    /// Local slot times and their UTC forms (du13, du14) travel as separate members, so both must
    /// be filled.
    /// </summary>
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
    public string? ExtSelfScheduleLink { get; set; }
    [DataMember(Name = "du10", EmitDefaultValue = false)]
    public string? ExtSelfScheduleStatus { get; set; }
    /// <summary>
    /// du12 sits before du11 here, but each member is matched by its Name, not by its position in
    /// the class.
    /// </summary>
    [DataMember(Name = "du12", EmitDefaultValue = false)]
    public string? ExtSelfScheduleSlotNote { get; set; }
    [DataMember(Name = "du11", EmitDefaultValue = false)]
    public DateTime? DeployUnitStartDate { get; set; }
    [DataMember(Name = "du13", EmitDefaultValue = false)]
    public DateTime? DeployUnitUtcSlotStart { get; set; }
    [DataMember(Name = "du14", EmitDefaultValue = false)]
    public DateTime? DeployUnitUtcSlotEnd { get; set; }

    /// <summary>
    /// Both migration dates go out as explicit nulls when unset.
    /// </summary>
    [DataMember(Name = "i")]
    public DateTime? MigrationDate1 { get; set; }

    [DataMember(Name = "j")]
    public DateTime? MigrationDate2 { get; set; }


    #endregion

}
