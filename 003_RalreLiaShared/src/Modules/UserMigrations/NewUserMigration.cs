using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Extensions;

#nullable enable

namespace RalreLia.Shared.Modules.UserMigrations;

/// <summary>
/// A user migration to create or import. Lookups can match it by any of the identity fields below,
/// or by domain and account together.
/// </summary>
public class NewUserMigration : Interfaces.INewModuleItem, Interfaces.IImportModuleDetails
{
    public int MigrationId { get; set; }
    public int? LegacyId { get; set; }

    [StringLength(256, ErrorMessage = "FirstName Max Length is 256")]
    public string? FirstName { get; set; }

    [StringLength(256, ErrorMessage = "LastName Max Length is 256")]
    public string? LastName { get; set; }

    [StringLength(256, ErrorMessage = "SamAccount Max Length is 256")]
    public string? SamAccount { get; set; }

    [StringLength(256, ErrorMessage = "Domain Max Length is 256")]
    public string? Domain { get; set; }

    [StringLength(256, ErrorMessage = "UserPrincipalName Max Length is 256")]
    public string? UserPrincipalName { get; set; }

    [StringLength(256, ErrorMessage = "EmployeeId Max Length is 256")]
    public string? EmployeeId { get; set; }

    [StringLength(256, ErrorMessage = "Email Max Length is 256")]
    public string? Email { get; set; }

    [StringLength(256, ErrorMessage = "AdSid Max Length is 256")]
    public string? AdSid { get; set; }

    [StringLength(256, ErrorMessage = "AzObjectId Max Length is 256")]
    public string? AzObjectId { get; set; }
    public string? Process { get; set; }
    public string? SubProcess { get; set; }
    public object? Properties { get; set; } = null;

    [Newtonsoft.Json.JsonIgnore]
    public static readonly List<string> NewItemWindowFields = new() { "FirstName", "LastName", "SamAccount", "Domain", "Email" };

    #region INewModuleItem Properties
    /// <summary>
    /// Id reads MigrationId, so SetId changes Id too.
    /// </summary>
    public int Id => MigrationId;
    public string? StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string? ImportReference { get; set; }

    public string? GetLookup(string key)
    {
        // Keys match without regard to case; an unknown key throws instead of returning null.
        switch (key.ToLower())
        {
            case "id":
                return $"{Id}".ToLowerSafe() ?? "";
            case "legacyid":
                // A null LegacyId interpolates to an empty string, so this lookup gives "".
                return $"{LegacyId}".ToLowerSafe() ?? "";
            case "samaccount":
                return SamAccount.ToLowerSafe() ?? "";
            case "domainandsamaccount":
                // With no SamAccount the result is "" whatever Domain holds. Domain "CORP" and
                // SamAccount "JSmith" give "corp\jsmith". A null Domain leaves the backslash in
                // front.
                return string.IsNullOrEmpty(SamAccount) ? "" : $"{Domain.ToLowerSafe()}\\{SamAccount.ToLowerSafe()}";
            case "adsid":
                return AdSid.ToLowerSafe() ?? "";
            case "azobjectid":
                return AzObjectId.ToLowerSafe() ?? "";
            case "employeeid":
                return EmployeeId.ToLowerSafe() ?? "";
            case "userprincipalname":
                return UserPrincipalName.ToLowerSafe() ?? "";
            case "email":
                return Email.ToLowerSafe() ?? "";
            case "fullname":
                // Trim drops the joining space when one name is missing. FirstName "Ann" with no
                // LastName gives "ann", and no names give "".
                return $"{FirstName.ToLowerSafe()} {LastName.ToLowerSafe()}".Trim();
            default:
                throw new System.ArgumentException($"Invalid Key: {key}");
        }
    }

    public void Tidy()
    {
        // Limits match the StringLength attributes above.
        this.FirstName = this.FirstName.TrimSafe(256);
        this.LastName = this.LastName.TrimSafe(256);
        this.SamAccount = this.SamAccount.TrimSafe(256);
        this.Domain = this.Domain.TrimSafe(256);
        this.UserPrincipalName = this.UserPrincipalName.TrimSafe(256);
        this.EmployeeId = this.EmployeeId.TrimSafe(256);
        this.Email = this.Email.TrimSafe(256);
        this.AdSid = this.AdSid.TrimSafe(256);
        this.AzObjectId = this.AzObjectId.TrimSafe(256);
        // Process and SubProcess get no length limit.
        this.Process = this.Process.TrimSafe();
        this.SubProcess = this.SubProcess.TrimSafe();
    }

    public bool RequiredFieldCheck()
    {
        // A first name, last name or sam account is required.
        if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName) || !string.IsNullOrEmpty(SamAccount)) return true;

        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = "FirstName, LastName or SamAccount is required";

        return false;
    }

    public void SetId(int id)
    {
        MigrationId = id;
    }
    #endregion

    #region custom constructors
    public NewUserMigration()
    {
    }

    /// <summary>
    /// Unlike the details constructor, this one leaves IsSuccess and IsNewCreated false and
    /// ImportReference null.
    /// </summary>
    public NewUserMigration(string firstName, string lastName, string samAccount, string domain)
    {
        this.FirstName = firstName;
        this.LastName = lastName;
        this.SamAccount = samAccount;
        this.Domain = domain;
    }

    public NewUserMigration(UserMigrationDetails item)
    {
        // Starts as successful and created. RequiredFieldCheck clears both when all three name
        // fields are empty.
        this.IsSuccess = true;
        this.IsNewCreated = true;
        this.LegacyId = item.LegacyId;
        this.FirstName = item.FirstName;
        this.LastName = item.LastName;
        this.SamAccount = item.SamAccount;
        this.Domain = item.Domain;
        this.UserPrincipalName = item.UserPrincipalName;
        this.EmployeeId = item.EmployeeId;
        this.Email = item.Email;
        this.AdSid = item.AdSid;
        this.AzObjectId = item.AzObjectId;
        this.Process = item.Process;
        this.SubProcess = item.SubProcess;
        // Each item built from details gets a fresh reference, so two imports of the same details
        // never share one.
        this.ImportReference = Guid.NewGuid().ToString();
    }
    #endregion
}
