/*
 * Shows a blueprint readiness report for one module, with a blueprint grid, a tree and a detail
 * grid, all driven by a view model that only the module constructor creates. Selecting cells in
 * the blueprint grid passes the whole selection to the view model. When the view model raises
 * OnDetailReportComplete, the handler loads the result into the detail grid and rebuilds the
 * context menus from that result's columns. What-if menu items take ids from the selected detail
 * rows and add them to the readiness tier. Module menus can ask the view model to rerun the child
 * detail report.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.ViewModel.Reporting;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Reporting.Support;

namespace RalreLia.Wpf.View.Reporting;

public partial class BlueprintReadinessReportWindow
{
    /// <summary>
    /// Holds the view model so handlers can reach it without casting DataContext, and so the close
    /// handler unsubscribes from the same instance it subscribed to.
    /// </summary>
    private BlueprintReadinessReportViewModel _dataContext { get; set; }

    public BlueprintReadinessReportWindow()
    {
        InitializeComponent();
        // Closing the window removes its handler from the view model's event; see the Closed
        // handler.
        Closed += BlueprintReadinessReportWindow_Closed;
    }

    public BlueprintReadinessReportWindow(ModuleType module)
    {
        InitializeComponent();
        Closed += BlueprintReadinessReportWindow_Closed;

        // Set size to 90% of the main window
        Height = System.Windows.Application.Current.MainWindow.ActualHeight * 0.9;
        Width = System.Windows.Application.Current.MainWindow.ActualWidth * 0.9;

        _dataContext = new BlueprintReadinessReportViewModel();
        // The handler is attached before Init, so a completion raised from within Init still
        // reaches the detail grid.
        _dataContext.OnDetailReportComplete += OnDetailReportComplete;

        DataContext = _dataContext;

        // The group headers below are read only after Init has been given the module.
        _dataContext.Init(module);

        // Update the main grid's header to show the chosen module
        BlueprintGrid.ColumnGroups[1].Header = _dataContext.ModuleColumnGroupHeader;

        // Update the grid's header to show the chosen module
        BlueprintGrid.ColumnGroups[2].Header = _dataContext.SubModuleColumnGroupHeader;
        // Groups are reached by position: 1 and 2 take the module and submodule headers, and 3 and
        // 4 take the what-if headers. Group 0 is left as declared in XAML.
        BlueprintGrid.ColumnGroups[3].Header = _dataContext.WhatIfModuleColumnGroupHeader;
        BlueprintGrid.ColumnGroups[4].Header = _dataContext.WhatIfSubModuleColumnGroupHeader;
    }

    private void BlueprintGrid_OnSelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
    {
        // Passes the grid's full current selection, not just the cells that changed, so the view
        // model always sees the whole selection.
        _dataContext.BlueprintGridSelectionChanged(BlueprintGrid.SelectedItems);
    }

    private void OnDetailReportComplete(object sender, DataminingReportResult e)
    {
        // If the report has no UI state or no colour rule columns, the null-conditional chain
        // yields null and that null is passed on.
        var settings = _dataContext.DetailReport.UIState?.ColorStyleRuleColumns?.ToList();

        DetailGrid.LoadDataMiningResult(e, false, _dataContext.ProjectConfig.ProjectHelpers, settings);
        // The menus are rebuilt after every load because which ones are shown depends on the
        // columns of the newly loaded result.
        InitContextMenu(e);
    }

    private void BlueprintReadinessReportWindow_Closed(object sender, WindowClosedEventArgs e)
    {
        // Detaching here means the view model's event no longer holds a delegate that points at
        // this closed window.
        _dataContext.OnDetailReportComplete -= OnDetailReportComplete;
    }

    private void ProcessReadiness_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Prevent nested elements from handling the event
        if (e.Handled)
            return;

        // Marking the event handled stops the inner control from scrolling. The copy raised on the
        // parent then lets the enclosing container scroll instead, so the wheel over this element
        // scrolls the outer view.
        e.Handled = true;

        // Create a proxy event
        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = sender
        };

        // Raise the proxy event on the parent element
        // Using a null-conditional operator to ensure that parent is not null
        (((Control)sender).Parent as UIElement)?.RaiseEvent(eventArg);
    }

    private void ExpandTree_OnButtonClick(object sender, EventArgs e)
    {
        BlueprintTree.ExpandAll();
    }

    private void CollapseTree_OnButtonClick(object sender, EventArgs e)
    {
        BlueprintTree.CollapseAll();
    }

    #region What If functionality

    /// <summary>
    /// Initializes the context menu visibility depending on the Detail report
    /// </summary>
    /// <param name="results"></param>
    private void InitContextMenu(DataminingReportResult results)
    {
        // Both what-if items start collapsed. They become visible only if the result has the
        // readiness tier module's prefixed id column, matched without regard to case.
        WhatIfReadyMenuItem.Visibility = Visibility.Collapsed;
        WhatIfOutOfScopeMenuItem.Visibility = Visibility.Collapsed;

        var idColumn = ProjectHelpers.GetPrefixedIdColumnName(_dataContext.ReadinessTier.ModuleId);

        foreach (var result in results.Columns.Values)
        {
            if (result.PrefixedName.Equals(idColumn, StringComparison.OrdinalIgnoreCase))
            {
                WhatIfReadyMenuItem.Visibility = Visibility.Visible;
                WhatIfOutOfScopeMenuItem.Visibility = Visibility.Visible;
                break;
            }
        }

        // Every module menu is collapsed first, so a menu shown for an earlier result disappears
        // when its id column is no longer present.
        CtxApplications.Visibility = Visibility.Collapsed;
        CtxUserMigrations.Visibility = Visibility.Collapsed;
        CtxDevices.Visibility = Visibility.Collapsed;
        CtxMailboxes.Visibility = Visibility.Collapsed;
        CtxBespokeModule.Visibility = Visibility.Collapsed;
        CtxDeploymentUnits.Visibility = Visibility.Collapsed;
        CtxDefects.Visibility = Visibility.Collapsed;
        CtxTasks.Visibility = Visibility.Collapsed;

        // This method runs on every completed detail report, so each handler is removed before it
        // is added again, leaving one subscription per menu. Removing a handler that was never
        // attached does nothing. Without the removal, each later reload request would fire once
        // for every earlier report.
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

        // The order of this list sets the order in which the visible menus are initialised against
        // the detail grid.
        var moduleTypes = new List<ModuleType>
        {
            ModuleType.Applications,
            ModuleType.UserMigrations,
            ModuleType.Devices,
            ModuleType.Mailboxes,
            ModuleType.BespokeModule,
            ModuleType.DeploymentUnits,
            ModuleType.Defects,
            ModuleType.Tasks
        };

        foreach (var moduleType in moduleTypes)
        {
            var columnName = ProjectHelpers.GetPrefixedIdColumnName((int)moduleType);
            // Unlike the what-if check above, this match is exact, case included. A menu is shown
            // and initialised only when its module's prefixed id column is present in the result.
            if (results.Columns.Values.Any(x => x.PrefixedName == columnName))
            {
                switch (moduleType)
                {
                    case ModuleType.Applications:
                        CtxApplications.Visibility = Visibility.Visible;
                        CtxApplications.InitialiseMenu(DetailGrid);

                        break;
                    case ModuleType.UserMigrations:
                        CtxUserMigrations.Visibility = Visibility.Visible;
                        CtxUserMigrations.InitialiseMenu(DetailGrid);
                        break;
                    case ModuleType.Devices:
                        CtxDevices.Visibility = Visibility.Visible;
                        CtxDevices.InitialiseMenu(DetailGrid);
                        break;
                    case ModuleType.Mailboxes:
                        CtxMailboxes.Visibility = Visibility.Visible;
                        CtxMailboxes.InitialiseMenu(DetailGrid);
                        break;
                    case ModuleType.BespokeModule:
                        CtxBespokeModule.Visibility = Visibility.Visible;
                        CtxBespokeModule.InitialiseMenu(DetailGrid);
                        break;
                    case ModuleType.DeploymentUnits:
                        CtxDeploymentUnits.Visibility = Visibility.Visible;
                        CtxDeploymentUnits.InitialiseMenu(DetailGrid);
                        break;
                    case ModuleType.Defects:
                        CtxDefects.Visibility = Visibility.Visible;
                        CtxDefects.InitialiseMenu(DetailGrid);
                        break;
                    case ModuleType.Tasks:
                        CtxTasks.Visibility = Visibility.Visible;
                        CtxTasks.InitialiseMenu(DetailGrid);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Ignores the message and the sender and reruns the child detail report. It does nothing if
    /// DataContext is not a BlueprintReadinessReportViewModel.
    /// </summary>
    private void ReloadReportRequest(object sender, MsMessage msg)
    {
        if (DataContext is BlueprintReadinessReportViewModel vm)
        {
            vm.RunChildDetailReport();
        }
    }

    private void WhatIfReadyMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        // Marks the selected detail rows of the tier's module as ready. The ids arrive already
        // de-duplicated.
        var ids = GetIdsFromGrid(_dataContext.ReadinessTier.ModuleId);
        _dataContext.ReadinessTier.AddReadyItemIds(ids);
    }

    private void WhatIfOutOfScopeMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        var ids = GetIdsFromGrid(_dataContext.ReadinessTier.ModuleId);
        _dataContext.ReadinessTier.AddOutOfScopeItemIds(ids);
    }

    /// <summary>
    /// Returns an empty list when the view model's DetailReportResult has no id column for the
    /// module. Otherwise it reads that column from each selected detail row, skips cells that do
    /// not parse as Int32, and removes repeats. For example, rows whose id cells are "12", "12" and
    /// "abc" give [12].
    /// </summary>
    private List<int> GetIdsFromGrid(int moduleId)
    {
        var ids = new List<int>();
        var idColumn = ProjectHelpers.GetPrefixedIdColumnName(moduleId);

        if (_dataContext.DetailReportResult.Columns.Values.Any(x =>  x.PrefixedName == idColumn))
        {
            // The foreach casts each selected item to DataRowView and reads the id cell by its
            // prefixed column name.
            foreach (DataRowView item in DetailGrid.SelectedItems)
            {
                if (Int32.TryParse(item[idColumn].ToString(), out int id))
                {
                    ids.Add(id);
                }
            }
        }

        return ids.Distinct().ToList();
    }
    #endregion

    /// <summary>
    /// Keeps the Module and SubModule group headers in step with the chosen module; the column
    /// groups are reached by position, Module at 1 and SubModule at 2, so reordering the XAML
    /// groups changes which header is set.
    /// The What-If groups follow at 3 and 4.
    /// </summary>
    private void VersusModuleComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Any exception raised while indexing the groups or reading the headers is swallowed.
        // Headers set before the failure keep their new text, the rest keep their old text, and
        // the selection change still goes ahead.
        try
        {
            BlueprintGrid.ColumnGroups[1].Header = _dataContext.ModuleColumnGroupHeader;
            BlueprintGrid.ColumnGroups[2].Header = _dataContext.SubModuleColumnGroupHeader;
            BlueprintGrid.ColumnGroups[3].Header = _dataContext.WhatIfModuleColumnGroupHeader;
            BlueprintGrid.ColumnGroups[4].Header = _dataContext.WhatIfSubModuleColumnGroupHeader;
        }
        catch (Exception)
        {
        }
    }
}
