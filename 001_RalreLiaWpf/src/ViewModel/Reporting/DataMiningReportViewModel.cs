/*
 * Builds, runs, saves and shares data-mining reports by keeping two forms in step: a
 * DataMiningReport model, and the editable panels, ribbon menu items and options held in UIConfig
 * and the child expression-column and time-in-process view models. LoadDataminingReportIntoUI is
 * the inbound path: it rebuilds the ribbon menus through SetupReport, clears the panels and
 * replays the stored tiers, columns and link options onto freshly built panels.
 * GetDataminingReportFromUI is the outbound path used by run, save, export and share, and it
 * throws when no top reporting tier panel exists. An Init overload must run first, because it sets
 * ModuleType, ModuleSettings and the DataSourceManager that loading reads. Server work goes
 * through Api.Reporting as fire-and-forget tasks tied to IsBusy, and outcomes reach the view
 * through events and WeakReferenceMessenger messages. Export turns custom field ids into internal
 * field paths, and import turns colour-rule paths back into ids.
 */
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Assets;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.History;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Project.Testing;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.Messages.Reports;
using RalreLia.Wpf.Project.Messages.SharedMessages;
using RalreLia.Wpf.View.Reporting.Support;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows;
using Telerik.Windows.Controls;
using static RalreLia.Wpf.Assets.Controls.GetInputWindow;
using static RalreLia.Wpf.ViewModel.Reporting.Support.DataMiningUIConfig;
using Application = System.Windows.Application;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using static RalreLia.Wpf.Project.Messages.SharedMessages.DmrUpdated;

namespace RalreLia.Wpf.ViewModel.Reporting;

