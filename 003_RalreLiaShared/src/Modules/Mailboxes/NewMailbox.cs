/*
 * Describes a mailbox to be created, with plain properties and no change tracking. Built from
 * MailboxDetails, it copies the names, AdSid, Process and SubProcess, marks itself successful and
 * new, and takes a new GUID as its import reference. Its GetLookup, Tidy and RequiredFieldCheck
 * use the same keys, limits and rule as those in MailboxDetails, so changes to one should be
 * mirrored in the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Mailboxes;

public class NewMailbox : INewModuleItem, IImportModuleDetails
{
    /// <summary>
    /// nameof keeps these field names in step with property renames.
    /// </summary>
    [JsonIgnore]
    public static readonly List<string> NewItemWindowFields = new List<string>() { nameof(MailName1), nameof(MailName2), nameof(MailName3) };

    #region Properties

    public int MailId { get; set; }
    public int? LegacyId { get; set; }


    [StringLength(500, ErrorMessage = "MailName1 Max Length is 500")]
    public string? MailName1 { get; set; }

    [StringLength(500, ErrorMessage = "MailName2 Max Length is 500")]
    public string? MailName2 { get; set; }

    [StringLength(500, ErrorMessage = "MailName3 Max Length is 500")]
    public string? MailName3 { get; set; }

    [StringLength(256, ErrorMessage = "AdSId Max Length is 256")]
    public string? AdSid { get; set; }

    public string? Process { get; set; }
    public string? SubProcess { get; set; }

    public object? Properties { get; set; }

    #endregion


    #region Interfaces

    /// <summary>
    /// Read-only; SetId is the way to assign the id after creation.
    /// </summary>
    public int Id => MailId;

    public string? StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string? ImportReference { get; set; }

    public string GetLookup(string key)
    {
        // Uses the same keys and formats as MailboxDetails.GetLookup, so items built either way
        // can be matched on the same string.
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

    public void Tidy()
    {
        // Names are cut to 500 and AdSid to 256, the same limits as the StringLength attributes.
        MailName1 = MailName1.TrimSafe(500);
        MailName2 = MailName2.TrimSafe(500);
        MailName3 = MailName3.TrimSafe(500);
        AdSid = AdSid.TrimSafe(256);
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }

    public bool RequiredFieldCheck()
    {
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

    #endregion


    public NewMailbox()
    {

    }

    /// <summary>
    /// IsSuccess stays false and ImportReference stays null unless set later.
    /// </summary>
    public NewMailbox(string mailName1)
    {
        MailName1 = mailName1;
    }

    /// <summary>
    /// MailId is not copied and stays 0 until SetId, and Email and Email2 are not carried over;
    /// every call makes a new ImportReference GUID.
    /// </summary>
    public NewMailbox(MailboxDetails item)
    {
        IsSuccess = true;
        IsNewCreated = true;
        LegacyId = item.LegacyId;
        MailName1 = item.MailName1;
        MailName2 = item.MailName2;
        MailName3 = item.MailName3;
        AdSid = item.AdSid;
        Process = item.Process;
        SubProcess = item.SubProcess;
        ImportReference = Guid.NewGuid().ToString();
    }
}
