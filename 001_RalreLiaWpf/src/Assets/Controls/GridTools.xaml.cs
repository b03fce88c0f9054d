/*
 * A toolbar control that works on one Telerik RadGridView assigned through GridView. Assigning the
 * grid runs RadGridViewPropertyChangedCallback, which hooks DataLoaded to pick up the grid's
 * built-in search panel, loads stored layout preferences, and subscribes to column reorders and
 * sort changes. Those changes restart a 5-second DispatcherTimer whose tick writes column order,
 * visibility and sort to user preferences keyed by project id and UserPrefsTag. The toolbar also
 * clears filters and search text, changes the selection, drives grouping, copies, exports to xlsx
 * or csv, and opens pivot windows. _lastSearchText is shared between the search box handlers and
 * DataLoaded so search text survives a data reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.View.Pivot;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel;
using Microsoft.Win32;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.SpreadsheetStreamingExport;
using Telerik.Windows.Data;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.Assets.Controls;

public partial class GridTools
{
    public GridTools()
    {
        InitializeComponent();

        // Stores the box text unless it is blank while a non-blank value is already stored. If
        // "abc" is stored and a reload empties the box, "abc" is kept so GridView_DataLoaded can
        // restore it.
        GridSearchBox.TextChanged += (s, e) =>
        {
            if (!string.IsNullOrWhiteSpace(GridSearchBox.Text) || string.IsNullOrWhiteSpace(_lastSearchText))
            {
                _lastSearchText = GridSearchBox.Text;
            }
        };

        // An empty box after a key press means the user cleared it on purpose, so the stored text
        // is dropped and the next data load does not bring it back.
        GridSearchBox.KeyUp += (s, e) =>
        {
            if (!string.IsNullOrEmpty(GridSearchBox.Text)) return;
            _lastSearchText = string.Empty;
        };
    }

    #region Properties

    /// <summary>
    /// Has no change callback; RadGridViewPropertyChangedCallback sets it from the grid's selection
    /// mode.
    /// </summary>
    public static readonly DependencyProperty SelectMenuVisibilityProperty = DependencyProperty.Register("SelectMenuVisibility", typeof(Visibility), typeof(GridTools), new PropertyMetadata((object)Visibility.Visible));
    public Visibility SelectMenuVisibility
    {
        get => (Visibility)GetValue(SelectMenuVisibilityProperty);
        set => SetValue(SelectMenuVisibilityProperty, (object)value);
    }

    public static readonly DependencyProperty PivotVisibilityProperty = DependencyProperty.Register("PivotVisibility", typeof(Visibility), typeof(GridTools), new PropertyMetadata((object)Visibility.Visible, PivotVisibilityChanged));
    public Visibility PivotVisibility
    {
        get => (Visibility)GetValue(PivotVisibilityProperty);
        set => SetValue(PivotVisibilityProperty, (object)value);
    }

    /// <summary>
    /// Copies the new value onto the pivot split button; the other visibility callbacks below
    /// follow the same pattern.
    /// </summary>
    private static void PivotVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var gridTools = (GridTools)d;
        gridTools.PivotSplitButton.Visibility = (Visibility)e.NewValue;
    }

    public static readonly DependencyProperty ColumnChooserVisibilityProperty = DependencyProperty.Register("ColumnChooserVisibility", typeof(Visibility), typeof(GridTools), new PropertyMetadata((object)Visibility.Visible, ColumnChooserVisibilityChanged));
    public Visibility ColumnChooserVisibility
    {
        get => (Visibility)GetValue(ColumnChooserVisibilityProperty);
        set => SetValue(ColumnChooserVisibilityProperty, (object)value);
    }

    private static void ColumnChooserVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var gridTools = (GridTools)d;
        gridTools.ColumnChooserButton.Visibility = (Visibility)e.NewValue;
    }

    public static readonly DependencyProperty SearchBoxVisibilityProperty = DependencyProperty.Register("SearchBoxVisibility", typeof(Visibility), typeof(GridTools), new PropertyMetadata((object)Visibility.Visible, SearchBoxVisibilityChanged));
    public Visibility SearchBoxVisibility
    {
        get => (Visibility)GetValue(SearchBoxVisibilityProperty);
        set => SetValue(SearchBoxVisibilityProperty, (object)value);
    }

    /// <summary>
    /// Search box, clear button and separator are shown or hidden together so the search area never
    /// appears half visible.
    /// </summary>
    private static void SearchBoxVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var gridTools = (GridTools)d;
        gridTools.GridSearchBox.Visibility = (Visibility)e.NewValue;
        gridTools.ClearSearchButton.Visibility = (Visibility)e.NewValue;
        gridTools.SearchSeparator.Visibility = (Visibility)e.NewValue;
    }

    public static readonly DependencyProperty GridViewProperty = DependencyProperty.Register("GridView", typeof(RadGridView), typeof(GridTools), new PropertyMetadata((object)null, RadGridViewPropertyChangedCallback));
    public RadGridView GridView
    {
        get => (RadGridView)GetValue(GridViewProperty);
        // Captures the old grid before SetValue so UpdateSearchPanel can detach the DataLoaded
        // handler from it.
        set
        {
            var oldValue = GridView;
            SetValue(GridViewProperty, (object)value);
            UpdateSearchPanel(oldValue);
        }
    }

    /// <summary>
    /// Moves the DataLoaded subscription from the previous grid to the current one; with no current
    /// grid it returns before touching either.
    /// </summary>
    private void UpdateSearchPanel(RadGridView oldValue)
    {
        if (GridView == null) return;

        if (oldValue != null)
        {
            oldValue.DataLoaded -= GridView_DataLoaded;
        }

        GridView.DataLoaded += GridView_DataLoaded;
    }

    /// <summary>
    /// The search panel exists only after the grid has built its visual tree, so it is looked up
    /// after each load. OnApplyTemplate is forced, and the toolbar takes the panel's DataContext so
    /// GridSearchBox binds to the same search model. Stored text that differs from the box is then
    /// written back, so a reload that reset the search reapplies it.
    /// </summary>
    private void GridView_DataLoaded(object sender, EventArgs e)
    {
        var searchPanels = GridView.ChildrenOfType<GridViewSearchPanel>();
        if (!searchPanels.Any()) return;

        SearchPanel = searchPanels.First();
        SearchPanel.OnApplyTemplate();
        DataContext = SearchPanel.DataContext;

        if (!string.IsNullOrWhiteSpace(_lastSearchText) &&
            !GridSearchBox.Text.Equals(_lastSearchText))
        {
            GridSearchBox.Text = _lastSearchText;
        }
    }

    public static readonly DependencyProperty SearchPanelProperty = DependencyProperty.Register("SearchPanel", typeof(GridViewSearchPanel), typeof(GridTools), new PropertyMetadata((object)null));
    public GridViewSearchPanel SearchPanel
    {
        get => (GridViewSearchPanel)GetValue(SearchPanelProperty);
        private set => SetValue(SearchPanelProperty, (object)value);
    }

    #region Grid

    private void ClearGridFilters_OnClick(object sender, EventArgs e)
    {
        ClearGridFilters();
    }

    /// <summary>
    /// Clears the search text, then every filter except descriptors whose text contains "ProcessId"
    /// in any case, which also matches "SubProcessId". Notifications are suspended so the grid
    /// refilters once on resume rather than after each removal. Column filters on the ProcessId and
    /// SubProcessId columns are also left in place.
    /// </summary>
    public void ClearGridFilters()
    {
        if (GridView == null) return;
        ClearSearchText();
        if (GridView == null) return;
        var tagsToKeep = GridView.FilterDescriptors
            .Where(f => f.ToString().Contains("ProcessId", StringComparison.OrdinalIgnoreCase)).ToList();

        GridView.FilterDescriptors.SuspendNotifications();
        GridView.FilterDescriptors.Clear();
        foreach (var column in GridView.Columns) // Clear column filtering conditions
            if (column.UniqueName != "ProcessId" && column.UniqueName != "SubProcessId")
                column.ClearFilters();
        GridView.FilterDescriptors.AddRange(tagsToKeep);
        GridView.FilterDescriptors.ResumeNotifications();
    }

    #endregion

    #region Grid Search Support

    /// <summary>
    /// Last search text worth restoring; empty when the user has cleared the search.
    /// </summary>
    private string _lastSearchText;

    /// <summary>
    /// Clears the search text
    /// </summary>
    public void ClearSearchText()
    {
        // Reset before clearing the box so the TextChanged handler stores empty rather than
        // keeping the old text.
        _lastSearchText = string.Empty;
        GridSearchBox.Clear();
        if ((GridSearchBox.DataContext) == null) return;

        // Also empties the Telerik search model directly when the box is bound to one, so the
        // grid's search clears as well as the box.
        var dataContext = GridSearchBox.DataContext as Telerik.Windows.Controls.GridView.SearchPanel.SearchViewModel;
        if (dataContext == null) return;
        dataContext.SearchText = string.Empty;
    }

    #endregion

    #region Grid Selections

    /// <summary>
    /// Each selection handler returns when the grid is missing or has no items.
    /// </summary>
    public void GridSelectAll_Click(object sender, EventArgs e)
    {
        if (GridView?.Items == null) return;
        if (GridView.Items.TotalItemCount <= 0) return;
        GridView?.SelectAll();
    }

    public void GridSelectNone_Click(object sender, EventArgs e)
    {
        if (GridView?.Items == null) return;
        if (GridView.Items.TotalItemCount <= 0) return;
        GridView?.UnselectAll();
    }

    /// <summary>
    /// The current selection is copied to a set before UnselectAll empties it, and every item not
    /// in that copy is then selected. With items A, B, C and B selected, A and C end up selected.
    /// </summary>
    public void GridSelectInverse_Click(object sender, EventArgs e)
    {
        if (GridView?.Items == null) return;
        if (GridView.Items.TotalItemCount <= 0) return;
        var selectedRows = new HashSet<object>();
        foreach (var item in GridView.SelectedItems)
        {
            selectedRows.Add(item);
        }

        GridView.UnselectAll();

        foreach (var item in GridView.Items)
        {
            if (!selectedRows.Contains(item))
            {
                GridView.SelectedItems.Add(item);
            }
        }
    }

    #endregion

    #region Copy, Export & Print

    /// <summary>
    /// Custom copy window for advanced configuration
    /// </summary>
    private AdvCopyWindow _advCopyWindow;
    private GridViewSpreadStreamExport _streamExport;
    private PivotTableWindow _pivotTableWindow;
    private PivotChartWindow _pivotChartWindow;
    
    /// <summary>
    /// One AdvCopyWindow is created on first use and reused. The dialog opens only when
    /// LoadGridView returns true.
    /// </summary>
    private void CopyToClipboard(object sender, EventArgs e)
    {
        CopySplitButton.IsOpen = false;
        _advCopyWindow ??= new AdvCopyWindow();
        if (_advCopyWindow.LoadGridView(GridView))
        {
            _advCopyWindow.ShowDialog();
        }
    }

    private void ExportToExcel(object sender, EventArgs e)
    {
        Export("xlsx");
    }

    private void ExportToCsv(object sender, EventArgs e)
    {
        Export("csv");
    }

    /// <summary>
    /// target is both the file extension and the export format. "csv" gives the filter
    /// "(*.csv)|*.csv". The method stops if the save dialog is cancelled. Each export creates a new
    /// exporter and subscribes its completion handler before starting. The "started" message is
    /// sent after the asynchronous run begins.
    /// </summary>
    private void Export(string target)
    {
        CopySplitButton.IsOpen = false;
        var dlg = new SaveFileDialog
        {
            DefaultExt = target,
            Filter = $"(*.{target})|*.{target}"
        };

        if (!dlg.ShowDialog().GetValueOrDefault()) return;

        _streamExport = new GridViewSpreadStreamExport(GridView) { ShowLoadingIndicatorWhileAsyncExport = false };
        _streamExport.AsyncExportCompleted += AsyncExportCompleted;

        switch (target)
        {
            case "xlsx":
                _streamExport.ExportFormat = SpreadStreamExportFormat.Xlsx;
                _streamExport.RunExportAsync(dlg.FileName, new SpreadStreamExportRenderer());
                break;
            case "csv":
                _streamExport.ExportFormat = SpreadStreamExportFormat.Csv;
                _streamExport.RunExportAsync(dlg.FileName, new SpreadStreamExportRenderer());
                break;
        }

        WeakReferenceMessenger.Default.Send(new MsMessage("Export Started ...", MsMessageStatus.Info, 0));
    }

    /// <summary>
    /// Unsubscribes from the exporter it finished with, then reports success or the error message
    /// through the messenger.
    /// </summary>
    private void AsyncExportCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        _streamExport.AsyncExportCompleted -= AsyncExportCompleted;
        WeakReferenceMessenger.Default.Send(e.Error == null
            ? new MsMessage("... Export Completed", MsMessageStatus.Info, 0)
            : new MsMessage("Export Failed", e.Error.Message, MsMessageStatus.Error));
    }
    
    /// <summary>
    /// Each pivot window is created once, reloaded from the current grid on every click and shown
    /// without blocking.
    /// </summary>
    private void PivotAsTable(object sender, EventArgs e)
    {
        _pivotTableWindow ??= new PivotTableWindow();
        _pivotTableWindow.Load(GridView);
        _pivotTableWindow.Show();
    }

    private void PivotAsChart(object sender, EventArgs e)
    {
        _pivotChartWindow ??= new PivotChartWindow();
        _pivotChartWindow.Load(GridView);
        _pivotChartWindow.Show();
    }
    #endregion

    /// <summary>
    /// The action comes from the clicked menu item's CommandParameter string; an unknown value or a
    /// missing grid does nothing. Expanding, collapsing and toggling footers first force the group
    /// panel visible. Toggling the group bar also removes all grouping and clears the selection.
    /// </summary>
    private void GridGroupAction_Click(object sender, RadRoutedEventArgs e)
    {
        if (GridView == null) return;

        if (e.OriginalSource is RadMenuItem mi)
        {
            var parameter = mi.CommandParameter?.ToString();
            switch (parameter)
            {
                case "ToggleGroupBar":
                    GridView.ShowGroupPanel = !GridView.ShowGroupPanel;

                    GridView.GroupDescriptors?.Clear();
                    GridView.UnselectAll();
                    break;

                case "ExpandAllGroups":
                    if (!GridView.ShowGroupPanel)
                        GridView.ShowGroupPanel = true;
                    GridView.ExpandAllGroups();
                    break;

                case "CollapseAllGroups":
                    if (!GridView.ShowGroupPanel)
                        GridView.ShowGroupPanel = true;
                    GridView.CollapseAllGroups();
                    break;

                case "ToggleGroupFooters":
                    if (!GridView.ShowGroupPanel)
                        GridView.ShowGroupPanel = true;
                    GridView.ShowGroupFooters = !GridView.ShowGroupFooters;
                    break;
            }
        }
    }

    /// <summary>
    /// Same steps as the "ToggleGroupBar" menu action, for a plain button.
    /// </summary>
    private void GridToggleGroupBar_Click(object sender, RoutedEventArgs e)
    {
        if (GridView == null) return;
        GridView.ShowGroupPanel = !GridView.ShowGroupPanel;
        GridView.GroupDescriptors?.Clear();
        GridView.UnselectAll();
    }

    /// <summary>
    /// Both layout change handlers only restart the save timer; saving happens in
    /// PrefUpdateTimer_Tick.
    /// </summary>
    private void GridView_ColumnReordered(object? sender, GridViewColumnEventArgs e)
    {
        PrefUpdateTimerStart();
    }

    private void SortDescriptors_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        PrefUpdateTimerStart();
    }

    #region PrefUpdate
    private System.Windows.Threading.DispatcherTimer _prefUpdateTimer;

    /// <summary>
    /// Without a tag there is nowhere to store preferences, so nothing is scheduled. The timer is
    /// created on first use. Stop then Start restarts the 5-second wait, so a burst of changes is
    /// saved once. A reorder at 0 s and a sort at 3 s give a single save at 8 s.
    /// </summary>
    private void PrefUpdateTimerStart()
    {
        if (string.IsNullOrWhiteSpace(UserPrefsTag))
        {
            return;
        }

        if (_prefUpdateTimer == null)
        {
            _prefUpdateTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(5000)
            };
            _prefUpdateTimer.Tick += PrefUpdateTimer_Tick;
        }
        _prefUpdateTimer.Stop();
        _prefUpdateTimer.Start();
    }

    /// <summary>
    /// Stopped first so the tick runs once per burst. Only column sort descriptors are recorded,
    /// with the column's SortingState stored as an integer. Every column's name, display index and
    /// visibility is then recorded. The whole preference object is read, updated for this project
    /// and tag, and written back.
    /// </summary>
    private void PrefUpdateTimer_Tick(object? sender, EventArgs e)
    {
        _prefUpdateTimer.Stop();
        try
        {
            var gridPrefs = new UserGridPrefs();
            foreach (ISortDescriptor sortDescriptor in GridView.SortDescriptors)
            {
                var colSortDescriptor = sortDescriptor as ColumnSortDescriptor;
                if (colSortDescriptor != null)
                {
                    gridPrefs.SortDescriptors.Add(new UserGridPrefs.SortDescriptor { SortDirection = (int)colSortDescriptor.Column.SortingState, ColumnName = colSortDescriptor.Column.UniqueName });
                }
            }
            foreach (var col in GridView.Columns)
            {
                var columnInfo = new UserGridPrefs.ColumnInfo
                {
                    ColumnName = col.UniqueName,
                    DisplayIndex = col.DisplayIndex,
                    IsVisible = col.IsVisible
                };
                gridPrefs.ColumnInfos.Add(columnInfo);
            }

            var projectId = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Project.ProjectId;

            var userPrefs = UserPrefsFactory.GetUserPrefs();
            userPrefs.SetGridPreferences(projectId, UserPrefsTag, gridPrefs);
            UserPrefsFactory.UpdateUserPrefs(userPrefs);
        }
        catch (Exception)
        {
            //swallow, just unable to save prefs
        }
    }

    /// <summary>
    /// Columns whose visibility is never taken from the stored preferences
    /// </summary>
    private HashSet<string> _specialGridColumns = new HashSet<string>
    {
        "AppStatus",
        "AppCount",
        "UserCount",
        "DeviceCount",
        "MailboxCount",
        "BespokeCount",
        "DefectCount",
        "TaskCount",
        "DefectInstanceModule",
        "DefectInstanceId",
        "DefectInstanceTitle",
        "Extension1",
        "Extension2",
        "Extension3",
        "BlueprintCol1",
        "BlueprintCol2",
        "LastModifiedDate",
    };

    /// <summary>
    /// Set before the tag check, so prefs are applied at most once per control, even if GridView is
    /// later replaced.
    /// </summary>
    private bool _prefsLoaded;
    private void LoadGridPrefs()
    {
        if (_prefsLoaded)
        {
            return;
        }

        _prefsLoaded = true;

        if (string.IsNullOrWhiteSpace(UserPrefsTag))
        {
            return;
        }

        var projectId = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Project.ProjectId;

        var userPrefs = UserPrefsFactory.GetUserPrefs();
        var gridPrefs = userPrefs.GetGridPreferences(projectId, UserPrefsTag);

        // Existing sorting is removed before stored sorts are applied. A stored sort is used only
        // when its column exists and is visible. A failure on one entry skips only that entry.
        GridView.SortDescriptors.Clear();

        // Apply stored sort descriptors only if column exists.
        foreach (var sortDescriptor in gridPrefs.SortDescriptors)
        {
            try
            {
                var column = GridView.Columns[sortDescriptor.ColumnName];
                if (column != null && column.IsVisible)
                {
                    var sd = new ColumnSortDescriptor
                    {
                        Column = column,
                        SortDirection = (System.ComponentModel.ListSortDirection)sortDescriptor.SortDirection
                    };
                    GridView.SortDescriptors.Add(sd);
                }
            }
            catch
            {

            }
        }

        try
        {
            // Build a HashSet of current column names for efficient lookup.
            var currentColumnNames = new HashSet<string>();
            foreach (var col in GridView.Columns)
            {
                currentColumnNames.Add(col.UniqueName);
            }

            // Stored entries are applied in ascending stored DisplayIndex. Names the grid no
            // longer has are skipped and do not use up a position.
            var sortedColumnInfos = gridPrefs.ColumnInfos.OrderBy(x => x.DisplayIndex).ToList();

            if (sortedColumnInfos.Any())
            {
                // Push all current columns to the end, retaining existing order
                foreach (var col in GridView.Columns)
                {
                    // Every column is first given the last index, so stored columns can then take
                    // positions 0, 1, 2 in turn. With columns A, B, C, D and stored C(0), A(1), C
                    // gets 0 and A gets 1, and B and D stay after them.
                    col.DisplayIndex = GridView.Columns.Count - 1;
                }

                int newDisplayIndex = 0;
                foreach (var columnInfo in sortedColumnInfos)
                {
                    if (currentColumnNames.Contains(columnInfo.ColumnName))
                    {
                        // Update the column's display order.
                        GridView.Columns[columnInfo.ColumnName].DisplayIndex = newDisplayIndex;
                        // Columns in _specialGridColumns get their stored position but keep their
                        // current visibility.
                        if (!_specialGridColumns.Contains(columnInfo.ColumnName))
                        {
                            GridView.Columns[columnInfo.ColumnName].IsVisible = columnInfo.IsVisible;
                        }
                        // Remove from the set so we don't apply a column twice.
                        currentColumnNames.Remove(columnInfo.ColumnName);
                        newDisplayIndex++;
                    }
                }
            }
        }
        catch { }
    }
    #endregion

    #region Grid Reset
    /// <summary>
    /// After confirmation, the stored layout for this tag and project is removed and the client
    /// restarts with the project id, so the grid is rebuilt with its default layout.
    /// </summary>
    private void ResetGridLayout_OnClick(object sender, EventArgs e)
    {
        if (!ConfirmWindow.ShowWarning("Reset Grid Layout", "Reset Grid layout to default (Column Visibility, Order & Sort). This will restart RalreLia.", "Reset & Restart"))
        {
            return;
        }

        var projectId = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Project.ProjectId;

        var userPrefs = UserPrefsFactory.GetUserPrefs();
        userPrefs.RemoveGridPreferences(projectId, UserPrefsTag);
        UserPrefsFactory.UpdateUserPrefs(userPrefs);
        RestartClient.Restart(projectId);
    }
    #endregion

    public static readonly DependencyProperty UserPrefsTagProperty = DependencyProperty.Register("UserPrefsTag", typeof(string), typeof(GridTools), new PropertyMetadata(null, UserPrefsTagChangedCallback));

    public string UserPrefsTag
    {
        get => (string)GetValue(UserPrefsTagProperty);
        set => SetValue(UserPrefsTagProperty, (object)value);
    }

    /// <summary>
    /// A null tag leaves the reset button as it is. A blank tag hides it, and any other tag shows
    /// it.
    /// </summary>
    static void UserPrefsTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var gt = (GridTools)d;
        var value = e.NewValue as string;
        if (value == null)
        {
            return;
        }

        //we got a userprefs tag, so the grid needs to be able to reset
        gt.ResetGridLayout.Visibility = string.IsNullOrWhiteSpace(value) ? Visibility.Collapsed : Visibility.Visible;
    }
    /// <summary>
    /// A null new grid returns at once. Otherwise the search panel hook is moved and the select
    /// menu is hidden in single-selection mode. The column chooser lists the grid's columns and
    /// stored prefs are loaded. The layout handlers are subscribed only after the load, so
    /// restoring the stored sort and order does not restart the save timer.
    /// </summary>
    private static void RadGridViewPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var gt = (GridTools)d;
        var gv = e.NewValue as RadGridView;
        if (gv == null)
        {
            return;
        }

        gt.UpdateSearchPanel(e.OldValue as RadGridView);

        gt.SelectMenuVisibility = gv.SelectionMode == SelectionMode.Single ? Visibility.Collapsed : Visibility.Visible;
        gt.ColumnChooserList.ItemsSource = gv.Columns;
        gt.LoadGridPrefs();
        gv.ColumnReordered += gt.GridView_ColumnReordered;
        gv.SortDescriptors.CollectionChanged += gt.SortDescriptors_CollectionChanged;
    }

    #endregion

}
