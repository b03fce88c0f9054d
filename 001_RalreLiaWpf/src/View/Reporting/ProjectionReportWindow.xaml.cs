using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.Reporting;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Reporting;

/// <summary>
/// Projects, week by week, how the items picked in a grid become ready and which items of another
/// module come with them. The parent and child grids show the detail reports of the picked week.
/// </summary>
public partial class ProjectionReportWindow : ProjectWindowBase
{
    private ProjectionReportViewModel _dataContext { get; set; }

    public ProjectionReportWindow(ModuleType module, List<int> ids)
    {
        InitializeComponent();
        Closed += ProjectionReportWindow_Closed;

        // Sized to 90% of the main window, like the other report windows.
        Height = Application.Current.MainWindow.ActualHeight * 0.9;
        Width = Application.Current.MainWindow.ActualWidth * 0.9;

        _dataContext = new ProjectionReportViewModel();
        _dataContext.OnParentDetailReportComplete += OnParentDetailReportComplete;
        _dataContext.OnChildDetailReportComplete += OnChildDetailReportComplete;
        DataContext = _dataContext;
        _dataContext.Init(module, ids);
    }

    private void OnParentDetailReportComplete(object sender, DataminingReportResult e)
    {
        ParentGrid.LoadDataMiningResult(e, false, _dataContext.ProjectConfig.ProjectHelpers, _dataContext.ParentDetailReport?.UIState?.ColorStyleRuleColumns?.ToList());
    }

    private void OnChildDetailReportComplete(object sender, DataminingReportResult e)
    {
        ChildGrid.LoadDataMiningResult(e, false, _dataContext.ProjectConfig.ProjectHelpers, _dataContext.ChildDetailReport?.UIState?.ColorStyleRuleColumns?.ToList());
    }

    private void ParentGrid_SelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        _dataContext.ParentDmrSelectedItems = ParentGrid.SelectedItems.Cast<object>().ToList();
    }

    private void ChildGrid_SelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        _dataContext.ChildDmrSelectedItems = ChildGrid.SelectedItems.Cast<object>().ToList();
    }

    private void ProjectionReportWindow_Closed(object sender, WindowClosedEventArgs e)
    {
        _dataContext.OnParentDetailReportComplete -= OnParentDetailReportComplete;
        _dataContext.OnChildDetailReportComplete -= OnChildDetailReportComplete;
    }
}
