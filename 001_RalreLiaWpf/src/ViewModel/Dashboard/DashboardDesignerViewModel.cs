/*
 * Backs the dashboard designer screen: it loads the user's dashboards through the Api, turns the
 * active ClientDashboard into editable DashboardConfigPanel objects, tracks the selected panel and
 * widget, and converts the panels back for saving. Setting ActiveDashboard rebuilds Panels, and
 * setting ActiveWidget adjusts the palette list, the chart-type list and which side panels show.
 * Load, save and delete run as fire-and-forget tasks that share the IsBusy indicator. Before each
 * load or save the selected panel and widget ids are recorded so UpdateActiveDashboard can
 * reselect them. The constructor's order matters: palettes, charts, the widget list and commands
 * must exist before Panels is filled by the first load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Shared.Settings.Modules.CoreSettings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View;
using RalreLia.Wpf.View.Dashboard.Support;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Diagrams.Core;

namespace RalreLia.Wpf.ViewModel.Dashboard;

public class DashboardDesignerViewModel : ObservableObject
{
    protected readonly Api.Api Api;
    protected readonly ProjectSettings ProjectConfig;

    private MainModuleSettings _widgetFilterModule;

    public DashboardDesignerViewModel()
    {
        // GetService returns null when MainViewModel is not registered, and the next line would
        // then throw, so the main view model must be registered in the container before this one
        // is created.
        var mainView = Ioc.Default.GetService<MainViewModel>();
        Api = mainView.Api;
        ProjectConfig = mainView.ProjectConfig;

        // The same IsBusy object is handed to every FireAndForgetAsync call below, starting with
        // the initial dashboard load at the end of the constructor.
        IsBusy = new ObservableIsBusy
        {
            IsBusy = true,
            BusyContent = "Loading Dashboard Config"
        };

        // Palettes and the chart catalogue are built first because the ActiveWidget setter reads
        // AvailablePalettes and ResetChartTypes reads Charts.
        InitPalettesAndCharts();
        InitWidgetList();
        WireCommands();

        // Panels must exist before any dashboard load, since UpdateActiveDashboard clears and
        // refills it; the subscription makes a panel removal clear the widget selection.
        Panels = [];
        Panels.CollectionChanged += OnPanelsCollectionChanged;

        // Neither load is awaited; DefaultDashboard requests dashboard id 0 and assigns the result
        // to ActiveDashboard, which rebuilds Panels.
        LoadDashboardList();
        DefaultDashboard();
    }

    public ObservableIsBusy IsBusy { get; set; }

    // Widget List

    public MainModuleSettings WidgetFilterModule
    {
        get => _widgetFilterModule;
        set
        {
            // RebuildWidgetList runs after every assignment, whatever SetProperty returns, so
            // setting the same module again still rebuilds the list.
            SetProperty(ref _widgetFilterModule, value);
            RebuildWidgetList();
        }
    }

    /// <summary>
    /// Fixed status labels that EditCustomPalette offers as mapping titles for status-based Status
    /// Totals and Process Totals widgets.
    /// </summary>
    private readonly List<string> ItemStatusValues =
    [
        "Inactive",
        "In Progress",
        "On Hold",
        "Ready",
        "Out Of Scope"
    ];

    /// <summary>
    /// Filled once by InitWidgetList with the settings of each visible core module; its first entry
    /// becomes the initial filter.
    /// </summary>
    public List<MainModuleSettings> WidgetModuleList { get; set; }

    private ObservableCollection<DashboardPanelClientWidget> _availableWidgets;

    public ObservableCollection<DashboardPanelClientWidget> AvailableWidgets
    {
        get => _availableWidgets;
        set => SetProperty(ref _availableWidgets, value);
    }

    private Dictionary<ChartTypeFlags, string> _availableCharts;

    /// <summary>
    /// Full catalogue of chart flags and display names, built once in InitPalettesAndCharts;
    /// AvailableCharts is the subset the active widget supports, rebuilt by ResetChartTypes.
    /// </summary>
    private Dictionary<ChartTypeFlags, string> Charts { get; set; }

    public Dictionary<ChartTypeFlags, string> AvailableCharts
    {
        get => _availableCharts;
        set => SetProperty(ref _availableCharts, value);
    }

    /// <summary>
    /// InitPalettes either creates this collection or refills it in place; the entry named Custom
    /// is a MappedChartPalette that is removed while a heat-map chart type is selected.
    /// </summary>
    public ObservableCollection<ChartPalette> AvailablePalettes { get; set; }

    // Active Dashboard

    public ClientDashboard ActiveDashboard
    {
        get => _activeDashboard;
        set
        {
            // Every assignment rebuilds Panels from the new dashboard's Panels list, so the value
            // must not be null.
            SetProperty(ref _activeDashboard, value);
            UpdateActiveDashboard();
        }
    }

    private List<ClientDashboard> _availableDashboards;

    public List<ClientDashboard> AvailableDashboards
    {
        get => _availableDashboards;
        set
        {
            SetProperty(ref _availableDashboards, value);
            // The three filtered lists are computed properties with no backing field, so their
            // change notifications are raised by hand whenever a non-null list arrives.
            if (AvailableDashboards is not null)
            {
                OnPropertyChanged(nameof(MyAvailableDashboards));
                OnPropertyChanged(nameof(SharedAvailableDashboards));
                OnPropertyChanged(nameof(PublicAvailableDashboards));
            }
        }
    }

    /// <summary>
    /// Each filter runs on every read and returns a new list, or null while AvailableDashboards is
    /// null; a dashboard whose Type is none of the three appears in none of them.
    /// </summary>
    public List<ClientDashboard> MyAvailableDashboards =>
        AvailableDashboards?.Where(x => x.Type == ClientDashboard.DashboardType.User).ToList();

    public List<ClientDashboard> SharedAvailableDashboards =>
        AvailableDashboards?.Where(x => x.Type == ClientDashboard.DashboardType.Shared).ToList();

    public List<ClientDashboard> PublicAvailableDashboards =>
        AvailableDashboards?.Where(x => x.Type == ClientDashboard.DashboardType.Public).ToList();

    private DashboardConfigPanel _activePanel;

    public DashboardConfigPanel ActivePanel
    {
        get => _activePanel;
        set => SetProperty(ref _activePanel, value);
    }

    private bool _showChartPanel;

    public bool ShowChartPanel
    {
        get => _showChartPanel;
        set => SetProperty(ref _showChartPanel, value);
    }

    private bool _showChartDataSourcePanel;

    public bool ShowChartDataSourcePanel
    {
        get => _showChartDataSourcePanel;
        set => SetProperty(ref _showChartDataSourcePanel, value);
    }

    private DashboardPanelClientWidget _activeWidget;

    public DashboardPanelClientWidget ActiveWidget
    {
        get => _activeWidget;
        set
        {
            // Unsubscribing from the outgoing widget before it is replaced stops it from calling
            // ActiveWidget_OnWidgetChanged once it is no longer selected.
            if (ActiveWidget is not null)
                ActiveWidget.OnWidgetChanged -= ActiveWidget_OnWidgetChanged;

            SetProperty(ref _activeWidget, value);

            // HasFlag on the combined mask is true when every bit of the selected flag lies inside
            // HeatMapArea | HeatMapSlice: HeatMapSlice passes, BarChartStackVertical does not, and
            // a zero flag also passes. Heat maps drop the Custom palette; any other case,
            // including a null widget, restores it through InitPalettes if it is missing.
            if (ActiveWidget is not null &&
                (ChartTypeFlags.HeatMapArea | ChartTypeFlags.HeatMapSlice).HasFlag(ActiveWidget.SelectedChartTypeFlag))
            {
                var p = AvailablePalettes.FirstOrDefault(x => x.Name.Equals("Custom"));
                if (p is not null)
                    AvailablePalettes.Remove(p);
            }
            else
            {
                var p = AvailablePalettes.FirstOrDefault(x => x.Name.Equals("Custom"));
                if (p is null)
                    InitPalettes();
            }

            // A widget on the Custom palette with saved mappings loads them into the shared Custom
            // palette object, and any other widget clears them. When Custom was removed for a heat
            // map, the cast yields null and nothing happens. A null widget leaves the mappings as
            // they are.
            if (ActiveWidget is not null && ActiveWidget.Palette.Equals("Custom") &&
                ActiveWidget.CustomPalette is not null)
            {
                var p = AvailablePalettes.FirstOrDefault(x => x.Name.Equals("Custom")) as MappedChartPalette;
                p?.SetColorMappings(ActiveWidget.CustomPalette.ColorMappings);
            }
            else if (ActiveWidget is not null)
            {
                var p = AvailablePalettes.FirstOrDefault(x => x.Name.Equals("Custom")) as MappedChartPalette;
                p?.ClearColorMappings();
            }

            // The chart panel shows for any selected widget, the data-source panel only when that
            // widget uses a custom data source.
            ShowChartPanel = ActiveWidget is not null;
            ShowChartDataSourcePanel = ActiveWidget?.UseCustomDataSource ?? false;

            if (ActiveWidget is not null)
                ActiveWidget.OnWidgetChanged += ActiveWidget_OnWidgetChanged;

            // Runs last so AvailableCharts matches the widget just set, or becomes empty when it
            // is null.
            ResetChartTypes();
        }
    }

    /// <summary>
    /// Repeats the data-source panel and Custom palette steps of the ActiveWidget setter whenever
    /// the selected widget raises OnWidgetChanged; palette mappings and AvailableCharts are not
    /// touched here.
    /// </summary>
    private void ActiveWidget_OnWidgetChanged(object sender, EventArgs e)
    {
        ShowChartDataSourcePanel = ActiveWidget?.UseCustomDataSource ?? false;

        if (ActiveWidget is not null && (ChartTypeFlags.HeatMapArea | ChartTypeFlags.HeatMapSlice).HasFlag(ActiveWidget.SelectedChartTypeFlag))
        {
            var p = AvailablePalettes.FirstOrDefault(x => x.Name.Equals("Custom"));
            if (p is not null)
                AvailablePalettes.Remove(p);
        }
        else
        {
            var p = AvailablePalettes.FirstOrDefault(x => x.Name.Equals("Custom"));
            if (p is null)
                InitPalettes();
        }
    }

    private Guid? _selectedWidgetId;

    public Guid? SelectedWidgetId
    {
        get => _selectedWidgetId;
        set
        {
            SetProperty(ref _selectedWidgetId, value);
            // Clearing ActiveWidget first means that a null id, or an id found in no panel, leaves
            // nothing selected.
            ActiveWidget = null;

            if (!SelectedWidgetId.HasValue)
            {
                return;
            }

            // Searches every panel by LocalGuid without stopping at the first match, so a match in
            // a later panel replaces one found earlier.
            foreach (var panel in Panels)
            {
                var widget = panel.PanelWidgets.FirstOrDefault(x => x.LocalGuid == SelectedWidgetId);
                if (widget is not null)
                {
                    ActiveWidget = widget;
                }
            }
        }
    }

    private ObservableCollection<DashboardConfigPanel> _panels;

    public ObservableCollection<DashboardConfigPanel> Panels
    {
        get => _panels;
        set => SetProperty(ref _panels, value);
    }

    private void WireCommands()
    {
        AddNewDashboardCommand = new RelayCommand(AddNewDashboard);
        DuplicateDashboardCommand = new RelayCommand(DuplicateDashboard);
        AddNewPanelCommand = new RelayCommand(AddNewPanel);
        SaveDashboardCommand = new RelayCommand(SaveDashboard);
        LoadDashboardCommand = new RelayCommand<ClientDashboard>(LoadDashboard);
        ReloadDashboardCommand = new RelayCommand(ReloadDashboard);
        DeleteDashboardCommand = new RelayCommand(DeleteDashboard);

        LoadDashboardListCommand = new RelayCommand(LoadDashboardList);
        EditCustomPaletteCommand = new RelayCommand<MappedChartPalette>(EditCustomPalette);

        // WeakReferenceMessenger holds the recipient weakly, and the handler receives it as r, so
        // the lambda does not capture this.
        WeakReferenceMessenger.Default.Register<DashboardDesignerViewModel, DashboardMessages.SelectWidget>(this,
            (r, m) => { r.OnSelectWidgetIdChanged(m); });
    }

    public RelayCommand ReloadDashboardCommand { get; set; }

    public void ReloadDashboard()
    {
        if (ConfirmWindow.ShowWarning("Revert Dashboard?",
                "This will undo all changes since the last save, are you sure?", "Revert"))
        {
            // The current panel and widget ids are stored before reloading so
            // UpdateActiveDashboard can reactivate the same panel and pass the widget id on; 0 is
            // stored when nothing is selected.
            _lastActivePanelId = ActivePanel?.PanelId ?? 0;
            _lastActiveWidgetId = ActiveWidget?.ItemId ?? 0;
            TaskUtilities.FireAndForgetAsync(LoadDashboardTask(ActiveDashboard.DashboardId), IsBusy,
                "Loading Dashboard...");
        }
    }

    public RelayCommand<ClientDashboard> LoadDashboardCommand { get; set; }

    /// <summary>
    /// This overload takes the dashboard object from LoadDashboardCommand; the int overload below
    /// takes only an id. Both record the selection and go through LoadDashboardTask.
    /// </summary>
    public void LoadDashboard(ClientDashboard dashboard)
    {
        _lastActivePanelId = ActivePanel?.PanelId ?? 0;
        _lastActiveWidgetId = ActiveWidget?.ItemId ?? 0;
        TaskUtilities.FireAndForgetAsync(LoadDashboardTask(dashboard.DashboardId), IsBusy, "Loading Dashboard...");
    }

    /// <summary>
    /// Requests dashboard id 0 from the Api. Which dashboard comes back is decided by the Api.
    /// DeleteDashboardTask uses the same id to show a dashboard after a delete.
    /// </summary>
    public void DefaultDashboard()
    {
        _lastActivePanelId = ActivePanel?.PanelId ?? 0;
        _lastActiveWidgetId = ActiveWidget?.ItemId ?? 0;
        TaskUtilities.FireAndForgetAsync(LoadDashboardTask(0), IsBusy, "Loading Dashboard...");
    }

    public void LoadDashboard(int dashboardId)
    {
        _lastActivePanelId = ActivePanel?.PanelId ?? 0;
        _lastActiveWidgetId = ActiveWidget?.ItemId ?? 0;
        TaskUtilities.FireAndForgetAsync(LoadDashboardTask(dashboardId), IsBusy, "Loading Dashboard...");
    }

    public async Task LoadDashboardTask(int dashboardId)
    {
        // Assigning ActiveDashboard runs its setter, so Panels is rebuilt before the message is
        // sent, and every load also ends by refreshing AvailableDashboards.
        ActiveDashboard = await Api.Dashboards.GetDashboardConfigAsync(dashboardId);
        WeakReferenceMessenger.Default.Send(new MsMessage($"{ActiveDashboard.Title} Loaded", MsMessageStatus.Success));
        await LoadDashboardListTask();
    }

    public RelayCommand LoadDashboardListCommand { get; set; }

    public void LoadDashboardList()
    {
        // Uses the variant without IsBusy, so refreshing the list alone shows no busy indicator.
        TaskUtilities.FireAndForgetSafeAsync(LoadDashboardListTask());
    }

    public async Task LoadDashboardListTask()
    {
        AvailableDashboards = await Api.Dashboards.GetMyDashboardListAsync();
    }

    public RelayCommand DeleteDashboardCommand { get; set; }

    public void DeleteDashboard()
    {
        // Ownership is checked before the confirmation prompt, so when OwnedById differs from
        // Api.User's id the user sees only an error message.
        if (ActiveDashboard.OwnedById != Api.User.UserId)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("You cannot delete someone else's Dashboard",
                MsMessageStatus.Error));

            return;
        }

        if (ConfirmWindow.ShowDelete("Delete Dashboard?",
                $"This will permanently delete '{ActiveDashboard.Title}', are you sure?", "Delete"))
        {
            TaskUtilities.FireAndForgetAsync(DeleteDashboardTask(ActiveDashboard.DashboardId), IsBusy,
                "Loading Dashboard...");
        }
    }

    public async Task DeleteDashboardTask(int dashboardId)
    {
        // The Api response is forwarded to the messenger unchanged, and the restart prompt follows
        // whatever status it carries; declining loads dashboard 0 and refreshes the list.
        var response = await Api.Dashboards.DeleteDashboardConfigAsync(dashboardId);
        WeakReferenceMessenger.Default.Send(response);

        if (ConfirmWindow.ShowWarning("Restart Client",
                "The UI needs to be restarted for the Dashboard to be removed from the Navigation Bar. Restart now?",
                "Restart"))
        {
            RestartClient.Restart();
        }
        else
        {
            await LoadDashboardTask(0);
            await LoadDashboardListTask();
        }
    }

    /// <summary>
    /// Created on first save and reused afterwards; Init is called again with the current dashboard
    /// before each ShowDialog.
    /// </summary>
    private SaveDashboardWindowView SaveDashboardWindow { get; set; }

    public RelayCommand SaveDashboardCommand { get; set; }

    public void SaveDashboard()
    {
        SaveDashboard(false);
    }

    public RelayCommand DuplicateDashboardCommand { get; set; }

    public void DuplicateDashboard()
    {
        SaveDashboard(true);
    }

    public void SaveDashboard(bool duplicate)
    {
        // The copy suffix is added before Init hands the dashboard to the dialog. The id is reset
        // to 0 only after the dialog is accepted, which makes SaveDashboardTask treat the
        // duplicate as a new dashboard.
        if (duplicate)
            ActiveDashboard.Title += " - Copy";

        SaveDashboardWindow ??= new SaveDashboardWindowView();
        SaveDashboardWindow.Init(ActiveDashboard, Api);

        var r = SaveDashboardWindow.ShowDialog();
        // ShowDialog returns a nullable bool, and only an explicit true proceeds.
        if (r == true)
        {
            if (duplicate)
                ActiveDashboard.DashboardId = 0;

            // The dialog's fields overwrite the dashboard's properties, so the values entered in
            // the dialog are what get saved.
            ActiveDashboard.Title = SaveDashboardWindow.DashboardTitle.Text;
            ActiveDashboard.Description = SaveDashboardWindow.Description.Text;
            ActiveDashboard.IsDefault = SaveDashboardWindow.IsDefault.IsChecked ?? false;
            ActiveDashboard.IsPublic = SaveDashboardWindow.IsPublic.IsChecked ?? false;
            // The saved panel list is rebuilt only from the editor's panels, sorted by
            // DisplayOrder (orders 3, 1, 2 are saved as 1, 2, 3), each converted back with the
            // current palettes, so a panel removed in the editor is not saved.
            ActiveDashboard.Panels.Clear();

            var panels = Panels.OrderBy(x => x.DisplayOrder);
            foreach (var panel in panels)
            {
                ActiveDashboard.Panels.Add(panel.ConvertBack(AvailablePalettes));
            }

            _lastActivePanelId = ActivePanel?.PanelId ?? 0;
            _lastActiveWidgetId = ActiveWidget?.ItemId ?? 0;
            TaskUtilities.FireAndForgetAsync(SaveDashboardTask(), IsBusy, "Saving Dashboard...");
        }
    }

    public async Task SaveDashboardTask()
    {
        // Captured before the call, while an unsaved or duplicated dashboard still has id 0.
        var isNewDashboard = ActiveDashboard.DashboardId == 0;

        var response = await Api.Dashboards.UpdateDashboardConfigAsync(ActiveDashboard);
        WeakReferenceMessenger.Default.Send(response);

        // Only a successful save of a new dashboard offers a restart; accepting restarts the
        // client and skips the reload.
        if (isNewDashboard &&
            response.Status == MsMessageStatus.Success &&
            ConfirmWindow.ShowWarning("Restart Client",
                "The UI needs to be restarted for the Dashboard to be added to the Navigation Bar. Restart now?",
                "Restart"))
        {
            RestartClient.Restart();
            return;
        }

        if (response.Status == MsMessageStatus.Success)
        {
            // A successful response carries the dashboard id in Tag, for example 42 becomes "42"
            // and then 42, and reloading that id restores the recorded panel and widget selection.
            var id = (response.Tag).ToString().ParseInt32();
            await LoadDashboardTask(id);
        }

        // Runs after failed saves as well; after a successful reload the list is refreshed a
        // second time, since LoadDashboardTask ends with the same call.
        await LoadDashboardListTask();
    }

    public RelayCommand AddNewDashboardCommand { get; set; }

    public void AddNewDashboard()
    {
        if (ConfirmWindow.ShowWarning("New Dashboard?",
                "This will discard all changes to the current Dashboard since the last save, are you sure?",
                "New Dashboard"))
        {
            // Nothing here sets DashboardId, and if Panels starts empty, the setter's
            // UpdateActiveDashboard adds one default panel.
            ActiveDashboard = new ClientDashboard
            {
                Title = "New Dashboard"
            };
        }
    }

    public RelayCommand AddNewPanelCommand { get; set; }

    public void AddNewPanel()
    {
        var panel = new DashboardConfigPanel
        {
            TabHeader = "New Panel",
            DisplayOrder = 1
        };

        if (Panels.Any())
        {
            // The new order is one more than the highest existing order, not the panel count, so
            // orders 1 and 4 give 5; an empty list keeps the default of 1.
            panel.DisplayOrder = Panels.Select(x => x.DisplayOrder).Max() + 1;
        }

        Panels.Add(panel);
        ActivePanel = panel;
    }

    public ICommand EditCustomPaletteCommand { get; set; }

    /// <summary>
    /// Collects the titles the user may map colours to, based on the active widget's chart type,
    /// title, variant and arguments. It then opens the mapping editor as a modal window and, if the
    /// user accepts, stores the mappings on the shared palette and on the widget.
    /// </summary>
    public void EditCustomPalette(MappedChartPalette palette)
    {
        ActiveWidget.Palette = "Custom";

        IEnumerable<string> titles = [];
        var disable = false;

        // Heat-map chart types skip title building, so they open the editor with no titles and not
        // disabled.
        if (!(ChartTypeFlags.HeatMapArea | ChartTypeFlags.HeatMapSlice).HasFlag(ActiveWidget.SelectedChartTypeFlag))
        {
            // These are substring tests, so a variant containing StatusOnly also sets
            // includeStatusValues: "StatusOnly" gives include true and only true.
            var includeStatusValues = ActiveWidget.SelectedVariant.Contains("Status", StringComparison.CurrentCultureIgnoreCase);
            var onlyStatusValues = ActiveWidget.SelectedVariant.Contains("StatusOnly", StringComparison.CurrentCultureIgnoreCase);
            var useSubprocess = ActiveWidget.SelectedVariant.Contains("SubProcess", StringComparison.CurrentCultureIgnoreCase);

            // topItems holds every top-level process name, and subItems holds only the processes
            // with no child items.
            var topItems = ActiveWidget.DataSource.ProcessSourceList.Select(p => p.Text).ToList();
            var subItems = ActiveWidget.DataSource.ProcessSourceList
                .Where(p => !p.Items.Any())
                .Select(p => p.Text)
                .ToList();
            // Names each child as "Parent - Child", so a child Weld under Assembly becomes
            // "Assembly - Weld"; the query is lazy and runs only if it is used.
            var subChildItems = ActiveWidget.DataSource.ProcessSourceList
                .SelectMany(p => p.Items)
                .Select(i => $"{i.Parent.Text} - {i.Text}");

            // Title matches are case-sensitive, while the second argument is lower-cased first.
            // Because "processstatus" and "subprocess" both contain "process", they are tested
            // before it. An argument matching none of the three disables mapping.
            if (ActiveWidget.Title.Contains("DMR") && ActiveWidget.WidgetArgs2Enabled && !string.IsNullOrEmpty(ActiveWidget.WidgetArgs2))
            {
                var dmrType = ActiveWidget.WidgetArgs2.ToLower();
                if (dmrType.Contains("processstatus"))
                {
                    includeStatusValues = true;
                    onlyStatusValues = true;
                    useSubprocess = false;
                }
                else if (dmrType.Contains("subprocess"))
                {
                    includeStatusValues = false;
                    onlyStatusValues = false;
                    useSubprocess = true;
                }
                else if (dmrType.Contains("process"))
                {
                    includeStatusValues = false;
                    onlyStatusValues = false;
                    useSubprocess = false;
                }
                else
                    disable = true;
            }
            else if (ActiveWidget.Title.Contains("Detail Field") && ActiveWidget.WidgetArgs1Enabled && !string.IsNullOrEmpty(ActiveWidget.WidgetArgs1))
            {
                var field = ActiveWidget.WidgetArgs1;
                // The first argument names a dropdown in the widget's core module. Its item values
                // become the titles, and an unknown field leaves the titles empty without
                // disabling the editor.
                var coreModule = ProjectConfig.Core[ActiveWidget.ModuleId];

                if (coreModule.DropdownMenus.TryGetValue(field, out var dropdown))
                {
                    titles = dropdown.Select(m => m.ItemValue).ToList();
                }
            }
            else if (ActiveWidget.Title.Contains("Test Sign-Offs"))
                disable = true;
            else if (ActiveWidget.Title.Contains("Custom Field"))
                disable = true;
            else if (ActiveWidget.Title.Contains("Status Totals") ||
                     ActiveWidget.Title.Contains("Process Totals"))
            {
                // Status-only variants use the five status labels. Variants without status use the
                // top-level process names, or with SubProcess the childless processes plus the
                // "Parent - Child" names.
                if (onlyStatusValues)
                {
                    titles = ItemStatusValues;
                }
                else if (!includeStatusValues)
                {
                    titles = topItems;
                    if (useSubprocess)
                        titles = subItems.Concat(subChildItems).Order();
                }
                else
                {
                    // Mixed status and process variants start from the status labels followed by
                    // the childless processes.
                    titles = ItemStatusValues.Concat(subItems);
                }

                if (includeStatusValues && !onlyStatusValues)
                    titles = titles.Concat(ItemStatusValues);
            }
            else
                disable = true;
        }

        // A disabled editor receives no titles, whatever the branches above collected.
        if (disable)
            titles = [];

        // Titles are sorted here in default string order, so the editor's list does not depend on
        // the ordering chosen in the branches above.
        var vm = new PaletteMappingEditorViewModel(palette, titles.Order(), disable);

        var v = new ProjectWindowBase
        {
            DataContext = vm,
            Content = new PaletteMappingEditorView()
        };
        // The fixed 400 by 400 size is applied only when the application has a main window.
        if (Application.Current.MainWindow is not null)
        {
            v.Height = 400;
            v.Width = 400;
        }

        v.Header = new System.Windows.Controls.TextBlock
        {
            Text = "Edit Custom Palette Mappings",
            Foreground = System.Windows.Media.Brushes.White
        };

        var r = v.ShowDialog();
        // ShowDialog blocks until the window closes; a null or false result leaves the palette
        // mappings and the widget's CustomPalette unchanged.
        if (r is null || !r.Value) return;

        // The mappings go onto the shared Custom palette for display and onto the widget as
        // CustomPalette, which the ActiveWidget setter reads back when this widget is selected
        // again.
        palette.SetColorMappings(vm.PaletteData.ColorMappings);
        ActiveWidget.CustomPalette = vm.PaletteData;

        // Raising the property lets bindings re-read the palette collection, although it is still
        // the same instance.
        OnPropertyChanged(nameof(AvailablePalettes));
    }

    /// <summary>
    /// Selection recorded just before each load or save and read by UpdateActiveDashboard; 0 means
    /// nothing was selected.
    /// </summary>
    private int _lastActivePanelId;
    private int _lastActiveWidgetId;
    private ClientDashboard _activeDashboard;

    private void UpdateActiveDashboard()
    {
        // Clear raises a Reset, not a Remove, so OnPanelsCollectionChanged does not clear the
        // widget selection here. A dashboard with no panels gets one through AddNewPanel and skips
        // reselection.
        Panels.Clear();

        if (ActiveDashboard.Panels.Count == 0)
        {
            AddNewPanel();
            return;
        }

        foreach (var p in ActiveDashboard.Panels)
        {
            // ToList makes a new list for each panel, so the panels do not share one list
            // instance.
            var allWidgets = ProjectConfig.Dashboard.DashboardMiniWidgets.ToList();

            var configPanel = new DashboardConfigPanel(p, ProjectConfig, allWidgets);
            Panels.Add(configPanel);
        }

        // Reselection matches by PanelId. When the recorded panel is absent, for example after
        // switching dashboards, the first panel becomes active; only a matched panel is given
        // ReselectWidgetId.
        var lastSelectedPanel = Panels.FirstOrDefault(x => x.PanelId == _lastActivePanelId);
        if (lastSelectedPanel is not null)
            lastSelectedPanel.ReselectWidgetId = _lastActiveWidgetId;

        ActivePanel = lastSelectedPanel ?? Panels[0];
    }

    public void OnSelectWidgetIdChanged(DashboardMessages.SelectWidget msg)
    {
        SelectedWidgetId = msg.WidgetId;
    }

    private void OnPanelsCollectionChanged(object o, NotifyCollectionChangedEventArgs e)
    {
        // Only a Remove clears the selection; Add, Replace, Move and Reset leave it.
        if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            SelectedWidgetId = null;
        }
    }

    private void RebuildWidgetList()
    {
        // Clearing first means each filter change replaces the list rather than appending to it.
        AvailableWidgets.Clear();

        var moduleType = ModuleTypeHelper.ModuleTypeFlagConverter(WidgetFilterModule.ModuleId);
        var sw = new List<Shared.Modules.Dashboard.DashboardPanelWidget>();
        foreach (var widget in ProjectConfig.Dashboard.DashboardMiniWidgets)
        {
            var w = (ModuleTypeFlags)widget.ModuleIdFlags;
            // HasFlag keeps a widget when all bits of the module's flag are in its ModuleIdFlags,
            // so a widget flagged for two modules appears under either; a zero module flag would
            // keep every widget.
            if (w.HasFlag(moduleType))
                sw.Add(widget);
        }
        
        AvailableWidgets.AddRange(
            sw.Select(w => new DashboardPanelClientWidget(WidgetFilterModule.ModuleId, ProjectConfig, w)));
    }

    private void InitWidgetList()
    {
        // Created before WidgetFilterModule is set below, because that setter calls
        // RebuildWidgetList, which clears and fills this collection.
        AvailableWidgets = new BaseCollection<DashboardPanelClientWidget>();

        WidgetModuleList = [];
        foreach (var moduleId in ModuleTypeHelper.CoreEightModuleIds.Where(moduleId =>
                     ProjectConfig.Core[moduleId].ModuleSettings.IsVisible))
        {
            WidgetModuleList.Add(ProjectConfig.Core[moduleId].ModuleSettings);
        }

        // The list indexer throws ArgumentOutOfRangeException if none of the core modules is
        // visible.
        WidgetFilterModule = WidgetModuleList[0];
    }

    private void InitPalettes()
    {
        var customGlobalPalette = new MappedChartPalette("Custom");
        // The Custom palette starts with eight transparent global entries and is built anew on
        // each call, so any mappings on the previous Custom instance are not carried over.
        customGlobalPalette.GlobalEntries.AddRange(Enumerable.Range(0, 8)
            .Select<int, PaletteEntry>(_ => new PaletteEntry(System.Windows.Media.Brushes.Transparent)));

        var p = ChartPalettes.Fluent;
        p.Name = "Default";

        var palettes = new ObservableCollection<ChartPalette>
        {
            p,
            customGlobalPalette,
            ChartPalettes.Material,
            ChartPalettes.Office2016,
            ChartPalettes.Green,
            ChartPalettes.VisualStudio2013,
            ChartPalettes.Office2013,
            ChartPalettes.Windows8,
            ChartPalettes.Arctic,
            ChartPalettes.Autumn,
            ChartPalettes.Cold,
            ChartPalettes.Flower,
            ChartPalettes.Forest,
            ChartPalettes.Grayscale,
            ChartPalettes.Ground,
            ChartPalettes.Lilac,
            ChartPalettes.Natural,
            ChartPalettes.Pastel,
            ChartPalettes.Rainbow,
            ChartPalettes.Spring,
            ChartPalettes.Summer,
            ChartPalettes.Warm
        };

        // The first call, from the constructor, assigns the collection; later calls, made when the
        // Custom entry is missing, refill the existing instance so bound controls keep the same
        // collection.
        if (AvailablePalettes is null)
        {
            AvailablePalettes = palettes;
        }
        else
        {
            // Emptying the list clears the palette picker's choice, which writes null into the
            // widget's Palette (and saving then fails), so the widget's palette is put back.
            var palette = ActiveWidget?.Palette;
            AvailablePalettes.Clear();
            AvailablePalettes.AddRange(palettes);
            if (ActiveWidget is not null)
                ActiveWidget.Palette = palette;
        }
    }

    private void InitPalettesAndCharts()
    {
        InitPalettes();

        var charts = new Dictionary<ChartTypeFlags, string>
        {
            { ChartTypeFlags.BarChartClusterHorizontal, "Bar - Clustered Horizontal" },
            { ChartTypeFlags.BarChartClusterVertical, "Bar - Clustered Vertical" },
            { ChartTypeFlags.BarChartStackHorizontal, "Bar - Stacked Horizontal" },
            { ChartTypeFlags.BarChartStackVertical, "Bar - Stacked Vertical" },
            { ChartTypeFlags.BarChartStack100Horizontal, "Bar - Stacked 100 Horizontal" },
            { ChartTypeFlags.BarChartStack100Vertical, "Bar - Stacked 100 Vertical" },
            { ChartTypeFlags.GaugeGauge, "Gauge" },
            { ChartTypeFlags.GaugeHalfGauge, "Half Gauge" },
            { ChartTypeFlags.GaugeThermometer, "Thermometer" },
            { ChartTypeFlags.HeatMapArea, "Heat Map - Area" },
            { ChartTypeFlags.HeatMapSlice, "Heat Map - Slice" },
            { ChartTypeFlags.LineChartLine, "Line Chart - Line" },
            { ChartTypeFlags.LineChartSpline, "Line Chart - Spline" },
            { ChartTypeFlags.PieChartPie, "Pie Chart" },
            { ChartTypeFlags.PieChartDoughnut, "Doughnut Chart" },
            { ChartTypeFlags.NonChartText, "NonChartText" },
            { ChartTypeFlags.NonChartGridView, "NonChartGridView" }
        };

        // Charts is assigned only here, and ResetChartTypes filters it for each selected widget.
        Charts = charts;
    }

    private void ResetChartTypes()
    {
        var charts = new Dictionary<ChartTypeFlags, string>();
        if (ActiveWidget is null)
        {
            AvailableCharts = charts;
            return;
        }

        // The widget's ChartTypeFlags is a bit mask of the chart types it supports; a mask of
        // PieChartPie | PieChartDoughnut keeps just the two pie entries.
        var chartFlags = (ChartTypeFlags)ActiveWidget.ChartTypeFlags;

        foreach (var chart in Charts)
        {
            if (chartFlags.HasFlag(chart.Key))
                charts.Add(chart.Key, chart.Value);
        }

        // A new dictionary is assigned every time, so SetProperty sees a different reference and
        // notifies even when the entries are unchanged.
        AvailableCharts = charts;
    }
}
