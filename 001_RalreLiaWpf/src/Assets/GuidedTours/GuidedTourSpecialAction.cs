namespace RalreLia.Wpf.Assets.GuidedTours;

/// <summary>
/// How a guided tour should perform an action
/// </summary>
public enum GuidedTourSpecialAction
{
    /// <summary>
    /// No special actions should be performed
    /// </summary>
    None,

    /// <summary>
    /// Instructs the guided tour to open a grid view context menu
    /// </summary>
    OpenGridViewContextMenu,

    /// <summary>
    /// Instructs the guided tour to open a grid view context sub-menu in the app rationalisation menu
    /// </summary>
    OpenGridViewContextMenuAppRationalisationMenuItem,

    /// <summary>
    /// Instructs the guided tour to open a grid view ribbon menu
    /// </summary>
    OpenGridViewRibbonMenu,
    
    /// <summary>
    /// Instructs the guided tour to open a grid view side panel
    /// </summary>
    OpenGridViewSidePanel,

    /// <summary>
    /// Instructs the guided tour to activate the reports tab
    /// </summary>
    DataminingActivateBuildReportTab,
    
    /// <summary>
    /// Instructs the guided tour to activate the data source tab
    /// </summary>
    DataminingActivateDataSourceTab,
    
    /// <summary>
    /// Instructs the guided tour to activate the filters tab
    /// </summary>
    DataminingActivateFiltersTab,
    
    /// <summary>
    /// Instructs the guided tour to activate the link options tab
    /// </summary>
    DataminingActivateLinkOptionsTab,
}
