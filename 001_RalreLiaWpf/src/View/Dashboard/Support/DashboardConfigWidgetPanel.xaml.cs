/*
 * Edit-mode grid for one dashboard panel that mirrors the panel's PanelWidgets collection as
 * DashboardConfigWidget views and keeps a single selected widget. Views are built when the
 * DataContext changes or when items are added to the collection, and they are removed by hand on
 * removal. A drop either moves an existing view to the target cell or copies a dragged
 * DashboardPanelClientWidget into the collection, whose Add notification then builds its view.
 * Every change of SelectedWidgetId broadcasts a SelectWidget message and repaints the view
 * borders.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Wpf.ViewModel.Dashboard;

namespace RalreLia.Wpf.View.Dashboard.Support;

public partial class DashboardConfigWidgetPanel : UserControl, IDisposable
{
  public static readonly DependencyProperty PanelTitleProperty = DependencyProperty.Register(nameof(PanelTitle), typeof(string), typeof(DashboardConfigWidgetPanel), new PropertyMetadata(null));
  public static readonly DependencyProperty ShowPanelTitleBarProperty = DependencyProperty.Register(nameof(ShowPanelTitleBar), typeof(bool), typeof(DashboardConfigWidgetPanel), new PropertyMetadata(false));

  /// <summary>
  /// The callback runs only when the value actually differs, so clearing a selection that is
  /// already null sends no message.
  /// </summary>
  public static readonly DependencyProperty SelectedWidgetIdProperty = DependencyProperty.Register("SelectedWidgetId", typeof(Guid?), typeof(DashboardConfigWidgetPanel), new PropertyMetadata(null, SelectedWidgetIdChangedCallback));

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

  public Guid? SelectedWidgetId
  {
    get => (Guid?)GetValue(SelectedWidgetIdProperty);
    set => SetValue(SelectedWidgetIdProperty, value);
  }

  private static void SelectedWidgetIdChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    var dashboardConfigWidgetPanel = (DashboardConfigWidgetPanel)d;
    WeakReferenceMessenger.Default.Send(new RalreLia.Wpf.Project.Messages.DashboardMessages.SelectWidget((Guid?)e.NewValue));
    dashboardConfigWidgetPanel.RefreshUI();
  }

  public DashboardConfigWidgetPanel()
  {
    InitializeComponent();
  }

  private void CellBlock_OnDrop(object sender, DragEventArgs e)
  {
    if (sender is not Border cell)
      return; 
    
    if (e.Data.GetDataPresent(typeof(DashboardConfigWidget)))
    {
      if (e.Data.GetData(typeof(DashboardConfigWidget)) is not DashboardConfigWidget widget)
        return;

      if ((DateTime.Now - widget.DragStartTime).TotalMilliseconds < 200)
        return;
      
      if (widget.DataContext is not DashboardPanelClientWidget panelWidget)
        return;

      // Only the model's row and column change; the view follows through the bindings made in
      // AddWidgetToGridUI.
      panelWidget.GridRow = Grid.GetRow(cell);
      panelWidget.GridColumn = Grid.GetColumn(cell);
      
      SelectedWidgetId = widget.WidgetId();
    }
    
    // Both payload checks run independently; this one copies the dragged model instead of moving
    // an existing view.
    if (e.Data.GetDataPresent(typeof(DashboardPanelClientWidget)))
    {
      if (DataContext is not DashboardConfigPanel panel)
        return;

      if (e.Data.GetData(typeof(DashboardPanelClientWidget)) is not DashboardPanelClientWidget widget)
        return;

      var newPanel = new DashboardPanelClientWidget(widget);
      newPanel.InitialiseDataSource();
      newPanel.GridRow = Grid.GetRow(cell);
      newPanel.GridColumn = Grid.GetColumn(cell);
      // Adding raises CollectionChanged, which builds the view with item id 0 and so selects the
      // new widget.
      panel.PanelWidgets.Add(newPanel);
    }
  }

  private void OnSelectWidget(object sender, EventArgs e)
  {
    // A sender that is not a widget view, or that has no widget model, clears the selection.
    var newId = (Guid?)null;
    if (sender is DashboardConfigWidget widgetUI)
    {
      if (widgetUI.DataContext is DashboardPanelClientWidget client)
      {
        newId = client.LocalGuid;
      }
    }
    
    SelectedWidgetId = newId;
  }

  private void RefreshUI()
  {
    // The selected view gets a red 4-pixel border and the others lose theirs; children of other
    // types are skipped.
    foreach (var child in WidgetGrid.Children)
    {
      DashboardConfigWidget? configWidget = child as DashboardConfigWidget;
      if (configWidget is not null)
      {
        var widget = configWidget.DataContext as DashboardPanelClientWidget;
        if (widget is not null)
        {
          if (widget.LocalGuid == SelectedWidgetId)
          {
            configWidget.BorderBrush = new SolidColorBrush(Colors.Red);
            configWidget.BorderThickness = new Thickness(4);

          }
          else
          {
            configWidget.BorderBrush = null;
            configWidget.BorderThickness = new Thickness(0);
          }
        }
      }
    }
  }

  private void OnRemoveWidget(object sender, EventArgs e)
  {
    var sView = sender as DashboardConfigWidget;
    if (sView == null)
      return;

    var panel = DataContext as DashboardConfigPanel;
    // PanelWidgets_CollectionChanged only handles additions, so the view is disposed and taken off
    // the grid here.
    if (panel != null)
      panel.PanelWidgets.Remove((DashboardPanelClientWidget)sView.DataContext);

    SelectedWidgetId = null;
    sView.Dispose();
    WidgetGrid.Children.Remove(sView);
  }

  private void DashboardConfigWidgetPanel_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
    // The tabs share this one view, so it starts empty: the previous panel's collection is
    // unhooked and its widget views removed.
    if (e.OldValue is DashboardConfigPanel oldPanel)
      oldPanel.PanelWidgets.CollectionChanged -= PanelWidgets_CollectionChanged;
    foreach (var view in WidgetGrid.Children.OfType<DashboardConfigWidget>().ToList())
    {
      view.Dispose();
      WidgetGrid.Children.Remove(view);
    }
    SelectedWidgetId = null;

    if (DataContext is not DashboardConfigPanel panel)
      return;
    
    // Removing the handler first keeps at most one subscription when the same panel is assigned
    // again.
    panel.PanelWidgets.CollectionChanged -= PanelWidgets_CollectionChanged;
    panel.PanelWidgets.CollectionChanged += PanelWidgets_CollectionChanged; 
    
    foreach (DashboardPanelClientWidget? widget in panel.PanelWidgets)
    {
      // Each widget whose ItemId equals ReselectWidgetId becomes selected; when ReselectWidgetId
      // is 0, every widget is selected in turn, leaving the last one selected.
      AddWidgetToGridUI(widget, panel.ReselectWidgetId);
    }
  }

  private void PanelWidgets_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    if (e.Action == NotifyCollectionChangedAction.Add)
    {
      foreach (var newItem in e.NewItems)
      {
        if (newItem is DashboardPanelClientWidget newWidget)
        {
          AddWidgetToGridUI(newWidget, 0);
        }
      }
    }
  }

  private void AddWidgetToGridUI(DashboardPanelClientWidget newWidget, int itemId)
  {
    var widgetUI = new DashboardConfigWidget();
    
    // Bindings without a source resolve against the DataContext assigned below, so the view's cell
    // and spans come from the model's grid properties.
    BindingOperations.SetBinding(widgetUI, Grid.RowProperty, new Binding(nameof(DashboardPanelClientWidget.GridRow)));
    BindingOperations.SetBinding(widgetUI, Grid.RowSpanProperty, new Binding(nameof(DashboardPanelClientWidget.GridRowSpan)));
    BindingOperations.SetBinding(widgetUI, Grid.ColumnProperty, new Binding(nameof(DashboardPanelClientWidget.GridColumn)));
    BindingOperations.SetBinding(widgetUI, Grid.ColumnSpanProperty, new Binding(nameof(DashboardPanelClientWidget.GridColumnSpan)));

    widgetUI.OnRemoveWidget += OnRemoveWidget;
    widgetUI.OnSelectWidget += OnSelectWidget;
        
    widgetUI.DataContext = newWidget;
    WidgetGrid.Children.Add(widgetUI);
    
    var clientWidget = widgetUI.DataContext as DashboardPanelClientWidget;
    if (clientWidget is not null)
    {
      if (clientWidget.ItemId == itemId)
      {
        SelectedWidgetId = widgetUI.WidgetId();
      }
    }
    
    // Item id 0 selects the view unconditionally, which is how newly added widgets become
    // selected.
    if (itemId == 0)
    {
      SelectedWidgetId = widgetUI.WidgetId();
    }
  }

  public void Dispose()
  {
    var panel = DataContext as DashboardConfigPanel;
    if (panel == null)
      return;
    // Only the current panel's collection is unhooked; the widget views stay in the grid.
    panel.PanelWidgets.CollectionChanged -= PanelWidgets_CollectionChanged;
  }
}
