/*
 * Pressing the left mouse button on the preview widget starts a copy drag-and-drop that carries
 * the widget's data context to a drop target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalreLia.Wpf.View.Dashboard.Support;

public partial class DashboardPreviewWidget : UserControl
{
    public DashboardPreviewWidget()
    {
        this.InitializeComponent();
    }

    private void DashboardMiniWidget_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if(e.Source is not DashboardPreviewWidget widget)
        {
            return;
        }
        DashboardPanelClientWidget viewModel = (DashboardPanelClientWidget)widget.DataContext;
        // The payload is stored under the view-model type, so a drop target must request that same
        // type to get it back.
        DataObject dataObject = new(typeof(DashboardPanelClientWidget), viewModel);
        DragDrop.DoDragDrop(widget, dataObject, DragDropEffects.Copy);
    }
}
