/*
 * Read-only view of a saved DashboardPanel. The constructor copies the panel's title settings and
 * sets up a busy indicator. CreateWidget builds each display widget with the panel's palette and
 * places it at the item's fixed grid cell, and disposal tears down the widgets held in Widgets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel.Dashboard;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Dashboard.Support;

public partial class DashboardDisplayPanel : UserControl, IDisposable
{
  public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(ObservableIsBusy), typeof(DashboardDisplayPanel), new PropertyMetadata(null));
  public static readonly DependencyProperty PanelTitleProperty = DependencyProperty.Register(nameof(PanelTitle), typeof(string), typeof(DashboardDisplayPanel), new PropertyMetadata(null));
  public static readonly DependencyProperty ShowPanelTitleBarProperty = DependencyProperty.Register(nameof(ShowPanelTitleBar), typeof(bool), typeof(DashboardDisplayPanel), new PropertyMetadata(false));
    
  /// <summary>
  /// Kept after construction so that every widget created later uses its Palette.
  /// </summary>
  public readonly DashboardPanel DashboardPanel;

  public ObservableIsBusy IsBusy
  {
    get => (ObservableIsBusy)GetValue(IsBusyProperty);
    set => SetValue(IsBusyProperty, value);
  }

  public string PanelTitle
  {
    get => (string)GetValue(PanelTitleProperty);
    set => SetValue(PanelTitleProperty, value);
  }

  public bool ShowPanelTitleBar
  {
    get => (bool)GetValue(ShowPanelTitleBarProperty);
    set => SetValue(ShowPanelTitleBarProperty, value);
  }

  public bool DataIsLoaded { get; set; }
  public List<DashboardDisplayWidget> Widgets { get; set; }

  public DashboardDisplayPanel(DashboardPanel panel)
  {
    InitializeComponent();
    IsBusy = new ObservableIsBusy { BusyContent = "Loading Dashboard" };
    
    DashboardPanel = panel;
    
    PanelTitle = panel.PanelTitle;
    ShowPanelTitleBar = panel.ShowTitle;
    // CreateWidget returns each widget without storing it here, so Dispose reaches only the
    // widgets the caller adds to this list.
    Widgets = new List<DashboardDisplayWidget>();
  }

  public DashboardDisplayWidget CreateWidget(DashboardPanelItem chartWidget)
  {
    // The grid position is set once from the item and is not bound, so later changes to the item
    // do not move the widget.
    var w = new DashboardDisplayWidget(chartWidget, DashboardPanel.Palette);
    AddToGrid(w, chartWidget);
    return w;
  }

  private void AddToGrid(UIElement item, DashboardPanelItem chartWidget)
  {
    item.SetValue(Grid.RowProperty, chartWidget.GridRow);
    item.SetValue(Grid.RowSpanProperty, chartWidget.GridRowSpan);
    item.SetValue(Grid.ColumnProperty, chartWidget.GridColumn);
    item.SetValue(Grid.ColumnSpanProperty, chartWidget.GridColumnSpan);
    
    WidgetGrid.Children.Add(item);
  }

  public void Dispose()
  {
    // Walking backwards keeps the remaining indices valid while items are removed from the list.
    for (var i = Widgets.Count - 1; i >= 0; i--)
    {
      var item = Widgets[i];
      WidgetGrid.Children.Remove(item);
      Widgets.RemoveAt(i);
      item.Dispose();
    }
  }

  private void DebugInfo_OnClick(object sender, RoutedEventArgs e)
  {
    if (sender is RadButton button)
    {
      // DebugInfo buttons carry their text in CommandParameter, which is copied verbatim to the
      // clipboard.
      Clipboard.SetText(button.CommandParameter.ToString());
    }
  }
}
