using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Defects;

/// <summary>
/// A defect as the details view shows and saves it. A defect is raised against an item of
/// another module (its parent). Field-level presence is tracked in FieldStatus; the tracked
/// setters raise HasUpdates only when the value changes.
/// </summary>
[JsonConverter(typeof(JsonFieldStatusConvertor))]
public class DefectDetails : Project.Common.CommonDetailsViewProperties, IModuleItemDetails, IHasDefectParent
{
    #region Properties

    private int? _legacyId;
    private string? _shortDescription;
    private string? _businessImpact;
    private string? _resolution;
    private int? _priorityId;
    private int? _severityId;
    private int? _statusId;

    public int DefectId { get; set; }
    public int? LegacyId { get => _legacyId; set => Track(ref _legacyId, value); }

    [StringLength(500, ErrorMessage = "ShortDescription Max Length is 500")]
    public string? ShortDescription { get => _shortDescription; set => Track(ref _shortDescription, value); }

    public string? BusinessImpact { get => _businessImpact; set => Track(ref _businessImpact, value); }
    public string? Resolution { get => _resolution; set => Track(ref _resolution, value); }
    public int? PriorityId { get => _priorityId; set => Track(ref _priorityId, value); }
    public string? Priority { get; set; }
    public int? SeverityId { get => _severityId; set => Track(ref _severityId, value); }
    public string? Severity { get; set; }
    public int? StatusId { get => _statusId; set => Track(ref _statusId, value); }
    public string? Status { get; set; }

    /// <summary>
    /// The item the defect was raised against; plain properties, set by the server.
    /// </summary>
    public string? InstanceTitle { get; set; }
    public int? InstanceId { get; set; }
    public int? InstanceModuleId { get; set; }
    public string? InstanceModule { get; set; }

    public string? ItemName { get; set; }

    /// <summary>
    /// The new item gets a fresh reference and this record keeps the same one, so an import result
    /// can be matched back to its source row.
    /// </summary>
    public NewDefect GetNewItem()
    {
        var newItem = new NewDefect(this);
        ImportReference = newItem.ImportReference;
        return newItem;
    }

    public Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; }

    public DefectDetails()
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

    public void Trim()
    {
        ShortDescription = ShortDescription.TrimSafe();
        BusinessImpact = BusinessImpact.TrimSafe();
        Resolution = Resolution.TrimSafe();
        TrimCommon();
    }

    #endregion

    #region Interfaces

    public int Id { get => DefectId; set => DefectId = value; }

    public string? StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string? ImportReference { get; set; }

    /// <summary>
    /// Keys are case-insensitive and values are lowercased. An unknown key throws.
    /// </summary>
    public string GetLookup(string key)
    {
        return key.ToLower() switch
        {
            "id" => (Id.ToString()).ToLowerSafe() ?? "",
            "legacyid" => (LegacyId.ToString()).ToLowerSafe() ?? "",
            "shortdescription" => (ShortDescription).ToLowerSafe() ?? "",
            _ => throw new ArgumentException($"Invalid Key: {key}"),
        };
    }

    public void Tidy()
    {
        ShortDescription = ShortDescription.TrimSafe(500);
        BusinessImpact = BusinessImpact.TrimSafe();
        Resolution = Resolution.TrimSafe();
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }

    /// <summary>
    /// Only ShortDescription is required.
    /// </summary>
    public bool RequiredFieldCheck()
    {
        if (!string.IsNullOrEmpty(ShortDescription)) return true;
        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = $"{nameof(ShortDescription)} is required";
        return false;
    }

    public void SetId(int id)
    {
        DefectId = id;
    }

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
