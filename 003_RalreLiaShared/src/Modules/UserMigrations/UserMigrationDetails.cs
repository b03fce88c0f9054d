using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.UserMigrations;

/// <summary>
/// A user migration as the details view shows and saves it. Field-level presence is tracked in
/// FieldStatus, so a partial update can tell an omitted field from one sent as null. The tracked
/// setters raise HasUpdates only when the value changes.
/// </summary>
[JsonConverter(typeof(JsonFieldStatusConvertor))]
public class UserMigrationDetails : Project.Common.CommonDetailsViewProperties, IModuleItemDetails, IDeployUnitSlotInfo
{
    #region Properties

    private int? _legacyId;
    private string? _firstName;
    private string? _lastName;
    private string? _samAccount;
    private string? _domain;
    private string? _userPrincipalName;
    private string? _employeeId;
    private string? _email;
    private string? _email2;
    private string? _adSid;
    private string? _azObjectId;
    private DateTime? _migrationDate1;
    private DateTime? _migrationDate2;
    private int? _priorityId;
    private int? _migrationTypeId;
    private int? _statusId;

    public int MigrationId { get; set; }
    public int? LegacyId { get => _legacyId; set => Track(ref _legacyId, value); }

    [StringLength(256, ErrorMessage = "FirstName Max Length is 256")]
    public string? FirstName { get => _firstName; set => Track(ref _firstName, value); }

    [StringLength(256, ErrorMessage = "LastName Max Length is 256")]
    public string? LastName { get => _lastName; set => Track(ref _lastName, value); }

    [StringLength(256, ErrorMessage = "SamAccount Max Length is 256")]
    public string? SamAccount { get => _samAccount; set => Track(ref _samAccount, value); }

    [StringLength(256, ErrorMessage = "Domain Max Length is 256")]
    public string? Domain { get => _domain; set => Track(ref _domain, value); }

    [StringLength(256, ErrorMessage = "UserPrincipalName Max Length is 256")]
    public string? UserPrincipalName { get => _userPrincipalName; set => Track(ref _userPrincipalName, value); }

    [StringLength(256, ErrorMessage = "EmployeeId Max Length is 256")]
    public string? EmployeeId { get => _employeeId; set => Track(ref _employeeId, value); }

    [StringLength(256, ErrorMessage = "Email Max Length is 256")]
    public string? Email { get => _email; set => Track(ref _email, value); }

    [StringLength(256, ErrorMessage = "Email2 Max Length is 256")]
    public string? Email2 { get => _email2; set => Track(ref _email2, value); }

    [StringLength(256, ErrorMessage = "AdSid Max Length is 256")]
    public string? AdSid { get => _adSid; set => Track(ref _adSid, value); }

    [StringLength(256, ErrorMessage = "AzObjectId Max Length is 256")]
    public string? AzObjectId { get => _azObjectId; set => Track(ref _azObjectId, value); }

    public bool HasDeployUnit => (DeployUnitId > 0);

    /// <summary>
    /// The deploy unit and self-schedule fields are plain auto-properties, so changing them never
    /// sets HasUpdates.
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

    public DateTime? MigrationDate1 { get => _migrationDate1; set => Track(ref _migrationDate1, value); }
    public DateTime? MigrationDate2 { get => _migrationDate2; set => Track(ref _migrationDate2, value); }
    public int? PriorityId { get => _priorityId; set => Track(ref _priorityId, value); }
    public string? Priority { get; set; }
    public int? MigrationTypeId { get => _migrationTypeId; set => Track(ref _migrationTypeId, value); }
    public string? MigrationType { get; set; }
    public int? StatusId { get => _statusId; set => Track(ref _statusId, value); }
    public string? Status { get; set; }

    public string? ItemName { get; set; }

