/*
 * Code-behind for a Telerik-based window where a user builds, runs and explores a data mining
 * report held by a DataMiningReportViewModel. The constructors create the view model and subscribe
 * to its result, alert and before-run events and to its collection of side-panel tiers, which the
 * window mirrors as panel controls in PanelBar. Each run passes through ViewModelBeforeRunReport,
 * which saves the grid's column filters, and then OnDataMiningResult, which loads the result into
 * PrimaryGrid, rebuilds the per-module context menus and restores those filters. Grid actions such
 * as opening details, copying IDs and What-If marking read IDs from the selected rows, and status
 * messages go through ApiMessageResultReceived, which shows a coloured bar that a timer hides.
 * Closing the window cancels work, drops the subscriptions and releases the view model's data.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.GuidedTours;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.GridView;
using RalreLia.Wpf.View.Reporting.Support;
using RalreLia.Wpf.ViewModel.Reporting;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using RalreLia.Shared;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.RibbonView;
using RalreLia.Wpf.ViewModel;
using RalreLia.Wpf.ViewModel.Common;
using Telerik.Windows;
using Telerik.Windows.Data;
using RalreLia.Wpf.ViewModel.Reporting.Support;

namespace RalreLia.Wpf.View.Reporting;

using RalreLia.Wpf.Project;
using System.Windows.Controls;
using System.Collections.Specialized;
using RalreLia.Shared.Project.Reporting.Support;
using static RalreLia.Wpf.ViewModel.Reporting.Support.DataMiningUIConfig;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using RalreLia.Wpf.Assets.Converters;

/// <summary>
/// Interaction logic for DataMiningReportWindow.xaml
/// </summary>
public partial class DataMiningReportWindow 
{
    /// <summary>
    /// The view model created in the first constructor and also set as DataContext. Every other
    /// member reads it, and the Closed handler nulls several of its properties, so nothing should
    /// use it after the window closes.
    /// </summary>
    private DataMiningReportViewModel _dataContext { get; set; }

    /// <summary>
    /// Hides the alert bar three seconds after the latest message. ApiMessageResultReceived
    /// restarts it on each message and the tick handler stops it, so it fires at most once per
    /// burst of messages.
    /// </summary>
    private readonly DispatcherTimer _showAlertTimer;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="openInViewMode">when true hides the ribbon buttons used for creating reports </param>
    /// <param name="showChildCategory"></param>
    public DataMiningReportWindow(bool openInViewMode, bool showChildCategory)
    {
        // Every public constructor chains to this one, so the subscriptions made below exist for
        // each window and are the ones the Closed handler removes.
        InitializeComponent();
        Closed += DataMiningReportWindow_Closed;

        // Sizes the window to 90% of the main window's rendered size, so a 1000 by 800 main window
        // gives 900 by 720. ActualHeight and ActualWidth are rendered sizes, so the main window
        // must already be laid out.
        Height = System.Windows.Application.Current.MainWindow.ActualHeight * 0.9;
        Width = System.Windows.Application.Current.MainWindow.ActualWidth * 0.9;
        _showAlertTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(3)};
        _showAlertTimer.Tick += OnShowAlertTimerTick;

        _dataContext = new DataMiningReportViewModel(showChildCategory);
        // Subscribed before any Init call, so the panels the view model adds while loading a
        // module or report are turned into controls in PanelBar.
        _dataContext.UIConfig.PanelTiers.CollectionChanged += PanelTiers_CollectionChanged;

        _dataContext.OnDataMiningResult += OnDataMiningResult;
        _dataContext.OnShowAlertBarMessage += OnShowAlertBarMessage;
        _dataContext.BeforeRunReport += ViewModelBeforeRunReport;
        // Builder mode is the inverse of the view-only flag: passing true for openInViewMode sets
        // InReportBuilderMode to false.
        _dataContext.InReportBuilderMode = !openInViewMode;
        // Set last, so bindings see the view model only after all the event handlers are attached.
        DataContext = _dataContext;
    }
    
    /// <summary>
    /// Constructor, 
    /// For displaying using module type and specific Ids
    /// </summary>
    /// <param name="module"></param>
    /// <param name="ids"></param>
    /// <param name="openInViewMode">when true hides the ribbon buttons used for creating reports </param>
    /// <param name="showChildCategory"></param>
    public DataMiningReportWindow(RalreLia.Shared.Enum.ModuleType module, List<int> ids = null, bool openInViewMode = false, bool showChildCategory = false) : this(openInViewMode, showChildCategory)
    {
        // Runs after the chained constructor has built the view model and hooked its events, so
        // panels and results produced by Init reach the window.
        _dataContext.Init(module, ids);
    }

    /// <summary>
    /// Constructor, for displaying saved reports
    /// </summary>
    /// <param name="reportId"></param>
    /// <param name="ids"></param>
    /// <param name="openInViewMode">when true hides the ribbon buttons used for creating reports </param>
    /// <param name="showChildCategory"></param>
    public DataMiningReportWindow(int reportId, List<int> ids, bool openInViewMode, bool showChildCategory = false) : this(openInViewMode, showChildCategory)
    {
        // Same order as the module overload: the chained constructor wires the events first, then
        // Init loads the saved report with the given ids.
        _dataContext.Init(reportId, ids);
    }

    /// <summary>
    /// Raised by the view model before a run. It snapshots the current column filters so
    /// OnDataMiningResult can put them back once the grid is reloaded, and sets the reapply flag
    /// only when at least one filter exists.
    /// </summary>
    private void ViewModelBeforeRunReport(object? sender, EventArgs e)
    {
        _prevGridFilters = PrimaryGrid.ExportGridFilters();
        _reapplyPreviousFilters =  _prevGridFilters.Any();
    }
    /// <summary>
    /// Column filters saved before a run. It is replaced with an empty list after each result and
    /// when filters are cleared, so a snapshot is applied at most once.
    /// </summary>
    private List<ColumnFilterDescriptor> _prevGridFilters = new();
    
    /// <summary>
    /// Removes the search text and every column filter before running the report again, so the new
    /// result is shown unfiltered.
    /// </summary>
    private void ClearFiltersAndRunReport(object? sender, EventArgs e)
    {
        GridTools.ClearSearchText();
        // I know this is horrendous but it just seems to work!
        // https://www.telerik.com/forums/clear-filters-programmatically
        PrimaryGrid.FilterDescriptors.SuspendNotifications();

        foreach (var column in PrimaryGrid.Columns)
        {
            column.ClearFilters();
        }

        PrimaryGrid.FilterDescriptors.ResumeNotifications();
        
        // The descriptor collection itself is also cleared after notifications resume, and the
        // saved snapshot is emptied, so even if the reapply flag is still set, only an empty list
        // can be reimported.
        PrimaryGrid.FilterDescriptors.Clear();
        _prevGridFilters = new List<ColumnFilterDescriptor>();
        _dataContext.RunReport();
    }

    /// <summary>
    /// Delegates to the view model with false as its second argument; whether the report then runs
    /// is decided there.
    /// </summary>
    public void LoadReport(int reportId)
    {
        _dataContext.LoadReport(reportId, false);
    }

    /// <summary>
    /// Call LoadReportById in DataMiningReportViewModel to run specific reports for specific ids
    /// </summary>
    /// <param name="dmrId">Id for the datamining report in the DB</param>
    /// <param name="ids">Ids we are passing to datamining report source data</param>
    public void LoadAndRunReportById(int dmrId, List<int> ids)
    {
        _dataContext.LoadAndRunReportById(dmrId, ids);
    }
    
    /// <summary>
    /// Loads a report object already in memory. andRunReport defaults to true, so callers get an
    /// immediate run unless they pass false.
    /// </summary>
    public void LoadReport(DataMiningReport report, bool andRunReport = true)
    {
        _dataContext.LoadAndRunReport(report, andRunReport);
    }

    /// <summary>
    /// Runs the given report against an explicit list of IDs. The data source manager is told the
    /// IDs first, then the report's DataSource is replaced with one built from the same list, which
    /// changes the caller's report object.
    /// </summary>
    public void LoadReport(DataMiningReport report, List<int> ids)
    {
        _dataContext.DataSourceManager.SetExplicitIds(ids);
        report.DataSource = new RalreLia.Shared.Project.Reporting.Support.ReportDataSource(ids);
        _dataContext.LoadAndRunReport(report);
    }
    
    /// <summary>
    /// These two delegate directly to the view model; the window keeps no state of its own around
    /// them.
    /// </summary>
    public void WaitForIds()
    {
        _dataContext.WaitForIds();
    }
   
    public void LoadIds(List<int> ids)
    {
        _dataContext.LoadIds(ids);
    }
    
    /// <summary>
    /// Handles each completed run: loads the result into PrimaryGrid with the current name-display
    /// and colour-rule settings, refreshes the context menus, optionally collapses the side panels
    /// and restores the filters captured by ViewModelBeforeRunReport.
    /// </summary>
    private void OnDataMiningResult(object? sender, DataminingReportResult e)
    {
        var colorStyleRuleColumns =
                _dataContext.ExpressionColumnViewModel.ColorStyleRuleColumns.ToList(); //I have to do this convert everytime the result set is reloaded as it stops the conditional colours being removed when sorting/filtering

        PrimaryGrid.LoadDataMiningResult(e, _dataContext.UIConfig.DisplayInternalColumnNames, _dataContext.ProjectConfig.ProjectHelpers, colorStyleRuleColumns);
        InitContextMenu(e);
        // Panels collapse after every result unless the Disable Auto Collapse box is ticked; an
        // undetermined check state counts as unticked.
        if (!DisableAutoCollapse.IsChecked.GetValueOrDefault())
        {
            PanelBar.CollapseAll();
        }

        // Filters are imported only after the grid holds the new result. The flag and snapshot are
        // reset in both branches, so the next run starts with no pending filters.
        if (_reapplyPreviousFilters)
        {
            PrimaryGrid.ImportGridFilters(_prevGridFilters);
        }

        _reapplyPreviousFilters = false;
        _prevGridFilters = new List<ColumnFilterDescriptor>();
    }

    /// <summary>
    /// Called after every result. All module context menus start collapsed, and only those whose
    /// reporting tier's prefixed ID column is present in the result are shown and bound to the
    /// grid.
    /// </summary>
    private void InitContextMenu(DataminingReportResult results)
    {
        // Mange viewing of datamining report tier context menus on the grid
        CtxApplications.Visibility = Visibility.Collapsed;
        CtxUserMigrations.Visibility = Visibility.Collapsed;
        CtxDevices.Visibility = Visibility.Collapsed;
        CtxMailboxes.Visibility = Visibility.Collapsed;
        CtxBespokeModule.Visibility = Visibility.Collapsed;
        CtxDeploymentUnits.Visibility = Visibility.Collapsed;
        CtxDefects.Visibility = Visibility.Collapsed;
        CtxTasks.Visibility = Visibility.Collapsed;
        
        // Removing the handler before adding it keeps exactly one ReloadReportRequest subscription
        // per menu, even though this method runs once per result. Without the removal, each run
        // would add another handler, and a single request would rerun the report several times.
        CtxApplications.ReloadReportRequest -= ReloadReportRequest;
        CtxUserMigrations.ReloadReportRequest -= ReloadReportRequest;
        CtxDevices.ReloadReportRequest -= ReloadReportRequest;
        CtxMailboxes.ReloadReportRequest -= ReloadReportRequest;
        CtxBespokeModule.ReloadReportRequest -= ReloadReportRequest;
        CtxDeploymentUnits.ReloadReportRequest -= ReloadReportRequest;
        CtxDefects.ReloadReportRequest -= ReloadReportRequest;
        CtxTasks.ReloadReportRequest -= ReloadReportRequest;
        
        CtxApplications.ReloadReportRequest += ReloadReportRequest;
        CtxUserMigrations.ReloadReportRequest += ReloadReportRequest;
        CtxDevices.ReloadReportRequest += ReloadReportRequest;
        CtxMailboxes.ReloadReportRequest += ReloadReportRequest;
        CtxBespokeModule.ReloadReportRequest += ReloadReportRequest;
        CtxDeploymentUnits.ReloadReportRequest += ReloadReportRequest;
        CtxDefects.ReloadReportRequest += ReloadReportRequest;
        CtxTasks.ReloadReportRequest += ReloadReportRequest;
        

        // Only reporting tiers are checked. For example, a result containing the prefixed Devices
        // ID column makes the Devices menu visible, while a Devices tier without that column
        // leaves it hidden.
        foreach (var tierPanel in _dataContext.UIConfig.PanelTiers.Where(x => x.TierType == DataminingTierPanelType.ReportingTier).ToList())
        {
            var idColName = ProjectHelpers.GetPrefixedIdColumnName(tierPanel.ModuleId);
            var columns = results.Columns.Values;
            if (columns.Any(x => x.PrefixedName == idColName))
            {
                // A module type with no case here leaves every menu hidden for that tier.
                switch((ModuleType)tierPanel.ModuleId)
                {
                    case ModuleType.Applications:
                        CtxApplications.Visibility = Visibility.Visible;
                        CtxApplications.InitialiseMenu(PrimaryGrid);
                        break;
                    case ModuleType.UserMigrations:
                        CtxUserMigrations.Visibility = Visibility.Visible;
                        CtxUserMigrations.InitialiseMenu(PrimaryGrid);
                        break;
                    case ModuleType.Devices:
                        CtxDevices.Visibility = Visibility.Visible;
                        CtxDevices.InitialiseMenu(PrimaryGrid);
                        break;
                    case ModuleType.Mailboxes:
                        CtxMailboxes.Visibility = Visibility.Visible;
                        CtxMailboxes.InitialiseMenu(PrimaryGrid);
                        break;
                    case ModuleType.BespokeModule:
                        CtxBespokeModule.Visibility = Visibility.Visible;
                        CtxBespokeModule.InitialiseMenu(PrimaryGrid);
                        break;
                    case ModuleType.DeploymentUnits:
                        CtxDeploymentUnits.Visibility = Visibility.Visible;
                        CtxDeploymentUnits.InitialiseMenu(PrimaryGrid);
                        break;
                    case ModuleType.Tasks:
                        CtxTasks.Visibility = Visibility.Visible;
                        CtxTasks.InitialiseMenu(PrimaryGrid);
                        break;
                    case ModuleType.Defects:
                        CtxDefects.Visibility = Visibility.Visible;
                        CtxDefects.InitialiseMenu(PrimaryGrid);
                        break;
                }
            }
        }
        
        // For some reason I just had to do it here :(
        // I attempted it  DataminingReportViewModel in the other contexts, but it didn't fire
        FilterDbByApplications.Visibility = Visibility.Collapsed;
        FilterDbByUserMigrations.Visibility = Visibility.Collapsed;
        FilterDbByDevices.Visibility = Visibility.Collapsed;
        FilterDbByMailboxes.Visibility = Visibility.Collapsed;
        FilterDbByBespokeModule.Visibility = Visibility.Collapsed;
        FilterDbByDeploymentUnits.Visibility = Visibility.Collapsed;
        FilterDbByDefects.Visibility = Visibility.Collapsed;
        FilterDbByTasks.Visibility = Visibility.Collapsed;
        // At most one FilterDb button becomes visible, chosen by the window's own module rather
        // than by the tiers; a module with no case leaves all of them collapsed.
        switch((ModuleType)_dataContext.UIConfig.ModuleId)
        {
            case ModuleType.Applications :
                FilterDbByApplications.Visibility = Visibility.Visible;
                break;
            case ModuleType.UserMigrations :
                FilterDbByUserMigrations.Visibility = Visibility.Visible;
                break;
            case ModuleType.Devices :
                FilterDbByDevices.Visibility = Visibility.Visible;
                break;
            case ModuleType.Mailboxes :
                FilterDbByMailboxes.Visibility = Visibility.Visible;
                break;
            case ModuleType.BespokeModule :
                FilterDbByBespokeModule.Visibility = Visibility.Visible;
                break;
            case ModuleType.DeploymentUnits :
                FilterDbByDeploymentUnits.Visibility = Visibility.Visible;
                break;
            case ModuleType.Defects :
                FilterDbByDefects.Visibility = Visibility.Visible;
                break;
            case ModuleType.Tasks :
                FilterDbByTasks.Visibility = Visibility.Visible;
                break;
        }
    }
    
    /// <summary>
    /// Event Handler on Datamining Report ViewModel changes
    /// I have removed IsAutoReloadEnabled as it didn't appear to work well with the Telerik Grid, resulting in some data remaining blank until you resize the grid, not sure why.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="msg"></param>
    private void ReloadReportRequest(object? sender, MsMessage? msg)
    {
        // Raised by a context menu after it acts on items. With auto reload enabled, the menu's
        // message (if any) is shown and the report reruns; otherwise the message is shown with a
        // suffix and the grid is left as it is.
        if (!DisableAutoReload.IsChecked.GetValueOrDefault())
        {
            if (msg != null)
            {
                ApiMessageResultReceived(msg);
            }
            _dataContext.RunReport();
            return;
        }
        
        // A null message becomes an empty one so the suffix can still be shown: a header "Saved"
        // would read "Saved (Grid not reloaded)", and a null message shows just " (Grid not
        // reloaded)".
        msg ??= new("");
        msg.Header += " (Grid not reloaded)";
        ApiMessageResultReceived(msg);
    }

    /// <summary>
    /// Keeps PanelBar in step with UIConfig.PanelTiers: Reset clears every control, Add creates one
    /// expanded control per new panel, and Remove deletes the matching controls. Move and Replace
    /// actions change nothing here.
    /// </summary>
    private void PanelTiers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            PanelBar.Items.Clear();
        }

        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (var item in e.NewItems)
            {
                switch (item)
                {
                    case ReportTierPanel tierPanel:
                        // Tier panel controls bind to the panel item itself. The expression,
                        // time-in-process and blueprint controls bind to view models owned by the
                        // window's view model, so those three do not read the added item.
                        var reportTierPanel = new DataMiningReportTierPanel() { DataContext = item, IsExpanded = true };
                        PanelBar.Items.Add(reportTierPanel);
                        break;
                    case ReadinessTierPanel readinessTierPanel:
                        var readinessPanel = new DataMiningReadinessTierPanel() { DataContext = item, IsExpanded = true };
                        PanelBar.Items.Add(readinessPanel);
                        break;
                    case ExpressionColumnsPanel expressionColumnPanel:
                        var expressionPanel = new DataMiningExpressionColumnsPanel() { DataContext = _dataContext.ExpressionColumnViewModel, IsExpanded = true }; 
                        PanelBar.Items.Add(expressionPanel);
                        break;
                    case TimeInProcessPanel timeInProcessPanel:
                        var timeInProcessPanelControl = new DataMiningTimeInProcessPanel() { DataContext = _dataContext.TimeInProcessViewModel, IsExpanded = true }; 
                        PanelBar.Items.Add(timeInProcessPanelControl);
                        break;
                    case BlueprintColumnsPanel blueprintColumnsPanel:
                        var blueprintColumnPanel = new DataMiningBlueprintColumnsPanel() { DataContext = _dataContext, IsExpanded = true }; 
                        PanelBar.Items.Add(blueprintColumnPanel);
                        break;
                }
            }
        }

        if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (var item in e.OldItems)
            {
                switch (item)
                {
                    case ReportTierPanel oldTierPanel:
                        // Walking backwards means RemoveAt only shifts items already checked, so
                        // none are skipped. Tier controls are matched by PanelId because several
                        // can share one control type.
                        for (int i = PanelBar.Items.Count - 1; i > 0; i--)
                        {
                            if (PanelBar.Items[i] is DataMiningReportTierPanel reportTierPanel1 && (reportTierPanel1.DataContext as ReportTierPanel)?.PanelId == oldTierPanel.PanelId)
                            {
                                PanelBar.Items.RemoveAt(i);
                            }
                        }
                        break;
                    case ReadinessTierPanel oldReadinessTierPanel:
                        for (int i = PanelBar.Items.Count - 1; i > 0; i--)
                        {
                            if (PanelBar.Items[i] is DataMiningReadinessTierPanel readinessTierPanel && (readinessTierPanel.DataContext as ReadinessTierPanel)?.PanelId == oldReadinessTierPanel.PanelId)
                            {
                                PanelBar.Items.RemoveAt(i);
                            }
                        }
                        break;
                    // The expression, time-in-process and blueprint controls are matched by
                    // control type alone, so every control of that type in the scanned range is
                    // removed.
                    case ExpressionColumnsPanel:
                        for (int i = PanelBar.Items.Count - 1; i > 0; i--)
                        {
                            if (PanelBar.Items[i] is DataMiningExpressionColumnsPanel)
                            {
                                PanelBar.Items.RemoveAt(i);
                            }
                        }
                        break;
                    case TimeInProcessPanel:
                        for (int i = PanelBar.Items.Count - 1; i > 0; i--)
                        {
                            if (PanelBar.Items[i] is DataMiningTimeInProcessPanel)
                            {
                                PanelBar.Items.RemoveAt(i);
                            }
                        }
                        break;
                    case BlueprintColumnsPanel:
                        for (int i = PanelBar.Items.Count - 1; i > 0; i--)
                        {
                            if (PanelBar.Items[i] is DataMiningBlueprintColumnsPanel)
                            {
                                PanelBar.Items.RemoveAt(i);
                            }
                        }
                        break;
                }        
            }
            
            // expand last tier panel
            switch (PanelBar.Items[^1])
            {
                // If the last item is any other control type, it is left as it is.
                case DataMiningReportTierPanel tierPanel:
                    tierPanel.IsExpanded = true;
                    break;
                case DataMiningReadinessTierPanel readinessTierPanel:
                    readinessTierPanel.IsExpanded = true;
                    break;
                case DataMiningExpressionColumnsPanel expressionColumnsPanel:
                    expressionColumnsPanel.IsExpanded = true;
                    break;
                case DataMiningBlueprintColumnsPanel blueprintColumnsPanel:
                    blueprintColumnsPanel.IsExpanded = true;
                    break;
                case DataMiningTimeInProcessPanel timeInProcessPanel:
                    timeInProcessPanel.IsExpanded = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Builds grid menu items. Reporting tiers get Open Details and Copy Ids submenus; readiness
    /// tiers get a separator plus What-If Ready and What-If Out of Scope submenus. Each item
    /// carries its module ID as CommandParameter, which the click handlers read back.
    /// </summary>
    private List<RadMenuItem> GetGridContextMenu()
    {
        var gridContext = new List<RadMenuItem>();

        var detailTierPanels = _dataContext.UIConfig.PanelTiers.Where(x => x.TierType == DataminingTierPanelType.ReportingTier).ToList();
        if (detailTierPanels.Any())
        {
            var openDetailMenu = new RadMenuItem  { Header = "Open Details" };
            var copyIdMenu = new RadMenuItem  { Header =  "Copy Ids"};

            foreach(var tierPanel in detailTierPanels)
            {
                var moduleSingular = _dataContext.ProjectConfig.ProjectHelpers.GetModulePluralName(tierPanel.ModuleId);
                var moduleSingularName = _dataContext.ProjectConfig.ProjectHelpers.GetModuleSingularName(tierPanel.ModuleId);
                
                var idColumnName = ProjectHelpers.GetIdColumnName(tierPanel.ModuleId);
                // Matched by InternalName against the plain ID column name, whereas GetIdsFromGrid
                // matches PrefixedName against the module-prefixed name.
                var anyResultColumnId = _dataContext.DataminingReportResult.Columns.Values.Any(x => x.InternalName == idColumnName);
                
                var openDetailMenuItem = new RadMenuItem()
                {
                    Header = "Open " + moduleSingular, IsEnabled = anyResultColumnId, CommandParameter = tierPanel.ModuleId
                };

                // A disabled item gets a tooltip naming the ID column that must be added to the
                // report to enable it.
                if (anyResultColumnId == false)
                {
                    openDetailMenuItem.ToolTip = "Add " + idColumnName + " column to enable";
                }
                openDetailMenuItem.Click += OpenDetails_Click;

                openDetailMenu.Items.Add(openDetailMenuItem);

                var copyIdMenuItem = new RadMenuItem()
                {
                    Header = "Copy " + moduleSingularName + " Ids", IsEnabled = anyResultColumnId, CommandParameter = tierPanel.ModuleId
                };
                if (anyResultColumnId == false)
                {
                    copyIdMenuItem.ToolTip = "Add " + idColumnName + " column to enable";
                }

                copyIdMenuItem.Click += CopyIds_Click;
                
                copyIdMenu.Items.Add(copyIdMenuItem);
            }
            
            gridContext.Add(openDetailMenu);
            gridContext.Add(copyIdMenu);
        }
        
        // Readiness tiers get their own group after a separator. With no tiers of either kind, an
        // empty list is returned.
        var readinessTierPanels = _dataContext.UIConfig.PanelTiers.Where(x => x.TierType == DataminingTierPanelType.ReadinessTier).ToList();
        if (readinessTierPanels.Any())
        {
            var whatIfReadyMenu = new RadMenuItem  { Header = "What-If: Ready"};
            var whatIfOutOfScopeMenu = new RadMenuItem  { Header =  "What-If: Out of Scope"};

            foreach(var readinessTierPanel in readinessTierPanels)
            {
                var moduleSingular = _dataContext.ProjectConfig.ProjectHelpers.GetModulePluralName(readinessTierPanel.ModuleId);
                var moduleSingularName = _dataContext.ProjectConfig.ProjectHelpers.GetModuleSingularName(readinessTierPanel.ModuleId);
                
                var idColumnName = ProjectHelpers.GetIdColumnName(readinessTierPanel.ModuleId);
                var anyResultColumnId = _dataContext.DataminingReportResult.Columns.Values.Any(x => x.InternalName == idColumnName);
                
                var whatIfReadyItemMenu = new RadMenuItem()
                {
                    Header = "Selected " + moduleSingular, IsEnabled = anyResultColumnId, CommandParameter = readinessTierPanel.ModuleId
                };
                if (anyResultColumnId == false)
                {
                    whatIfReadyItemMenu.ToolTip = "Add " + idColumnName + " column to enable";
                }
                whatIfReadyItemMenu.Click += WhatIfReady_Click;

                whatIfReadyMenu.Items.Add(whatIfReadyItemMenu);

                var whatIfOutOfScopeItemMenu = new RadMenuItem()
                {
                    Header = "Selected " + moduleSingular, IsEnabled = anyResultColumnId, CommandParameter = readinessTierPanel.ModuleId
                };
                if (anyResultColumnId == false)
                {
                    whatIfOutOfScopeItemMenu.ToolTip = "Add " + idColumnName + " column to enable";
                }

                whatIfOutOfScopeItemMenu.Click += WhatIfOutOfScope_Click;
                
                whatIfOutOfScopeMenu.Items.Add(whatIfOutOfScopeItemMenu);
            }
            
            gridContext.Add(new RadMenuItem {IsSeparator = true});
            gridContext.Add(whatIfReadyMenu);
            gridContext.Add(whatIfOutOfScopeMenu);
            
        }

        return gridContext;
    }

    /// <summary>
    /// Opens one details window per distinct selected ID by sending OpenDetailsWindowMsg through
    /// the default weak-reference messenger. Selecting no valid IDs, or more than ten, shows a
    /// warning and opens nothing.
    /// </summary>
    private void OpenDetails_Click(object sender, RadRoutedEventArgs e)
    {
        // The clicked item is the event's original source. Its CommandParameter must be a boxed
        // int module ID, or the click does nothing.
        if (e.OriginalSource is RadMenuItem { CommandParameter: int moduleId })
        {
            var ids = GetIdsFromGrid(moduleId);
            if (ids.Count == 0)
            {
                ApiMessageResultReceived(new MsMessage("No valid " + _dataContext.ProjectConfig.ProjectHelpers.GetModulePluralName(moduleId) + " selected to open", MsMessageStatus.Warning));
                return;
            }
            // The limit counts distinct IDs from GetIdsFromGrid: 15 selected rows sharing 4 IDs
            // open 4 windows, while 12 distinct IDs are refused.
            if(ids.Count > 10 )
            {
                ApiMessageResultReceived(new MsMessage($"{ids.Count} {_dataContext.ProjectConfig.ProjectHelpers.GetModulePluralName(moduleId)} selected. A maximum of 10 {_dataContext.ProjectConfig.ProjectHelpers.GetModulePluralName(moduleId)} can be opened at once. please select fewer rows on the grid.", MsMessageStatus.Warning));
                return;
            }
            
            foreach (var id in ids)
            {
                WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(moduleId, id));    
            }
        }
    }

    /// <summary>
    /// Puts the selected distinct IDs on the clipboard, one per line, so IDs 5 and 7 become
    /// "5\r\n7", then reports the count.
    /// </summary>
    private void CopyIds_Click(object sender, RadRoutedEventArgs e)
    {
        if (e.OriginalSource is RadMenuItem { CommandParameter: int moduleId })
        {
            var ids = GetIdsFromGrid(moduleId);
            if (ids.Count == 0)
            {
                ApiMessageResultReceived(new MsMessage("No valid Ids selected", MsMessageStatus.Warning));
                return;
            }
            System.Windows.Clipboard.SetText(String.Join("\r\n", ids.Select(n => n.ToString()).ToArray()));
            ApiMessageResultReceived(new MsMessage($"{ids.Count} Ids Copied to the clipboard", MsMessageStatus.Success));
        }
    }
    
    /// <summary>
    /// Adds the selected IDs to the ready list of the clicked module's readiness tier. The grid
    /// changes only when the report is run again, which the success message asks for.
    /// </summary>
    private void WhatIfReady_Click(object sender, RadRoutedEventArgs e)
    {
        if (e.OriginalSource is RadMenuItem { CommandParameter: int moduleId })
        {
            var ids = GetIdsFromGrid(moduleId);
            if (ids.Count == 0)
            {
                ApiMessageResultReceived(new MsMessage("No valid Ids selected", MsMessageStatus.Warning));
                return;
            }

            // Takes the first readiness tier for the module. The as cast yields null if that entry
            // is not a ReadinessTierPanel, which is reported the same way as a missing tier.
            var tierPanel = _dataContext.UIConfig.PanelTiers.FirstOrDefault(x =>
                x.ModuleId == moduleId && x.TierType == DataminingTierPanelType.ReadinessTier) as ReadinessTierPanel;
            if (tierPanel == null)
            {
                ApiMessageResultReceived(new MsMessage("Could not find the " + _dataContext.ProjectConfig.ProjectHelpers.GetModulePluralName(moduleId) + " Readiness Tier, has it been removed?", MsMessageStatus.Warning));
                return;
            }
            foreach (var id in ids)
            {
                // The Contains check keeps the list free of duplicates. The message still counts
                // every selected ID, so selecting 3 IDs where 1 was already listed reports 3.
                if (tierPanel.ReadyItemIds.Contains(id) == false)
                {
                    tierPanel.ReadyItemIds.Add(id);    
                }
            }

            ApiMessageResultReceived(new MsMessage($"{ids.Count} What-If: Ready Ids added, please rerun the report to update the grid.", MsMessageStatus.Success));
        }
    }
    
    /// <summary>
    /// Same flow as WhatIfReady_Click but fills OutOfScopeItemIds. The two lists are kept
    /// separately, so an ID can end up in both.
    /// </summary>
    private void WhatIfOutOfScope_Click(object sender, RadRoutedEventArgs e)
    {
        if (e.OriginalSource is RadMenuItem { CommandParameter: int moduleId })
        {
            var ids = GetIdsFromGrid(moduleId);
            if (ids.Count == 0)
            {
                ApiMessageResultReceived(new MsMessage("No valid Ids selected", MsMessageStatus.Warning));
                return;
            }

            var tierPanel = _dataContext.UIConfig.PanelTiers.FirstOrDefault(x =>
                x.ModuleId == moduleId && x.TierType == DataminingTierPanelType.ReadinessTier) as ReadinessTierPanel;
            if (tierPanel == null)
            {
                ApiMessageResultReceived(new MsMessage("Could not find the " + _dataContext.ProjectConfig.ProjectHelpers.GetModulePluralName(moduleId) + " Readiness Tier, has it been removed?", MsMessageStatus.Warning));
                return;
            }
            foreach (var id in ids)
            {
                if (tierPanel.OutOfScopeItemIds.Contains(id) == false)
                {
                    tierPanel.OutOfScopeItemIds.Add(id);    
                }
            }

            ApiMessageResultReceived(new MsMessage($"{ids.Count} What-If: Out Of Scope Ids added, please rerun the report to update the grid.", MsMessageStatus.Success));
        }
    }

    /// <summary>
    /// Builds the prefixed ID column name used to read grid rows: the module's internal name, an
    /// underscore, then the plain ID column name.
    /// </summary>
    private string GetIdColumnName(int moduleId)
    {
        return _dataContext.ProjectConfig.ProjectHelpers.GetModuleInternalName(moduleId) +
               "_" + ProjectHelpers.GetIdColumnName(moduleId);
    } 
    
    /// <summary>
    /// Returns the distinct integer IDs in the module's ID column across the selected rows, or an
    /// empty list when the result has no such column. For example, selected values "5", "5", "abc"
    /// and "7" give [5, 7]: the unparsable value is skipped and the duplicate removed.
    /// </summary>
    private List<int> GetIdsFromGrid(int moduleId)
    {
        var ids = new List<int>();
        var idName = GetIdColumnName(moduleId);
        
        var anyResultColumnId = _dataContext.DataminingReportResult.Columns.Values.Any(x => x.PrefixedName == idName);
        if (anyResultColumnId)
        {
            // The foreach casts each selected item to DataRowView, so the grid's items must be
            // data rows.
            foreach (DataRowView row in PrimaryGrid.SelectedItems)
            {
                if (int.TryParse(row[idName].ToString(), out int rowId))
                {
                    ids.Add(rowId);
                }
            }
        }
        return ids.Distinct().ToList();
    }
    
    /// <summary>
    /// Shows the result data in a pivot table window, created on first use and reused afterwards.
    /// With no result or no data, it shows a warning instead.
    /// </summary>
    private void PivotAsTable(object? sender, EventArgs e)
    {
        if (_pivotTableWindow == null)
        {
            _pivotTableWindow = new PivotTableWindow();
        }

        if (this._dataContext.DataminingReportResult?.Data == null)
        {
            ApiMessageResultReceived(new MsMessage("There is no data in the report to Pivot, rerun the report and try again", MsMessageStatus.Warning));
            return;
        }
        _pivotTableWindow.Load(this._dataContext.DataminingReportResult?.Data);
        _pivotTableWindow.Show();
    }

    /// <summary>
    /// Chart counterpart of PivotAsTable, with its own window instance kept in a separate field.
    /// </summary>
    private void PivotAsChart(object? sender, EventArgs e)
    {
        if (_pivotChartWindow == null)
        {
            _pivotChartWindow = new PivotChartWindow();
        }

        if (this._dataContext.DataminingReportResult?.Data == null)
        {
            ApiMessageResultReceived(new MsMessage("There is no data in the report to Pivot, rerun the report and try again", MsMessageStatus.Warning));
            return;
        }
        _pivotChartWindow.Load(this._dataContext.DataminingReportResult?.Data);
        _pivotChartWindow.Show();
    }

    /// <summary>
    /// Helper windows are created lazily by their handlers and kept for the window's lifetime, so
    /// each reopen reuses the same instance.
    /// </summary>
    private PivotTableWindow _pivotTableWindow;
    private PivotChartWindow _pivotChartWindow;
    private DataMiningColumnLayoutWindow _dataMiningColumnLayoutWindow;
    /// <summary>
    /// Created once, by InitializeCallout, the first time a tour starts.
    /// </summary>
    private RadCallout? _guidedTourCallout;

    /// <summary>
    /// Set by ViewModelBeforeRunReport when filters were captured, and cleared after each result.
    /// </summary>
    private bool _reapplyPreviousFilters = false;
    private void ExpandAllTiers_OnClick(object sender, RoutedEventArgs e)
    {
        this.PanelBar.ExpandAll();
    }
    
    private void CollapseAllTiers_OnClick(object sender, RoutedEventArgs e)
    {
        this.PanelBar.CollapseAll();
    }

    /// <summary>
    /// Forwards view-model alerts to the same bar used by the window's own messages.
    /// </summary>
    private void OnShowAlertBarMessage(object? sender, MsMessage msg)
    {
        ApiMessageResultReceived(msg);
    }

    /// <summary>
    /// Shows the header in the lower alert bar, coloured by status. Exception reuses the Error
    /// colours, and any other status keeps the Info colours set before the switch. Stopping then
    /// starting the timer restarts the three-second countdown, so a message arriving two seconds
    /// after another stays visible for a full three seconds.
    /// </summary>
    private void ApiMessageResultReceived(MsMessage msg)
    {
        AlertLowerMessage.Text = msg.Header;

        // Ioc.Default must have a UIStyleSettingsViewModel registered. Each brush is a new
        // SolidColorBrush built from the setting's colour.
        var backgroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().InfoBackgroundColor.Color);
        var foregroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().InfoForegroundColor.Color);

        switch (msg.Status)
        {
            case MsMessageStatus.Info:
                
                foregroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().InfoForegroundColor.Color);
                backgroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().InfoBackgroundColor.Color);

                break;
            case MsMessageStatus.Success:
                foregroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().SuccessForegroundColor.Color);
                backgroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().SuccessBackgroundColor.Color);
                break;
            case MsMessageStatus.Warning:
                foregroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().WarningForegroundColor.Color);
                backgroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().WarningBackgroundColor.Color);
                break;
            case MsMessageStatus.Error:
                foregroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().ErrorForegroundColor.Color);
                backgroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().ErrorBackgroundColor.Color);
                break;
            case MsMessageStatus.Exception:
                foregroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().ErrorForegroundColor.Color);
                backgroundColor = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().ErrorBackgroundColor.Color);
                break;
        }
        DataminingAlertLowerBar.Background = backgroundColor;

        AlertLowerMessage.Foreground = foregroundColor;
        DataminingAlertLowerBar.Visibility = Visibility.Visible;

        _showAlertTimer.Stop();
        _showAlertTimer.Start();
    }
    
    /// <summary>
    /// Hides the bar and stops the timer, so it does not tick again until the next message restarts
    /// it.
    /// </summary>
    private void OnShowAlertTimerTick(object? sender, EventArgs e)
    {
        DataminingAlertLowerBar.Visibility = Visibility.Collapsed;
        _showAlertTimer.Stop();
    }

    /// <summary>
    /// Requires a run result first. When the layout dialog returns true, UIConfig's column layout
    /// is replaced by a new collection of LayoutColumn copies and the report reruns to show it;
    /// cancelling leaves the layout untouched.
    /// </summary>
    private void ColumnLayout_OnClick(object sender, RoutedEventArgs e)
    {
        if (_dataContext.DataminingReportResult == null)
        {
            RadWindow.Alert("Please run the Datamining Report before customising the column layout");
            return;
        }
        
        if (_dataMiningColumnLayoutWindow == null)
        {
            _dataMiningColumnLayoutWindow = new ();
        }

        // Init receives the current result each time, so the reused dialog reflects the latest
        // columns.
        _dataMiningColumnLayoutWindow.Init(_dataContext.DataminingReportResult);
        if (_dataMiningColumnLayoutWindow.ShowDialog() == true)
        {
            _dataContext.UIConfig.ColumnLayout = new ObservableCollection<LayoutColumn>();
            foreach (var column in _dataMiningColumnLayoutWindow.ColumnLayouts)
            {
                _dataContext.UIConfig.ColumnLayout.Add(new LayoutColumn(column));
            }
            
            _dataContext.RunReport();
        }
    }
    
    /// <summary>
    /// Tear-down on close. It first cancels running work through the view model's token source,
    /// then removes the subscriptions made in the constructor and InitContextMenu, disposes the
    /// data source manager, and nulls the result and UI config so the view model no longer holds
    /// them.
    /// </summary>
    private void DataMiningReportWindow_Closed(object? sender, EventArgs e)
    {
        this.Closed -= DataMiningReportWindow_Closed;
        _dataContext.CancellationTokenSource.Cancel();
        _dataContext.UIConfig.PanelTiers.CollectionChanged -= PanelTiers_CollectionChanged;

        _dataContext.OnDataMiningResult -= OnDataMiningResult;
        _dataContext.OnShowAlertBarMessage -= OnShowAlertBarMessage;
        _dataContext.BeforeRunReport -= ViewModelBeforeRunReport;
        _dataContext.DataSourceManager.Dispose();
        _dataContext.DataSourceManager = null;
        _dataContext.DataminingReportResult = null;
        // UIConfig must be nulled only after the CollectionChanged unsubscribe above; in the
        // reverse order, that unsubscribe would throw a NullReferenceException.
        _dataContext.UIConfig = null;
        
        // its the panels that are using the view model so we call dispose here
        CtxApplications?.Dispose();
        CtxUserMigrations?.Dispose();
        CtxDevices?.Dispose();
        CtxMailboxes?.Dispose();
        CtxBespokeModule?.Dispose();
        CtxDeploymentUnits?.Dispose();
        CtxDefects?.Dispose();
        CtxTasks?.Dispose();
        if(CtxApplications != null) CtxApplications.ReloadReportRequest -= ReloadReportRequest;
        if(CtxUserMigrations != null) CtxUserMigrations.ReloadReportRequest -= ReloadReportRequest;
        if(CtxDevices != null) CtxDevices.ReloadReportRequest -= ReloadReportRequest;
        if(CtxMailboxes != null) CtxMailboxes.ReloadReportRequest -= ReloadReportRequest;
        if(CtxBespokeModule != null) CtxBespokeModule.ReloadReportRequest -= ReloadReportRequest;
        if(CtxDeploymentUnits != null) CtxDeploymentUnits.ReloadReportRequest -= ReloadReportRequest;
        if(CtxDefects != null) CtxDefects.ReloadReportRequest -= ReloadReportRequest;
        if(CtxTasks != null) CtxTasks.ReloadReportRequest -= ReloadReportRequest;

        // Detaching the items source releases the grid's reference to the result data.
        PrimaryGrid.ItemsSource = null;
    }
    
    /// <summary>
    /// Starts the guided tour named by the sender's CommandParameter. The callout is built once,
    /// and the tour context is the main view model's core project configuration for this window's
    /// module type.
    /// </summary>
    private void ShowGuidedTour(object? sender, RoutedEventArgs e)
    {
        if (_guidedTourCallout == null)
        {
            InitializeCallout();
        }
        
        // Senders that are not command sources are ignored. The braces after the return form a
        // plain block, not an else branch.
        if (sender is not ICommandSource commandSource) return;
        {
            var context = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)_dataContext.ModuleType];
            (_guidedTourCallout!.Content as GuidedTourCallout)!.LoadTour(commandSource.CommandParameter.ToString(), context);
        }
    }
    
    /// <summary>
    /// Builds the callout content, closes the callout when the user ends the tour, routes each step
    /// through GuidedTour_MoveToControlCommand, and wraps the content in the RadCallout kept in
    /// _guidedTourCallout.
    /// </summary>
    private void InitializeCallout()
    {
        var callout = new GuidedTourCallout();
        callout.EndTourClicked += (_,_) =>
        {
            CalloutPopupService.Close(_guidedTourCallout);
        };
        callout.MoveToControlCommand += GuidedTour_MoveToControlCommand;
        _guidedTourCallout = Tours.NewGuidedTourCallout(callout);
    }
    
    /// <summary>
    /// Moves the tour to a step: closes open callouts, finds the step's anchor control by its XAML
    /// name, applies any special action, then shows the callout on the anchor. If no
    /// FrameworkElement has that name, a message is sent and the tour moves to the next step.
    /// </summary>
    private void GuidedTour_MoveToControlCommand(GuidedTourStep step)
    {
        CalloutPopupService.CloseAll();

        var control = this.FindName(step.FocusControl);
        if (control is not FrameworkElement fControl)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("Guided Tour could not find anchor : " + step.FocusControl, MsMessageStatus.Success));
            ((GuidedTourCallout)_guidedTourCallout!.Content).MoveNext();
            return;
        }

        // The style is taken from the content for the current step, and the layout is updated
        // before showing, so the callout is measured with that style.
        _guidedTourCallout!.Style = ((GuidedTourCallout)_guidedTourCallout.Content).GetStyle();
        _guidedTourCallout.UpdateLayout();

        // Special actions make the anchor reachable before the callout appears, for example by
        // selecting a ribbon tab or opening the grid context menu on the toolbar. Any control
        // looked up by name that is not found is skipped without a message.
        switch (step.SpecialAction)
        {
            case GuidedTourSpecialAction.DataminingActivateBuildReportTab:
                
                if (this.FindName("BuildReportTab") is RadRibbonTab buildReportTab)
                {
                    buildReportTab.IsSelected = true;
                }
                break;
            case GuidedTourSpecialAction.DataminingActivateDataSourceTab:
                if (this.FindName("DataSourceTab") is RadRibbonTab dataSourceTab)
                {
                    dataSourceTab.IsSelected = true;
                }
                break;
            case GuidedTourSpecialAction.DataminingActivateFiltersTab:
                if (this.FindName("FiltersTab") is RadRibbonTab filtersTab)
                {
                    filtersTab.IsSelected = true;
                }
                break;
            case GuidedTourSpecialAction.DataminingActivateLinkOptionsTab:
                if (this.FindName("LinkOptionsTab") is RadRibbonTab linkOptionsTab)
                {
                    linkOptionsTab.IsSelected = true;
                }
                break;
            case GuidedTourSpecialAction.OpenGridViewContextMenu:
                if (this.FindName("GridContextMenu") is GridContextMenu contextMenu)
                {
                    if (this.FindName("ToolBar") is RadToolBarTray toolBar)
                    {
                        contextMenu.PlacementTarget = toolBar;
                        contextMenu.IsOpen = true;
                    }
                }
                break;
            case GuidedTourSpecialAction.OpenGridViewContextMenuAppRationalisationMenuItem:
                if (this.FindName("GridContextMenu") is GridContextMenu contextMenu2)
                {
                    if (this.FindName("ToolBar") is RadToolBarTray toolBar)
                    {
                        contextMenu2.PlacementTarget = toolBar;
                        contextMenu2.IsOpen = true;
                        contextMenu2.AppRationalisationMenuItem.IsSubmenuOpen = true;
                    }
                }
                break;
            case GuidedTourSpecialAction.OpenGridViewRibbonMenu:
                if (this.FindName("GridRibbonView") is RadRibbonView ribbon)
                {
                    ribbon.LayoutMode = RibbonLayout.Complex;
                    ribbon.IsMinimized = false;
                }
                break;
            case GuidedTourSpecialAction.OpenGridViewSidePanel:
                if (this.FindName("SidePanelBar") is RadOutlookBar outlook)
                {
                    outlook.IsMinimized = false;
                }
                break;
        }

        // Shown last, after any tab or menu change above, using the step's own popup settings.
        CalloutPopupService.Show(_guidedTourCallout, fControl, step.GetCalloutPopupSettings());
    }
}
