using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Settings.Menus;
using static RalreLia.Wpf.ViewModel.Reporting.Support.DataMiningUIConfig;

namespace RalreLia.Wpf.ViewModel.Reporting.Support;

/// <summary>
/// One readiness tier for a module: which processes, sub-processes and items count as ready or
/// out of scope, and which link tags and dependencies are followed. The lists start empty for the
/// caller to fill.
/// </summary>
public class ReadinessTierPanel : ITierPanel
{
    private List<string> _tickedFields = new();

    public Guid PanelId { get; set; }
    public DataminingTierPanelType TierType { get; set; }
    public bool IsTopTier { get; set; }
    public int ModuleId { get; set; }
    public string Header { get; set; }
    public string ModuleName { get; set; }

    public bool IncludeArchivedOrDeleted { get; set; }
    public bool IncludePendingApplications { get; set; }
    public bool ExcludeCoreApplications { get; set; }
    public bool IncludeDependencies { get; set; }
    public bool CrossModuleDependencies { get; set; }
    public bool UseStatusForReadiness { get; set; }

    public ObservableCollection<MenuItem> IncludeLinkTags { get; set; } = new();
    public ObservableCollection<MenuItem> ExcludeLinkTags { get; set; } = new();
    public List<int> IncludeLinkTagIds { get; set; } = new();
    public List<int> ExcludeLinkTagIds { get; set; } = new();

    public ObservableCollection<ReadinessTierProcess> Processes { get; set; } = new();

    /// <summary>
    /// What-If ids: items counted as ready, or as out of scope, whatever their process.
    /// </summary>
    public ObservableCollection<int> ReadyItemIds { get; set; } = new();
    public ObservableCollection<int> OutOfScopeItemIds { get; set; } = new();

    public ReadinessTierPanel(int moduleId)
    {
        PanelId = Guid.NewGuid();
        TierType = DataminingTierPanelType.ReadinessTier;
        IsTopTier = false;
        ModuleId = moduleId;
    }

    /// <summary>
    /// Adds What-If ready ids; ids already listed are not added again.
    /// </summary>
    public void AddReadyItemIds(List<int> ids)
    {
        foreach (var id in ids.Where(id => !ReadyItemIds.Contains(id)))
        {
            ReadyItemIds.Add(id);
        }
    }

    public void AddOutOfScopeItemIds(List<int> ids)
    {
        foreach (var id in ids.Where(id => !OutOfScopeItemIds.Contains(id)))
        {
            OutOfScopeItemIds.Add(id);
        }
    }

    /// <summary>
    /// Keeps the stored tier's field names, so a loaded report saves them back unchanged.
    /// </summary>
    public void SetTickedFields(List<string> fields)
    {
        _tickedFields = fields?.ToList() ?? new List<string>();
    }

    public List<string> GetTickedFields()
    {
        return _tickedFields.ToList();
    }

    /// <summary>
    /// The panel's "Readiness" box: ticks all the tier's readiness columns (ReadinessReportMode:
    /// Links, IsReady, ReadyCount) or none. It shows ticked when the tier has any ticked field.
    /// </summary>
    public bool ShowReadinessColumns
    {
        get => _tickedFields.Any();
        set => _tickedFields = value ? Enum.GetNames<ReadinessReportMode>().ToList() : new List<string>();
    }
}
