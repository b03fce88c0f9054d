/*
 * Turns project settings into a readiness-tier panel for the data mining UI, and turns such a
 * panel back into the shared ReadinessTier model used by reporting. GetReadinessTier fills in the
 * panel from the module settings, the link tags and the visible process tree.
 * ReadinessPanelToReadinessTier then reads the user's choices off that same panel, so the check
 * marks and ReadyOutOfScope values set here are what the conversion later collects. Two small
 * panel types, one for blueprint columns and one for custom expression columns, implement the
 * tier-panel interface with a fixed header and tier type.
 */
using System;
using System.Linq;
using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.ViewModel.Reporting.Support;

/// <summary>
/// Panel entry for blueprint columns; it carries only the shared panel fields, and its type is
/// fixed as BlueprintColumns.
/// </summary>
public class BlueprintColumnsPanel : DataMiningUIConfig.ITierPanel
{
    public Guid PanelId { get; set; }
    public DataMiningUIConfig.DataminingTierPanelType TierType { get; set; }
    public bool IsTopTier { get; set; }
    public int                     ModuleId { get; set; }
    public string Header { get; set; }

    public BlueprintColumnsPanel()
    {
        // Each instance gets a new Guid, so two blueprint panels in the same list can still be
        // told apart by PanelId.
        this.PanelId = Guid.NewGuid();
        this.IsTopTier = false;
        this.Header = "Blueprint Columns";
        this.TierType = DataMiningUIConfig.DataminingTierPanelType.BlueprintColumns;
    }
}

public class DataminingWpfHelper
{
    /// <summary>
    /// Builds a readiness panel for one module. A module missing from projectConfig.Core gets only
    /// a header, and only when it is Dependencies; any other missing module keeps its constructor
    /// defaults, with no processes or link tags added here.
    /// </summary>
    public static ReadinessTierPanel GetReadinessTier( int moduleId, RalreLia.Shared.Settings.ProjectSettings projectConfig)
    {
        ReadinessTierPanel tier = new ReadinessTierPanel( moduleId );
        if ( !projectConfig.Core.ContainsKey( moduleId ))
        {
            if ( moduleId == (int)ModuleType.Dependencies ) 
            {
                tier.Header = "Dependencies Readiness Tier"; 
                tier.ModuleName = "Dependency";
            }
        }
        else
        {
            var core = projectConfig.Core[moduleId];
            // The singular module name feeds both the header and ModuleName; for example, a
            // SingularName of "Device" gives the header "Device Readiness Tier".
            tier.Header = core.ModuleSettings.SingularName + " Readiness Tier";
            tier.ModuleName = core.ModuleSettings.SingularName;

            // The include and exclude lists each get their own item built from every visible link
            // tag, so ticking a tag in one list leaves the same tag unticked in the other.
            tier.IncludeLinkTags = new();
            tier.ExcludeLinkTags = new();
            foreach ( var l in projectConfig.Project.CombinedLinkTagsVisible )
            {
                tier.IncludeLinkTags.Add( new ( l ) );
                tier.ExcludeLinkTags.Add( new ( l ) );
            }

            // Pre-ticks each include item whose MenuFilterId appears in the panel's
            // IncludeLinkTagIds; an id with no matching tag is ignored.
            foreach ( int i in tier.IncludeLinkTagIds )
            {
                foreach ( var lt in tier.IncludeLinkTags )
                {
                    if ( lt.MenuFilterId == i )
                    {
                        lt.IsChecked = true;
                    }
                }
            }
            
            foreach ( int i in tier.ExcludeLinkTagIds )
            {
                foreach ( var lt in tier.ExcludeLinkTags )
                {
                    if ( lt.MenuFilterId == i )
                    {
                        lt.IsChecked = true;
                    }
                }
            }

            foreach ( var p in core.VisibleProcessList )
            {
                ReadinessTierProcess rtp = new ( p.ProcessId, p.ProcessName );
                // Ready maps to 1 and OutOfScope to -1; any other status leaves the value set by
                // the ReadinessTierProcess constructor.
                if ( p.StatusId == (int)ProcessStatus.Ready ) rtp.ReadyOutOfScope = 1;
                if ( p.StatusId == (int)ProcessStatus.OutOfScope ) rtp.ReadyOutOfScope = -1;

                // Sub-processes use the same status mapping and are nested under their parent,
                // which gives a two-level tree.
                foreach ( var sp in p.SubProcesses )
                {
                    ReadinessTierProcess subProcessTier = new ( sp.SubProcessId, sp.SubProcessName );
                    if ( sp.StatusId == (int)ProcessStatus.Ready ) subProcessTier.ReadyOutOfScope = 1;
                    if ( sp.StatusId == (int)ProcessStatus.OutOfScope ) subProcessTier.ReadyOutOfScope = -1;

                    rtp.SubProcesses.Add( subProcessTier );
                }

                tier.Processes.Add( rtp );
            }
        }
        return tier;
    }