    /// <summary>
    /// The new item gets a fresh reference and this record keeps the same one, so an import result
    /// can be matched back to its source row.
    /// </summary>
    public NewUserMigration GetNewItem()
    {
        var newItem = new NewUserMigration(this);
        ImportReference = newItem.ImportReference;
        return newItem;
    }

    public Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; }

    public UserMigrationDetails()
    {
        FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
    }

    #endregion

    #region Methods

    private void Track<T>(ref T field, T value)
    {
        if (!EqualityComparer<T>.Default.Equals(field, value))
        {
            HasUpdates = true;
        }

        field = value;
    }

    /// <summary>
    /// Trims whitespace only, with no length cut; each reassignment goes through the setter and so
    /// sets HasUpdates if trimming changed the value.
    /// </summary>
    public void Trim()
    {
        FirstName = FirstName.TrimSafe();
        LastName = LastName.TrimSafe();
        SamAccount = SamAccount.TrimSafe();
        Domain = Domain.TrimSafe();
        UserPrincipalName = UserPrincipalName.TrimSafe();
        EmployeeId = EmployeeId.TrimSafe();
        Email = Email.TrimSafe();
        Email2 = Email2.TrimSafe();
        AdSid = AdSid.TrimSafe();
        AzObjectId = AzObjectId.TrimSafe();
        TrimCommon();
    }

    #endregion

    #region Interfaces

    public int Id { get => MigrationId; set => MigrationId = value; }

    public string? StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string? ImportReference { get; set; }

    /// <summary>
    /// Keys are case-insensitive and values are lowercased, so duplicate matching ignores case. An
    /// unknown key throws ArgumentException.
    /// </summary>
    public string GetLookup(string key)
    {
        return key.ToLower() switch
        {
            "id" => (Id.ToString()).ToLowerSafe() ?? "",
            "legacyid" => (LegacyId.ToString()).ToLowerSafe() ?? "",
            "samaccount" => (SamAccount).ToLowerSafe() ?? "",
            "domainandsamaccount" => string.IsNullOrEmpty(SamAccount) ? "" : $"{Domain.ToLowerSafe()}\\{SamAccount.ToLowerSafe()}",
            "adsid" => (AdSid).ToLowerSafe() ?? "",
            "azobjectid" => (AzObjectId).ToLowerSafe() ?? "",
            "employeeid" => (EmployeeId).ToLowerSafe() ?? "",
            "userprincipalname" => (UserPrincipalName).ToLowerSafe() ?? "",
            "email" => (Email).ToLowerSafe() ?? "",
            "fullname" => $"{FirstName.ToLowerSafe()} {LastName.ToLowerSafe()}".Trim(),
            _ => throw new ArgumentException($"Invalid Key: {key}"),
        };
    }

    public void Tidy()
    {
        FirstName = FirstName.TrimSafe(256);
        LastName = LastName.TrimSafe(256);
        SamAccount = SamAccount.TrimSafe(256);
        Domain = Domain.TrimSafe(256);
        UserPrincipalName = UserPrincipalName.TrimSafe(256);
        EmployeeId = EmployeeId.TrimSafe(256);
        AdSid = AdSid.TrimSafe(256);
        AzObjectId = AzObjectId.TrimSafe(256);
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }

    /// <summary>
    /// A user needs a first name, a last name or a sam account; on failure the status fields are
    /// filled so the import result reports why.
    /// </summary>
    public bool RequiredFieldCheck()
    {
        if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName) || !string.IsNullOrEmpty(SamAccount)) return true;
        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = $"{nameof(FirstName)}, {nameof(LastName)} or {nameof(SamAccount)} is required";
        return false;
    }

    public void SetId(int id)
    {
        MigrationId = id;
    }

    /// <summary>
    /// Marks every public property as having a value, so an update writes all fields.
    /// </summary>
    public void SetUpdateAllFields()
    {
        FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
        foreach (var prop in GetType().GetProperties())
        {
            FieldStatus[prop.Name] = FieldDeserializationStatus.HasValue;
        }
    }

    #endregion
}
