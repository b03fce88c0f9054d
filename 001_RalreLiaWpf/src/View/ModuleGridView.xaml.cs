using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.Interfaces;

namespace RalreLia.Wpf.View;

/// <summary>
/// A module's grid page, shared by the module grid views: a toolbar of filters and actions, the
/// module's processes to filter by, and the grid whose rows open in details tabs. The data context
/// is the module's grid view model.
/// </summary>
public partial class ModuleGridView : UserControl
{
    private readonly GridViewBase _gridViewBase;

    /// <summary>
    /// detailsPanelView shows the grid's current row while the details panel is switched on.
    /// </summary>
    protected ModuleGridView(ModuleType module, IDetailsSettingsCollection gridViewModel, FrameworkElement detailsPanelView)
    {
        InitializeComponent();
        DataContext = gridViewModel;

        _gridViewBase = new GridViewBase(gridViewModel, this, GridTabControl, PrimaryGrid, module);
        _gridViewBase.BuildGridColumns(gridViewModel.ModuleConfig.GridColumns);

        GridContextMenu.ModuleTypeId = (int)module;
        GridContextMenu.GridView = PrimaryGrid;
        GridContextMenu.InitialiseMenu();
        RibbonSegments.ModuleTypeId = (int)module;
        RibbonReports.ModuleTypeId = (int)module;
        // Only applications have a pending queue.
        AppPendingQueueOptions.Visibility = module == ModuleType.Applications ? Visibility.Visible : Visibility.Collapsed;

        detailsPanelView.SetBinding(DataContextProperty, new Binding("DetailsViewModel"));
        DetailsPanel.Content = detailsPanelView;
        DetailsPanel.SetBinding(VisibilityProperty, new Binding("ShowDetailsPanel") { Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });
    }

}
