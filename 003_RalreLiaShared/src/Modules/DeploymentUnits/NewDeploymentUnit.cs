using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Extensions;

#nullable enable

namespace RalreLia.Shared.Modules.DeploymentUnits;

/// <summary>
/// A deployment unit to create or import under TargetModuleId. Lookups match it by id, legacy id or
/// name.
/// </summary>
public class NewDeploymentUnit : Interfaces.INewModuleItem, Interfaces.IImportModuleDetails
{
    public int DeployUnitId { get; set; }
    public int? LegacyId { get; set; }
    public int TargetModuleId { get; set; }

    [StringLength(500, ErrorMessage = "DeployUnit Max Length is 500")]
    public string? DeployUnit { get; set; }

    [StringLength(256, ErrorMessage = "ShortLocation Max Length is 256")]
    public string? ShortLocation { get; set; }

    [StringLength(256, ErrorMessage = "Email Max Length is 256")]
    public string? Email { get; set; }

    [StringLength(256, ErrorMessage = "Email2 Max Length is 256")]
    public string? Email2 { get; set; }
    public bool UseUtcTimeOffset { get; set; }
    public decimal? UtcTimeOffset { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public string? Process { get; set; }
    public string? SubProcess { get; set; }
    public object? Properties { get; set; } = null;

    [Newtonsoft.Json.JsonIgnore]
    public static readonly List<string> NewItemWindowFields = new() { "DeployUnit", "ShortLocation" };

    #region INewModuleItem Properties
    /// <summary>
    /// Id reads DeployUnitId, so SetId changes Id too.
    /// </summary>
    public int Id => DeployUnitId;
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

            case "deployunit":
                return DeployUnit.ToLowerSafe() ?? "";

            default:
                throw new System.ArgumentException($"Invalid Key: {key}");
        }
    }

    public void Tidy()
    {
        // Limits match the StringLength attributes above.
        this.DeployUnit = this.DeployUnit.TrimSafe(500);
        this.ShortLocation = this.ShortLocation.TrimSafe(256);
        this.Email = this.Email.TrimSafe(256);
        this.Email2 = this.Email2.TrimSafe(256);
        // Process and SubProcess get no length limit.
        this.Process = this.Process.TrimSafe();
        this.SubProcess = this.SubProcess.TrimSafe();
    }

    public bool RequiredFieldCheck()
    {
        // Only the deployment unit name is required.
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
    #endregion

    #region custom constructors
    public NewDeploymentUnit()
    {
    }

    /// <summary>
    /// Unlike the details constructor, this one leaves IsSuccess and IsNewCreated false and
    /// ImportReference null.
    /// </summary>
    public NewDeploymentUnit(string deployUnit, int targetModuleId)
    {
        this.DeployUnit = deployUnit;
        this.TargetModuleId = targetModuleId;
    }

    public NewDeploymentUnit(DeploymentUnitDetails item)
    {
        // Starts as successful and created. RequiredFieldCheck clears both when DeployUnit is
        // empty.
        this.IsSuccess = true;
        this.IsNewCreated = true;
        this.LegacyId = item.LegacyId;
        this.TargetModuleId = item.TargetModuleId;
        this.DeployUnit = item.DeployUnit;
        this.ShortLocation = item.ShortLocation;
        this.Email = item.Email;
        this.Email2 = item.Email2;
        this.UseUtcTimeOffset = item.UseUtcTimeOffset;
        this.UtcTimeOffset = item.UtcTimeOffset;
        this.StartDate = item.StartDate;
        this.EndDate = item.EndDate;
        this.Process = item.Process;
        this.SubProcess = item.SubProcess;
        // Each item built from details gets a fresh reference, so two imports of the same details
        // never share one.
        this.ImportReference = Guid.NewGuid().ToString();
    }
    #endregion
}
