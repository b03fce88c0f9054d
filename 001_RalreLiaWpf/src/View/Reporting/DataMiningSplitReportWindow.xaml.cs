/*
 * Shows a data mining report as a summary grid and a detail grid. The view model does the work and
 * raises a completion event for each report. The handlers load each result into its grid, using
 * the matching "prefixed name" checkbox and the report's colour-rule columns. Closing the window
 * unhooks those handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.Reporting;
using System.Windows;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Reporting;

public partial class DataMiningSplitReportWindow : ProjectWindowBase
{
  #region Properties

  private DataMiningSplitReportViewModel _dataContext { get; set; }

  #endregion

  #region Contructors

  public DataMiningSplitReportWindow()
  {
    InitializeComponent();
    Closed += DataMiningReportWindow_Closed;
  }

  public DataMiningSplitReportWindow(Shared.Enum.ModuleType module, List<int> ids, DataMiningReport report = null)
  {
    InitializeComponent();
    Closed += DataMiningReportWindow_Closed;

    // The window opens at 90% of the main window's size. For example, a 1000-pixel-tall main
    // window gives a 900-pixel window.
    Height = Application.Current.MainWindow.ActualHeight * 0.9;
    Width = Application.Current.MainWindow.ActualWidth * 0.9;
    _dataContext = new DataMiningSplitReportViewModel();
    // The handlers are attached before Init runs, so results raised during Init still reach the
    // grids.
    _dataContext.OnSummaryReportComplete += OnSummaryReportComplete;
    _dataContext.OnDetailReportComplete += OnDetailReportComplete;
    DataContext = _dataContext;
    _dataContext.Init(module, ids, report);
  }

  #endregion

  #region Methods

  private void SummaryGrid_SelectionChanged(object sender, SelectionChangeEventArgs e)
  {
    // The view model gets the whole current selection, not only the change carried in e.
    _dataContext.SummaryGridSelectionChanged(SummaryGrid.SelectedItems);
  }

  private void OnSummaryReportComplete(object sender, DataminingReportResult e)
  {
    // If either UIState or its rule columns is null, columns stays null and is passed on as null.
    var columns = _dataContext.SummaryReport.UIState?.ColorStyleRuleColumns?.ToList();
    SummaryGrid.LoadDataMiningResult(e, this.ShowSummaryPrefixedName.IsChecked.GetValueOrDefault(), _dataContext.ProjectConfig.ProjectHelpers, columns);
  }

  private void OnDetailReportComplete(object sender, DataminingReportResult e)
  {
    var columns = _dataContext.DetailReport.UIState?.ColorStyleRuleColumns?.ToList();
    DetailGrid.LoadDataMiningResult(e, this.ShowDetailPrefixedName.IsChecked.GetValueOrDefault(), _dataContext.ProjectConfig.ProjectHelpers, columns);
  }

  private void DataMiningReportWindow_Closed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
  {
    // Detaching the handlers stops the view model's events from keeping this closed window
    // referenced.
    _dataContext.OnSummaryReportComplete -= OnSummaryReportComplete;
    _dataContext.OnDetailReportComplete -= OnDetailReportComplete;
  }

  private void ShowGuidedTour(object sender, RadRoutedEventArgs e)
  {
  }

  #endregion
}
