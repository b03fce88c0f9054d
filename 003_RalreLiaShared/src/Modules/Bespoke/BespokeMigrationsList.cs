using System;
using System.Runtime.Serialization;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Interfaces;
using System.Text.Json.Serialization;

namespace RalreLia.Shared.Modules.Bespoke;

/// <summary>
/// Just the basic minimal details for the list (not all details required)
/// </summary>
[DataContract]
public class BespokeMigrationsList : CommonGridViewProperties, IModuleBase, IHasItemName, ILinkCounts, IDeployUnitSlotInfo
{
    /// <summary>
    /// Application Mapped Count
    /// </summary>
    [DataMember(Name = "ca", EmitDefaultValue = false)]
    public int AppCount { get; set; }
    
    /// <summary>
    /// User Mapped Count
    /// </summary>
    [DataMember(Name = "cu", EmitDefaultValue = false)]
    public int UserCount { get; set; }

    /// <summary>
    /// Devices Mapped Count
    /// </summary>
    [DataMember(Name = "cd", EmitDefaultValue = false)]
    public int DeviceCount { get; set; }

    /// <summary>
    /// Mailboxes Mapped Count
    /// </summary>
    [DataMember(Name = "cm", EmitDefaultValue = false)]
    public int MailboxCount { get; set; }

    /// <summary>
    /// Bespoke Types Mapped Count
    /// </summary>
    [DataMember(Name = "cb", EmitDefaultValue = false)]
    public int BespokeCount { get; set; }

    /// <summary>
    /// Tasks Mapped Count
    /// </summary>
    [DataMember(Name = "tc", EmitDefaultValue = false)]
    public int TaskCount { get; set; }
    
    /// <summary>
    /// Defect Mapped Count
    /// </summary>
    [DataMember(Name = "dc", EmitDefaultValue = false)]
    public int DefectCount { get; set; }
    
    /// <summary>
    /// Bespoke ID
    /// </summary>
    [DataMember(Name = "id")] 
    public int BespokeId { get; set; }
    
    /// <summary>
    /// Bespoke Name 1
    /// </summary>
    [DataMember(Name = "a", EmitDefaultValue = false)] 
    public string? BespokeName1 { get; set; }

    /// <summary>
    /// Bespoke Name 2
    /// </summary>
    [DataMember(Name = "b", EmitDefaultValue = false)] 
    public string? BespokeName2 { get; set; }
    
    /// <summary>
    /// Bespoke Name 3
    /// </summary>
    [DataMember(Name = "c", EmitDefaultValue = false)] 
    public string? BespokeName3 { get; set; }

    /// <summary>
    /// Email Primary
    /// </summary>
    [DataMember(Name = "e1", EmitDefaultValue = false)] 
    public string? Email { get; set; }

    /// <summary>
    /// Email Secondary
    /// </summary>
    [DataMember(Name = "e2", EmitDefaultValue = false)] 
    public string? Email2 { get; set; }
    
    /// <summary>
    /// Migration Type
    /// </summary>
    [DataMember(Name = "d", EmitDefaultValue = false)] 
    public string? MigrationType { get; set; }
    
    /// <summary>
    /// Migration Priority
    /// </summary>
    [DataMember(Name = "e", EmitDefaultValue = false)] 
    public string? Priority { get; set; }
    
    /// <summary>
    /// Migration Status
    /// </summary>
    [DataMember(Name = "f", EmitDefaultValue = false)] 
    public string? Status { get; set; }

    /// <summary>
    /// Deploy Unit ID
    /// </summary>
    [DataMember(Name = "du1", EmitDefaultValue = false)]
    public int? DeployUnitId { get; set; }
    
    /// <summary>
    /// Deploy Unit Name
    /// </summary>
    [DataMember(Name = "du2", EmitDefaultValue = false)]
    public string? DeployUnit { get; set; }

    /// <summary>
    /// Deploy unit location  short code
    /// </summary>
    [DataMember(Name = "du3", EmitDefaultValue = false)]
    public string? DuShortLocation { get; set; }

    /// <summary>
    /// Slot start of the deploy unit
    /// </summary>
    [DataMember(Name = "du4", EmitDefaultValue = false)]
    public DateTime? DeployUnitSlotStart { get; set; }

    /// <summary>
    /// End of the slot in the deploy unit
    /// </summary>
    [DataMember(Name = "du5", EmitDefaultValue = false)]
    public DateTime? DeployUnitSlotEnd { get; set; }
    
    /// <summary>
    /// Is the Slot Locked from self assignments
    /// </summary>
    [DataMember(Name = "du6", EmitDefaultValue = false)]
    public bool SelfScheduleIsLocked { get; set; }

    /// <summary>
    /// Does the deploy slot allow a expired self assignment
    /// </summary>
    [DataMember(Name = "du7", EmitDefaultValue = false)]
    public bool AllowExpiredSelfSchedule { get; set; }
    
    /// <summary>
    /// This is a closed or off slot, a generic unit slot may be available
    /// </summary>
    [DataMember(Name = "du8", EmitDefaultValue = false)]
    public bool IsSchedulingException { get; set; }
    /// <summary>
    /// If this has been scheduled for self-service use this link
    /// </summary>
    [DataMember(Name = "du9", EmitDefaultValue = false)]
    public string? ExtSelfScheduleLink { get; set; }

    /// <summary>
    /// The status of the self schedule
    /// </summary>
    [DataMember(Name = "du10", EmitDefaultValue = false)]
    public string? ExtSelfScheduleStatus { get; set; }

    /// <summary>
    /// Possible attached Slot note
    /// </summary>
    [DataMember(Name = "du12", EmitDefaultValue = false)]
    public string? ExtSelfScheduleSlotNote { get; set; }

    /// <summary>
    /// Date of the week of the deploy unit
    /// </summary>
    [DataMember(Name = "du11", EmitDefaultValue = false)]
    public DateTime? DeployUnitStartDate { get; set; }
    /// <summary>
    /// Start of the slot in UTC
    /// </summary>
    [DataMember(Name = "du13", EmitDefaultValue = false)]
    public DateTime? DeployUnitUtcSlotStart { get; set; }
    
    /// <summary>
    /// End of the slot in UTC
    /// </summary>
    [DataMember(Name = "du14", EmitDefaultValue = false)]
    public DateTime? DeployUnitUtcSlotEnd { get; set; }
    
    /// <summary>
    /// Primary Migration Date
    /// </summary>
    [DataMember(Name = "i", EmitDefaultValue = false)] 
    public DateTime? MigrationDate1 { get; set; }
    
    /// <summary>
    /// Second Migration Date
    /// </summary>
    [DataMember(Name = "j", EmitDefaultValue = false)] 
    public DateTime? MigrationDate2 { get; set; }

    /// <summary>
    /// item name
    /// </summary>
    public string? ItemName
    {
        // The three names are joined with single spaces, and only the outer whitespace is trimmed.
        // For example, "A", null, "C" gives "A  C" with two spaces, and all three null gives "".
        // This property has no DataMember attribute, so it is not part of the short-named payload
        // that the list rows send to the grid. Clients must rebuild it from "a", "b" and "c".
        // Those short names ("a", "e1", "du12" and the rest) are the wire contract, and renaming
        // one breaks any reader that expects it. With EmitDefaultValue false, zero counts, false
        // flags and null values are left out entirely, so a missing key means the default value.
        // Only "id" is always sent.
        get => $"{BespokeName1} {BespokeName2} {BespokeName3}".Trim();
        // The setter ignores its input. It exists so the property can be assigned during
        // deserialization or mapping without failing, while the value is always computed from the
        // three names.
        set { }
    }
}
