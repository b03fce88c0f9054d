using System.Collections.Generic;
using RalreLia.Shared.Settings.ModuleParts;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.Assets.GuidedTours;

/// <summary>
/// The guided tours, by the name that a tour button passes as its command parameter.
/// </summary>
public static class Tours
{
    public static RadCallout NewGuidedTourCallout(GuidedTourCallout content)
    {
        return new RadCallout { Content = content };
    }

    /// <summary>
    /// Steps of the named tour, worded for the given module. An unknown name gives no steps.
    /// </summary>
    public static List<GuidedTourStep> GetTour(string tourName, SettingsCollection moduleConfig)
    {
        var items = moduleConfig?.ModuleSettings?.PluralName ?? "items";
        switch (tourName)
        {
            case "GridView":
                return
                [
                    new("PrimaryGrid", "Grid", $"All {items} of the chosen filter. Double-click a row to open its details."),
                    new("GridRibbonView", "Ribbon", "Search, filter segments and reports.", GuidedTourSpecialAction.OpenGridViewRibbonMenu),
                    new("SidePanelBar", "Side panel", "Filter the grid by process, blueprint and more.", GuidedTourSpecialAction.OpenGridViewSidePanel),
                    new("ToolBar", "Actions", $"Actions on the selected {items}.", GuidedTourSpecialAction.OpenGridViewContextMenu),
                ];
            case "Datamining":
                return
                [
                    new("DataSourceTab", "Data source", "Pick the modules and fields to report on.", GuidedTourSpecialAction.DataminingActivateDataSourceTab),
                    new("FiltersTab", "Filters", "Limit the rows of the report.", GuidedTourSpecialAction.DataminingActivateFiltersTab),
                    new("LinkOptionsTab", "Link options", "Choose how linked items are joined.", GuidedTourSpecialAction.DataminingActivateLinkOptionsTab),
                    new("BuildReportTab", "Build", "Run, save and export the report.", GuidedTourSpecialAction.DataminingActivateBuildReportTab),
                ];
            default:
                return [];
        }
    }
}
