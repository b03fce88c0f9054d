using System.Collections.Generic;
using System.Windows;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel.Reporting;

namespace RalreLia.Wpf.View.Reporting;

/// <summary>
/// Change-history report over the items picked in a grid; reportType is the HistoryReportType
/// to start with.
/// </summary>
public partial class HistoryReportWindow : ProjectWindowBase
{
    private HistoryReportViewModel _dataContext { get; set; }

    public HistoryReportWindow(ModuleType module, List<int> ids, int reportType)
    {
        InitializeComponent();

        // Sized to 90% of the main window, like the other report windows.
        Height = Application.Current.MainWindow.ActualHeight * 0.9;
        Width = Application.Current.MainWindow.ActualWidth * 0.9;

        _dataContext = new HistoryReportViewModel();
        // HistoryTargets raises no change notice, so Init fills it before the bindings read it.
        _dataContext.Init(module, ids, reportType);
        DataContext = _dataContext;
    }
}
