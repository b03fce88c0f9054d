using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Extensions;

#nullable enable

namespace RalreLia.Shared.Modules.Defects;

/// <summary>
/// A defect to create, raised against InstanceId, or against each of InstanceIds, of the module
/// it is posted to.
/// </summary>
public class NewDefect : Interfaces.INewModuleItem, Interfaces.IImportModuleDetails
{
    public int DefectId { get; set; }
    public int? LegacyId { get; set; }
    public int InstanceId { get; set; }
    /// <summary>
    /// Starts as an empty list, so an item built with the parameterless constructor has no null
    /// InstanceIds.
    /// </summary>
    public List<int> InstanceIds { get; set; } = new();

    [StringLength(500, ErrorMessage = "ShortDescription Max Length is 500")]
    public string? ShortDescription { get; set; }
    public string? BusinessImpact { get; set; }
    public string? Process { get; set; }
    public string? SubProcess { get; set; }
    public object? Properties { get; set; } = null;

    [Newtonsoft.Json.JsonIgnore]
    public static readonly List<string> NewItemWindowFields = new() { "ShortDescription", "BusinessImpact" };

    #region INewModuleItem Properties
    /// <summary>
    /// Id reads DefectId, so SetId changes Id too.
    /// </summary>
    public int Id => DefectId;
    public string? StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string? ImportReference { get; set; }

    public string? GetLookup(string key)
    {
        // Keys match without regard to case. An unknown key throws rather than returning null.
        switch (key.ToLower())
        {
            case "id":
                return $"{Id}".ToLowerSafe() ?? "";
            case "legacyid":
                // A null LegacyId interpolates to an empty string, so this lookup gives "" rather
                // than a number.
                return $"{LegacyId}".ToLowerSafe() ?? "";
            case "shortdescription":
                return ShortDescription.ToLowerSafe() ?? "";
            default:
                throw new System.ArgumentException($"Invalid Key: {key}");
        }
    }

    public void Tidy()
    {
        // Only ShortDescription is capped here, at the 500 of its StringLength. The other fields
        // get no limit.
        this.ShortDescription = this.ShortDescription.TrimSafe(500);
        this.BusinessImpact = this.BusinessImpact.TrimSafe();
        this.Process = this.Process.TrimSafe();
        this.SubProcess = this.SubProcess.TrimSafe();
    }

    public bool RequiredFieldCheck()
    {
        // Only an empty ShortDescription fails. The item is then marked neither successful nor
        // created, and StatusMsg holds the reason.
        if (!string.IsNullOrEmpty(ShortDescription)) return true;

        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = "ShortDescription is required";

        return false;
    }

    public void SetId(int id)
    {
        DefectId = id;
    }
    #endregion

    #region custom constructors
    public NewDefect()
    {
    }

    public NewDefect(DefectDetails item)
    {
        this.IsSuccess = true;
        this.IsNewCreated = true;
        this.LegacyId = item.LegacyId;
        this.ShortDescription = item.ShortDescription;
        this.BusinessImpact = item.BusinessImpact;
        // A missing InstanceId in the details becomes 0.
        this.InstanceId = item.InstanceId ?? 0;
        this.Process = item.Process;
        this.SubProcess = item.SubProcess;
        // Each item built from details gets its own reference, so two imports of the same details
        // never share one.
        this.ImportReference = Guid.NewGuid().ToString();
    }
    #endregion
}