    /// <summary>
    /// Copies a panel's settings into the shared ReadinessTier. Only checked link tags are kept, as
    /// their MenuFilterIds, and a null or empty tag list gives an empty id list.
    /// </summary>
    public static RalreLia.Shared.Project.Reporting.Support.ReadinessTier ReadinessPanelToReadinessTier( ReadinessTierPanel uiTier )
    {
        RalreLia.Shared.Project.Reporting.Support.ReadinessTier tier = new();
        tier.ModuleId = uiTier.ModuleId;
        tier.IncludeArchivedOrDeleted = uiTier.IncludeArchivedOrDeleted;
        tier.IncludePendingApplications = uiTier.IncludePendingApplications;
        tier.ExcludeCoreApplications = uiTier.ExcludeCoreApplications;
        tier.IncludeDependencies = uiTier.IncludeDependencies;
        tier.CrossModuleDependencies = uiTier.CrossModuleDependencies;
        tier.UseStatusForReadiness = uiTier.UseStatusForReadiness;

        tier.IncludeLinkTagIds = new();
        if ( uiTier.IncludeLinkTags != null && uiTier.IncludeLinkTags.Any() )
        {
            foreach ( var l in uiTier.IncludeLinkTags.Where(x => x.IsChecked ))
            {
                tier.IncludeLinkTagIds.Add( l.MenuFilterId );
            }
        }

        tier.ExcludeLinkTagIds = new();
        if ( uiTier.ExcludeLinkTags != null && uiTier.ExcludeLinkTags.Any() )
        {
            foreach ( var l in uiTier.ExcludeLinkTags.Where(x => x.IsChecked ))
            {
                tier.ExcludeLinkTagIds.Add( l.MenuFilterId );
            }
        }

        // Per-process readiness is copied only when readiness is not taken from status. An entry
        // whose ReadyOutOfScope is neither 1 nor -1 goes into no list.
        if ( !uiTier.UseStatusForReadiness )
        {
            foreach ( var p in uiTier.Processes )
            {
                if ( p.ReadyOutOfScope == 1 ) tier.ReadyProcessIds.Add( p.Id );
                if ( p.ReadyOutOfScope == -1 ) tier.OutOfScopeProcessIds.Add( p.Id );

                foreach ( var sp in p.SubProcesses )
                {
                    if ( sp.ReadyOutOfScope == 1 ) tier.ReadySubProcessIds.Add( sp.Id );
                    if ( sp.ReadyOutOfScope == -1 ) tier.OutOfScopeSubProcessIds.Add( sp.Id );
                }
            }
        }

        // Item ids are copied whatever the value of UseStatusForReadiness.
        foreach ( var r in uiTier.ReadyItemIds )
        {
            tier.ReadyItemIds.Add( r );
        }

        foreach ( var r in uiTier.OutOfScopeItemIds )
        {
            tier.OutOfScopeItemIds.Add( r );
        }
        return tier;
    }
}

public class ExpressionColumnsPanel : DataMiningUIConfig.ITierPanel
{
    public Guid PanelId { get; set; }
    public DataMiningUIConfig.DataminingTierPanelType TierType { get; set; }
    public bool IsTopTier { get; set; }
    public int                     ModuleId { get; set; }
    public string Header { get; set; }

    public ExpressionColumnsPanel()
    {
        this.PanelId = Guid.NewGuid();
        this.IsTopTier = false;
        this.Header = "Custom Column Expressions";
        this.TierType = DataMiningUIConfig.DataminingTierPanelType.ExpressionColumns;
    }
}
