using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Bespoke;

/// <summary>
/// General Bespoke Migration Details
/// </summary>
[JsonConverter(typeof(JsonFieldStatusConvertor))]
public class BespokeMigrationDetails : CommonDetailsViewProperties, IModuleItemDetails, IDeployUnitSlotInfo,
    IImportModuleDetails
{
    /// <summary>
    /// Bespoke Id
    /// </summary>
    public int BespokeId { get; set; }

    private int? _legacyId;
    /// <summary>
    /// Legacy Id
    /// </summary>
    public int? LegacyId
    {
        get => _legacyId;
        set
        {
            // The flag is set only when the value actually changes, and nothing in this class
            // clears it. Setting the same value keeps the current state, and Trim or Tidy will
            // raise the flag if trimming alters a value. Deploy unit and self-schedule properties
            // use plain auto-properties, so changing them never raises HasUpdates.
            if (_legacyId != value) HasUpdates = true;
            _legacyId = value;
        }
    }

    private string? _bespokeName1;
    /// <summary>
    /// Name of Service/device/Bespoke
    /// </summary>
    [StringLength(500, ErrorMessage = "BespokeName1 Max Length is 500")]
    public string? BespokeName1
    {
        get => _bespokeName1;
        set
        {
            if (_bespokeName1 != value) HasUpdates = true;
            _bespokeName1 = value;
        }
    }

    private string? _bespokeName2;
    /// <summary>
    /// Name of Service/device/Bespoke
    /// </summary>
    [StringLength(500, ErrorMessage = "BespokeName2 Max Length is 500")]
    public string? BespokeName2
    {
        get => _bespokeName2;
        set
        {
            if (_bespokeName2 != value) HasUpdates = true;
            _bespokeName2 = value;
        }
    }

    private string? _bespokeName3;
    /// <summary>
    /// Name of Service/device/Bespoke
    /// </summary>
    [StringLength(500, ErrorMessage = "BespokeName3 Max Length is 500")]
    public string? BespokeName3
    {
        get => _bespokeName3;
        set
        {
            if (_bespokeName3 != value) HasUpdates = true;
            _bespokeName3 = value;
        }
    }

    private string? _adSid;
    /// <summary>
    /// AD SID for Account
    /// </summary>
    [StringLength(256, ErrorMessage = "AdSid Max Length is 256")]
    public string? AdSid
    {
        get => _adSid;
        set
        {
            if (_adSid != value) HasUpdates = true;
            _adSid = value;
        }
    }

    private string? _email;
    /// <summary>
    /// Primary Email
    /// </summary>
    [StringLength(256, ErrorMessage = "Email Max Length is 256")]
    public string? Email
    {
        get => _email;
        set
        {
            if (_email != value) HasUpdates = true;
            _email = value;
        }
    }

    private string? _email2;
    /// <summary>
    /// Secondary Email
    /// </summary>
    [StringLength(256, ErrorMessage = "Email2 Max Length is 256")]
    public string? Email2
    {
        get => _email2;
        set
        {
            if (_email2 != value) HasUpdates = true;
            _email2 = value;
        }
    }

    /// <summary>
    /// has an deploy unit
    /// </summary>
    public bool HasDeployUnit => DeployUnitId > 0;

    /// <summary>
    /// Deploy Unit ID
    /// </summary>
    public int? DeployUnitId { get; set; }

    /// <summary>
    /// Deploy Unit Label
    /// </summary>
    public string? DeployUnit { get; set; }

    /// <summary>
    /// site code
    /// </summary>
    public string? DuShortLocation { get; set; }
    
    /// <summary>
    /// Start slot of the deploy unit
    /// </summary>
    public DateTime? DeployUnitSlotStart { get; set; }
    
    /// <summary>
    /// End Slot of the Deploy Unit
    /// </summary>
    public DateTime? DeployUnitSlotEnd { get; set; }
    
    /// <summary>
    /// Date of the week of the deploy unit
    /// </summary>
    public DateTime? DeployUnitStartDate { get; set; }

    /// <summary>
    /// Start of the slot in UTC
    /// </summary>
    public DateTime? DeployUnitUtcSlotStart { get; set; }
    
    /// <summary>
    /// End of the slot in UTC
    /// </summary>
    public DateTime? DeployUnitUtcSlotEnd { get; set; }
    
    /// <summary>
    /// Is the slot locked for self service, if so a
    /// Deploy Engineer can edit the slot
    /// </summary>
    public bool SelfScheduleIsLocked { get; set; }

    /// <summary>
    /// Allows a locked self-schedule to be edited if true
    /// </summary>
    public bool AllowExpiredSelfSchedule { get; set; }

    /// <summary>
    /// This is a closed or off slot, a generic unit slot may be available
    /// </summary>
    public bool IsSchedulingException { get; set; }

    /// <summary>
    /// If this has been scheduled for self-service use this link
    /// </summary>
    public string? ExtSelfScheduleLink { get; set; }

    /// <summary>
    /// The status of the self schedule
    /// </summary>
    public string? ExtSelfScheduleStatus { get; set; }

    /// <summary>
    /// Possible attached Slot note
    /// </summary>
    public string? ExtSelfScheduleSlotNote { get; set; }

    private DateTime? _migrationDate1;
    /// <summary>
    /// Primary Migration Date
    /// </summary>
    public DateTime? MigrationDate1
    {
        get => _migrationDate1;
        set
        {
            if (_migrationDate1 != value) HasUpdates = true;
            _migrationDate1 = value;
        }
    }

    private DateTime? _migrationDate2;
    /// <summary>
    /// Secondary Migration Date
    /// </summary>
    public DateTime? MigrationDate2
    {
        get => _migrationDate2;
        set
        {
            if (_migrationDate2 != value) HasUpdates = true;
            _migrationDate2 = value;
        }
    }

    private int? _locationId;
    /// <summary>
    /// Location ID
    /// </summary>
    public int? LocationId
    {
        get => _locationId;
        set
        {
            if (_locationId != value) HasUpdates = true;
            _locationId = value;
        }
    }

    private int? _migrationTypeId;
    /// <summary>
    /// Migration Type ID
    /// </summary>
    public int? MigrationTypeId
    {
        get => _migrationTypeId;
        set
        {
            if (_migrationTypeId != value) HasUpdates = true;
            _migrationTypeId = value;
        }
    }

    /// <summary>
    /// Migration Type 
    /// </summary>
    public string? MigrationType { get; set; }

    private int? _priorityId;
    /// <summary>
    /// Priority ID
    /// </summary>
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
    /// Priority 
    /// </summary>
    public string? Priority { get; set; }

    private int? _statusId;
    /// <summary>
    /// Status ID
    /// </summary>
    public int? StatusId
    {
        get => _statusId;
        set
        {
            if (_statusId != value) HasUpdates = true;
            _statusId = value;
        }
    }

    /// <summary>
    /// Status
    /// </summary>
    public string? Status { get; set; }

    /// <summary>
    /// ItemName (Service, Bespoke, Device)
    /// </summary>
    public string? ItemName { get; set; }

    /// <inheritdoc />
    public NewBespokeMigration GetNewItem()
    {
        // The new item makes its own ImportReference. Copying it back means this details row and
        // the created item share one reference, so import results can be matched between them.
        // Calling this again replaces the reference.
        var item = new NewBespokeMigration(this);
        ImportReference = item.ImportReference;
        return item;
    }

    #region IProperties

    /// <inheritdoc />
    public Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; } = new();
    
    #endregion

    #region Interface - ITrim
    /// <summary>
    /// Trim all apprioate fields
    /// </summary>
    public void Trim()
    {
        // These calls go through the property setters, so any value that trimming changes marks
        // the item as updated. No length limit is applied here; Tidy applies the limits.
        BespokeName1 = BespokeName1.TrimSafe();
        BespokeName2 = BespokeName2.TrimSafe();
        BespokeName3 = BespokeName3.TrimSafe();
        AdSid = AdSid.TrimSafe();
        Email = Email.TrimSafe();
        Email2 = Email2.TrimSafe();
        TrimCommon();
    }
    #endregion
    
    #region IId

    /// <inheritdoc />
    public int Id
    {
        get => BespokeId;
        set => BespokeId = value;
    }
    #endregion

    #region IImportModuleDetails

    /// <inheritdoc />
    public string? StatusMsg { get; set; }

    /// <summary>
    /// Is successful import
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <inheritdoc />
    public bool IsNewCreated { get; set; }

    /// <inheritdoc />
    public bool IsDuplicate { get; set; }

    /// <inheritdoc />
    public string? ImportReference { get; set; }

    /// <inheritdoc />
    public string GetLookup(string key)
    {
        // Keys are matched case-insensitively, and unknown keys throw ArgumentException. Returned
        // values are lower-cased, so lookups ignore case.
        switch (key.ToLower())
        {
            case "id":
                return Id.ToString().ToLowerSafe()??"";
            case "legacyid":
                // A null LegacyId returns "", so every item without a legacy id matches every
                // other one under this key.
                return LegacyId.ToString().ToLowerSafe()??"";
            case "bespokename":
                return BespokeName1.ToLowerSafe()??"";
            case "adsid":
                return AdSid.ToLowerSafe()??"";
            case "bespokenameall":
                // Missing names still keep their dash. For example, Name1 "App" with Name2 and
                // Name3 null gives "app--". Only when all three names are empty does the result
                // become "--", which is returned as "" so that empty items do not share a
                // non-empty key.
                var combined = $"{BespokeName1.ToLowerSafe()}-{BespokeName2.ToLowerSafe()}-{BespokeName3.ToLowerSafe()}";
                return combined == "--" ? "" : combined;
            default:
                throw new ArgumentException($"Invalid Key: {key}");
        }
    }
  

    /// <inheritdoc />
    public void Tidy()
    {
        // The limits (500 for names, 256 for AdSid) match the StringLength attributes. Email and
        // Email2 are not trimmed here.
        BespokeName1 = BespokeName1.TrimSafe(500);
        BespokeName2 = BespokeName2.TrimSafe(500);
        BespokeName3 = BespokeName3.TrimSafe(500);
        AdSid = AdSid.TrimSafe(256);
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }
/// <inheritdoc />
    public bool RequiredFieldCheck()
    {
        // Only BespokeName1 is required. Failure also clears IsSuccess and IsNewCreated, so an
        // earlier success does not carry over to a rejected row.
        if (string.IsNullOrEmpty(BespokeName1))
        {
            IsSuccess = false;
            IsNewCreated = false;
            StatusMsg = "BespokeName1 is required";
            return false;
        }

        return true;
    }

    #endregion

    #region Checks
    /// <inheritdoc />
    public void SetId(int id)
    {
        BespokeId = id;
    }
    /// <inheritdoc />
    public void SetUpdateAllFields()
    {
        // The dictionary is replaced rather than merged. Every public property, including
        // read-only and computed ones and FieldStatus itself, is marked HasValue, so all fields
        // are treated as supplied.
        FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
        foreach (var property in GetType().GetProperties())
            FieldStatus.Add(property.Name, FieldDeserializationStatus.HasValue);
    }
    #endregion
}
