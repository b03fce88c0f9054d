/*
 * Edit-mode view of one dashboard widget. Its buttons grow or shrink the model's grid spans, and a
 * press starts a drag that carries this view. It raises events so the hosting panel can select or
 * remove it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalreLia.Wpf.Assets.Controls;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Dashboard.Support;

public partial class DashboardConfigWidget : UserControl, IDisposable
{
  public event EventHandler OnRemoveWidget;
  public event EventHandler OnSelectWidget;
  /// <summary>
  /// Set when a drag begins; the drop target ignores drops that arrive less than 200 ms later, so a
  /// plain click does not move the widget.
  /// </summary>
  public DateTime DragStartTime;

  public DashboardConfigWidget()
  {
    InitializeComponent();
  }

  public Guid? WidgetId()
  {
    return (DataContext as DashboardPanelClientWidget)?.LocalGuid;
  }
  
  private void Resize_OnClick(object sender, RoutedEventArgs e)
  {
    if (sender is not RadPathButton button)
      return;

    if (DataContext is not DashboardPanelClientWidget widget)
      return;

    // Spans stay within 1 to 12; at a limit no case matches and nothing changes.
    switch (button.CommandParameter.ToString())
    {
      case "HeightMinus" when widget.GridRowSpan > 1:
        widget.GridRowSpan--;
        break;
      case "HeightPlus" when widget.GridRowSpan < 12:
        widget.GridRowSpan++;
        break;
      case "WidthMinus" when widget.GridColumnSpan > 1:
        widget.GridColumnSpan--;
        break;
      case "WidthPlus" when widget.GridColumnSpan < 12:
        widget.GridColumnSpan++;
        break;
    }
  }

  private void Widget_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
  {
    DragStartTime = DateTime.Now;
    var data = new DataObject(typeof(DashboardConfigWidget), this);
    // DoDragDrop blocks until the drag ends, so the view is made visible again and selection is
    // raised only afterwards.
    DragDrop.DoDragDrop(this, data, DragDropEffects.All);
    Visibility = Visibility.Visible;
    OnSelectWidget?.Invoke(this, EventArgs.Empty);
  }

  private void Widget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
  {
    // Collapsing the view before the drag starts lets the grid cell underneath it receive the
    // drop.
    Visibility = Visibility.Collapsed;
  }

  private void RemoveWidget_OnClick(object sender, RoutedEventArgs e)
  {
    var confirm = ConfirmWindow.ShowWarning("Remove Widget?", "Remove Widget?", "Remove Widget");
    if (!confirm)
      return;
    OnRemoveWidget?.Invoke(this, EventArgs.Empty);
  }

  public void Dispose()
  {
  }
}
