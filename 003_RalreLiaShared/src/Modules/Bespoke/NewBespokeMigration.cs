/*
 * Holds one bespoke record being imported, with its name fields, directory id and process labels,
 * plus status fields reporting how its import went. The constructor that takes
 * BespokeMigrationDetails copies the source fields, marks the item as a successful new creation
 * and gives it a fresh GUID reference. Tidy normalises the strings, and RequiredFieldCheck rejects
 * the item when BespokeName1 is empty and records why in the status fields. GetLookup builds
 * lowercased text keys, and SetId stores the assigned key, which Id then exposes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Extensions;

#nullable enable

namespace RalreLia.Shared.Modules.Bespoke;

public class NewBespokeMigration : Interfaces.INewModuleItem, Interfaces.IImportModuleDetails
{
    public int BespokeId { get; set; }
    public int? LegacyId { get; set; }

    [StringLength(500, ErrorMessage = "BespokeName1 Max Length is 500")]
    public string? BespokeName1 { get; set; }

    [StringLength(500, ErrorMessage = "BespokeName2 Max Length is 500")]
    public string? BespokeName2 { get; set; }

    [StringLength(500, ErrorMessage = "BespokeName3 Max Length is 500")]
    public string? BespokeName3 { get; set; }

    [StringLength(256, ErrorMessage = "AdSid Max Length is 256")]
    public string? AdSid { get; set; }
    public string? Process { get; set; }
    public string? SubProcess { get; set; }
    /// <summary>
    /// Left null by every constructor shown.
    /// </summary>
    public object? Properties { get; set; } = null;



    [Newtonsoft.Json.JsonIgnore]
    public static readonly List<string> NewItemWindowFields = new() { "BespokeName1", "BespokeName2", "BespokeName3" };



    #region INewModuleItem Properties
    /// <summary>
    /// Stays 0 until SetId is called, because no constructor shown sets BespokeId.
    /// </summary>
    public int Id => BespokeId;
    public string? StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string? ImportReference { get; set; }


    public string? GetLookup(string key)
    {
        // Keys match in any letter case, and a null key throws before the switch runs.
        switch (key.ToLower())
        {
            case "id":
                return $"{Id}".ToLowerSafe() ?? "";

            case "legacyid":
                // A null LegacyId interpolates to an empty string.
                return $"{LegacyId}".ToLowerSafe() ?? "";

            case "bespokename":
                // Only BespokeName1 forms this key, so records that differ only in names 2 or 3
                // share it.
                return BespokeName1.ToLowerSafe() ?? "";

            case "adsid":
                return AdSid.ToLowerSafe() ?? "";

            case "bespokenameall":
                string temp = $"{BespokeName1.ToLowerSafe()}-{BespokeName2.ToLowerSafe()}-{BespokeName3.ToLowerSafe()}";

                // When none of the three names adds any text, the joined key is just the two
                // dashes, so an empty string is returned instead.
                if (temp == "--") return "";
                else return temp;

            default:
                throw new System.ArgumentException($"Invalid Key: {key}");
        }
    }

    public void Tidy()
    {
        // These limits match the StringLength attributes above.
        this.BespokeName1 = this.BespokeName1.TrimSafe(500);
        this.BespokeName2 = this.BespokeName2.TrimSafe(500);
        this.BespokeName3 = this.BespokeName3.TrimSafe(500);
        this.AdSid = this.AdSid.TrimSafe(256);
        this.Process = this.Process.TrimSafe();
        this.SubProcess = this.SubProcess.TrimSafe();
    }

    public bool RequiredFieldCheck()
    {
        // A name of only spaces passes this check.
        if (!string.IsNullOrEmpty(BespokeName1)) return true;

        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = "BespokeName1 is required";

        return false;
    }

    public void SetId(int id)
    {
        BespokeId = id;
    }
    #endregion

    #region customn constructors
    public NewBespokeMigration()
    {
    }
    /// <summary>
    /// Create new NewBespokeMigration object by passing in the first bespoke name
    /// </summary>
    /// <param name="bespokeName1"></param>
    public NewBespokeMigration(string bespokeName1)
    {
        this.BespokeName1 = bespokeName1;
    }

    public NewBespokeMigration(BespokeMigrationDetails item)
    {
        this.IsSuccess = true;
        this.IsNewCreated = true;
        this.LegacyId = item.LegacyId;
        this.BespokeName1 = item.BespokeName1;
        this.BespokeName2 = item.BespokeName2;
        this.BespokeName3 = item.BespokeName3;
        this.AdSid = item.AdSid;
        this.Process = item.Process;
        this.SubProcess = item.SubProcess;
        // Each new instance gets its own GUID, even for identical source details.
        this.ImportReference = Guid.NewGuid().ToString();
    }
    #endregion
}
