/*
 * Holds the fields shared by several kinds of detail record and tracks whether any editable field
 * has changed since the flag was last cleared. Most editable properties use a setter that compares
 * the old and new values and, on a difference, sets HasUpdates to true; the HasUpdates setter then
 * raises PropertyChanged, so a bound view learns that something was edited. GetId maps the runtime
 * subtype to that subtype's own key field. ResetPriorToSerialization empties display-only
 * collections before the object is written out. TrimCommon writes trimmed text back through the
 * same tracked setters, so a trim that changes a value also marks the record as updated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project.CustomForms;
using Newtonsoft.Json;

namespace RalreLia.Shared.Project.Common;

/// <summary>
/// Base for the per-module detail types matched in GetId. Within this class, HasUpdates is only
/// ever set to true, so clearing it after a save is left to callers.
/// </summary>
public class CommonDetailsViewProperties : INotifyPropertyChanged, IHasUpdates
{
    /// <summary>
    /// The identity and process-name properties here are plain auto-properties, so assigning them
    /// never sets HasUpdates.
    /// </summary>
    public int ProjectId { get; set; }
    public int ModuleId { get; set; }
    public int Id { get; set; }
    public string Title { get; set; }
    public string Process { get; set; }
    public string SubProcess { get; set; }

    /// <summary>
    /// Picks the key by runtime type: a DeviceDetails instance returns its DeviceId, a
    /// DefectDetails its DefectId, and so on. Any other type, including a plain instance of this
    /// class, returns 0, not the Id property. The first matching arm wins.
    /// </summary>
    public int GetId()
    {
        return this switch
        {
            ApplicationDetails application => application.AppId,
            UserMigrationDetails userMigration => userMigration.MigrationId,
            DeviceDetails device => device.DeviceId,
            MailboxDetails mailbox => mailbox.MailId,
            BespokeMigrationDetails bespoke => bespoke.BespokeId,
            DeploymentUnitDetails deployUnit => deployUnit.DeployUnitId,
            DefectDetails defect => defect.DefectId,
            _ => 0
        };
    }

    /// <summary>
    /// Replaces four collections with fresh empty ones so their contents are not carried into the
    /// serialized output. Blueprints is left as it is, and HasUpdates is not touched.
    /// </summary>
    public void ResetPriorToSerialization()
    {
        HistoryToolTips = new Dictionary<string, string>();
        ExtraInfo = new Dictionary<string, List<DetailExtraInfo>>();
        TabHeaderCount = new Dictionary<string, int>();
        DetailViewCustomFields = [];
    }

    /// <summary>
    /// Joins the two names with a backslash. For example, Process "Build" with SubProcess "Test"
    /// gives "Build\Test". If SubProcess is null, empty or only whitespace, Process is returned
    /// alone, so "Build" with " " gives "Build".
    /// </summary>
    public string GetProcessSlashSubProcess()
    {
        return string.IsNullOrWhiteSpace(SubProcess) ? Process : Process + "\\" + SubProcess;
    }

    /// <summary>
    /// These status and timing values are untracked auto-properties, so changing them leaves
    /// HasUpdates as it was.
    /// </summary>
    public int? ProcessStatusId { get; set; }
    public string ProcessStatus { get; set; }
    public DateTime EnteredProcessOn { get; set; }

    /// <summary>
    /// Change-tracked pattern used by most properties below: the new value is always stored, but
    /// HasUpdates becomes true only when it differs from the old one. Because HasUpdates raises
    /// PropertyChanged under its own name, listeners see "HasUpdates", not the name of the property
    /// that changed.
    /// </summary>
    public int ProcessId
    {
        get => _processId;
        set
        {
            if (_processId != value)
                HasUpdates = true;
            _processId = value;
        }
    }

    /// <summary>
    /// Nullable int comparison counts null to 5 as a change, and null to null as no change.
    /// </summary>
    public int? SubProcessId
    {
        get => _subProcessId;
        set
        {
            if (_subProcessId != value)
                HasUpdates = true;
            _subProcessId = value;
        }
    }

    /// <summary>
    /// String != compares by value, so null to "" counts as a change and sets HasUpdates, while
    /// reassigning an equal string does not.
    /// </summary>
    public string Description
    {
        get => _description;
        set
        {
            if (_description != value)
                HasUpdates = true;
            _description = value;
        }
    }

    public string CreatedBy
    {
        get => _createdBy;
        set
        {
            if (_createdBy != value)
                HasUpdates = true;
            _createdBy = value;
        }
    }

    public string AssignedTo
    {
        get => _assignedTo;
        set
        {
            if (_assignedTo != value)
                HasUpdates = true;
            _assignedTo = value;
        }
    }

    public string DelegateTo1
    {
        get => _delegateTo1;
        set
        {
            if (_delegateTo1 != value)
                HasUpdates = true;
            _delegateTo1 = value;
        }
    }

    public string DelegateTo2
    {
        get => _delegateTo2;
        set
        {
            if (_delegateTo2 != value)
                HasUpdates = true;
            _delegateTo2 = value;
        }
    }

    /// <summary>
    /// The creation date and the display-name properties below are untracked; editing them does not
    /// set HasUpdates.
    /// </summary>
    public DateTime? CreatedOn { get; set; }

    public string CreatedByDisplayName { get; set; }
    public string AssignedToDisplayName { get; set; }
    public string DelegateTo1DisplayName { get; set; }
    public string DelegateTo2DisplayName { get; set; }

    /// <summary>
    /// The 50-character limit is a DataAnnotations rule checked only when validation runs. The
    /// setter itself stores longer strings without complaint.
    /// </summary>
    [StringLength(50, ErrorMessage = "FontIcon Max Length is 50")]
    public string FontIcon
    {
        get => _fontIcon;
        set
        {
            if (_fontIcon != value)
                HasUpdates = true;
            _fontIcon = value;
        }
    }

    public bool PreventNewLinks
    {
        get => _preventNewLinks;
        set
        {
            if (_preventNewLinks != value)
                HasUpdates = true;
            _preventNewLinks = value;
        }
    }

    /// <summary>
    /// IsArchived, IsLocked and IsDeleted together feed IsLAD.
    /// </summary>
    public bool IsArchived
    {
        get => _isArchived;
        set
        {
            if (_isArchived != value)
                HasUpdates = true;
            _isArchived = value;
        }
    }

    public bool IsLocked
    {
        get => _isLocked;
        set
        {
            if (_isLocked != value)
                HasUpdates = true;
            _isLocked = value;
        }
    }

    public bool IsDeleted
    {
        get => _isDeleted;
        set
        {
            if (_isDeleted != value)
                HasUpdates = true;
            _isDeleted = value;
        }
    }

    /// <summary>
    /// RandomKey and CustomDataId are untracked auto-properties; the 10-character limit applies
    /// only during validation.
    /// </summary>
    [StringLength(10, ErrorMessage = "RandomKey Max Length is 10")]
    public string RandomKey { get; set; }

    public int CustomDataId { get; set; }

    /// <summary>
    /// The ten CustomProperty fields share the same tracked setter and a 1000-character validation
    /// limit. Only the first eight are trimmed by TrimCommon.
    /// </summary>
    [StringLength(1000, ErrorMessage = "CustomProperty1 Max Length is 1000")]
    public string CustomProperty1
    {
        get => _customProperty1;
        set
        {
            if (_customProperty1 != value)
                HasUpdates = true;
            _customProperty1 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty2 Max Length is 1000")]
    public string CustomProperty2
    {
        get => _customProperty2;
        set
        {
            if (_customProperty2 != value)
                HasUpdates = true;
            _customProperty2 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty3 Max Length is 1000")]
    public string CustomProperty3
    {
        get => _customProperty3;
        set
        {
            if (_customProperty3 != value)
                HasUpdates = true;
            _customProperty3 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty4 Max Length is 1000")]
    public string CustomProperty4
    {
        get => _customProperty4;
        set
        {
            if (_customProperty4 != value)
                HasUpdates = true;
            _customProperty4 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty5 Max Length is 1000")]
    public string CustomProperty5
    {
        get => _customProperty5;
        set
        {
            if (_customProperty5 != value)
                HasUpdates = true;
            _customProperty5 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty6 Max Length is 1000")]
    public string CustomProperty6
    {
        get => _customProperty6;
        set
        {
            if (_customProperty6 != value)
                HasUpdates = true;
            _customProperty6 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty7 Max Length is 1000")]
    public string CustomProperty7
    {
        get => _customProperty7;
        set
        {
            if (_customProperty7 != value)
                HasUpdates = true;
            _customProperty7 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty8 Max Length is 1000")]
    public string CustomProperty8
    {
        get => _customProperty8;
        set
        {
            if (_customProperty8 != value)
                HasUpdates = true;
            _customProperty8 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty9 Max Length is 1000")]
    public string CustomProperty9
    {
        get => _customProperty9;
        set
        {
            if (_customProperty9 != value)
                HasUpdates = true;
            _customProperty9 = value;
        }
    }

    [StringLength(1000, ErrorMessage = "CustomProperty10 Max Length is 1000")]
    public string CustomProperty10
    {
        get => _customProperty10;
        set
        {
            if (_customProperty10 != value)
                HasUpdates = true;
            _customProperty10 = value;
        }
    }

    // Custom List fields
    public string CustomList1
    {
        // The five text list fields are tracked like the others; their values are stored
        // unchanged.
        get => _customList1;
        set
        {
            if (_customList1 != value)
                HasUpdates = true;
            _customList1 = value;
        }
    }

    public string CustomList2
    {
        get => _customList2;
        set
        {
            if (_customList2 != value)
                HasUpdates = true;
            _customList2 = value;
        }
    }

    public string CustomList3
    {
        get => _customList3;
        set
        {
            if (_customList3 != value)
                HasUpdates = true;
            _customList3 = value;
        }
    }

    public string CustomList4
    {
        get => _customList4;
        set
        {
            if (_customList4 != value)
                HasUpdates = true;
            _customList4 = value;
        }
    }

    public string CustomList5
    {
        get => _customList5;
        set
        {
            if (_customList5 != value)
                HasUpdates = true;
            _customList5 = value;
        }
    }

    // Custom Date fields
    public DateTime? CustomDate1
    {
        // Lifted DateTime? comparison: null and a date differ, two nulls are equal, and two dates
        // are equal only if their Ticks match.
        get => _customDate1;
        set
        {
            if (_customDate1 != value)
                HasUpdates = true;
            _customDate1 = value;
        }
    }

    public DateTime? CustomDate2
    {
        get => _customDate2;
        set
        {
            if (_customDate2 != value)
                HasUpdates = true;
            _customDate2 = value;
        }
    }

    public DateTime? CustomDate3
    {
        get => _customDate3;
        set
        {
            if (_customDate3 != value)
                HasUpdates = true;
            _customDate3 = value;
        }
    }

    public DateTime? CustomDate4
    {
        get => _customDate4;
        set
        {
            if (_customDate4 != value)
                HasUpdates = true;
            _customDate4 = value;
        }
    }

    // Custom Flag fields
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool CustomFlag1
    {
        get => _customFlag1;
        set
        {
            if (_customFlag1 != value)
                HasUpdates = true;
            _customFlag1 = value;
        }
    }

    /// <summary>
    /// DefaultValueHandling.Include makes Newtonsoft.Json write this flag even when it is false,
    /// under serializer settings that would otherwise omit default values. The same attribute is on
    /// all four flags.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool CustomFlag2
    {
        get => _customFlag2;
        set
        {
            if (_customFlag2 != value)
                HasUpdates = true;
            _customFlag2 = value;
        }
    }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool CustomFlag3
    {
        get => _customFlag3;
        set
        {
            if (_customFlag3 != value)
                HasUpdates = true;
            _customFlag3 = value;
        }
    }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool CustomFlag4
    {
        get => _customFlag4;
        set
        {
            if (_customFlag4 != value)
                HasUpdates = true;
            _customFlag4 = value;
        }
    }

    // Custom Int fields
    public long? CustomInt1
    {
        // Nullable long comparison follows the same rule: null vs 0 is a change, so clearing a
        // field to null marks the record as updated.
        get => _customInt1;
        set
        {
            if (_customInt1 != value)
                HasUpdates = true;
            _customInt1 = value;
        }
    }

    public long? CustomInt2
    {
        get => _customInt2;
        set
        {
            if (_customInt2 != value)
                HasUpdates = true;
            _customInt2 = value;
        }
    }

    public long? CustomInt3
    {
        get => _customInt3;
        set
        {
            if (_customInt3 != value)
                HasUpdates = true;
            _customInt3 = value;
        }
    }

    // Custom Decimal fields
    [Column(TypeName = "decimal(18,2)")]
    public decimal? CustomDec1
    {
        // The Column attribute maps the value to a decimal(18,2) database column where a schema
        // mapper reads it. The setter keeps whatever precision it is given.
        get => _customDec1;
        set
        {
            if (_customDec1 != value)
                HasUpdates = true;
            _customDec1 = value;
        }
    }

    [Column(TypeName = "decimal(18,2)")]
    public decimal? CustomDec2
    {
        get => _customDec2;
        set
        {
            if (_customDec2 != value)
                HasUpdates = true;
            _customDec2 = value;
        }
    }

    [Column(TypeName = "decimal(18,2)")]
    public decimal? CustomDec3
    {
        get => _customDec3;
        set
        {
            if (_customDec3 != value)
                HasUpdates = true;
            _customDec3 = value;
        }
    }

    // Custom List Id fields
    public int? CustomList1Id
    {
        // The List Id fields use nullable int comparison with the same change-tracking rule as the
        // text lists.
        get => _customList1Id;
        set
        {
            if (_customList1Id != value)
                HasUpdates = true;
            _customList1Id = value;
        }
    }

    public int? CustomList2Id
    {
        get => _customList2Id;
        set
        {
            if (_customList2Id != value)
                HasUpdates = true;
            _customList2Id = value;
        }
    }

    public int? CustomList3Id
    {
        get => _customList3Id;
        set
        {
            if (_customList3Id != value)
                HasUpdates = true;
            _customList3Id = value;
        }
    }

    public int? CustomList4Id
    {
        get => _customList4Id;
        set
        {
            if (_customList4Id != value)
                HasUpdates = true;
            _customList4Id = value;
        }
    }

    public int? CustomList5Id
    {
        get => _customList5Id;
        set
        {
            if (_customList5Id != value)
                HasUpdates = true;
            _customList5Id = value;
        }
    }

    /// <summary>
    /// True if any one of the three flags is set. For example, IsLocked false, IsArchived true and
    /// IsDeleted false returns true; only all three false returns false.
    /// </summary>
    public bool IsLAD()
    {
        return IsLocked || IsArchived || IsDeleted;
    }

    /// <summary>
    /// Each line reads the current value, trims it with TrimSafe and assigns it back through the
    /// tracked setter. So "  abc " becomes "abc" and sets HasUpdates, while an already trimmed
    /// value leaves the flag alone. CustomProperty9, CustomProperty10 and the other text fields are
    /// not trimmed here.
    /// </summary>
    public void TrimCommon()
    {
        CustomProperty1 = CustomProperty1.TrimSafe();
        CustomProperty2 = CustomProperty2.TrimSafe();
        CustomProperty3 = CustomProperty3.TrimSafe();
        CustomProperty4 = CustomProperty4.TrimSafe();
        CustomProperty5 = CustomProperty5.TrimSafe();
        CustomProperty6 = CustomProperty6.TrimSafe();
        CustomProperty7 = CustomProperty7.TrimSafe();
        CustomProperty8 = CustomProperty8.TrimSafe();

        Description = Description.TrimSafe();
    }

    /// <summary>
    /// Each collection starts empty through a collection expression, so a new instance never
    /// exposes null here. Only Blueprints is keyed by int.
    /// </summary>
    public Dictionary<string, string> HistoryToolTips { get; set; } = [];
    public Dictionary<int, string> Blueprints { get; set; } = [];
    public Dictionary<string, List<DetailExtraInfo>> ExtraInfo { get; set; } = [];
    public Dictionary<string, int> TabHeaderCount { get; set; } = [];
    public List<CustomFieldClientConfig> DetailViewCustomFields { get; set; } = [];
    /// <summary>
    /// Backing store for HasUpdates. It defaults to false and is set to true by every tracked
    /// setter on a real change.
    /// </summary>
    private bool _hasUpdates;

    /// <summary>
    /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
    /// Each tracked edit therefore notifies listeners again, even if HasUpdates was already true.
    /// </summary>
    public bool HasUpdates
    {
        get => _hasUpdates;
        set
        {
            _hasUpdates = value;
            OnPropertyChanged();
        }
    }

    #region Privates

    /// <summary>
    /// Backing fields for the tracked properties. They start at the language defaults: 0 for int,
    /// false for bool, and null for strings and nullable types.
    /// </summary>
    private int _processId;
    private int? _subProcessId;
    private string _description;
    private string _createdBy;
    private string _assignedTo;
    private string _delegateTo1;
    private string _delegateTo2;
    private string _fontIcon;
    private bool _preventNewLinks;
    private bool _isArchived;
    private bool _isLocked;
    private bool _isDeleted;

    private string _customProperty1;
    private string _customProperty2;
    private string _customProperty3;
    private string _customProperty4;
    private string _customProperty5;
    private string _customProperty6;
    private string _customProperty7;
    private string _customProperty8;
    private string _customProperty9;
    private string _customProperty10;

    private string _customList1;
    private string _customList2;
    private string _customList3;
    private string _customList4;
    private string _customList5;

    private DateTime? _customDate1;
    private DateTime? _customDate2;
    private DateTime? _customDate3;
    private DateTime? _customDate4;

    private bool _customFlag1;
    private bool _customFlag2;
    private bool _customFlag3;
    private bool _customFlag4;

    private long? _customInt1;
    private long? _customInt2;
    private long? _customInt3;

    private decimal? _customDec1;
    private decimal? _customDec2;
    private decimal? _customDec3;

    private int? _customList1Id;
    private int? _customList2Id;
    private int? _customList3Id;
    private int? _customList4Id;
    private int? _customList5Id;
    #endregion

    /// <summary>
    /// Raised only from OnPropertyChanged, which this class calls only from the HasUpdates setter.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the caller's name, so a call from the HasUpdates setter reports
    /// "HasUpdates". With no subscribers, the null-conditional call does nothing. The method is
    /// virtual so a subtype can change how notifications are raised.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