/// <summary>
/// Holds the report builder state for one module at a time, with ModuleType set by Init. Dispose
/// detaches the close handlers from the current child view models and disposes the current data
/// source manager.
/// </summary>
public class DataMiningReportViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Set once by the constructor and read only by PreTickDefaultFields, where false keeps the
    /// "SubProcess" field from being pre-ticked.
    /// </summary>
    private bool _showChildCategory;
    private TimeInProcessViewModel _timeInProcessViewModel;
    private ModuleType _moduleType;
    private DataminingReportDescription _reportDescription;
    /// <summary>
    /// Backing field of DataSourceManager. Init, NewReport, LoadAndRunReportByIdTask and
    /// DecideBetweenUiOrDmrDataSource replace it with a new manager; Dispose disposes whichever
    /// instance is current at that time.
    /// </summary>
    private ReportDataSourceManager _dtaSourceManager;
    private DataMiningUIConfig _uiConfig;
    private DataminingReportResult _dataminingReportResult;
    private string _reportFilterValue;
    private ICollectionView _myReports;
    private ICollectionView _publicReports;
    /// <summary>
    /// These four dialogs are created on first use and kept, then given fresh values through Init,
    /// or cleared with Reset, before every ShowDialog.
    /// </summary>
    private SaveDataMiningReportWindowView _saveDataMiningReportWindow;
    private ChooseBetweenTwoDataSourcesWindowView _chooseDataSource;
    private PowerBIEndpointsWindowView _powerBiEndpointsWindow;
    private ShareToWindow _shareToWindow;

    /// <summary>
    /// Raised on the UI dispatcher after a run returns, carrying the same result just assigned to
    /// DataminingReportResult.
    /// </summary>
    public event EventHandler<DataminingReportResult> OnDataMiningResult;
    /// <summary>
    /// Receives the save outcome from SaveNewServerReportTask, whether it succeeded or not, and a
    /// "Loaded: name" success message after every load into the UI.
    /// </summary>
    public event EventHandler<MsMessage> OnShowAlertBarMessage;
    /// <summary>
    /// Raised before a report run so listeners can prepare the view; RunReportTask raises it
    /// through the application dispatcher.
    /// </summary>
    public event EventHandler BeforeRunReport;

    /// <summary>
    /// Taken from MainViewModel in the constructor; every server call in this class goes through
    /// it.
    /// </summary>
    private Api.Api Api { get; set; }
    public ProjectSettings ProjectConfig { get; set; }
    public RalreLia.Shared.Settings.ModuleParts.SettingsCollection ModuleSettings { get; set; }
    public ObservableIsBusy IsBusy { get; set; }

    public ExpressionColumnViewModel ExpressionColumnViewModel { get; set; }

    public TimeInProcessViewModel TimeInProcessViewModel
    {
        get => _timeInProcessViewModel;
        set => SetProperty(ref _timeInProcessViewModel, value, nameof(TimeInProcessViewModel));
    }

    public ModuleType ModuleType
    {
        get => _moduleType;
        set => SetProperty(ref _moduleType, value, nameof(ModuleType));
    }

    public DataminingReportDescription ReportDescription
    {
        get => _reportDescription;
        set => SetProperty(ref _reportDescription, value, nameof(ReportDescription));
    }

    /// <summary>
    /// Plain auto-property with no change notification. NewReport resets it to false, each loaded
    /// report supplies its own value, and the save window receives it as that dialog's starting
    /// value.
    /// </summary>
    public bool RequireSecureWebFilter { get; set; }

    public ReportDataSourceManager DataSourceManager
    {
        get => _dtaSourceManager;
        set => SetProperty(ref _dtaSourceManager, value, nameof(DataSourceManager));
    }

    public DataMiningUIConfig UIConfig
    {
        get => _uiConfig;
        set => SetProperty(ref _uiConfig, value, nameof(UIConfig));
    }

    /// <summary>
    /// Starts true; this class exposes it for binding and does not set it itself after
    /// construction.
    /// </summary>
    private bool _inReportBuilderMode = true;

    public bool InReportBuilderMode
    {
        get => _inReportBuilderMode;
        set => SetProperty(ref _inReportBuilderMode, value, nameof(InReportBuilderMode));
    }

    public DataminingReportResult DataminingReportResult
    {
        get => _dataminingReportResult;
        set
        {
            // Change notification is raised first; then, for a non-null result, the result's
            // column values go to ExpressionColumnViewModel so the expression editors can offer
            // the columns of the latest run. A null result leaves the columns set earlier in
            // place.
            SetProperty(ref _dataminingReportResult, value, nameof(DataminingReportResult));

            if (DataminingReportResult != null)
            {
                ExpressionColumnViewModel.SetReportColumns(DataminingReportResult.Columns.Values
                    .Select(x => x).ToList());
            }
        }
    }

    /// <summary>
    /// Its token goes to every RunDataminingReportAsync call made by RunReportTask; a cancelled
    /// call surfaces as TaskCanceledException, which RunReportTask swallows.
    /// </summary>
    public CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();

    /// <summary>
    /// Grid ids the builder was opened with. Each new ReportDataSourceManager created by Init or
    /// NewReport is seeded with this list; Init keeps the earlier list when passed null, and
    /// LoadIds replaces it.
    /// </summary>
    List<int> _selectedGridIds = new List<int>();

    /// <summary>
    /// Builds the child view models and hooks their close events, then resolves MainViewModel from
    /// the Ioc.Default container to borrow its Api and ProjectConfig. Commands are wired last; no
    /// report is loaded until an Init overload runs.
    /// </summary>
    public DataMiningReportViewModel(bool showChildCategory)
    {
        _showChildCategory = showChildCategory;
        UIConfig = new DataMiningUIConfig();

        //Setup the Expression Column UI
        ExpressionColumnViewModel = new ExpressionColumnViewModel();
        ExpressionColumnViewModel.OnClosePanel += ExpressionColumnViewModel_OnClosePanel;

        TimeInProcessViewModel = new TimeInProcessViewModel();
        TimeInProcessViewModel.OnClosePanel += TimeInProcessViewModel_OnClosePanel;

        // GetService returns null when MainViewModel is not registered, in which case the next
        // line throws NullReferenceException, so the container must be set up before this view
        // model is created.
        var main = Ioc.Default.GetService<MainViewModel>();

        Api = main.Api;
        ProjectConfig = main.ProjectConfig;
        IsBusy = new ObservableIsBusy();
        WireCommands();
    }

    /// <summary>
    /// Sets up a fresh, unsaved report for a module. ModuleSettings stays null when
    /// ProjectConfig.Core has no entry for the module. The order matters: the data source manager
    /// must exist before LoadDataminingReportIntoUI, which calls its LoadReportFilter.
    /// </summary>
    public void Init(ModuleType module, List<int> ids)
    {
        ModuleType = module;

        if (ids != null)
        {
            _selectedGridIds = ids;
        }

        ModuleSettings = null;

        if (ProjectConfig.Core.ContainsKey((int)ModuleType))
        {
            ModuleSettings = ProjectConfig.Core[(int)ModuleType];
        }

        ReportDescription = new DataminingReportDescription();
        DataSourceManager = new ReportDataSourceManager(ModuleType, _selectedGridIds);
        // The blank report carries the data source built from the current grid ids, so the builder
        // opens scoped to the grid selection.
        LoadDataminingReportIntoUI(new DataMiningReport((int)ModuleType)
            { DataSource = DataSourceManager.ToReportDataSource() });

        // The saved-report lists load in the background without tying up IsBusy, so the builder
        // can be used before MyReports and PublicReports exist.
        TaskUtilities.FireAndForgetSafeAsync(GetExistingDataminingReports());
    }

    /// <summary>
    /// Opens a saved report by id for the UserMigrations module and runs it as soon as it is
    /// fetched. Unlike the module overload, it neither resets ReportDescription nor fetches the
    /// saved-report lists; the description arrives with the loaded report.
    /// </summary>
    public void Init(int reportId, List<int> ids)
    {
        // The module is fixed here, whichever module the fetched report was built for.
        ModuleType = ModuleType.UserMigrations;

        if (ids != null)
        {
            _selectedGridIds = ids;
        }

        ModuleSettings = null;

        if (ProjectConfig.Core.ContainsKey((int)ModuleType))
        {
            ModuleSettings = ProjectConfig.Core[(int)ModuleType];
        }

        DataSourceManager = new ReportDataSourceManager(ModuleType, _selectedGridIds);
        LoadReport(reportId, true);
    }

    /// <summary>
    /// Pairs with LoadIds: a caller marks the builder busy while it gathers ids elsewhere, then
    /// LoadIds clears the flag.
    /// </summary>
    public void WaitForIds()
    {
        IsBusy.IsBusy = true;
    }

    /// <summary>
    /// Replaces the grid ids, pushes them into the current data source manager as explicit ids and
    /// reruns the report straight away. Called before an Init overload, when no manager exists, it
    /// returns without touching IsBusy.
    /// </summary>
    public void LoadIds(List<int> ids)
    {
        if (DataSourceManager == null)
        {
            return;
        }

        IsBusy.IsBusy = false;

        _selectedGridIds = ids;
        DataSourceManager.SetExplicitIds(_selectedGridIds);

        RunReport();
    }

    /// <summary>
    /// Binds the command properties to their handlers. None has a CanExecute predicate, so guards
    /// live inside the handlers; generic commands receive the typed CommandParameter from the view.
    /// </summary>
    private void WireCommands()
    {
        RunReportCommand = new RelayCommand(RunReport);
        RunSubFilterByCommand = new RelayCommand<string>(RunSubFilterBy);

        RefreshExistingDataminingReportsCommand = new RelayCommand(RefreshExistingDataminingReports);
        NewReportCommand = new RelayCommand(NewReport);
        SaveReportCommand = new RelayCommand(SaveReport);
        SaveAsReportCommand = new RelayCommand(SaveAsReport);

        GetPreviousReportVersionsCommand = new RelayCommand(GetPreviousReportVersions);

        DeleteReportCommand = new RelayCommand<DataMiningReport>(DeleteReport);
        ToggleFavoriteReportCommand = new RelayCommand<DataMiningReport>(ToggleFavoriteReport);
        DmrToPowerShellCommand = new RelayCommand(DmrToPowerShell);

        ShareReportSchemaViaEmailCommand = new RelayCommand(ShareReportSchemaViaEmail);

        ViewPowerBiEndpointsCommand = new RelayCommand(ViewPowerBiEndpoints);

        SaveReportSchemaToDiskCommand = new RelayCommand(SaveReportSchemaToDisk);
        LoadReportSchemaFromDiskCommand = new RelayCommand(LoadReportSchemaFromDisk);

        LoadReportFromListCommand = new RelayCommand<DataMiningReport>(LoadReportFromList);
        LoadAndRunReportFromListCommand = new RelayCommand<DataMiningReport>(LoadAndRunReportFromList);

        AddReportTierCommand = new RelayCommand<int>(AddReportTier);
        RemoveReportTierCommand = new RelayCommand<object>(RemoveReportTier);
        AddReadinessTierCommand = new RelayCommand<int>(AddReadinessTier);
        RemoveReadinessTierCommand = new RelayCommand<object>(RemoveReadinessTier);
        AddBlueprintColumnsTierCommand = new RelayCommand(AddBlueprintColumnsTier);
        RemoveBlueprintColumnsTierCommand = new RelayCommand(RemoveBlueprintColumnsTier);
        AddTimeInProcessTierCommand = new RelayCommand(AddTimeInProcessTier);

        AddBlueprintColumnsCommand = new RelayCommand(AddBlueprintColumns);
        RemoveBlueprintColumnsCommand = new RelayCommand<object>(RemoveBlueprintColumns);
        AddBlueprintToColumnCommand =
            new RelayCommand<KeyValuePair<Guid, BlueprintTreeItem>>(AddBlueprintToColumn);
        RemoveBlueprintFromColumnCommand = new RelayCommand<object>(RemoveBlueprintFromColumn);

        AddExpressionColumnsTierCommand = new RelayCommand(AddExpressionColumnsTier);
        AddFilterExpressionColumnCommand = new RelayCommand<string>(AddFilterExpressionColumn);
        AddPortalPageFilterExpressionColumnCommand = new RelayCommand<string>(AddPortalPageFilterExpressionColumn);
        AddSortExpressionColumnCommand = new RelayCommand<string>(AddSortExpressionColumn);

        AddRemoveColumnCommand = new RelayCommand<string>(AddRemoveColumn);
        RemoveRemoveColumnCommand = new RelayCommand<string>(RemoveRemoveColumn);

        ClearWhatIfReadyIdCommand = new RelayCommand<int>(ClearWhatIfReadyId);
        RemoveWhatIfReadyIdCommand = new RelayCommand<KeyValuePair<int, int>>(RemoveWhatIfReadyId);
        AddWhatIfReadyIdCommand = new RelayCommand<int>(AddWhatIfReadyId);

        ClearWhatIfOosIdCommand = new RelayCommand<int>(ClearWhatIfOosId);
        RemoveWhatIfOosIdCommand = new RelayCommand<KeyValuePair<int, int>>(RemoveWhatIfOosId);
        AddWhatIfOosIdCommand = new RelayCommand<int>(AddWhatIfOosId);
    }

    #region File Menu ==================================================

    public RelayCommand NewReportCommand { get; private set; }

    /// <summary>
    /// After confirmation, discards the current report and starts again for the same module and
    /// grid ids, then runs the blank report at once.
    /// </summary>
    public void NewReport()
    {
        if (!ConfirmWindow.ShowConfirm("New Datamining Report", "Create a new report? " +
                                                                "This will clear any current report settings.",
                "New Report"))
        {
            return;
        }

        // ReportDescription is replaced here, and LoadDataminingReportIntoUI below replaces it
        // again with the blank report's description.
        ReportDescription = new DataminingReportDescription();
        RequireSecureWebFilter = false;

        DataSourceManager = new ReportDataSourceManager(ModuleType, _selectedGridIds);
        LoadDataminingReportIntoUI(new DataMiningReport((int)ModuleType)
            { DataSource = DataSourceManager.ToReportDataSource() });

        RunReport();
    }

    public RelayCommand RunReportCommand { get; private set; }

    /// <summary>
    /// Builds the report from the UI state at the moment the command fires and hands it to
    /// RunReportTask under IsBusy with a status message.
    /// </summary>
    public void RunReport()
    {
        var dmr = GetDataminingReportFromUI();
        TaskUtilities.FireAndForgetAsync(RunReportTask(dmr), IsBusy, "Running Datamining Report", false);
    }

    /// <summary>
    /// Runs a prepared report on the server. BeforeRunReport and OnDataMiningResult are invoked
    /// through the application dispatcher so handlers touch the UI on its thread, whatever thread
    /// this continuation runs on. The result goes through the DataminingReportResult setter, so
    /// expression columns are refreshed before OnDataMiningResult fires.
    /// </summary>
    public async Task RunReportTask(DataMiningReport dmr)
    {
        await Application.Current.Dispatcher.InvokeAsync(() => { BeforeRunReport?.Invoke(this, EventArgs.Empty); });
        IsBusy.IsBusy = true;
        try
        {
            DataminingReportResult = await Api.Reporting.RunDataminingReportAsync(dmr,
                "PrefixedName", CancellationTokenSource.Token);
            IsBusy.IsBusy = true;
            await Application.Current.Dispatcher.InvokeAsync(() => { OnDataMiningResult?.Invoke(this, DataminingReportResult); });
        }
        catch (TaskCanceledException)
        {
            // A cancelled run ends quietly without raising OnDataMiningResult; other exceptions
            // propagate to whichever wrapper awaited the task.
            return;
        }
    }

    public RelayCommand GetPreviousReportVersionsCommand { get; private set; }

    /// <summary>
    /// Runs the version lookup under IsBusy with a status message.
    /// </summary>
    public void GetPreviousReportVersions()
    {
        TaskUtilities.FireAndForgetAsync(GetPreviousReportVersionsCommandTask(), IsBusy, "Getting Previous Versions", false);
    }

    /// <summary>
    /// Rolls the builder back to an earlier saved version of the loaded report. It needs a saved
    /// report, lists its history in a selector, deserialises the first selected entry's ReportJson,
    /// loads it and runs it.
    /// </summary>
    public async Task GetPreviousReportVersionsCommandTask()
    {
        try
        {
            var dmrReportId = ReportDescription?.ReportId;
            // A null description and an unsaved report (id zero or below) both stop here with an
            // alert instead of calling the server.
            if (dmrReportId == null || dmrReportId <= 0)
            {
                RadWindow.Alert(new DialogParameters
                    { Content = "There is no saved DMR loaded", Owner = Application.Current.MainWindow });
                return;
            }

            var history = await Api.Reporting.ListPreviousDataminingReportVersionsAsync(dmrReportId.Value);

            var window = new ItemSelectorWindow();
            window.SetupDialog("Load Previous Version", "Load Previous Version", history, "ModifiedTitle",
                false, "Load Previous", false);

            if (window.ShowDialog() != true)
            {
                return;
            }

            var selection = window.SelectedItems<DataminingHistoryReportsView>();

            if (selection.Count == 0)
            {
                RadWindow.Alert(new DialogParameters
                    { Content = "No previous version selected", Owner = Application.Current.MainWindow });
                return;
            }

            // The history entry stores the whole report as JSON; its description becomes the live
            // ReportDescription.
            var dmr = JsonConvert.DeserializeObject<DataMiningReport>(selection[0].ReportJson);
            ReportDescription = dmr.ReportDescription;
            // This description object is the one just assigned to ReportDescription, so restoring
            // the current id here updates the view model too, and a later Save sends the current
            // report's id rather than whatever id the snapshot carried.
            dmr.ReportDescription.ReportId = dmrReportId.Value;
            LoadDataminingReportIntoUI(dmr);
            RunReport();
        }
        catch (TaskCanceledException)
        {
            return;
        }
    }

    public RelayCommand DmrToPowerShellCommand { get; private set; }

    /// <summary>
    /// Builds the report from the UI and shows it in a modal conversion window; nothing is saved or
    /// run.
    /// </summary>
    public void DmrToPowerShell()
    {
        var dmr = GetDataminingReportFromUI();
        var window = new DataMiningToPowerShellWindow();
        window.Init(dmr);
        window.ShowDialog();
    }

    #endregion

    #region Datamining Report List Options

    /// <summary>
    /// Filters both report lists with one rule: text that parses as an integer matches an exact
    /// ReportId, anything else is a case-insensitive substring of ReportName. For example "12"
    /// shows only report 12, not a report named "Q12 audit". The views come from
    /// GetExistingDataminingReports, which must have run before this setter is used.
    /// </summary>
    public string ReportFilterValue
    {
        get { return _reportFilterValue; }
        set
        {
            SetProperty(ref _reportFilterValue, value, nameof(ReportFilterValue));
            // The lambdas read _reportFilterValue when the view evaluates them, not the value at
            // the time they were created.
            MyReports.Filter = r =>
                int.TryParse(_reportFilterValue, out var id)
                    ? (r as DataMiningReport).ReportDescription.ReportId == id
                    : (r as DataMiningReport).ReportDescription.ReportName.Contains(_reportFilterValue,
                        StringComparison.OrdinalIgnoreCase);

            PublicReports.Filter = r =>
                int.TryParse(_reportFilterValue, out var id)
                    ? (r as DataMiningReport).ReportDescription.ReportId == id
                    : (r as DataMiningReport).ReportDescription.ReportName.Contains(_reportFilterValue,
                        StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Each refresh of the saved-report lists assigns a new default view over new lists, raising
    /// change notification so bindings pick it up.
    /// </summary>
    public ICollectionView MyReports
    {
        get => _myReports;
        private set => SetProperty(ref _myReports, value, nameof(MyReports));
    }

    public ICollectionView PublicReports
    {
        get => _publicReports;
        private set => SetProperty(ref _publicReports, value, nameof(PublicReports));
    }

    /// <summary>
    /// Created once and reused for later sub-filter runs; its option text and check state are set
    /// again before each show.
    /// </summary>
    private SearchGridByWindow _subFilterByPopup { get; set; }

    public RelayCommand<string> RunSubFilterByCommand { get; private set; }

    /// <summary>
    /// Runs the current report again, narrowed to ids or names typed by the user, without storing
    /// the sub-filter in the builder. The command parameter's suffix chooses the mode: "X_Id" asks
    /// for ids, "X_Name" asks for names, and any other value returns before the popup opens.
    /// Cancelling the popup also returns without running.
    /// </summary>
    public void RunSubFilterBy(string cmd)
    {
        var dmr = GetDataminingReportFromUI();
        // A new report is built from the UI, so the sub-filter applies to this run only; later
        // runs from the builder do not carry it.
        dmr.SubFilterBy = new DrmSubFilter
        {
            ModuleId = (int)ModuleType,
        };

        if (_subFilterByPopup == null)
        {
            _subFilterByPopup = new SearchGridByWindow { Header = "Filter Results" };
        }

        _subFilterByPopup.SearchBy.Text = "Filter Results By";
        _subFilterByPopup.BasicOption.Content = "Override Data Source to just these items";
        _subFilterByPopup.BasicOption.IsChecked = false;
        _subFilterByPopup.BasicOption.IsChecked = false;

        // The popup's title and example text match the chosen mode.
        if (cmd.EndsWith("_Id"))
        {
            _subFilterByPopup.Load("List of Ids",
                "Tab, comma, space, newline delimited list. e.g. 1000, 1002, 1003... etc", null);
        }
        else if (cmd.EndsWith("_Name"))
        {
            _subFilterByPopup.Load("List of Names",
                "Tab, comma, space, newline delimited list. e.g. SamAccount, Hostname... etc", null);
        }
        else
        {
            return;
        }

        _subFilterByPopup.ShowDialog();

        if (_subFilterByPopup.DialogResult == true)
        {
            if (cmd.EndsWith("_Id"))
            {
                dmr.SubFilterBy.IsById = true;
                dmr.SubFilterBy.FilterName = "byids";
                dmr.SubFilterBy.Ids.AddRange(_subFilterByPopup.SearchIds);
            }

            if (cmd.EndsWith("_Name"))
            {
                dmr.SubFilterBy.IsById = false;
                dmr.SubFilterBy.FilterName = "byname";
                dmr.SubFilterBy.Names.AddRange(_subFilterByPopup.SearchNames);
            }

            // The popup's search mode is copied for both kinds of filter.
            dmr.SubFilterBy.SubFilterMode = _subFilterByPopup.SearchByMode;
        }
        else
        {
            return;
        }

        BeforeRunReport?.Invoke(this, EventArgs.Empty);
        TaskUtilities.FireAndForgetAsync(RunReportTask(dmr), IsBusy, "Running Datamining Report", false);
    }

    public RelayCommand RefreshExistingDataminingReportsCommand { get; private set; }

    public void RefreshExistingDataminingReports()
    {
        TaskUtilities.FireAndForgetAsync(GetExistingDataminingReports(), IsBusy);
    }

    public RelayCommand SaveReportCommand { get; private set; }

    /// <summary>
    /// Saves with the report's current id; SaveAsReport differs only by clearing that id first.
    /// </summary>
    public void SaveReport()
    {
        var dmr = GetDataminingReportFromUI();
        TaskUtilities.FireAndForgetAsync(SaveNewServerReportTask(dmr), IsBusy);
    }

    public RelayCommand SaveAsReportCommand { get; private set; }

    public void SaveAsReport()
    {
        var dmr = GetDataminingReportFromUI();
        // The report's description is the same object as ReportDescription, so clearing the id
        // here also sets the open report's id to zero.
        dmr.ReportDescription.ReportId = 0;
        TaskUtilities.FireAndForgetAsync(SaveNewServerReportTask(dmr), IsBusy);
    }

    /// <summary>
    /// Shows the save dialog, copies its endpoint and secure-filter choices onto the report, saves
    /// it, and on success reloads the lists, loads the saved report into the builder and broadcasts
    /// DmrUpdated. The result of the "Manage-Portal-DataminingReports" role check is passed to the
    /// dialog; a dialog result other than true ends the task with nothing saved.
    /// </summary>
    public async Task SaveNewServerReportTask(DataMiningReport dmr)
    {
        var canManageDmrReports = Api.User.IsInRole("Manage-Portal-DataminingReports");

        if (_saveDataMiningReportWindow == null)
        {
            _saveDataMiningReportWindow = new SaveDataMiningReportWindowView();
        }

        _saveDataMiningReportWindow.Init(dmr.ReportDescription, canManageDmrReports, RequireSecureWebFilter,
            ModuleSettings, ProjectConfig.Project.PortalWrappers);

        if (_saveDataMiningReportWindow.ShowDialog() != true)
        {
            return;
        }

        // The endpoint flags land on the shared description, so ReportDescription reflects them at
        // once; ViewPowerBiEndpoints reads these same flags.
        dmr.ReportDescription.EnableJsonEndpoint = _saveDataMiningReportWindow.JsonEndpoint.IsChecked == true;
        dmr.ReportDescription.EnableJsonEndpointAnon = _saveDataMiningReportWindow.JsonAnonEndpoint.IsChecked == true;
        dmr.ReportDescription.EnableWebEndpoint = _saveDataMiningReportWindow.WebEndpoint.IsChecked == true;
        dmr.ReportDescription.EnableWebEndpointAnon = _saveDataMiningReportWindow.WebAnonEndpoint.IsChecked == true;
        dmr.RequireSecureWebFilter = _saveDataMiningReportWindow.RequireSecureFilter.IsChecked == true;

        // When the data source covers all ids, the manager's explicit id list is emptied.
        if (dmr.DataSource.AllIds)
        {
            DataSourceManager.SelectedExplicitIdsList = new List<int>();
        }

        // The description's IsPublic flag is passed as a separate argument.
        var result = await Api.Reporting.SaveDataminingReportSchemaAsync(dmr, dmr.ReportDescription.IsPublic);
        OnShowAlertBarMessage?.Invoke(this, result);

        if (result.IsSuccess())
        {
            // The server returns the saved report's id in InstanceId; the refresh loads that
            // report into the UI and returns it, and DmrUpdated is sent only when the report was
            // found in the refreshed list.
            var saved = await GetExistingDataminingReports(result.InstanceId);
            
            if (saved != null)
            {
                WeakReferenceMessenger.Default.Send(new DmrUpdated(saved));
            }
        }
    }

    public RelayCommand<DataMiningReport> DeleteReportCommand { get; private set; }

    /// <summary>
    /// Asks for confirmation naming the report, then deletes and refreshes under IsBusy.
    /// </summary>
    public void DeleteReport(DataMiningReport dmr)
    {
        if (!ConfirmWindow.ShowDelete("Delete Datamining Report",
                $"Delete the '{dmr.ReportDescription.ReportName}' report?", "Delete"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(DeleteReportTask(dmr), IsBusy);
    }

    public async Task DeleteReportTask(DataMiningReport dmr)
    {
        // The delete is addressed by this builder's ModuleType plus the report id; DmrDeleted is
        // sent only for a true result, and the lists are reloaded either way.
        var result = await Api.Reporting.DeleteDataminingReportSchemaAsync((int)ModuleType, dmr.ReportDescription.ReportId);
        if (result)
        {
            WeakReferenceMessenger.Default.Send(new DmrDeleted(dmr));
        }
        
        await GetExistingDataminingReports();
    }

    public RelayCommand<DataMiningReport> ToggleFavoriteReportCommand { get; private set; }

    public void ToggleFavoriteReport(DataMiningReport dmr)
    {
        TaskUtilities.FireAndForgetAsync(ToggleFavoriteReportTask(dmr), IsBusy);
    }

    /// <summary>
    /// Sends the inverse of the report's current favourite flag. The passed object is not changed
    /// here; the state shown comes from the list reload that follows.
    /// </summary>
    public async Task ToggleFavoriteReportTask(DataMiningReport dmr)
    {
        await Api.Reporting.FavoriteDataminingReportSchemaAsync((int)ModuleType, dmr.ReportDescription.ReportId,
            !dmr.ReportDescription.IsFavorite);
        await GetExistingDataminingReports();
    }

    public RelayCommand<DataMiningReport> LoadReportFromListCommand { get; private set; }

    public void LoadReportFromList(DataMiningReport dmr)
    {
        LoadAndRunReportFromListAction(dmr, false);
    }

    public RelayCommand<DataMiningReport> LoadAndRunReportFromListCommand { get; private set; }

    public void LoadAndRunReportFromList(DataMiningReport dmr)
    {
        LoadAndRunReportFromListAction(dmr, true);
    }

    /// <summary>
    /// Shared by the two list commands. The data source decision comes first because it may show a
    /// dialog and replace DataSourceManager before the report is loaded.
    /// </summary>
    private void LoadAndRunReportFromListAction(DataMiningReport dmr, bool runReport)
    {
        var dataSource = DecideBetweenUiOrDmrDataSource(dmr.DataSource);
        LoadDataminingReportIntoUI(dmr, dataSource);

        if (runReport)
        {
            RunReport();
        }
    }

    /// <summary>
    /// This is used for Pop up Windows to load a report via Ribbon QAT on selected Ids
    /// </summary>
    public void LoadAndRunReportById(int dmrId, List<int> selectedGridIds)
    {
        TaskUtilities.FireAndForgetSafeAsync(LoadAndRunReportByIdTask(dmrId, selectedGridIds));
    }

    public async Task LoadAndRunReportByIdTask(int dmrId, List<int> selectedGridIds)
    {
        var dmr = await Api.Reporting.GetDataminingReportAsync(dmrId);

        // A manager built from the caller's ids comes first, so the decision below weighs the
        // popup's selection against the report's stored source.
        DataSourceManager = new ReportDataSourceManager(ModuleType, selectedGridIds);
        var dmrDataSource = DecideBetweenUiOrDmrDataSource(dmr.DataSource);
        LoadDataminingReportIntoUI(dmr, dmrDataSource);

        RunReport();
    }

    /// <summary>
    /// Chooses the data source for an incoming report. With no manager or no UI source, the
    /// report's source is used. If the report's source is not complex, the UI source wins but takes
    /// the report's filters. If both signatures match, the report's source is used. Otherwise the
    /// user picks, and picking the report's source replaces the manager with one built from it.
    /// Example: grid ids 5 and 7 selected plus a report with a simple source gives the UI source
    /// carrying the report's filters.
    /// </summary>
    private ReportDataSource DecideBetweenUiOrDmrDataSource(ReportDataSource dmrDataSource)
    {
        if (DataSourceManager == null)
        {
            return dmrDataSource;
        }

        var uiDataSource = DataSourceManager.ToReportDataSource();

        if (uiDataSource == null)
        {
            return dmrDataSource;
        }

        if (!dmrDataSource.HasComplexDataSource())
        {
            uiDataSource.UpdateFiltersFromAnotherDataSource(dmrDataSource);
            return uiDataSource;
        }

        // Signatures are compared with plain equality; matching signatures skip the dialog.
        var uiSignature = uiDataSource.GetSignature();
        var dmrSignature = dmrDataSource.GetSignature();

        if (uiSignature == dmrSignature)
        {
            return dmrDataSource;
        }

        if (_chooseDataSource == null)
        {
            _chooseDataSource = new ChooseBetweenTwoDataSourcesWindowView();
        }

        _chooseDataSource.Init(dmrDataSource, uiDataSource);
        _chooseDataSource.BringToFront();
        _chooseDataSource.ShowDialog();

        // Read after the modal dialog closes; when false, the UI source is kept and updated with
        // the report's filters.
        if (_chooseDataSource.UseDrmDataSource)
        {
            DataSourceManager = new ReportDataSourceManager(ModuleType, dmrDataSource);
            return dmrDataSource;
        }

        uiDataSource.UpdateFiltersFromAnotherDataSource(dmrDataSource);
        return uiDataSource;
    }

    /// <summary>
    /// Load and Optionally Run a DataminingReport
    /// </summary>
    public void LoadAndRunReport(DataMiningReport dmr, bool andRunReport = true)
    {
        // ReportId -1 marks a report built in code, which is loaded as passed rather than fetched
        // by id.
        if (dmr.ReportDescription.ReportId == -1) //Hardcoded, so we don't have to go fetch it. 
        {
            LoadDataminingReportIntoUI(dmr);
            if (andRunReport)
            {
                RunReport();
            }

            return;
        }

        // Other reports are fetched fresh from the server by id, so only the id of the passed
        // object is used.
        TaskUtilities.FireAndForgetAsync(LoadReportTask(dmr.ReportDescription.ReportId, andRunReport), IsBusy);
    }

    public void LoadReport(int reportId, bool andRun = false)
    {
        TaskUtilities.FireAndForgetAsync(LoadReportTask(reportId, andRun), IsBusy);
    }

    /// <summary>
    /// Fetches a saved report, loads it into the UI and optionally runs it. The run uses the
    /// fetched report object directly rather than rebuilding one from the UI, and is awaited within
    /// this task.
    /// </summary>
    public async Task LoadReportTask(int reportId, bool andRun)
    {
        var dmr = await Api.Reporting.GetDataminingReportAsync(reportId);

        LoadDataminingReportIntoUI(dmr);

        if (andRun)
        {
            await RunReportTask(dmr);
        }
    }

    public RelayCommand ViewPowerBiEndpointsCommand { get; private set; }

    /// <summary>
    /// Opens the endpoint URL window for the loaded report after two guards. The first stops when
    /// the module has no settings or portal config, or when none of the three portal endpoint
    /// switches is on and the report's own anonymous web flag is off; &amp;&amp; binds tighter than
    /// ||, so those last four tests form one group. The second guard needs a saved report with at
    /// least one endpoint flag set.
    /// </summary>
    public void ViewPowerBiEndpoints()
    {
        var hasEndpoint = ReportDescription.EnableJsonEndpoint || ReportDescription.EnableJsonEndpointAnon ||
                          ReportDescription.EnableWebEndpoint || ReportDescription.EnableWebEndpointAnon;

        // Example: portal config present with all three switches off but
        // ReportDescription.EnableWebEndpointAnon true passes this guard; with that flag also
        // false the warning is shown.
        if (ModuleSettings == null || ModuleSettings.PortalConfig == null || !ModuleSettings.PortalConfig.EnableDmrEndPoints &&
            !ModuleSettings.PortalConfig.EnableDmrAnonEndPoints && !ModuleSettings.PortalConfig.EnableDmrWebEndpoint &&
            !ReportDescription.EnableWebEndpointAnon)
        {
            ConfirmWindow.ShowWarning("Web / Power BI Endpoint",
                $"Web / Power BI Endpoints have not been configured for {(ModuleSettings == null ? "this Module" : ModuleSettings.ModuleSettings.PluralName)}. " +
                "Please consult your Admin to enable this feature.", "OK", "", true);
            return;
        }

        if (ReportDescription.ReportId == 0 || !hasEndpoint)
        {
            ConfirmWindow.ShowWarning("Web / Power BI Endpoint",
                "Please save this report first and enable a Web / Power BI Endpoint on Save Screen.", "OK", "", true);

            return;
        }

        if (_powerBiEndpointsWindow == null)
        {
            _powerBiEndpointsWindow = new PowerBIEndpointsWindowView();
        }

        // The base address handed to the window is Api.BaseUrl, a "/", and the project id.
        _powerBiEndpointsWindow.Init(ReportDescription, $"{Api.BaseUrl}/{Api.ProjectId}");
        _powerBiEndpointsWindow.ShowDialog();
    }

    #endregion

    #region File Actions ===============================================

    public RelayCommand ShareReportSchemaViaEmailCommand { get; private set; }

    /// <summary>
    /// Sends the current report schema to chosen users by email. The schema is taken from the UI
    /// before the dialog opens and is sent as built, without the field stripping that
    /// SaveReportSchemaToDisk applies.
    /// </summary>
    public void ShareReportSchemaViaEmail()
    {
        var saveFile = new MsShortcutFileFormat { DataMiningReport = GetDataminingReportFromUI() };

        if (_shareToWindow == null)
        {
            _shareToWindow = new ShareToWindow(ProjectConfig);
        }

        // The kept window is reset before each use; a dialog result other than true ends the
        // share.
        _shareToWindow.Reset();

        if (_shareToWindow.ShowDialog() != true)
        {
            return;
        }

        var data = _shareToWindow.GetWindowData();
        TaskUtilities.FireAndForgetSafeAsync(GridCxtShareItemTask(data.UserNames, data.MessageToUser, saveFile));
    }

    /// <summary>
    /// Sends the shortcut for this builder's module and broadcasts the API's result object through
    /// the messenger to recipients registered for that result's type.
    /// </summary>
    private async Task GridCxtShareItemTask(List<string> userNames, string messageToUsers, MsShortcutFileFormat shortcut)
    {
        var result =
            await Api.Emails.ShareShortcutViaEmailAsync(ModuleType, userNames, messageToUsers, shortcut);

        WeakReferenceMessenger.Default.Send(result);
    }

    public RelayCommand SaveReportSchemaToDiskCommand { get; private set; }

    /// <summary>
    /// Exports the report schema to a .msdmr JSON file. Any failure while building, stripping,
    /// serialising or writing becomes an error message on the messenger instead of an exception.
    /// </summary>
    public void SaveReportSchemaToDisk()
    {
        try
        {
            var dmr = GetDataminingReportFromUI();
            // The report shares its description and colour rules with the open report, so the
            // export strips a copy and the open report keeps its id and endpoints.
            dmr = UpdateSchemaForExport(JsonConvert.DeserializeObject<DataMiningReport>(JsonConvert.SerializeObject(dmr)));
            var json = JsonConvert.SerializeObject(dmr, Formatting.Indented);

            var dialog = new SaveFileDialog { Filter = "Datamining Report(*.msdmr)|*.msdmr|All(*.*)|*" };
            if (dialog.ShowDialog() == true)
            {
                File.WriteAllText(dialog.FileName, json);
            }
        }
        catch (Exception ex)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("Failed to save Data Mining Report, check notifications for full error.", ex.ToString(),
                MsMessageStatus.Error));
        }
    }

    /// <summary>
    /// Based on Ignore on Import attributes, we want to strip this info from the schema
    /// </summary>
    private DataMiningReport UpdateSchemaForExport(DataMiningReport dmr)
    {
        // ReportId becomes -1 and the ownership, audit and endpoint fields are blanked, so the
        // exported file holds none of the source project's identity, endpoint access key or URLs.
        dmr.ReportDescription.ReportId = -1;
        dmr.ReportDescription.OwnedBy = "";
        dmr.ReportDescription.InfoTag = "";
        dmr.ReportDescription.CreatedById = Guid.Empty;
        dmr.ReportDescription.LastModifiedBy = "";
        // The modified date is stamped with local time at export.
        dmr.ReportDescription.LastModifiedDate = DateTime.Now;
        dmr.ReportDescription.IsMyReport = true;
        dmr.ReportDescription.IsBuiltIn = false;
        dmr.ReportDescription.IsFavorite = false;

        dmr.ReportDescription.EnableJsonEndpoint = false;
        dmr.ReportDescription.EnableJsonEndpointAnon = false;
        dmr.ReportDescription.EnableWebEndpoint = false;
        dmr.ReportDescription.EnableWebEndpointAnon = false;
        dmr.ReportDescription.EndpointAccessKey = "";
        dmr.ReportDescription.ApiInstanceName = "";
        dmr.ReportDescription.WebUrlById = "";
        dmr.ReportDescription.WebUrlName = "";
        dmr.ReportDescription.WebUrlJsonEndpoint = "";
        dmr.ReportDescription.WebUrlJsonEndpointAnon = "";

        // Each tier's ticked custom field ids and history ids are split: ids with a known internal
        // path move to the matching paths list, unknown ids stay as ids. These lists must be
        // non-null, since Any is called on them directly.
        if (dmr.TopTier.CustomFieldIdsList.Any())
        {
            dmr.TopTier.CustomFieldIdsList = GetInternalCustomFieldPaths(dmr.TopTier.CustomFieldIdsList, out var paths);
            dmr.TopTier.CustomFieldPathsList = paths;
        }

        if (dmr.TopTier.CustomFieldIdsHistoryList.Any())
        {
            dmr.TopTier.CustomFieldIdsHistoryList =
                GetInternalCustomFieldPaths(dmr.TopTier.CustomFieldIdsHistoryList, out var paths);

            dmr.TopTier.CustomFieldPathsHistoryList = paths;
        }

        // Additional tiers get the same id-to-path split as the top tier.
        if (dmr.AdditionalTiers != null && dmr.AdditionalTiers.Any())
        {
            foreach (var tier in dmr.AdditionalTiers)
            {
                if (tier.CustomFieldIdsList.Any())
                {
                    tier.CustomFieldIdsList = GetInternalCustomFieldPaths(tier.CustomFieldIdsList, out var paths);
                    tier.CustomFieldPathsList = paths;
                }

                if (tier.CustomFieldIdsHistoryList.Any())
                {
                    tier.CustomFieldIdsHistoryList =
                        GetInternalCustomFieldPaths(tier.CustomFieldIdsHistoryList, out var paths);

                    tier.CustomFieldPathsHistoryList = paths;
                }
            }
        }

        // Colour rule targets of the form "CustomField_<int>" are rewritten to "CustomField_" plus
        // that field's internal path when the project knows the id. "CustomField_42" changes if 42
        // is in the dictionary; "CustomField_abc", unknown ids and ordinary column names pass
        // through unchanged.
        if (dmr.UIState.ColorStyleRuleColumns != null && dmr.UIState.ColorStyleRuleColumns.Any())
        {
            // ReSharper disable once PossibleInvalidOperationException
            var modulesCustomFieldDic = ProjectConfig.GetCustomFieldIdsAsInternalPaths();

            foreach (var col in dmr.UIState.ColorStyleRuleColumns)
            {
                var tempList = new List<string>();

                foreach (var target in col.TargetColumns)
                {
                    var fieldType = target;
                    if (target.StartsWith("CustomField_") &&
                        int.TryParse(fieldType.Substring(fieldType.IndexOf("_", StringComparison.Ordinal) + 1),
                            out var intFieldName))
                    {
                        if (modulesCustomFieldDic.ContainsKey(intFieldName))
                        {
                            fieldType = $"CustomField_{modulesCustomFieldDic[intFieldName]}";
                        }
                    }

                    tempList.Add(fieldType);
                }

                // The target list is replaced with a new collection rather than edited in place.
                col.TargetColumns = new ObservableCollection<string>(tempList);
            }
        }

        return dmr;
    }

    /// <returns> The custom field Ids that were not converted to a path</returns>
    private List<int> GetInternalCustomFieldPaths(List<int> cfIds, out List<string> internalPaths)
    {
        // Splits custom field ids by whether the project has an internal path for them. Example:
        // ids [3, 8, 11] with paths known for 3 and 11 give internalPaths [path of 3, path of 11]
        // and return [8]. The returned list is the input list itself, shrunk in place; null or
        // empty input comes back unchanged with no paths.
        internalPaths = new List<string>();

        if (cfIds == null || !cfIds.Any())
        {
            return cfIds;
        }

        var tempList = new List<int>();

        // ReSharper disable once PossibleInvalidOperationException
        var modulesCustomFieldDic = ProjectConfig.GetCustomFieldIdsAsInternalPaths();

        foreach (var id in cfIds)
        {
            if (modulesCustomFieldDic.ContainsKey(id))
            {
                internalPaths.Add(modulesCustomFieldDic[id]);
                tempList.Add(id);
            }
        }

        // Removal happens in a second pass because removing from cfIds while enumerating it would
        // throw InvalidOperationException.
        foreach (var customFieldId in tempList)
        {
            cfIds.Remove(customFieldId);
        }

        return cfIds;
    }

    public RelayCommand LoadReportSchemaFromDiskCommand { get; private set; }

    /// <summary>
    /// Imports a .msdmr schema file into the builder without running it. Colour rule paths are
    /// mapped back to local ids, a file for another module is rejected with an info message, and
    /// ReportId is reset to 0 so the import counts as a new unsaved report. Any read or parse
    /// failure becomes an error message.
    /// </summary>
    private void LoadReportSchemaFromDisk()
    {
        try
        {
            var dialog = new OpenFileDialog
                { Filter = "All(*.*)|*|Datamining Report(*.msdmr)|*.msdmr", FilterIndex = 5 };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var json = File.ReadAllText(dialog.FileName);
            var dmr = JsonConvert.DeserializeObject<DataMiningReport>(json);
            dmr = UpdateSchemaFromImport(dmr);

            // The check runs after mapping, against the top tier's module id, so a file can only
            // be opened in a builder for the module it was built in.
            if ((int)ModuleType != dmr.TopTier.ModuleId)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage($"Report is not for {ModuleType}", $"Datamining Report is from {ModuleType} section, please reopen in a {ModuleType} Datamining Report ", MsMessageStatus.Info));
                return;
            }

            // Id 0 also makes LoadDataminingReportIntoUI keep the default ticked fields and add
            // the stored ones on top, instead of starting from an unticked tier.
            dmr.ReportDescription.ReportId = 0;
            ReportDescription = dmr.ReportDescription;
            LoadDataminingReportIntoUI(dmr);
        }
        catch (Exception ex)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("Failed to open Datamining Report, check notifications for full error.", ex.ToString(),
                MsMessageStatus.Error));
        }
    }

    /// <summary>
    /// Reverses the colour-rule rewrite done on export: "CustomField_&lt;path&gt;" targets become
    /// "CustomField_&lt;id&gt;" when the lowercased path is a key in the project's path-to-id
    /// dictionary. Unknown paths stay in path form; a null UIState skips the whole step.
    /// </summary>
    private DataMiningReport UpdateSchemaFromImport(DataMiningReport dmr)
    {
        if (dmr.UIState?.ColorStyleRuleColumns != null && dmr.UIState.ColorStyleRuleColumns.Any())
        {
            // ReSharper disable once PossibleInvalidOperationException
            var modulesCustomFieldDic = ProjectConfig.GetCustomFieldInternalPathsAsIds();

            foreach (var col in dmr.UIState.ColorStyleRuleColumns)
            {
                var tempList = new List<string>();

                foreach (var target in col.TargetColumns)
                {
                    var fieldType = target;
                    if (fieldType.StartsWith("CustomField_"))
                    {
                        var customField =
                            fieldType.Substring(fieldType.IndexOf("_", StringComparison.Ordinal) + 1);

                        // The path is lowercased before lookup, so a match needs the dictionary
                        // key in lowercase as well.
                        customField = customField.ToLower();

                        if (modulesCustomFieldDic.ContainsKey(customField))
                        {
                            fieldType = $"CustomField_{modulesCustomFieldDic[customField]}";
                        }
                    }

                    tempList.Add(fieldType);
                }

                col.TargetColumns = new ObservableCollection<string>(tempList);
            }
        }

        return dmr;
    }

    #endregion

    #region Reporting Tier Actions =====================================

    public RelayCommand<int> AddReportTierCommand { get; private set; }

    /// <summary>
    /// Appends a non-top reporting tier for the module and re-applies the hidden and history field
    /// toggles to the panels. Surveys and email tiers return before their menu item is hidden, so
    /// they can be added more than once; for other modules the item is collapsed so the ribbon
    /// offers no second copy.
    /// </summary>
    public void AddReportTier(int moduleId)
    {
        UIConfig.PanelTiers.Add(GetReportingTier(moduleId, false));
        UIConfig.SyncShowHiddenAndHistoryFieldsToUI();

        if (moduleId == (int)ModuleType.Surveys) //Surveys handled separately
        {
            return;
        }

        if (moduleId == (int)ModuleType.EmailReport) //Email handled separately
        {
            return;
        }

        var menuItem = UIConfig.ReportingTierRibbonMenuItems.FirstOrDefault(x => x.ModuleId == moduleId);

        if (menuItem != null)
        {
            menuItem.Visibility = Visibility.Collapsed;
        }
    }

    public RelayCommand<object> RemoveReportTierCommand { get; private set; }

    /// <summary>
    /// The view passes the panel id boxed as object; anything that is not a Guid is ignored. The
    /// top tier and non-reporting panels never match, and removing a tier makes its module's menu
    /// item visible again.
    /// </summary>
    public void RemoveReportTier(object panelIdObj)
    {
        Guid panelId;
        if (panelIdObj is Guid)
        {
            panelId = (Guid)panelIdObj;
        }
        else
        {
            return;
        }

        // ToList snapshots the matches so PanelTiers can be changed inside the loop.
        foreach (var tier in UIConfig.PanelTiers
                     .Where(x => x.PanelId == panelId && x.IsTopTier == false && x.TierType == DataminingTierPanelType.ReportingTier)
                     .ToList())
        {
            UIConfig.PanelTiers.Remove(tier);

            var menuItem = UIConfig.ReportingTierRibbonMenuItems.FirstOrDefault(x => x.ModuleId == tier.ModuleId);

            if (menuItem != null)
            {
                menuItem.Visibility = Visibility.Visible;
            }
        }
    }

    public RelayCommand<int> AddReadinessTierCommand { get; private set; }

    /// <summary>
    /// Adds a readiness tier and collapses its menu item; this method has no duplicate check of its
    /// own, and collapsing the item removes the ribbon route to a second tier for the module.
    /// </summary>
    public void AddReadinessTier(int moduleId)
    {
        UIConfig.PanelTiers.Add(GetReadinessTier(moduleId));
        var menuItem = UIConfig.ReadinessTierRibbonMenuItems.FirstOrDefault(x => x.ModuleId == moduleId);

        if (menuItem != null)
        {
            menuItem.Visibility = Visibility.Collapsed;
        }
    }

    public RelayCommand<object> RemoveReadinessTierCommand { get; private set; }

    /// <summary>
    /// Removes every readiness tier for the boxed module id and shows its menu item again; a
    /// non-int parameter is ignored.
    /// </summary>
    public void RemoveReadinessTier(object moduleIdObj)
    {
        int moduleId;
        if (moduleIdObj is int)
        {
            moduleId = (int)moduleIdObj;
        }
        else
        {
            return;
        }

        foreach (var tier in UIConfig.PanelTiers.Where(x =>
                         x.ModuleId == moduleId && x.TierType == DataminingTierPanelType.ReadinessTier)
                     .ToList())
        {
            UIConfig.PanelTiers.Remove(tier);
        }

        var menuItem = UIConfig.ReadinessTierRibbonMenuItems.FirstOrDefault(x => x.ModuleId == moduleId);

        if (menuItem != null)
        {
            menuItem.Visibility = Visibility.Visible;
        }
    }

    public RelayCommand AddTimeInProcessTierCommand { get; private set; }

    /// <summary>
    /// At most one time-in-process panel is kept. The panel is created without arguments; its
    /// settings are read from TimeInProcessViewModel by GetDataminingReportFromUI while the panel
    /// is present.
    /// </summary>
    public void AddTimeInProcessTier()
    {
        if (UIConfig.PanelTiers.Any(x => x.TierType == DataminingTierPanelType.TimeInProcess))
        {
            return;
        }

        UIConfig.PanelTiers.Add(new TimeInProcessPanel());
    }

    /// <summary>
    /// Fired by the child view model's close action; after the panel is removed,
    /// GetDataminingReportFromUI emits no time-in-process tier, although the child view model keeps
    /// its settings.
    /// </summary>
    private void TimeInProcessViewModel_OnClosePanel(object sender, EventArgs e)
    {
        foreach (var tier in UIConfig.PanelTiers
                     .Where(x => x.TierType == DataminingTierPanelType.TimeInProcess).ToList())
        {
            UIConfig.PanelTiers.Remove(tier);
        }
    }

    public RelayCommand AddBlueprintColumnsTierCommand { get; private set; }

    /// <summary>
    /// One blueprint-columns panel at most. Removing it leaves UIConfig.BlueprintColumns untouched,
    /// but those columns are emitted only while the panel exists.
    /// </summary>
    public void AddBlueprintColumnsTier()
    {
        if (UIConfig.PanelTiers.Any(x => x.TierType == DataminingTierPanelType.BlueprintColumns))
        {
            return;
        }

        UIConfig.PanelTiers.Add(new BlueprintColumnsPanel());
    }

    public RelayCommand RemoveBlueprintColumnsTierCommand { get; private set; }

    public void RemoveBlueprintColumnsTier()
    {
        foreach (var tier in UIConfig.PanelTiers
                     .Where(x => x.TierType == DataminingTierPanelType.BlueprintColumns).ToList())
        {
            UIConfig.PanelTiers.Remove(tier);
        }
    }

    public RelayCommand AddBlueprintColumnsCommand { get; private set; }

    /// <summary>
    /// New columns are created for the builder's current module.
    /// </summary>
    public void AddBlueprintColumns()
    {
        UIConfig.BlueprintColumns.Add(new BlueprintColumnUI((int)ModuleType));
    }

    public RelayCommand<object> RemoveBlueprintColumnsCommand { get; private set; }

    /// <summary>
    /// Removes the column with the given Guid; other parameter types are ignored.
    /// </summary>
    public void RemoveBlueprintColumns(object obj)
    {
        Guid id;
        if (obj is Guid)
        {
            id = (Guid)obj;
            UIConfig.BlueprintColumns.RemoveAll(x => x.Id == id);
        }
    }

    public RelayCommand<KeyValuePair<Guid, BlueprintTreeItem>> AddBlueprintToColumnCommand { get; private set; }

    /// <summary>
    /// The pair's key is the target column id and its value the tree item picked. An item already
    /// in the column, judged by IsBlueprint and ItemId together, is not added again, so a folder
    /// and a blueprint sharing an ItemId can both be present.
    /// </summary>
    public void AddBlueprintToColumn(KeyValuePair<Guid, BlueprintTreeItem> item)
    {
        var column = UIConfig.BlueprintColumns.FirstOrDefault(x => x.Id == item.Key);

        if (column == null)
        {
            return;
        }

        if (column.BlueprintColumnItemList.Any(x => x.IsBlueprint == item.Value.IsBlueprint && x.ItemId == item.Value.ItemId))
        {
            return;
        }

        var bpItem = item.Value.GetBlueprintSimpleItem();
        column.BlueprintColumnItemList.Add(bpItem);
    }

    public RelayCommand<object> RemoveBlueprintFromColumnCommand { get; private set; }

    /// <summary>
    /// The parameter pairs a column id with the item to remove; removal uses the list's equality
    /// for BlueprintSimpleItem, and an unknown column id does nothing.
    /// </summary>
    public void RemoveBlueprintFromColumn(object item)
    {
        KeyValuePair<Guid, BlueprintSimpleItem> bp;
        if (item is KeyValuePair<Guid, BlueprintSimpleItem>)
        {
            bp = (KeyValuePair<Guid, BlueprintSimpleItem>)item;
        }
        else
        {
            return;
        }

        var column = UIConfig.BlueprintColumns.FirstOrDefault(x => x.Id == bp.Key);

        column?.BlueprintColumnItemList.Remove(bp.Value);
    }


    public RelayCommand AddExpressionColumnsTierCommand { get; private set; }

    /// <summary>
    /// One expression-columns panel at most; its content lives in ExpressionColumnViewModel.
    /// </summary>
    public void AddExpressionColumnsTier()
    {
        if (UIConfig.PanelTiers.Any(x => x.TierType == DataminingTierPanelType.ExpressionColumns))
        {
            return;
        }

        UIConfig.PanelTiers.Add(new ExpressionColumnsPanel());
    }

    /// <summary>
    /// Resets ExpressionColumnViewModel before removing the panel.
    /// </summary>
    private void ExpressionColumnViewModel_OnClosePanel(object sender, EventArgs e)
    {
        ExpressionColumnViewModel.Reset();

        foreach (var tier in UIConfig.PanelTiers
                     .Where(x => x.TierType == DataminingTierPanelType.ExpressionColumns).ToList())
        {
            UIConfig.PanelTiers.Remove(tier);
        }
    }

    public RelayCommand<string> AddFilterExpressionColumnCommand { get; private set; }

    /// <summary>
    /// Appends a placeholder equality test for the column to the data source filter for the user to
    /// edit. Example: an empty filter with "Status" gives "Status = 'Example'"; an existing "Owner
    /// = 'x'" becomes "Owner = 'x' AND", a newline, then "Status = 'Example'".
    /// </summary>
    public void AddFilterExpressionColumn(string column)
    {
        var existing = DataSourceManager.FilterExpression.TrimSafe();
        if (string.IsNullOrWhiteSpace(existing))
        {
            existing = $"{column} = 'Example'";
        }
        else
        {
            existing += " AND " + Environment.NewLine + $"{column} = 'Example'";
        }

        DataSourceManager.FilterExpression = existing;
    }

    public RelayCommand<string> AddPortalPageFilterExpressionColumnCommand { get; private set; }

    /// <summary>
    /// Same placeholder rule as AddFilterExpressionColumn, applied to the portal page filter
    /// expression.
    /// </summary>
    public void AddPortalPageFilterExpressionColumn(string column)
    {
        var existing = DataSourceManager.PortalPageFilterExpression.TrimSafe();
        if (string.IsNullOrWhiteSpace(existing))
        {
            existing = $"{column} = 'Example'";
        }
        else
        {
            existing += " AND " + Environment.NewLine + $"{column} = 'Example'";
        }

        DataSourceManager.PortalPageFilterExpression = existing;
    }

    public RelayCommand<string> AddSortExpressionColumnCommand { get; private set; }

    /// <summary>
    /// Appends an ascending sort term. Example: an empty sort with "Name" gives "Name ASC"; adding
    /// "Created" then gives "Name ASC,", a newline, and "Created ASC".
    /// </summary>
    public void AddSortExpressionColumn(string column)
    {
        var existing = DataSourceManager.SortExpression.TrimSafe();
        if (string.IsNullOrWhiteSpace(existing))
        {
            existing = $"{column} ASC";
        }
        else
        {
            existing += ", " + Environment.NewLine + $"{column} ASC";
        }

        DataSourceManager.SortExpression = existing;
    }

    public RelayCommand<string> AddRemoveColumnCommand { get; private set; }

    /// <summary>
    /// RemoveColumns acts as a set: adding a name already there or removing an absent one changes
    /// nothing. The names are joined with ", " into RemoveColumnsList when the report is built.
    /// </summary>
    public void AddRemoveColumn(string column)
    {
        if (!UIConfig.RemoveColumns.Contains(column))
        {
            UIConfig.RemoveColumns.Add(column);
        }
    }

    public RelayCommand<string> RemoveRemoveColumnCommand { get; private set; }

    public void RemoveRemoveColumn(string column)
    {
        if (UIConfig.RemoveColumns.Contains(column))
        {
            UIConfig.RemoveColumns.Remove(column);
        }
    }

    public RelayCommand<int> AddWhatIfReadyIdCommand { get; private set; }

    /// <summary>
    /// Adds what-if ready ids to the first readiness tier for the module; with no such tier nothing
    /// is asked. Input splits on commas, spaces, tabs and line breaks; tokens that are not integers
    /// and ids already listed are skipped. Example: "1000, 1002" then a newline and "1002 x" adds
    /// 1000 and 1002 once each.
    /// </summary>
    public void AddWhatIfReadyId(int moduleId)
    {
        var readinessTier =
            UIConfig.PanelTiers.FirstOrDefault(x =>
                    x.ModuleId == moduleId && x.TierType == DataminingTierPanelType.ReadinessTier) as
                ReadinessTierPanel;
        if (readinessTier == null)
        {
            return;
        }

        if (!TryGetInput("List of 'Ready' Ids",
                "List of 'Ready' Ids. (tab, comma, space, newline delimited list)", true, "",
                "1000, 1002, 1003... etc", false, out var contact))
        {
            return;
        }

        foreach (var id in contact.Split([",", " ", "\t", "\r", "\n"], StringSplitOptions.RemoveEmptyEntries)
                     .ToList())
        {
            if (int.TryParse(id.TrimSafe(), out var iid) && !readinessTier.ReadyItemIds.Contains(iid))
            {
                readinessTier.ReadyItemIds.Add(iid);
            }
        }
    }

    public RelayCommand<int> ClearWhatIfReadyIdCommand { get; private set; }

    /// <summary>
    /// Empties the ready id list of the module's first readiness tier; with no such tier nothing
    /// changes.
    /// </summary>
    public void ClearWhatIfReadyId(int moduleId)
    {
        var readinessTier =
            UIConfig.PanelTiers.FirstOrDefault(x =>
                    x.ModuleId == moduleId && x.TierType == DataminingTierPanelType.ReadinessTier) as
                ReadinessTierPanel;
        if (readinessTier == null)
        {
            return;
        }

        readinessTier.ReadyItemIds.Clear();
    }

    public RelayCommand<KeyValuePair<int, int>> RemoveWhatIfReadyIdCommand { get; private set; }

    /// <summary>
    /// The pair's key is the item id and its value the module id of the readiness tier to edit.
    /// </summary>
    public void RemoveWhatIfReadyId(KeyValuePair<int, int> remove)
    {
        var readinessTier =
            UIConfig.PanelTiers.FirstOrDefault(x =>
                    x.ModuleId == remove.Value && x.TierType == DataminingTierPanelType.ReadinessTier) as
                ReadinessTierPanel;
        if (readinessTier == null)
        {
            return;
        }

        readinessTier.ReadyItemIds.Remove(remove.Key);
    }

    public RelayCommand<int> AddWhatIfOosIdCommand { get; private set; }

    /// <summary>
    /// Mirrors AddWhatIfReadyId for the out-of-scope list, with the same splitting and duplicate
    /// rules.
    /// </summary>
    public void AddWhatIfOosId(int moduleId)
    {
        var readinessTier =
            UIConfig.PanelTiers.FirstOrDefault(x =>
                    x.ModuleId == moduleId && x.TierType == DataminingTierPanelType.ReadinessTier) as
                ReadinessTierPanel;
        if (readinessTier == null)
        {
            return;
        }

        if (!TryGetInput("List of 'Out Of Scope' Ids",
                "List of 'Out Of Scope' Ids. (tab, comma, space, newline delimited list)", true, "",
                "1000, 1002, 1003... etc", false, out var contact))
        {
            return;
        }

        foreach (var id in contact.Split([",", " ", "\t", "\r", "\n"], StringSplitOptions.RemoveEmptyEntries)
                     .ToList())
        {
            if (int.TryParse(id.TrimSafe(), out var iid) &&
                !readinessTier.OutOfScopeItemIds.Contains(iid))
            {
                readinessTier.OutOfScopeItemIds.Add(iid);
            }
        }
    }

    public RelayCommand<int> ClearWhatIfOosIdCommand { get; private set; }

    /// <summary>
    /// Empties the out-of-scope id list of the module's first readiness tier; with no such tier
    /// nothing changes.
    /// </summary>
    public void ClearWhatIfOosId(int moduleId)
    {
        var readinessTier =
            UIConfig.PanelTiers.FirstOrDefault(x =>
                    x.ModuleId == moduleId && x.TierType == DataminingTierPanelType.ReadinessTier) as
                ReadinessTierPanel;
        if (readinessTier == null)
        {
            return;
        }

        readinessTier.OutOfScopeItemIds.Clear();
    }

    public RelayCommand<KeyValuePair<int, int>> RemoveWhatIfOosIdCommand { get; private set; }

    /// <summary>
    /// As in RemoveWhatIfReadyId, the key is the item id and the value the module id.
    /// </summary>
    public void RemoveWhatIfOosId(KeyValuePair<int, int> remove)
    {
        var readinessTier =
            UIConfig.PanelTiers.FirstOrDefault(x =>
                    x.ModuleId == remove.Value && x.TierType == DataminingTierPanelType.ReadinessTier) as
                ReadinessTierPanel;
        if (readinessTier == null)
        {
            return;
        }

        readinessTier.OutOfScopeItemIds.Remove(remove.Key);
    }

    #endregion

    #region Methods ====================================================

    /// <summary>
    /// Assembles a DataMiningReport from the UI. The description is the live ReportDescription
    /// object, so callers that change it change the builder too. The first panel flagged as top
    /// tier must be a ReportTierPanel or an exception is thrown. Other panels are walked in
    /// PanelTiers order, so additional and readiness tiers keep their on-screen order, and each
    /// special panel pulls its data from the matching child view model or UIConfig.
    /// </summary>
    private DataMiningReport GetDataminingReportFromUI()
    {
        var dmr = new DataMiningReport
        {
            ReportDescription = ReportDescription,
            DataSource = DataSourceManager.ToReportDataSource(),
            RemoveColumnsList = string.Join(", ", UIConfig.RemoveColumns.ToList()),
            ColumnLayouts = UIConfig.ColumnLayout.ToList(),
        };


        var tier = UIConfig.PanelTiers.FirstOrDefault(x => x.IsTopTier);

        if (tier is ReportTierPanel topTier)
        {
            dmr.TopTier = GetDataMiningTierFromUITier(topTier);
        }
        else
        {
            throw new Exception("DMR Top Tier cannot be null");
        }

        // Link option keywords and, when set, "Opt_DeduplicateRows" are stored in the top tier's
        // options; LoadDataminingReportIntoUI reads both back from that list.
        dmr.TopTier.OptionsList.AddRange(GetListOfLinkOptions());

        if (UIConfig.DeduplicateRows)
        {
            dmr.TopTier.OptionsList.Add("Opt_DeduplicateRows");
        }

        foreach (var uiTier in UIConfig.PanelTiers.Where(x => !x.IsTopTier))
        {
            if (uiTier is ReportTierPanel reportingTier)
            {
                dmr.AdditionalTiers.Add(GetDataMiningTierFromUITier(reportingTier));
            }

            if (uiTier is ReadinessTierPanel readinessTier)
            {
                dmr.ReadinessTiers.Add(ExtractReadinessTierFromUITier(readinessTier));
            }

            // Expression, web button and colour rule columns are emitted only while the expression
            // panel is present, whatever ExpressionColumnViewModel holds.
            if (uiTier is ExpressionColumnsPanel)
            {
                dmr.ExpressionColumns.AddRange(ExpressionColumnViewModel.ExpressionColumns.ToList());
                dmr.WebButtonColumns.AddRange(ExpressionColumnViewModel.WebButtonColumns.ToList());
                dmr.UIState.ColorStyleRuleColumns.AddRange(ExpressionColumnViewModel.ColorStyleRuleColumns);
            }

            if (uiTier is TimeInProcessPanel)
            {
                dmr.TimeInProcessTier = TimeInProcessViewModel.GeTier();
            }

            if (uiTier is BlueprintColumnsPanel)
            {
                foreach (var col in UIConfig.BlueprintColumns)
                {
                    dmr.BlueprintColumns.Add(col.GetBlueprintColumn());
                }
            }
        }

        return dmr;
    }

    /// <summary>
    /// Rebuilds the per-module ribbon state: link option visibility, the blueprint module list, and
    /// the menus offering reporting and readiness tiers, then appends a top reporting tier. The
    /// three menu lists are cleared first, so calling it on every load does not duplicate entries.
    /// ProjectConfig.Core must contain each id in CoreSevenModuleIds, since they are indexed
    /// directly.
    /// </summary>
    private void SetupReport()
    {
        UIConfig.ModuleId = (int)ModuleType;

        UIConfig.ShowLinkOptionsTab = ModuleTypeHelper.IsCoreFiveModule(ModuleType);
        UIConfig.ShowLinkOptionUseLinkCache = false;
        string enabled;
        // The link cache option appears only when the "DMR_Link_Cache_Enabled" global setting
        // parses as bool true; "True" shows it, while "yes" or a missing key leave it hidden.
        if (ProjectConfig.Project.GlobalSettings.TryGetValue("DMR_Link_Cache_Enabled",
                out enabled))
        {
            if (bool.TryParse(enabled, out var bValue))
            {
                UIConfig.ShowLinkOptionUseLinkCache = bValue;
            }
        }

        UIConfig.ReportingTierRibbonMenuItems.Clear();
        UIConfig.ReadinessTierRibbonMenuItems.Clear();
        UIConfig.BlueprintColumnModuleTypes.Clear();

        foreach (var id in ModuleTypeHelper.CoreSevenModuleIds)
        {
            if (ProjectConfig.Core[id].ModuleSettings.IsVisible)
            {
                UIConfig.BlueprintColumnModuleTypes.Add(new KeyValuePair<int, string>(id,
                    ProjectConfig.Core[id].ModuleSettings.PluralName));
            }
        }

        // ModuleName comes from the plural name of the matching module; with no match it keeps its
        // previous value.
        foreach (var modSettings in ProjectConfig.Core.Values)
        {
            if (modSettings.ModuleSettings.ModuleId == (int)ModuleType)
            {
                UIConfig.ModuleName = modSettings.ModuleSettings.PluralName;
            }
        }

        // Reporting tier menu items are offered for other visible core-eight modules, never for
        // the builder's own module.
        foreach (var modSettings in ProjectConfig.Core.Values)
        {
            if (modSettings.ModuleSettings.ModuleId != (int)ModuleType && modSettings.ModuleSettings.IsVisible &&
                ModuleTypeHelper.IsCoreEightModule(modSettings.ModuleSettings.ModuleId))
            {
                UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem(modSettings.ModuleSettings.ModuleId,
                    modSettings.ModuleSettings.PluralName, modSettings.ModuleSettings.FontIcon));
            }
        }

        // Tab-backed tiers: each of these five module types becomes a menu item when the current
        // module has a visible tab keyed by the enum name, labelled with the tab's display name.
        // Example: a visible "Contacts" tab adds a Contacts tier item with the contact icon.
        List<KeyValuePair<int, string>> moduleIds = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>((int)ModuleType.Dependencies, ModuleType.Dependencies.ToString()),
            new KeyValuePair<int, string>((int)ModuleType.Contacts, ModuleType.Contacts.ToString()),
            new KeyValuePair<int, string>((int)ModuleType.Surveys, ModuleType.Surveys.ToString()),
            new KeyValuePair<int, string>((int)ModuleType.TestSignOffs, ModuleType.TestSignOffs.ToString()),
            new KeyValuePair<int, string>((int)ModuleType.Attachments, ModuleType.Attachments.ToString()),
        };

        foreach (var tab in moduleIds)
        {
            if (ProjectConfig.Core.ContainsKey((int)ModuleType) &&
                ProjectConfig.Core[(int)ModuleType].TabDictionary.ContainsKey(tab.Value))
            {
                var tabSetting = ProjectConfig.Core[(int)ModuleType].TabDictionary[tab.Value];
                if (tabSetting.IsVisible)
                {
                    switch (tab.Key)
                    {
                        case (int)ModuleType.Dependencies:
                            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem(tab.Key,
                                tabSetting.DisplayName, FontIcons.DependencyOf));
                            break;
                        case (int)ModuleType.Contacts:
                            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem(tab.Key,
                                tabSetting.DisplayName, FontIcons.Contact));
                            break;
                        case (int)ModuleType.Surveys:
                            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem(tab.Key,
                                tabSetting.DisplayName, FontIcons.Surveys));
                            break;
                        case (int)ModuleType.TestSignOffs:
                            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem(tab.Key,
                                tabSetting.DisplayName, FontIcons.TestSignOffs));
                            break;
                        case (int)ModuleType.Attachments:
                            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem(tab.Key,
                                tabSetting.DisplayName, FontIcons.Attachment));
                            break;
                        // Types without an icon of their own fall through to the default tier
                        // icon.
                        case (int)ModuleType.Tasks:
                        default:
                            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem(tab.Key,
                                tabSetting.DisplayName, FontIcons.DataminingReportTier));
                            break;
                    }
                }
            }
        }

        // Extra tiers depend on the builder's module: email report for core-eight modules, self
        // schedule for core-six, slot schedule for deployment units.
        if (ModuleTypeHelper.IsCoreEightModule(UIConfig.ModuleId))
        {
            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem((int)ModuleType.EmailReport, "Email Report",
                FontIcons.Email));
        }

        if (ModuleTypeHelper.IsCoreSixModule(UIConfig.ModuleId))
        {
            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem((int)ModuleType.SelfSchedule, "Self Schedule",
                FontIcons.DataminingSelfScheduleTier));
        }

        if (UIConfig.ModuleId == (int)ModuleType.DeploymentUnits)
        {
            UIConfig.ReportingTierRibbonMenuItems.Add(new ReportTierMenuItem((int)ModuleType.SlotSchedule, "Slot Schedule",
                FontIcons.PickMigrationSlot));
        }

        // Unlike the reporting menu, the readiness menu includes the builder's own module when it
        // is a visible core-seven module.
        foreach (var modSettings in ProjectConfig.Core.Values)
        {
            if (modSettings.ModuleSettings.IsVisible &&
                ModuleTypeHelper.IsCoreSevenModule(modSettings.ModuleSettings.ModuleId))
            {
                UIConfig.ReadinessTierRibbonMenuItems.Add(new ReportTierMenuItem(modSettings.ModuleSettings.ModuleId,
                    modSettings.ModuleSettings.PluralName, modSettings.ModuleSettings.FontIcon));
            }
        }

        // Dependencies and Tasks tabs also offer readiness tiers when the current module shows
        // them.
        var readinessTierTabs = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>((int)ModuleType.Dependencies, "Dependencies"),
            new KeyValuePair<int, string>((int)ModuleType.Tasks, "Tasks"),
        };

        foreach (var tab in readinessTierTabs)
        {
            if (ProjectConfig.Core.ContainsKey((int)ModuleType) &&
                ProjectConfig.Core[(int)ModuleType].TabDictionary.ContainsKey(tab.Value))
            {
                var tabSetting = ProjectConfig.Core[(int)ModuleType].TabDictionary[tab.Value];
                if (tabSetting.IsVisible)
                {
                    UIConfig.ReadinessTierRibbonMenuItems.Add(new ReportTierMenuItem(tab.Key, tabSetting.DisplayName,
                        FontIcons.DataminingReadinessTier));
                }
            }
        }

        // The top tier is built with isTopTier true, which selects the top-only options in
        // GetReportTierOptionsByModule.
        var reportTier = GetReportingTier((int)ModuleType, true);
        reportTier.IsTopTier = true;
        UIConfig.PanelTiers.Add(reportTier);
        UIConfig.SyncShowHiddenAndHistoryFieldsToUI();
    }

    /// <summary>
    /// Reloads this module's saved reports, splitting them into MyReports and PublicReports by
    /// IsMyReport. When selectReportId is given, the matching report is loaded into the UI and
    /// returned; otherwise, or when nothing matches, it returns null.
    /// </summary>
    private async Task<DataMiningReport> GetExistingDataminingReports(int? selectReportId = null)
    {
        var results = await Api.Reporting.ListDataminingReportsAsync((int)ModuleType);

        UIConfig.MyReports =
            results.Where(x => x.ReportDescription.IsMyReport)
                .ToList();

        UIConfig.PublicReports =
            results.Where(x => x.ReportDescription.IsMyReport == false)
                .ToList();

        MyReports = CollectionViewSource.GetDefaultView(UIConfig.MyReports);
        PublicReports = CollectionViewSource.GetDefaultView(UIConfig.PublicReports);

        if (selectReportId != null)
        {
            var loadReport =
                results.FirstOrDefault(x => x.ReportDescription.ReportId == selectReportId.Value);
            if (loadReport != null)
            {
                LoadDataminingReportIntoUI(loadReport);
            }

            return loadReport;
        }

        return null;
    }

    #endregion

    #region Load report into UI ========================================

    /// <summary>
    /// Builds a fresh reporting tier panel. Modules missing from ProjectConfig.Core get fields by
    /// reflecting over the public properties of a fixed item type, minus an exclusion list, with
    /// names turned into display text; only the ids handled below get a header and fields.
    /// Configured modules take options, visible grid columns and custom form tabs from their
    /// settings. Both branches pre-tick the default fields.
    /// </summary>
    private ReportTierPanel GetReportingTier(int moduleId, bool isTopTier)
    {
        var tier = new ReportTierPanel(moduleId);

        if (!ProjectConfig.Core.ContainsKey(moduleId))
        {
            if (moduleId == (int)ModuleType.Dependencies)
            {
                tier.Header = "Dependencies Reporting Tier";
                tier.ModuleName = nameof(ModuleType.Dependencies);

                var exclude1 = new HashSet<string>
                {
                    nameof(DependencyTreeItem.Id),
                    nameof(DependencyTreeItem.DependencyTree),
                };
                // The order GetProperties returns is the order the fields appear in the panel.
                var properties = typeof(DependencyTreeItem).GetProperties();

                foreach (var prop in properties)
                {
                    if (!exclude1.Contains(prop.Name))
                    {
                        tier.FieldsList.Add(new ReportTierFields(
                            StringHelper.DisplayCamelCaseString(prop.Name), prop.Name, true));
                    }
                }

                // The Dependencies tier also shows a free-text box; its value is emitted as the
                // "Dependencies_ExpandFields:" option.
                tier.StringInputVisibility = Visibility.Visible;
                tier.StringInputLabel = "Expand Dependency Fields";
                tier.StringInputWatermark = "e.g. App_AppName, App_AppVendor, UM_FirstName, Device_Hostname";
                tier.StringInputValue = "";
            }

            if (moduleId == (int)ModuleType.Surveys)
            {
                tier.Header = "Surveys Reporting Tier";
                tier.ModuleName = nameof(ModuleType.Surveys);

                var exclude1 = new HashSet<string>
                {
                    nameof(SurveyResult.Id),
                    nameof(SurveyResult.ProjectId),
                    nameof(SurveyResult.ModuleId),
                    nameof(SurveyResult.InstanceId),
                    nameof(SurveyResult.SurveyTabName),
                    nameof(SurveyResult.DataFields),
                    nameof(SurveyResult.Attachments),

                    nameof(SurveyResult.DataValues),
                    nameof(SurveyResult.IsLockedText),
                    nameof(SurveyResult.RequestEmailSentText),
                    nameof(SurveyResult.ReminderEmailSentText),
                    nameof(SurveyResult.CompleteEmailSentText)
                };
                var properties = typeof(SurveyResult).GetProperties();

                foreach (var prop in properties)
                {
                    if (!exclude1.Contains(prop.Name))
                    {
                        tier.FieldsList.Add(new ReportTierFields(
                            StringHelper.DisplayCamelCaseString(prop.Name), prop.Name, true));
                    }
                }

                // Status filter entries come from the builder's own module settings, not the
                // tier's; entries with a negative Id are skipped.
                if (ProjectConfig.Core.ContainsKey((int)ModuleType))
                {
                    var surSettings = ProjectConfig.Core[(int)ModuleType];
                    foreach (var sideItem in surSettings.SurveysSidePanelList)
                    {
                        if (sideItem.Id >= 0)
                        {
                            tier.SurveyListFilter.Add(new KeyValuePair<int, string>(sideItem.Id, sideItem.StatusLabel));
                        }
                    }
                }
            }

            if (moduleId == (int)ModuleType.EmailReport)
            {
                tier.Header = "Email Reporting Tier";
                tier.ModuleName = nameof(ModuleType.EmailReport);

                var exclude1 = new HashSet<string>
                {
                    nameof(EmailSendReportItem.Id),
                };
                var properties = typeof(EmailSendReportItem).GetProperties();

                foreach (var prop in properties)
                {
                    if (!exclude1.Contains(prop.Name))
                    {
                        tier.FieldsList.Add(new ReportTierFields(
                            StringHelper.DisplayCamelCaseString(prop.Name), prop.Name, true));
                    }
                }

                if (ProjectConfig.Core.ContainsKey((int)ModuleType))
                {
                    // Enabled email templates fill the same SurveyListFilter list, ordered by
                    // category then name. Example label: "<No Category> - Welcome (Id: 7)" for an
                    // uncategorised template named Welcome with id 7.
                    var emailTemplates = ProjectConfig.Core[(int)ModuleType].RawEmailTemplatesList
                        .Where(x => x.IsEnabled).OrderBy(x => x.Category).ThenBy(x => x.Name).ToList();
                    foreach (var template in emailTemplates)
                    {
                        if (template.EmailId >= 0)
                        {
                            tier.SurveyListFilter.Add(new KeyValuePair<int, string>(template.EmailId,
                                $"{(!string.IsNullOrWhiteSpace(template.Category) ? template.Category : "<No Category>")} - {template.Name} (Id: {template.EmailId})"));
                        }
                    }
                }
            }

            if (moduleId == (int)ModuleType.SlotSchedule)
            {
                tier.Header = "Slot Schedule Reporting Tier";
                tier.ModuleName = "Slot Schedule";

                var exclude1 = new HashSet<string>
                {
                    nameof(DeploymentUnitSlotUtilisation.ProjectId),
                    nameof(DeploymentUnitSlotUtilisation.TargetModuleId),
                    nameof(DeploymentUnitSlotUtilisation.MenuCaption),
                };
                var properties = typeof(DeploymentUnitSlotUtilisation).GetProperties();

                foreach (var prop in properties)
                {
                    if (!exclude1.Contains(prop.Name))
                    {
                        tier.FieldsList.Add(new ReportTierFields(
                            StringHelper.DisplayCamelCaseString(prop.Name), prop.Name, true));
                    }
                }

                // The grouping picker offers Slot, Day, Week or All and starts at All, emitted as
                // "GroupSlotBy-All" unless changed.
                tier.StringListPickerVisibility = Visibility.Visible;
                tier.StringListPickerLabel = "Group Slots By";

                tier.StringListPickerItems.Add(new KeyValuePair<string, string>("Slot", "Slot"));
                tier.StringListPickerItems.Add(new KeyValuePair<string, string>("Day", "Day"));
                tier.StringListPickerItems.Add(new KeyValuePair<string, string>("Week", "Week"));
                tier.StringListPickerItems.Add(new KeyValuePair<string, string>("All", "All"));

                tier.StringListPickerSelectedItem = "All";
            }

            if (moduleId == (int)ModuleType.TestSignOffs)
            {
                tier.Header = "Test Sign-Offs Reporting Tier";
                tier.ModuleName = ModuleType.TestSignOffs.ToString();

                var exclude1 = new HashSet<string>
                {
                    nameof(TestSignOffListItem.Id),
                    nameof(TestSignOffListItem.ProjectId),
                    nameof(TestSignOffListItem.ModuleId),
                    nameof(TestSignOffListItem.InstanceId),
                    nameof(TestSignOffListItem.CreatedById),
                    nameof(TestSignOffListItem.RandomKey),
                    nameof(TestSignOffListItem.RequestEmailCentreId),
                    nameof(TestSignOffListItem.ReminderEmailCentreId),
                    nameof(TestSignOffListItem.CompleteEmailCentreId),
                    nameof(TestSignOffListItem.BlueprintList),
                    nameof(TestSignOffListItem.UpdateEmailCentreId),
                    nameof(TestSignOffListItem.CancelEmailCentreId),
                    nameof(TestSignOffListItem.ManualDeviceName),
                    nameof(TestSignOffListItem.ModuleDeviceName),
                    nameof(TestSignOffListItem.IsModuleDevice),
                    nameof(TestSignOffListItem.ModuleDeviceId),
                    nameof(TestSignOffListItem.Attachments),

                    nameof(TestSignOffListItem.DataValues),
                    nameof(TestSignOffListItem.IsLockedText),

                    nameof(TestSignOffListItem.RequestEmailSent),
                    nameof(TestSignOffListItem.ReminderEmailSent),
                    nameof(TestSignOffListItem.CompleteEmailSent),
                    nameof(TestSignOffListItem.UpdateEmailSent),
                    nameof(TestSignOffListItem.CancelEmailSent),

                    nameof(TestSignOffListItem.ResultColorCode),
                };

                var properties1 = typeof(TestSignOffListItem).GetProperties();

                foreach (var prop in properties1)
                {
                    if (!exclude1.Contains(prop.Name))
                    {
                        tier.FieldsList.Add(new ReportTierFields(
                            StringHelper.DisplayCamelCaseString(prop.Name), prop.Name, true));
                    }
                }

                var custom3Tab = new ReportTierCustomTab("Test Sign-Offs");

                // Sign-off forms are those listed for the builder's own module, whose entry the
                // indexer requires. Each form's SectionName is overwritten on the config object
                // from SignOffInfo before use.
                foreach (var key in ProjectConfig.TestSignOffs.TestSignOffsPerModule[(int)ModuleType])
                {
                    var signOff = ProjectConfig.TestSignOffs.SignOffCustomForms[key];
                    signOff.SectionName = ProjectConfig.TestSignOffs.SignOffInfo[key];

                    var newCustom = new ReportTierCustomSection(signOff.SectionName,
                        signOff.IsVisible);

                    foreach (var customField in signOff.CustomFormFields)
                    {
                        // Spacers are layout only and never become report fields.
                        if (customField.ControlType == "SPACER")
                        {
                            continue;
                        }

                        //we need to watch for both types in the DMR
                        var isDataControl = customField.IsDataControl();
                        var name = customField.FieldName;

                        // Non-data controls are still listed but labelled with their control type,
                        // so a field "Notes" of control type X shows as "Notes (X)".
                        if (isDataControl == false)
                        {
                            name = name + " (" + customField.ControlType + ")";
                        }


                        // The form code passed is "TEST" for sign-off fields, together with the
                        // form's and field's internal names.
                        newCustom.CustomFields.Add(new ReportTierCustomField(name,
                            customField.FieldId, customField.IsVisible, isDataControl,
                            "TEST", signOff.InternalName, customField.InternalName));
                    }

                    if (newCustom.CustomFields.Any())
                    {
                        custom3Tab.CustomSections.Add(newCustom);
                    }
                }

                if (custom3Tab.CustomSections.Any())
                {
                    tier.CustomTabsList.Add(custom3Tab);
                }
            }

            if (moduleId == (int)ModuleType.SelfSchedule)
            {
                tier.Header = "Self Schedule Reporting Tier";
                tier.ModuleName = nameof(ModuleType.SelfSchedule);

                var exclude1 = new HashSet<string>
                {
                    nameof(DeploymentUnitSelfScheduleTierListItem.Id),
                    nameof(DeploymentUnitSelfScheduleTierListItem.ProjectId),
                    nameof(DeploymentUnitSelfScheduleTierListItem.ModuleId),
                    nameof(DeploymentUnitSelfScheduleTierListItem.DeployUnitId),
                    nameof(DeploymentUnitSelfScheduleTierListItem.DeployUnitSlotStart),
                    nameof(DeploymentUnitSelfScheduleTierListItem.DeployUnitSlotEnd),
                    nameof(DeploymentUnitSelfScheduleTierListItem.RequestEmailCentreId),
                    nameof(DeploymentUnitSelfScheduleTierListItem.ReminderEmailCentreId),
                    nameof(DeploymentUnitSelfScheduleTierListItem.CompleteEmailCentreId),
                    nameof(DeploymentUnitSelfScheduleTierListItem.UpdateEmailCentreId),
                    nameof(DeploymentUnitSelfScheduleTierListItem.CancelEmailCentreId),
                };
                var properties = typeof(DeploymentUnitSelfScheduleTierListItem).GetProperties();

                foreach (var prop in properties)
                {
                    if (!exclude1.Contains(prop.Name))
                    {
                        tier.FieldsList.Add(new ReportTierFields(
                            StringHelper.DisplayCamelCaseString(prop.Name), prop.Name, true));
                    }
                }
            }

            if (moduleId == (int)ModuleType.Attachments)
            {
                tier.Header = "Attachments Reporting Tier";
                tier.ModuleName = nameof(ModuleType.Attachments);

                var exclude1 = new HashSet<string>
                {
                    nameof(AttachmentListItem.ProjectId),
                    nameof(AttachmentListItem.Id),
                    nameof(AttachmentListItem.InstanceId),
                    nameof(AttachmentListItem.ModuleId),
                    nameof(AttachmentListItem.DisplayName),
                };
                var properties = typeof(AttachmentListItem).GetProperties();

                foreach (var prop in properties)
                {
                    if (!exclude1.Contains(prop.Name))
                    {
                        tier.FieldsList.Add(new ReportTierFields(
                            StringHelper.DisplayCamelCaseString(prop.Name), prop.Name, true));
                    }
                }
            }

            // Pseudo-module tiers get default ticks but no module options.
            return PreTickDefaultFields(tier);
        }
        else
        {
            // Configured modules take header and name from the singular module name.
            tier.Header = ProjectConfig.Core[moduleId].ModuleSettings.SingularName + " Reporting Tier";
            tier.ModuleName = ProjectConfig.Core[moduleId].ModuleSettings.SingularName;

            foreach (var option in GetReportTierOptionsByModule(moduleId, isTopTier))
            {
                tier.OptionsList.Add(option);
            }

            // exclude1 drops columns that never become fields; exclude2 starts with Title and then
            // records each added name, so Title is listed first and any later duplicate column
            // name is skipped.
            var exclude1 = new HashSet<string>
            {
                "SupersededByLabel", //no need for superseded by label as it's just the name
            };

            var cols = ProjectConfig.Core[moduleId].GridColumns.Where(x => x.MsIsVisible)
                .OrderBy(x => x.DisplayOrderGrid).ToList();

            var detailFields = ProjectConfig.Core[moduleId].DetailFields.Where(x => x.MsIsVisible)
                .ToDictionary(x => x.MsInternalName);

            var exclude2 = new HashSet<string>
            {
                "Title",
            };

            tier.FieldsList.Add(new ReportTierFields("Title", "Title", true));

            foreach (var col in cols)
            {
                if (!exclude2.Contains(col.MsInternalName) && !exclude1.Contains(col.MsInternalName))
                {
                    exclude2.Add(col.MsInternalName);

                    // The flag passed to ReportTierFields starts from the column's grid visibility
                    // and is forced true when the matching visible detail field has IsVisible set.
                    // Example: a column hidden in the grid whose detail field is visible is passed
                    // true.
                    var gridChecked = col.IsVisibleGrid;
                    if (detailFields.TryGetValue(col.MsInternalName, out var key))
                    {
                        if (key.IsVisible)
                        {
                            gridChecked = true;
                        }
                    }

                    tier.FieldsList.Add(new ReportTierFields(col.DisplayName, col.MsInternalName, gridChecked,
                        col.Tooltip));

                    // UserList columns get a second field for the display name, e.g. "Owner" adds
                    // "Owner (/w Name)" with internal name "OwnerDisplayName".
                    if (col.MsControlType.Equals("UserList", StringComparison.OrdinalIgnoreCase))
                    {
                        tier.FieldsList.Add(new ReportTierFields(col.DisplayName + " (/w Name)",
                            col.MsInternalName + "DisplayName", gridChecked,
                            col.Tooltip));
                    }
                }
            }

            
            // A configured Contacts tier ends with a MigrationId field, added when no column
            // provided one.
            if (moduleId == (int)ModuleType.Contacts)
            {
                if (tier.FieldsList.All(x => x.InternalName != "MigrationId"))
                {
                    tier.FieldsList.Add(new ReportTierFields("User Migration Id", "MigrationId", true,
                        "Internal User Migration backing Contact record information"));
                }
            }

            // Defaults are applied before custom tabs are added, so pre-ticking touches only the
            // standard fields.
            tier = PreTickDefaultFields(tier);

            // Visible custom tabs, in display order, become custom field tabs when their form name
            // resolves to a known custom form definition; others are skipped.
            var customTabs = ProjectConfig.Core[moduleId].Tabs.Where(x => x.IsCustomTab && x.IsVisible)
                .OrderBy(x => x.DisplayOrder);

            foreach (var uiTab in customTabs)
            {
                CustomFormTypes.TryCompleteFormName((ModuleType)moduleId, uiTab.MsInternalName, out var formType);

                if (CustomFormTypes.TryGetCustomFormType(formType, out var customFormDefinition))
                {
                    var newTab = new ReportTierCustomTab(uiTab.DisplayName);

                    // The module's CustomFormDictionary must hold an entry for the definition id.
                    foreach (var cf in ProjectConfig.Core[moduleId].CustomFormDictionary[customFormDefinition.Id])
                    {
                        var newCustom = new ReportTierCustomSection(cf.SectionName, cf.IsVisible);

                        // Only visible non-spacer fields are offered, in display order.
                        foreach (var customField in cf.CustomFormFields.Where(x =>
                                     x.IsVisible && x.ControlType != "SPACER").OrderBy(x => x.DisplayOrder))
                        {
                            //we need to watch for both types in the DMR
                            var isDataControl = customField.IsDataControl();
                            var name = customField.FieldName;

                            if (isDataControl == false)
                            {
                                name = name + " (" + customField.ControlType + ")";
                            }

                            newCustom.CustomFields.Add(new ReportTierCustomField(name, customField.FieldId,
                                customField.IsVisible, isDataControl, customFormDefinition.Code, cf.InternalName,
                                customField.InternalName));
                        }

                        if (newCustom.CustomFields.Any())
                        {
                            newTab.CustomSections.Add(newCustom);
                        }
                    }

                    // Sections without fields and tabs without sections are dropped.
                    if (newTab.CustomSections.Any())
                    {
                        tier.CustomTabsList.Add(newTab);
                    }
                }
            }
        }

        return tier;
    }

    /// <summary>
    /// Builds a fresh readiness tier panel. For a module outside ProjectConfig.Core only
    /// Dependencies gets a header; others come back bare. For configured modules it fills include
    /// and exclude link tag menus from the visible link tags and adds each visible process and
    /// sub-process with its status encoded in ReadyOutOfScope: 1 for Ready, -1 for OutOfScope,
    /// otherwise whatever the constructor set.
    /// </summary>
    private ReadinessTierPanel GetReadinessTier(int moduleId)
    {
        var panel = new ReadinessTierPanel(moduleId);

        if (!ProjectConfig.Core.ContainsKey(moduleId))
        {
            if (moduleId == (int)ModuleType.Dependencies)
            {
                panel.Header = "Dependencies Readiness Tier";
                panel.ModuleName = nameof(ModuleType.Dependencies);
            }
        }
        else
        {
            var module = ProjectConfig.Core[moduleId];
            panel.Header = module.ModuleSettings.SingularName + " Readiness Tier";
            panel.ModuleName = module.ModuleSettings.SingularName;

            // Include and exclude get separate MenuItem instances, so checking a tag in one list
            // does not check it in the other.
            panel.IncludeLinkTags = new ObservableCollection<MenuItem>();
            panel.ExcludeLinkTags = new ObservableCollection<MenuItem>();

            foreach (var s in ProjectConfig.Project.CombinedLinkTagsVisible)
            {
                panel.IncludeLinkTags.Add(new MenuItem(s));
                panel.ExcludeLinkTags.Add(new MenuItem(s));
            }

            // Pre-checks tags from the id lists the new panel holds.
            foreach (var i in panel.IncludeLinkTagIds)
            {
                foreach (var include in panel.IncludeLinkTags)
                {
                    if (include.MenuFilterId == i)
                    {
                        include.IsChecked = true;
                    }
                }
            }

            foreach (var i in panel.ExcludeLinkTagIds)
            {
                foreach (var exclude in panel.ExcludeLinkTags)
                {
                    if (exclude.MenuFilterId == i)
                    {
                        exclude.IsChecked = true;
                    }
                }
            }

            foreach (var process in module.VisibleProcessList)
            {
                var processVm = new ReadinessTierProcess(process.ProcessId,
                    process.ProcessName);

                if (process.StatusId == (int)ProcessStatus.Ready)
                {
                    processVm.ReadyOutOfScope = 1;
                }

                if (process.StatusId == (int)ProcessStatus.OutOfScope)
                {
                    processVm.ReadyOutOfScope = -1;
                }

                foreach (var sub in process.SubProcesses)
                {
                    var subVm = new ReadinessTierProcess(sub.SubProcessId, sub.SubProcessName);
                    if (sub.StatusId == (int)ProcessStatus.Ready)
                    {
                        subVm.ReadyOutOfScope = 1;
                    }

                    if (sub.StatusId == (int)ProcessStatus.OutOfScope)
                    {
                        subVm.ReadyOutOfScope = -1;
                    }

                    processVm.SubProcesses.Add(subVm);
                }

                panel.Processes.Add(processVm);
            }
        }

        return panel;
    }

    /// <summary>
    /// Lists the tier options for a module: module-specific ones first, then for core-seven modules
    /// dependency, note and detail-field options. Non-top tiers of core-five modules in a core-five
    /// builder get one "Include via" option per other core-five module; top tiers get "Count of"
    /// options instead. With N distinct ids in CoreFiveModuleIds, a non-top tier for another module
    /// gets N−2 include options and the top tier for the builder's module gets N−1 count options.
    /// </summary>
    private List<ReportTierOptions> GetReportTierOptionsByModule(int moduleId, bool isTopTier)
    {
        var options = new List<ReportTierOptions>();

        switch ((ModuleType)moduleId)
        {
            case ModuleType.Applications:
                if (isTopTier)
                {
                    options.Add(new ReportTierOptions("Original App Name", "Original_AppInfo",
                        "Include the original App Name, Vendor, Version before any edits"));
                    options.Add(new ReportTierOptions("Expand Superseded From", "Expand_AppSupersededFrom",
                        "Instead of using the AppIds from the Data Source, expand the AppIds to include AppIds " +
                        "that were Superseded From the AppIds that make this Data Source"));
                }

                break;
            case ModuleType.Devices:
                options.Add(new ReportTierOptions("Add OS End of Life Days", "Device_OS_EoL_Days",
                    "Add the Number of Active / Security support days remaining"));
                break;
            case ModuleType.Contacts:

                options.Add(new ReportTierOptions("Contact Type", "Contacts_ContactType",
                    "Add Contact Type"));
                break;

            case ModuleType.UserMigrations:
                if (!isTopTier)
                {
                    options.Add(new ReportTierOptions("Expand from Contacts", "UserMigration_Expand_Contact",
                        "*Requires a Contact Tier present*. Using the MigrationId from the Contacts Tier, " +
                        "expand the User’s details from the User Migration Tier. "));
                }

                break;
        }

        if (ModuleTypeHelper.IsCoreSevenModule(moduleId))
        {
            // Dependency options are skipped for the builder's own module.
            if ((int)ModuleType != moduleId)
            {
                options.Add(new ReportTierOptions("Add Dependencies", "Dependencies_Add",
                    "Include dependencies in list of items"));
                options.Add(new ReportTierOptions("   First Level Dependencies", "Dependencies_FirstLevel",
                    "Limit dependencies to those directly connected to item, don't follow down the tree"));
            }

            options.Add(new ReportTierOptions("Add Last Note", "Notes_Add_1", "Add Last Note"));
            options.Add(new ReportTierOptions("Add Last 5 Notes", "Notes_Add_5", "Add Last 5 Notes"));

            options.Add(new ReportTierOptions("Add All Visible Detail Fields", "All_Detail_Fields",
                "Add All (Visible) Detail Fields"));
        }

        if (!isTopTier)
        {
            if (ModuleTypeHelper.IsCoreFiveModule(ModuleType) && ModuleTypeHelper.IsCoreFiveModule(moduleId))
            {
                foreach (var otherModuleId in ModuleTypeHelper.CoreFiveModuleIds)
                {
                    if (otherModuleId != moduleId && otherModuleId != (int)ModuleType)
                    {
                        options.Add(new ReportTierOptions(
                            $"Include via {ProjectConfig.Core[otherModuleId].ModuleSettings.PluralName}",
                            $"Link_IncludeFrom_{(ModuleType)otherModuleId}",
                            $"Include {ProjectConfig.Core[moduleId].ModuleSettings.PluralName} linked to {ProjectConfig.Core[(int)ModuleType].ModuleSettings.PluralName} via {ProjectConfig.Core[otherModuleId].ModuleSettings.PluralName}"));
                    }
                }
            }
        }

        if (isTopTier)
        {
            if (ModuleTypeHelper.IsCoreFiveModule(ModuleType) && ModuleTypeHelper.IsCoreFiveModule(moduleId))
            {
                foreach (var otherModuleId in ModuleTypeHelper.CoreFiveModuleIds)
                {
                    if (otherModuleId != moduleId && otherModuleId != (int)ModuleType)
                    {
                        options.Add(new ReportTierOptions(
                            $"Count of {ProjectConfig.Core[otherModuleId].ModuleSettings.PluralName}",
                            $"Count_Of_{(ModuleType)otherModuleId}",
                            $"Add Count of linked {ProjectConfig.Core[moduleId].ModuleSettings.PluralName}"));
                    }
                }
            }
        }

        // Custom tab options check visibility in ModuleSettings, which holds the builder's own
        // module settings rather than the tier module's; it must be non-null when this branch
        // runs.
        if (ModuleTypeHelper.IsCoreSevenModule(moduleId))
        {
            var customFieldTabs = new List<string>();
            customFieldTabs.Add("Discovery");
            customFieldTabs.Add("CustomTab1");
            customFieldTabs.Add("CustomTab2");
            customFieldTabs.Add("Connectors");
            customFieldTabs.Add("ServicePlans");

            foreach (var customTab in customFieldTabs)
            {
                if (ModuleSettings.TabDictionary.TryGetValue(customTab, out var tab) && tab.IsVisible)
                {
                    options.Add(new ReportTierOptions($"Add All Visible {tab.DisplayName} Fields",
                        "All_Custom_Fields_" + customTab, $"Add All Visible {tab.DisplayName} Fields"));
                }
            }
        }

        return options;
    }

    /// <summary>
    /// Ticks default fields on a panel and never unticks. For the first group of modules a field is
    /// ticked only when it is in the module's default list, visible in detail fields (both
    /// MsIsVisible and IsVisible), and not "SubProcess" while child categories are hidden. For the
    /// second group, list membership alone decides. Other module types are left alone.
    /// </summary>
    private ReportTierPanel PreTickDefaultFields(ReportTierPanel panel)
    {
        // The defaults dictionary needs an entry for the panel's module whenever a listed case is
        // reached; its indexer throws otherwise.
        var defaultFields = DataminingHelper.GetDefaultTickedTierFields();

        foreach (var field in panel.FieldsList)
        {
            var moduleType = (ModuleType)panel.ModuleId;
            switch (moduleType)
            {
                case ModuleType.Applications:
                case ModuleType.UserMigrations:
                case ModuleType.Devices:
                case ModuleType.Mailboxes:
                case ModuleType.BespokeModule:
                case ModuleType.DeploymentUnits:
                case ModuleType.Defects:
                    if (!defaultFields[(ModuleType)panel.ModuleId].Contains(field.InternalName))
                    {
                        continue;
                    }

                    if (field.InternalName == "SubProcess" &&
                        _showChildCategory == false)
                    {
                        continue;
                    }

                    // A default field with no matching detail field stays unticked.
                    var fieldFind = ProjectConfig.Core[panel.ModuleId].DetailFields.FirstOrDefault(x =>
                        x.MsInternalName == field.InternalName);

                    if (fieldFind != null)
                    {
                        if (fieldFind.MsIsVisible && fieldFind.IsVisible)
                        {
                            field.IsChecked = true;
                        }
                    }

                    break;
                case ModuleType.Contacts:
                case ModuleType.TestSignOffs:
                case ModuleType.Tasks:
                case ModuleType.Surveys:
                case ModuleType.Dependencies:
                case ModuleType.Attachments:
                case ModuleType.SelfSchedule:
                case ModuleType.SlotSchedule:
                case ModuleType.EmailReport:
                    if (defaultFields[(ModuleType)panel.ModuleId].Contains(field.InternalName))
                    {
                        field.IsChecked = true;
                    }

                    break;
            }
        }

        return panel;
    }

    /// <summary>
    /// This is both generating a payload for export and send to Reports
    /// </summary>
    private DataMiningTier GetDataMiningTierFromUITier(ReportTierPanel uiTier)
    {
        // Each IsChecked field name goes to FieldList and each history-ticked one to
        // FieldHistoryList; custom fields count only when checkable, with ticked ones going to the
        // id list and history ones to the history id list.
        var tier = new DataMiningTier();

        tier.ModuleId = uiTier.ModuleId;

        foreach (var item in uiTier.FieldsList.Where(x => x.IsChecked).ToList())
        {
            tier.FieldList.Add(item.InternalName);
        }

        foreach (var item in uiTier.FieldsList.Where(x => x.IsHistoryChecked).ToList())
        {
            tier.FieldHistoryList.Add(item.InternalName);
        }

        foreach (var uiCustomTab in uiTier.CustomTabsList)
        {
            foreach (var uiCustomSection in uiCustomTab.CustomSections)
            {
                foreach (var uiCustomField in uiCustomSection.CustomFields)
                {
                    if (uiCustomField.IsCheckable)
                    {
                        if (uiCustomField.CheckState == ToggleState.On)
                        {
                            tier.CustomFieldIdsList.Add(uiCustomField.CustomFieldId);
                        }

                        if (uiCustomField.IsHistoryChecked)
                        {
                            tier.CustomFieldIdsHistoryList.Add(uiCustomField.CustomFieldId);
                        }
                    }
                }
            }
        }

        // Settings without a field of their own are encoded as option strings that
        // GetUIDataMiningTierFromTier parses back. Survey filter 12 gives "SurveyId-12", template
        // 7 gives "EmailTemplateId-7", grouping Week gives "GroupSlotBy-Week", and expand text
        // "App_AppName" gives "Dependencies_ExpandFields:App_AppName". A survey or template filter
        // of zero or less emits nothing.
        foreach (var option in uiTier.OptionsList.Where(x => x.IsChecked).ToList())
        {
            tier.OptionsList.Add(option.ApiKeyword);
        }

        if (uiTier.ModuleId == (int)ModuleType.Surveys && uiTier.SurveyIdFilter > 0)
        {
            tier.OptionsList.Add($"SurveyId-{uiTier.SurveyIdFilter}");
        }

        if (uiTier.ModuleId == (int)ModuleType.EmailReport && uiTier.SurveyIdFilter > 0)
        {
            tier.OptionsList.Add($"EmailTemplateId-{uiTier.SurveyIdFilter}");
        }

        if (uiTier.ModuleId == (int)ModuleType.SlotSchedule)
        {
            tier.OptionsList.Add($"GroupSlotBy-{uiTier.StringListPickerSelectedItem}");
        }

        // A Dependencies tier emits the expand option even when its text is empty.
        if (uiTier.ModuleId == (int)ModuleType.Dependencies)
        {
            tier.OptionsList.Add($"Dependencies_ExpandFields:{uiTier.StringInputValue}");
        }

        return tier;
    }

    private void LoadDataminingReportIntoUI(DataMiningReport dmr)
    {
        LoadDataminingReportIntoUI(dmr, dmr.DataSource);
    }

    //When we have a 2nd DataSource.. we don't want to recreate a entire report
    private void LoadDataminingReportIntoUI(DataMiningReport dmr, ReportDataSource ds)
    {
        // SetupReport must run first: it rebuilds the ribbon menu lists whose items the tier
        // loaders below collapse.
        SetupReport();

        // The report's description object becomes the live one, so later edits and saves act on it
        // directly.
        ReportDescription = dmr.ReportDescription;
        RequireSecureWebFilter = dmr.RequireSecureWebFilter;

        // The top tier's module must be in ProjectConfig.Core. Custom forms of the additional
        // tiers' modules are merged into this dictionary before names are replaced with ids, so
        // their fields can be resolved too; keys already present are kept.
        var modulesCustomFormDic = ProjectConfig.Core[dmr.TopTier.ModuleId].CustomFormDictionary;

        //These custom form may not have been initialized yet because the tier is not on
        //the current module.

        foreach (var tier in dmr.AdditionalTiers)
        {
            if (!modulesCustomFormDic.ContainsKey(tier.ModuleId))
            {
                if (ProjectConfig.Core.ContainsKey(tier.ModuleId))
                {
                    foreach (var customForm in ProjectConfig.Core[tier.ModuleId].CustomFormDictionary)
                    {
                        if (!modulesCustomFormDic.ContainsKey(customForm.Key))
                        {
                            modulesCustomFormDic.Add(customForm.Key, customForm.Value);
                        }
                    }
                }
            }
        }

        // Stored custom field names become ids against the merged dictionary; the returned report
        // replaces the local reference.
        dmr = DataminingHelper.ReplaceCustomFieldNameWithId(dmr, modulesCustomFormDic);

        dmr.DataSource.SetNullDataSourceToAll();
        // The manager loads ds, which callers may have chosen over the report's own source;
        // DataSourceManager must already exist.
        DataSourceManager.LoadReportFilter(ds);

        SetListOfLinkOptions(dmr.TopTier.OptionsList);

        // De-duplication is read back from the top tier options, matched case-insensitively.
        UIConfig.DeduplicateRows =
            dmr.TopTier.OptionsList.Any(x => x.Equals("Opt_DeduplicateRows", StringComparison.CurrentCultureIgnoreCase));

        // Panels are cleared and rebuilt from the stored tiers. A report with ReportId 0 keeps
        // default ticks and adds its stored fields; a saved report starts from an unticked tier so
        // only its stored fields show.
        UIConfig.PanelTiers.Clear();
        var topTier = GetUIDataMiningTierFromTier(dmr.TopTier, true, dmr.ReportDescription.ReportId == 0);
        topTier.IsTopTier = true;
        UIConfig.PanelTiers.Add(topTier);


        foreach (var tier in dmr.AdditionalTiers)
        {
            var uiPanel = GetUIDataMiningTierFromTier(tier, false, dmr.ReportDescription.ReportId == 0);
            UIConfig.PanelTiers.Add(uiPanel);
        }

        foreach (var readiness in dmr.ReadinessTiers)
        {
            var uiPanel = GetUIReadinessTierFromTier(readiness);
            UIConfig.PanelTiers.Add(uiPanel);
        }

        // Field history is restored here for the top tier's standard fields and turns on
        // ShowHistoryFields; custom field history is restored per tier in
        // GetUIDataMiningTierFromTier.
        if (dmr.TopTier.FieldHistoryList.Any() || dmr.TopTier.CustomFieldIdsHistoryList.Any() ||
            dmr.TopTier.CustomFieldPathsHistoryList.Any())
        {
            UIConfig.ShowHistoryFields = true;

            foreach (var hxField in dmr.TopTier.FieldHistoryList)
            {
                foreach (var field in topTier.FieldsList)
                {
                    if (field.InternalName.Equals(hxField))
                    {
                        field.IsHistoryChecked = true;
                    }
                }
            }
        }

        // A stored time-in-process tier gets a new child view model with its close handler hooked,
        // then the panel is added.
        if (dmr.TimeInProcessTier != null)
        {
            TimeInProcessViewModel = new TimeInProcessViewModel();
            TimeInProcessViewModel.OnClosePanel += TimeInProcessViewModel_OnClosePanel;
            TimeInProcessViewModel.SetTier(dmr.TimeInProcessTier);
            AddTimeInProcessTier();
        }

        // Each of the three expression lists is cleared and refilled; the panel is added when any
        // is non-empty, and AddExpressionColumnsTier's own check keeps it from being added twice.
        ExpressionColumnViewModel.ExpressionColumns.Clear();
        if (dmr.ExpressionColumns.Any())
        {
            ExpressionColumnViewModel.ExpressionColumns.AddRange(dmr.ExpressionColumns);
            AddExpressionColumnsTier();
        }

        ExpressionColumnViewModel.WebButtonColumns.Clear();
        if (dmr.WebButtonColumns.Any())
        {
            ExpressionColumnViewModel.WebButtonColumns.AddRange(dmr.WebButtonColumns);
            AddExpressionColumnsTier();
        }

        ExpressionColumnViewModel.ColorStyleRuleColumns.Clear();
        if (dmr.UIState.ColorStyleRuleColumns.Any())
        {
            ExpressionColumnViewModel.ColorStyleRuleColumns.AddRange(dmr.UIState.ColorStyleRuleColumns);
            AddExpressionColumnsTier();
        }

        // Blueprint columns are rebuilt from stored folder and blueprint ids; ids the project no
        // longer resolves are dropped without notice.
        UIConfig.BlueprintColumns.Clear();
        if (dmr.BlueprintColumns.Any())
        {
            foreach (var bpCol in dmr.BlueprintColumns)
            {
                var uiCol = new BlueprintColumnUI(bpCol.ModuleType)
                {
                    ColumnName = bpCol.ColumnName,
                    AllOnOneLine = bpCol.AllOnOneLine,
                    TrimToFolderBlueprint = bpCol.TrimToFolderBlueprint,
                    TrimToFolderDepth = bpCol.TrimToFolderDepth
                };

                foreach (var bpFolder in bpCol.BlueprintFolderIds)
                {
                    if (ProjectConfig.TryFindBlueprintFolder(bpFolder, out var found))
                    {
                        uiCol.BlueprintColumnItemList.Add(found.GetBlueprintSimpleItem());
                    }
                }

                foreach (var bpId in bpCol.BlueprintIds)
                {
                    if (ProjectConfig.TryFindBlueprint(bpId, out var found))
                    {
                        uiCol.BlueprintColumnItemList.Add(found.GetBlueprintSimpleItem());
                    }
                }

                UIConfig.BlueprintColumns.Add(uiCol);
            }

            AddBlueprintColumnsTier();
        }

        UIConfig.RemoveColumns.Clear();

        // Stored as one comma-joined string, split and trimmed back into names.
        var removeCols = dmr.RemoveColumnsList.SplitAndTrim(',');

        foreach (var col in removeCols)
        {
            UIConfig.RemoveColumns.Add(col);
        }

        UIConfig.ColumnLayout.Clear();

        foreach (var col in dmr.ColumnLayouts)
        {
            UIConfig.ColumnLayout.Add(col);
        }


        // Closes the backstage view before announcing the load.
        UIConfig.IsBackstageOpen = false;

        OnShowAlertBarMessage?.Invoke(this,
            new MsMessage($"Loaded: {ReportDescription.ReportName}", MsMessageStatus.Success));
    }

    /// <summary>
    /// Builds a panel for a stored tier and replays its selections: fields by case-insensitive
    /// name, custom fields by id or short internal path, options by keyword, and the encoded
    /// survey, email, slot and dependency options. With tickDefaults false each field is cleared
    /// first. Ticking a custom field marks its tab and section Indeterminate, however many siblings
    /// are ticked. The module's menu item is collapsed except for Surveys and EmailReport.
    /// </summary>
    private ReportTierPanel GetUIDataMiningTierFromTier(DataMiningTier tier, bool isTopTier, bool tickDefaults)
    {
        var uiReportTier = GetReportingTier(tier.ModuleId, isTopTier);

        var menuItem = UIConfig.ReportingTierRibbonMenuItems.FirstOrDefault(x => x.ModuleId == tier.ModuleId);

        if (menuItem != null)
        {
            if (menuItem.ModuleId != (int)ModuleType.Surveys &&
                menuItem.ModuleId != (int)ModuleType.EmailReport)
            {
                // do not disable Surveys or Email report option to add more than once
                menuItem.Visibility = Visibility.Collapsed;
            }
            
        }

        if (!tickDefaults)
        {
            //blank slate for all the field values
            foreach (var field in uiReportTier.FieldsList)
            {
                field.IsChecked = false;
            }
        }

        foreach (var field in uiReportTier.FieldsList)
        {
            if (tier.FieldList.Any(x => x.Equals(field.InternalName, StringComparison.CurrentCultureIgnoreCase)))
            {
                field.IsChecked = true;
            }
        }

        foreach (var section in uiReportTier.CustomTabsList)
        {
            foreach (var subSection in section.CustomSections)
            {
                foreach (var customField in subSection.CustomFields.Where(x => x.IsCheckable))
                {
                    if (tier.CustomFieldPathsList != null && tier.CustomFieldIdsList.Contains(customField.CustomFieldId))
                    {
                        customField.CheckState = ToggleState.On;
                        section.CheckState = ToggleState.Indeterminate;
                        subSection.CheckState = ToggleState.Indeterminate;
                    }

                    // Path matching lets exported schemas, which carry paths in place of known
                    // ids, tick the right fields.
                    if (tier.CustomFieldPathsList != null && tier.CustomFieldPathsList.Contains(
                            customField.ShortInternalFieldPath, StringComparer.OrdinalIgnoreCase))
                    {
                        customField.CheckState = ToggleState.On;
                        section.CheckState = ToggleState.Indeterminate;
                        subSection.CheckState = ToggleState.Indeterminate;
                    }

                    // Custom history ticks come from ids only and are reassigned for each
                    // checkable field, so a history flag whose id is not in the list is cleared.
                    customField.IsHistoryChecked = tier.CustomFieldIdsHistoryList.Contains(customField.CustomFieldId);
                }
            }
        }

        foreach (var option in uiReportTier.OptionsList)
        {
            if (tier.OptionsList.Any(x => x.Equals(option.ApiKeyword, StringComparison.CurrentCultureIgnoreCase)))
            {
                option.IsChecked = true;
            }
        }

        if (tier.ModuleId == (int)ModuleType.Surveys)
        {
            var survey = tier.OptionsList.FirstOrDefault(x =>
                x.StartsWith("SurveyId-", StringComparison.OrdinalIgnoreCase));

            if (survey != null)
            {
                // A suffix that is not an integer leaves the filter as built; "SurveyId-12" sets
                // 12.
                if (int.TryParse(survey.Substring("SurveyId-".Length), out var id))
                {
                    uiReportTier.SurveyIdFilter = id;
                }
            }
        }

        if (tier.ModuleId == (int)ModuleType.EmailReport)
        {
            var email = tier.OptionsList.FirstOrDefault(x =>
                x.StartsWith("EmailTemplateId-", StringComparison.OrdinalIgnoreCase));

            if (email != null)
            {
                if (int.TryParse(email.Substring("EmailTemplateId-".Length), out var id))
                {
                    uiReportTier.SurveyIdFilter = id;
                }
            }
        }

        if (tier.ModuleId == (int)ModuleType.SlotSchedule)
        {
            var groupBy = tier.OptionsList.FirstOrDefault(x =>
                x.StartsWith("GroupSlotBy-", StringComparison.OrdinalIgnoreCase));

            if (groupBy != null)
            {
                // The text after the prefix is taken as is, so "GroupSlotBy-Week" selects Week.
                uiReportTier.StringListPickerSelectedItem = groupBy.Substring("GroupSlotBy-".Length);
            }
        }

        if (tier.ModuleId == (int)ModuleType.Dependencies)
        {
            var expand = tier.OptionsList.FirstOrDefault(x =>
                x.StartsWith("Dependencies_ExpandFields:", StringComparison.OrdinalIgnoreCase));

            if (expand != null)
            {
                uiReportTier.StringInputValue = expand.Substring("Dependencies_ExpandFields:".Length);
            }
        }

        return uiReportTier;
    }

    /// <summary>
    /// Builds a readiness panel from a stored tier. Ticked fields, flags and link tags are copied;
    /// process states are replayed only when readiness is not status-based, keeping the configured
    /// statuses otherwise; what-if item ids are appended.
    /// </summary>
    private ReadinessTierPanel GetUIReadinessTierFromTier(ReadinessTier tier)
    {
        var uiReadinessTier = GetReadinessTier(tier.ModuleId);

        uiReadinessTier.SetTickedFields(tier.FieldList);

        var menuItem = UIConfig.ReadinessTierRibbonMenuItems.FirstOrDefault(x => x.ModuleId == tier.ModuleId);

        if (menuItem != null)
        {
            menuItem.Visibility = Visibility.Collapsed;
        }

        uiReadinessTier.IncludeArchivedOrDeleted = tier.IncludeArchivedOrDeleted;
        uiReadinessTier.IncludePendingApplications = tier.IncludePendingApplications;
        uiReadinessTier.ExcludeCoreApplications = tier.ExcludeCoreApplications;
        uiReadinessTier.IncludeDependencies = tier.IncludeDependencies;
        uiReadinessTier.CrossModuleDependencies = tier.CrossModuleDependencies;

        uiReadinessTier.UseStatusForReadiness = tier.UseStatusForReadiness;

        // Null link tag lists on the stored tier are replaced with empty lists before iterating.
        tier.IncludeLinkTagIds = tier.IncludeLinkTagIds ?? new List<int>();
        foreach (var linkId in tier.IncludeLinkTagIds)
        {
            foreach (var include in uiReadinessTier.IncludeLinkTags)
            {
                if (include.MenuFilterId == linkId)
                {
                    include.IsChecked = true;
                }
            }
        }

        tier.ExcludeLinkTagIds = tier.ExcludeLinkTagIds ?? new List<int>();
        foreach (var linkId in tier.ExcludeLinkTagIds)
        {
            foreach (var exclude in uiReadinessTier.ExcludeLinkTags)
            {
                if (exclude.MenuFilterId == linkId)
                {
                    exclude.IsChecked = true;
                }
            }
        }

        if (!uiReadinessTier.UseStatusForReadiness)
        {
            foreach (var process in uiReadinessTier.Processes)
            {
                // Encoding: 1 ready, -1 out of scope, 0 neither; out of scope wins when an id is
                // in both lists. Example: process 4 in both ReadyProcessIds and
                // OutOfScopeProcessIds ends at -1.
                process.ReadyOutOfScope = tier.ReadyProcessIds.Contains(process.Id) ? 1 : 0;
                if (tier.OutOfScopeProcessIds.Contains(process.Id))
                {
                    process.ReadyOutOfScope = -1;
                }

                foreach (var subProcess in process.SubProcesses)
                {
                    subProcess.ReadyOutOfScope = tier.ReadySubProcessIds.Contains(subProcess.Id) ? 1 : 0;
                    if (tier.OutOfScopeSubProcessIds.Contains(subProcess.Id))
                    {
                        subProcess.ReadyOutOfScope = -1;
                    }
                }
            }
        }

        foreach (var id in tier.ReadyItemIds)
        {
            uiReadinessTier.ReadyItemIds.Add(id);
        }

        foreach (var id in tier.OutOfScopeItemIds)
        {
            uiReadinessTier.OutOfScopeItemIds.Add(id);
        }

        return uiReadinessTier;
    }

    /// <summary>
    /// Inverse of GetUIReadinessTierFromTier: flags, ticked fields and checked link tags are
    /// copied; process and sub-process ids are collected by their ReadyOutOfScope value only when
    /// readiness is not status-based, so 0 states are stored nowhere; what-if item ids are copied.
    /// </summary>
    private ReadinessTier ExtractReadinessTierFromUITier(ReadinessTierPanel uiTier)
    {
        var tier = new ReadinessTier();

        tier.ModuleId = uiTier.ModuleId;
        tier.IncludeArchivedOrDeleted = uiTier.IncludeArchivedOrDeleted;
        tier.IncludePendingApplications = uiTier.IncludePendingApplications;
        tier.ExcludeCoreApplications = uiTier.ExcludeCoreApplications;
        tier.IncludeDependencies = uiTier.IncludeDependencies;
        tier.CrossModuleDependencies = uiTier.CrossModuleDependencies;

        tier.UseStatusForReadiness = uiTier.UseStatusForReadiness;

        tier.FieldList = uiTier.GetTickedFields();

        tier.IncludeLinkTagIds = new List<int>();
        if (uiTier.IncludeLinkTags != null && uiTier.IncludeLinkTags.Any())
        {
            foreach (var include in uiTier.IncludeLinkTags.Where(x => x.IsChecked))
            {
                tier.IncludeLinkTagIds.Add(include.MenuFilterId);
            }
        }

        tier.ExcludeLinkTagIds = new List<int>();
        if (uiTier.ExcludeLinkTags != null && uiTier.ExcludeLinkTags.Any())
        {
            foreach (var exclude in uiTier.ExcludeLinkTags.Where(x => x.IsChecked))
            {
                tier.ExcludeLinkTagIds.Add(exclude.MenuFilterId);
            }
        }

        if (!uiTier.UseStatusForReadiness)
        {
            foreach (var process in uiTier.Processes)
            {
                if (process.ReadyOutOfScope == 1)
                {
                    tier.ReadyProcessIds.Add(process.Id);
                }

                if (process.ReadyOutOfScope == -1)
                {
                    tier.OutOfScopeProcessIds.Add(process.Id);
                }

                foreach (var subProcess in process.SubProcesses)
                {
                    if (subProcess.ReadyOutOfScope == 1)
                    {
                        tier.ReadySubProcessIds.Add(subProcess.Id);
                    }

                    if (subProcess.ReadyOutOfScope == -1)
                    {
                        tier.OutOfScopeSubProcessIds.Add(subProcess.Id);
                    }
                }
            }
        }

        foreach (var id in uiTier.ReadyItemIds)
        {
            tier.ReadyItemIds.Add(id);
        }

        foreach (var id in uiTier.OutOfScopeItemIds)
        {
            tier.OutOfScopeItemIds.Add(id);
        }

        return tier;
    }

    /// <summary>
    /// Turns each set link option flag into its keyword; SetListOfLinkOptions is the inverse and
    /// must use the same strings for a saved option to come back on load.
    /// </summary>
    private List<string> GetListOfLinkOptions()
    {
        var result = new List<string>();

        if (UIConfig.LinkOptionLinkId)
            result.Add("Link_LinkId");

        if (UIConfig.LinkOptionAppStatus)
            result.Add("Link_AppInfo");

        if (UIConfig.LinkOptionPendingApps)
            result.Add("Link_AppPending");

        if (UIConfig.LinkOptionStatusInfo)
            result.Add("Link_StatusInfo");

        if (UIConfig.LinkOptionDeviceAffinity)
            result.Add("Link_DeviceInfo");
        
        if (UIConfig.LinkOptionAppPreRationalisation)
            result.Add("Link_PreRationalisation");

        if (UIConfig.LinkOptionLastUsedInfo)
            result.Add("Link_LastUsedInfo");

        if (UIConfig.LinkOptionLastModifiedInfo)
            result.Add("Link_LastModifiedInfo");

        if (UIConfig.LinkOptionArchivedInfo)
            result.Add("Link_ArchivedInfo");

        if (UIConfig.LinkOptionIncludeTags)
            result.Add("Link_LinkTags");

        if (UIConfig.LinkOptionUseLinkCache)
            result.Add("Link_UseLinkCache");

        return result;
    }

    /// <summary>
    /// Sets each link option flag from the presence of its keyword, case-insensitively; a missing
    /// keyword clears the flag.
    /// </summary>
    private void SetListOfLinkOptions(List<string> options)
    {
        UIConfig.LinkOptionLinkId =
            options.Any(x => x.Equals("Link_LinkId", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionAppStatus = options.Any(x =>
            x.Equals("Link_AppInfo", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionPendingApps = options.Any(x =>
            x.Equals("Link_AppPending", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionStatusInfo = options.Any(x =>
            x.Equals("Link_StatusInfo", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionDeviceAffinity = options.Any(x =>
            x.Equals("Link_DeviceInfo", StringComparison.CurrentCultureIgnoreCase));
        
        UIConfig.LinkOptionAppPreRationalisation = options.Any(x =>
            x.Equals("Link_PreRationalisation", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionLastUsedInfo = options.Any(x =>
            x.Equals("Link_LastUsedInfo", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionLastModifiedInfo = options.Any(x =>
            x.Equals("Link_LastModifiedInfo", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionArchivedInfo = options.Any(x =>
            x.Equals("Link_ArchivedInfo", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionIncludeTags = options.Any(x =>
            x.Equals("Link_LinkTags", StringComparison.CurrentCultureIgnoreCase));

        UIConfig.LinkOptionUseLinkCache = options.Any(x =>
            x.Equals("Link_UseLinkCache", StringComparison.CurrentCultureIgnoreCase));
    }

    #endregion

    #region IDisposable ================================================

    /// <summary>
    /// Releases the current data source manager and detaches the close handlers from the current
    /// child view models.
    /// </summary>
    public void Dispose()
    {
        _dtaSourceManager?.Dispose();

        ExpressionColumnViewModel.OnClosePanel -= ExpressionColumnViewModel_OnClosePanel;
        TimeInProcessViewModel.OnClosePanel -= TimeInProcessViewModel_OnClosePanel;
    }

    #endregion
}
