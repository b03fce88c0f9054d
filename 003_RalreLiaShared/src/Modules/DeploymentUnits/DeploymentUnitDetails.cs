/*
 * Holds the editable details of one deployment unit and tracks whether any of them changed. Most
 * property setters compare the new value with the backing field and set HasUpdates when they
 * differ, and a few also raise OnPropertyChanged. For import, the object offers normalisation
 * (Trim, Tidy), a required-field check and string keys for lookup matching. GetNewItem produces a
 * NewDeploymentUnit that shares this object's ImportReference. FieldStatus records per-field
 * deserialization state, and SetUpdateAllFields marks every property as having a value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RalreLia.Shared.Modules.DeploymentUnits;

/// <summary>
/// Serialization of this type goes through JsonFieldStatusConvertor rather than the default
/// Newtonsoft contract.
/// </summary>
[JsonConverter(typeof(JsonFieldStatusConvertor))]
public class DeploymentUnitDetails : CommonDetailsViewProperties, IModuleItemDetails, IHasItemName, IModuleBase, IModuleLockArchiveDelete, IId, IHasFieldStatus, IDetailHistory, ITrim, IImportModuleDetails
{
    /// <summary>
    /// DeployUnitId, TargetModuleId and TargetModule are plain auto-properties, so assigning them
    /// never sets HasUpdates; only the properties with backing fields below are change-tracked.
    /// </summary>
    public int DeployUnitId { get; set; }
    public int TargetModuleId { get; set; }
    public string TargetModule { get; set; }

    private int? _legacyId;

    /// <summary>
    /// Change-tracking pattern used by the backed properties: HasUpdates is set to true only when
    /// the new value differs, and nothing here sets it back to false, so one real change keeps the
    /// flag raised even if the old value is later restored. For nullable types the != test treats
    /// null and a value as different, so null to 5 counts as a change but null to null does not.
    /// </summary>
    public int? LegacyId
    {
        get => _legacyId;
        set
        {
            if (_legacyId != value) HasUpdates = true;
            _legacyId = value;
        }
    }

    private string _deployUnit;

    /// <summary>
    /// The 256 limit matches the TrimSafe(256) call on this field in Tidy.
    /// </summary>
    [StringLength(256, ErrorMessage = "DeployUnit Max Length is 256")]
    public string DeployUnit
    {
        get => _deployUnit;
        set
        {
            if (_deployUnit != value) HasUpdates = true;
            _deployUnit = value;
        }
    }

    private bool _useUtcTimeOffset;

    /// <summary>
    /// Unlike most setters here, this one also raises OnPropertyChanged, and it does so on every
    /// assignment, even when the value is unchanged and HasUpdates is left alone; the
    /// UtcTimeOffset, UseGlobalSchedule and start and end date setters below behave the same way.
    /// </summary>
    public bool UseUtcTimeOffset
    {
        get => _useUtcTimeOffset;
        set
        {
            if (_useUtcTimeOffset != value) HasUpdates = true;
            _useUtcTimeOffset = value;
            OnPropertyChanged("UseUtcTimeOffset");
        }
    }

    private decimal? _utcTimeOffset;

    public decimal? UtcTimeOffset
    {
        get => _utcTimeOffset;
        set
        {
            if (_utcTimeOffset != value) HasUpdates = true;
            _utcTimeOffset = value;
            OnPropertyChanged("UtcTimeOffset");
        }
    }

    private string _shortLocation;

    [StringLength(256, ErrorMessage = "ShortLocation Max Length is 256")]
    public string ShortLocation
    {
        get => _shortLocation;
        set
        {
            if (_shortLocation != value) HasUpdates = true;
            _shortLocation = value;
        }
    }

    private string _email;

    [StringLength(256, ErrorMessage = "Email Max Length is 256")]
    public string Email
    {
        get => _email;
        set
        {
            if (_email != value) HasUpdates = true;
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
            if (_email2 != value) HasUpdates = true;
            _email2 = value;
        }
    }

    private bool _useGlobalSchedule;

    public bool UseGlobalSchedule
    {
        get => _useGlobalSchedule;
        set
        {
            if (_useGlobalSchedule != value) HasUpdates = true;
            _useGlobalSchedule = value;
            OnPropertyChanged("UseGlobalSchedule");
        }
    }

    private DateTime? _startDate;

    public DateTime? StartDate
    {
        get => _startDate;
        set
        {
            if (_startDate != value) HasUpdates = true;
            _startDate = value;
            OnPropertyChanged("StartDate");
        }
    }

    private bool _startDateIsAllDay;

    public bool StartDateIsAllDay
    {
        get => _startDateIsAllDay;
        set
        {
            if (_startDateIsAllDay != value) HasUpdates = true;
            _startDateIsAllDay = value;
            OnPropertyChanged("StartDateIsAllDay");
        }
    }

    private DateTime? _endDate;

    public DateTime? EndDate
    {
        get => _endDate;
        set
        {
            if (_endDate != value) HasUpdates = true;
            _endDate = value;
            OnPropertyChanged("EndDate");
        }
    }

    private bool _endDateIsAllDay;

    public bool EndDateIsAllDay
    {
        get => _endDateIsAllDay;
        set
        {
            if (_endDateIsAllDay != value) HasUpdates = true;
            _endDateIsAllDay = value;
            OnPropertyChanged("EndDateIsAllDay");
        }
    }

    private bool _isBaseLineLocked;

    public bool IsBaseLineLocked
    {
        get => _isBaseLineLocked;
        set
        {
            if (_isBaseLineLocked != value) HasUpdates = true;
            _isBaseLineLocked = value;
        }
    }

    private DateTime? _baseLineLockedDate;

    public DateTime? BaseLineLockedDate
    {
        get => _baseLineLockedDate;
        set
        {
            if (_baseLineLockedDate != value) HasUpdates = true;
            _baseLineLockedDate = value;
        }
    }

    private bool _isSignedOff;

    public bool IsSignedOff
    {
        get => _isSignedOff;
        set
        {
            if (_isSignedOff != value) HasUpdates = true;
            _isSignedOff = value;
        }
    }

    private DateTime? _signedOffDate;

    public DateTime? SignedOffDate
    {
        get => _signedOffDate;
        set
        {
            if (_signedOffDate != value) HasUpdates = true;
            _signedOffDate = value;
        }
    }

    private string _signedOffBy;

    public string SignedOffBy
    {
        get => _signedOffBy;
        set
        {
            if (_signedOffBy != value) HasUpdates = true;
            _signedOffBy = value;
        }
    }

    private bool _isCompleted;

    public bool IsCompleted
    {
        get => _isCompleted;
        set
        {
            if (_isCompleted != value) HasUpdates = true;
            _isCompleted = value;
        }
    }

    private DateTime? _completionDate;

    public DateTime? CompletionDate
    {
        get => _completionDate;
        set
        {
            if (_completionDate != value) HasUpdates = true;
            _completionDate = value;
        }
    }

    private int? _priorityId;

    public int? PriorityId
    {
        get => _priorityId;
        set
        {
            if (_priorityId != value) HasUpdates = true;
            _priorityId = value;
        }
    }

    /// <summary>
    /// Priority and Status are untracked display strings; only their ids, PriorityId and StatusId,
    /// set HasUpdates when changed.
    /// </summary>
    public string Priority { get; set; }

    private int? _statusId;

    public int? StatusId
    {
        get => _statusId;
        set
        {
            if (_statusId != value) HasUpdates = true;
            _statusId = value;
        }
    }

    public string Status { get; set; }

    private int? _locationId;

    public int? LocationId
    {
        get => _locationId;
        set
        {
            if (_locationId != value) HasUpdates = true;
            _locationId = value;
        }
    }

    #region Field Status

    /// <summary>
    /// Per-property deserialization state keyed by property name; the constructor starts it empty
    /// and SetUpdateAllFields replaces it wholesale.
    /// </summary>
    public Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; }
    public string ItemName { get; set; }

    /// <summary>
    /// Builds the import item from this object and copies its ImportReference back, so both objects
    /// carry the same reference afterwards; each call overwrites the reference stored by the
    /// previous call.
    /// </summary>
    public NewDeploymentUnit GetNewItem()
    {
        var retVal = new NewDeploymentUnit(this);
        ImportReference = retVal.ImportReference;
        return retVal;
    }

    #endregion


    public DeploymentUnitDetails()
    {
        FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
    }

    /// <summary>
    /// Trims the free-text fields and then the inherited common ones through TrimCommon; unlike
    /// Tidy it passes no length limit, and it also covers Email and Email2.
    /// </summary>
    public void Trim()
    {
        DeployUnit = DeployUnit.TrimSafe();
        ShortLocation = ShortLocation.TrimSafe();
        Email = Email.TrimSafe();
        Email2 = Email2.TrimSafe();
        TrimCommon();
    }

    #region INewModuleItem

    /// <summary>
    /// Id is an alias over DeployUnitId, so reading or setting either affects the same value, as
    /// does SetId.
    /// </summary>
    public int Id
    {
        get => DeployUnitId;
        set => DeployUnitId = value;
    }

    /// <summary>
    /// Returns the value stored under the given key name. The key is lowered before the switch, so
    /// "DUName" and "duname" both select the name branch. Any other key throws ArgumentException,
    /// and a null key fails at ToLower before the switch is reached.
    /// </summary>
    public string GetLookup(string key)
    {
        switch (key.ToLower())
        {
            case "id":
                return Id.ToString().ToLowerSafe() ?? "";
            case "duname":
                return DeployUnit.ToLowerSafe() ?? "";
            case "legacyid":
                // For a null LegacyId, Nullable ToString returns an empty string, so a missing
                // legacy id starts from "" rather than throwing.
                return LegacyId.ToString().ToLowerSafe() ?? "";
            default:
                throw new ArgumentException("Invalid Key: " + key);
        }
    }

    public string StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string ImportReference { get; set; }

    /// <summary>
    /// DeployUnit and ShortLocation go through TrimSafe with the 256 limit from their StringLength
    /// attributes, while the inherited Process and SubProcess get no limit; Email and Email2 are
    /// left untouched here.
    /// </summary>
    public void Tidy()
    {
        DeployUnit = DeployUnit.TrimSafe(256);
        ShortLocation = ShortLocation.TrimSafe(256);
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }

    /// <summary>
    /// Passes when DeployUnit is neither null nor empty; whitespace alone passes this test because
    /// IsNullOrEmpty does not check for it. On failure it marks the item as neither successful nor
    /// newly created and sets StatusMsg, leaving IsDuplicate as it was.
    /// </summary>
    public bool RequiredFieldCheck()
    {
        if (!string.IsNullOrEmpty(DeployUnit)) return true;
        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = "DeployUnit is required";
        return false;
    }

    public void SetId(int id)
    {
        DeployUnitId = id;
    }

    /// <summary>
    /// Replaces FieldStatus with a fresh map and discards any earlier per-field states. Every
    /// public property is marked HasValue, including inherited ones and FieldStatus itself, and
    /// GetType means a derived type's properties are included too.
    /// </summary>
    public void SetUpdateAllFields()
    {
        FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
        foreach (var property in this.GetType().GetProperties())
        {
            FieldStatus.Add(property.Name, FieldDeserializationStatus.HasValue);
        }
    }

    #endregion
}
