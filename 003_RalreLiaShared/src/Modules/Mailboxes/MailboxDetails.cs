/*
 * Holds the editable details of one mailbox and records whether an edit changed anything. Setters
 * of the tracked fields set HasUpdates when the new value differs, while the deploy-unit fields
 * and display texts are plain properties that never touch it. FieldStatus keeps one status per
 * property name for the JSON converter named on the class, and SetUpdateAllFields marks every
 * property as having a value. GetNewItem builds a NewMailbox and copies its import reference back,
 * so the details and the new item carry the same GUID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Mailboxes;

[JsonConverter(typeof(JsonFieldStatusConvertor))]
public class MailboxDetails : Project.Common.CommonDetailsViewProperties, IModuleItemDetails
{

    #region Properties

    /// <summary>
    /// Only properties whose setters track changes have backing fields.
    /// </summary>
    private int? _legacyId;
    private string? _mailName1;
    private int? _statusId;
    private int? _migrationTypeId;
    private int? _priorityId;
    private DateTime? _migrationDate2;
    private DateTime? _migrationDate1;
    private string? _email2;
    private string? _email;
    private string? _adSid;
    private string? _mailName3;
    private string? _mailName2;

    public int MailId { get; set; }
    public int? LegacyId
    {
        get => _legacyId;
        set
        {
            // HasUpdates is only ever set to true here, never cleared, so assigning the same value
            // leaves it as it was; null against null counts as equal.
            if (_legacyId != value)
            {
                HasUpdates = true;
            }

            _legacyId = value;
        }
    }

    /// <summary>
    /// This limit is also passed to TrimSafe in Tidy, so change both together.
    /// </summary>
    [StringLength(500, ErrorMessage = "MailName1 Max Length is 500")]
    public string? MailName1
    {
        get => _mailName1;
        set
        {
            // Strings compare by value and case, so changing "Ann" to "ann" counts as an update.
            if (_mailName1 != value)
            {
                HasUpdates = true;
            }

            _mailName1 = value;
        }
    }

    [StringLength(500, ErrorMessage = "MailName2 Max Length is 500")]
    public string? MailName2
    {
        get => _mailName2;
        set
        {
            if (_mailName2 != value)
            {
                HasUpdates = true;
            }

            _mailName2 = value;
        }
    }

    [StringLength(500, ErrorMessage = "MailName3 Max Length is 500")]
    public string? MailName3
    {
        get => _mailName3;
        set
        {
            if (_mailName3 != value)
            {
                HasUpdates = true;
            }

            _mailName3 = value;
        }
    }

    [StringLength(256, ErrorMessage = "AdSid Max Length is 256")]
    public string? AdSid
    {
        get => _adSid;
        set
        {
            if (_adSid != value)
            {
                HasUpdates = true;
            }

            _adSid = value;
        }
    }

    [StringLength(256, ErrorMessage = "Email Max Length is 256")]
    public string? Email
    {
        get => _email;
        set
        {
            if (_email != value)
            {
                HasUpdates = true;
            }

            _email = value;
        }
    }

    [StringLength(256, ErrorMessage = "Email2 Max Length is 256")]
    public string? Email2
    {
        get => _email2;
        set
        {
            if (_email2 != value)
            {
                HasUpdates = true;
            }

            _email2 = value;
        }
    }

    /// <summary>
    /// False when DeployUnitId is null, 0 or negative; the lifted comparison with null yields
    /// false.
    /// </summary>
    public bool HasDeployUnit => (DeployUnitId > 0);

    /// <summary>
    /// These deploy-unit fields do not set HasUpdates when changed.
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

    public DateTime? MigrationDate1
    {
        get => _migrationDate1;
        set
        {
            if (_migrationDate1 != value)
            {
                HasUpdates = true;
            }

            _migrationDate1 = value;
        }
    }

    public DateTime? MigrationDate2
    {
        get => _migrationDate2;
        set
        {
            if (_migrationDate2 != value)
            {
                HasUpdates = true;
            }

            _migrationDate2 = value;
        }
    }

    public int? PriorityId
    {
        get => _priorityId;
        set
        {
            if (_priorityId != value)
            {
                HasUpdates = true;
            }

            _priorityId = value;
        }
    }

    /// <summary>
    /// Only PriorityId is change-tracked; the Priority text is not.
    /// </summary>
    public string? Priority { get; set; }

    public int? MigrationTypeId
    {
        get => _migrationTypeId;
        set
        {
            if (_migrationTypeId != value)
            {
                HasUpdates = true;
            }

            _migrationTypeId = value;
        }
    }

    public string? MigrationType { get; set; }

    public int? StatusId
    {
        get => _statusId;
        set
        {
            if (_statusId != value)
            {
                HasUpdates = true;
            }

            _statusId = value;
        }
    }

    public string? Status { get; set; }


    public string? ItemName { get; set; }
    /// <summary>
    /// Each call makes a new NewMailbox with a fresh GUID and overwrites ImportReference with it.
    /// </summary>
    public NewMailbox GetNewItem()
    {
        var newItem = new NewMailbox(this);
        ImportReference = newItem.ImportReference;
        return newItem;
    }

    public Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; }
    /// <summary>
    /// Starts FieldStatus as an empty dictionary, so it is not null after construction.
    /// </summary>
    public MailboxDetails()
    {
        FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Assigns through the setters, so trimming "Ann " to "Ann" sets HasUpdates.
    /// </summary>
    public void Trim()
    {
        MailName1 = MailName1.TrimSafe();
        MailName2 = MailName2.TrimSafe();
        MailName3 = MailName3.TrimSafe();
        AdSid = AdSid.TrimSafe();
        Email = Email.TrimSafe();
        Email2 = Email2.TrimSafe();
        TrimCommon();
    }

    #endregion


    #region Interfaces

    public int Id { get => MailId; set => MailId = value; }

    public string? StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string? ImportReference { get; set; }

    /// <summary>
    /// The key is lowercased first, so "LegacyId" matches; a null key throws from ToLower and an
    /// unknown key throws ArgumentException. A null LegacyId prints as an empty string. For
    /// "mailnameall", names "Ann", "B" and null give "ann-b-", and if all three print empty the
    /// result "--" becomes "".
    /// </summary>
    public string GetLookup(string key)
    {
        return key.ToLower() switch
        {
            "id" => (Id.ToString()).ToLowerSafe() ?? "",
            "legacyid" => (LegacyId.ToString()).ToLowerSafe() ?? "",
            "mailname" => (MailName1).ToLowerSafe() ?? "",
            "adsid" => (AdSid).ToLowerSafe() ?? "",
            "mailnameall" => ($"{MailName1.ToLowerSafe()}-{MailName2.ToLowerSafe()}-{MailName3.ToLowerSafe()}") == "--" ? "" : ($"{MailName1.ToLowerSafe()}-{MailName2.ToLowerSafe()}-{MailName3.ToLowerSafe()}"),
            _ => throw new ArgumentException($"Invalid Key: {key}"),
        };
    }

    /// <summary>
    /// Names are cut to 500 and AdSid to 256, matching their StringLength limits; Email and Email2
    /// are not touched here.
    /// </summary>
    public void Tidy()
    {
        MailName1 = MailName1.TrimSafe(500);
        MailName2 = MailName2.TrimSafe(500);
        MailName3 = MailName3.TrimSafe(500);
        AdSid = AdSid.TrimSafe(256);
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }

    public bool RequiredFieldCheck()
    {
        // Only MailName1 is required, and a whitespace-only name still passes because the check is
        // IsNullOrEmpty.
        if (!string.IsNullOrEmpty(MailName1)) return true;
        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = $"{nameof(MailName1)} is required";
        return false;
    }

    public void SetId(int id)
    {
        MailId = id;
    }

    /// <summary>
    /// Replaces the dictionary with a new one and adds every public property found by reflection,
    /// inherited ones included.
    /// </summary>
    public void SetUpdateAllFields()
    {
        FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
        foreach (var prop in GetType().GetProperties())
        {
            FieldStatus.Add(prop.Name, FieldDeserializationStatus.HasValue);
        }
    }

    #endregion


}
