/*
 * Loads one module's rows from the filter API into an observable collection and wraps them in a
 * Telerik QueryableCollectionView; the view's current item drives the details view model. Filters
 * arrive as PrimaryGridFilter objects from menus, the side panel, messenger messages and commands.
 * ReloadMainGridInternalTask picks the API call by filter name, stores the filter in
 * LastGridFilter and replaces GridItems, and most bulk actions replay that stored filter once they
 * have changed data. The grid reports its selection through PrimaryGridSelectionChanged, and the
 * id helpers, SelectedIdsCheck and the context-menu actions all read it from SelectedItems. The
 * constructor wires commands, messenger handlers and a status timer before the first reload, and
 * Dispose undoes the messenger registrations and stops the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api.Interfaces;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Notes;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Shared.Settings.Modules.CoreSettings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project;
using RalreLia.Wpf.Project.CustomForms;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.DeploymentUnits.Support;
using RalreLia.Wpf.View.Reporting;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.Common;
using RalreLia.Wpf.ViewModel.Defects;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

/// <summary>
/// TGridView is the row type the IFilters service returns. TDetailsViewModel needs a parameterless
/// constructor because the constructor creates it directly, and its ILoadInstance side supplies
/// GetInstance, which TryLoadDetails calls with the current row's id.
/// </summary>
public class GridObservableObject<TGridView, TDetailsViewModel> : CommonViewModelBase, IGridObservableObject, IDisposable, IAlertUI
    where TDetailsViewModel : ILoadInstance, new ()
{
    private string _pageTitle;
    private string _filterTitle;
    private TDetailsViewModel _detailsViewModel;
    private bool _showDetailsPanel;
    private bool _showBlueprintCol;
    private bool _showLastModifiedDateCol;
    private QueryableCollectionView _gridCollectionView;
    private ObservableCollection<TGridView> _gridItems;
    private GridViewExtensions _gridViewExtensions;
    private RadOutlookBarItem _selectedSidePanelBar;
    /// <summary>
    /// Read by RunLastGridFilter and RunLastGridFilterTask, which skip the replay of the last
    /// filter while it is true; reloads that call ReloadMainGrid or ReloadMainGridInternalTask
    /// directly are not affected.
    /// </summary>
    private bool _disableAutoReload;

    /// <summary>
    /// The dialog windows below are created on first use and kept, so state left over from the
    /// previous use has to be cleared by each window's Reset or Load call before it is shown again.
    /// </summary>
    private NewItemWindow _newItemWindow;
    private AddNoteWindow _addNoteWindow;
    private NewTestWizardWindow _newTestWizard;
    private GetUpdatePropertyWindow _updatePropertyWindow;
    private CustomFormFilterOrUpdateWindow _customFormFilterOrUpdateWindow;
    private ModuleItemPickerWindow _addLinkTargetPicker;
    private RemoveLinksWindow _removeLinksWindow;
    private NewItemWindow _newDefectWindow;
    private ItemSelectorWindow _defectSelectorWindow;
    private NewItemWindow _newTaskWindow;
    private ItemSelectorWindow _taskSelectorWindow;
    private DeployUnitSelectorWindow _deployUnitSelectorWindow;
    private DeploymentUnitUpdateSlotWindow _duUpdateSlotWindow;
    private ShareToWindow _shareToWindow;
    private ScheduleSendEmailWindow _scheduleSendEmailWindow;
    private ModuleItemPickerWindow _userInputModuleItemsPicker;

    public string PageTitle
    {
        get => _pageTitle;
        set => SetProperty(ref _pageTitle, value);
    }

    public string FilterTitle
    {
        get => _filterTitle;
        set => SetProperty(ref _filterTitle, value);
    }

    public TDetailsViewModel DetailsViewModel
    {
        get => _detailsViewModel;
        set => SetProperty(ref _detailsViewModel, value);
    }

    public bool ShowDetailsPanel
    {
        get => _showDetailsPanel;
        // Calling TryLoadDetails after the value is stored means that opening the panel loads the
        // current row at once, instead of waiting for the next change of current item.
        set { SetProperty(ref _showDetailsPanel, value); TryLoadDetails(); }
    }

    public bool ShowBlueprintCol
    {
        get => _showBlueprintCol;
        set => SetProperty(ref _showBlueprintCol, value);
    }

    public bool ShowLastModifiedDateCol
    {
        get => _showLastModifiedDateCol;
        set => SetProperty(ref _showLastModifiedDateCol, value);
    }

    /// <summary>
    /// The GridItems setter replaces this view on every assignment. A reference held from before a
    /// reload points at a view whose CurrentChanged no longer reaches TryLoadDetails.
    /// </summary>
    public QueryableCollectionView GridCollectionView
    {
        get => _gridCollectionView;
        set => SetProperty(ref _gridCollectionView, value);
    }

    public ObservableCollection<TGridView> GridItems
    {
        get => _gridItems;
        set
        {
            SetProperty(ref _gridItems, value);

            // The handler is detached from the outgoing view first, so a discarded view can no
            // longer fire TryLoadDetails or keep this object referenced through its event.
            if (GridCollectionView != null)
            {
                GridCollectionView.CurrentChanged -= GridCollectionViewOnCurrentChanged;
            }

            // The view is rebuilt on every assignment, even when SetProperty found the same
            // collection and raised nothing, so the current item starts fresh after each reload.
            GridCollectionView = new QueryableCollectionView(GridItems, typeof(TGridView));
            GridCollectionView.CurrentChanged += GridCollectionViewOnCurrentChanged;
            // SelectedItems is not touched here, so the count text still reflects the selection
            // last reported through PrimaryGridSelectionChanged.
            UpdateGridSelectedItemsCountMessage();
        }
    }

    // this is so the ms grid is bound to ms not a single grid view model property. ms needs to share the grid down to header extras
    public GridViewExtensions GridViewExtensions
    {
        get => _gridViewExtensions;
        set => SetProperty(ref _gridViewExtensions, value);
    }

    // this is so we know what the current filter is before sidepanel selection changed event is hit
    public RadOutlookBarItem SelectedSidePanelBar
    {
        get => _selectedSidePanelBar;
        set
        {
            SetProperty(ref _selectedSidePanelBar, value);
            // A null bar leaves the blueprint column flag and the grid contents as they were.
            if (SelectedSidePanelBar == null) return;
            // show/hide blueprint col based on side panel
            ShowBlueprintCol = SelectedSidePanelBar?.Tag.ToString() == "Blueprint";
            // A bar tagged Process or Blueprint keeps the present grid contents. A bar with any
            // other tag runs the 'all' segment, so switching to a bar tagged 'Status' reloads
            // every row.
            if (SelectedSidePanelBar?.Tag.ToString() == "Process") return;
            if (SelectedSidePanelBar?.Tag.ToString() == "Blueprint") return;
            RunGridFilterByName("all");
        }
    }

    public bool DisableAutoReload
    {
        get => _disableAutoReload;
        set => SetProperty(ref _disableAutoReload, value);
    }

    public RelayCommand MoveNextCommand { get; set; }

    private void MoveNext()
    {
        if (GridCollectionView == null) return;
        GridCollectionView.MoveCurrentToNext();
        // MoveCurrentToNext on the last row leaves the view after the end with no current item.
        // Stepping back to the last row keeps a row current, so Next on the final row changes
        // nothing.
        if (GridCollectionView.IsCurrentAfterLast)
        {
            GridCollectionView.MoveCurrentToLast();
        }
    }

    public RelayCommand MovePreviousCommand { get; set; }

    private void MovePrevious()
    {
        if (GridCollectionView == null) return;
        GridCollectionView.MoveCurrentToPrevious();
        // Mirrors MoveNext: moving before the first row snaps back to the first row, so the
        // details panel never loses its item.
        if (GridCollectionView.IsCurrentBeforeFirst)
        {
            GridCollectionView.MoveCurrentToFirst();
        }
    }

    private void GridCollectionViewOnCurrentChanged(object sender, EventArgs e)
    {
        // Fires on every change of current item, including the one a rebuilt view raises during a
        // reload.
        TryLoadDetails();
    }

    private void TryLoadDetails()
    {
        // Nothing loads while the details panel is hidden or while the current item is not an
        // IModuleBase. The ShowDetailsPanel setter calls this method again when the panel opens.
        if (GridCollectionView?.CurrentItem is IModuleBase item && ShowDetailsPanel)
        {
            // When the details view model has a save check and it returns false, the previously
            // loaded instance stays in place even though the grid's current row has moved on.
            if (DetailsViewModel is IDetailsObservableObject detailsObservableObject && !detailsObservableObject.LastChanceSaveCheck())
            {
                return;
            }

            // Only the row's Id goes to the details view model; no other field of the grid row is
            // handed over.
            DetailsViewModel.GetInstance(item.Id);
        }
    }

    public RelayCommand NewInstanceCommand { get; set; }

    private void NewInstance()
    {
        // Runs under the grid's busy indicator without being awaited, and reloads the grid after
        // the item is created.
        TaskUtilities.FireAndForgetAsync(NewInstanceTask(true), IsBusy["Grid"], "Creating New Item");
    }

    /// <summary>
    /// Returns the new item's id, or null when the window is disabled or the dialog is not
    /// confirmed. defaultFieldValues pre-fills the form through Reset. Passing reloadGrid false
    /// lets a caller create an item without replaying LastGridFilter.
    /// </summary>
    protected async Task<int?> NewInstanceTask(bool reloadGrid, Dictionary<string, string> defaultFieldValues = null)
    {
        // The window is reused, but it is rebuilt when it reports IsEnabled false. If the fresh
        // window is also disabled, the method returns null without showing anything.
        if (_newItemWindow == null || !_newItemWindow.IsEnabled)
        {
            _newItemWindow = new NewItemWindow(ProjectConfig, Module);
        }

        if (_newItemWindow.IsEnabled)
        {
            _newItemWindow.Reset(defaultFieldValues);
            _newItemWindow.ShowDialog();
        }
        else
        {
            return null;
        }

        // DialogResult is a bool?. Closing the window without a result gives null, which is
        // handled like Cancel and clears the grid's busy flag.
        if (_newItemWindow.DialogResult == null || !_newItemWindow.DialogResult.Value)
        {
            IsBusy["Grid"].IsBusy = false;
            return null;
        }

        // Busy is set only after the modal dialog has closed, so the grid is not marked busy while
        // the user is filling in the form.
        IsBusy["Grid"].IsBusy = true;

        // The whole window goes to CreateInstance, which reads the entered values from it and
        // yields the id that the code below uses.
        int newId = await CreateInstance(_newItemWindow);

        if (_newItemWindow.OpenDetailsInNewWindow)
        {
            // The message carries only the module and the new id. Opening the window is left to
            // whichever recipient handles OpenDetailsWindowMsg.
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(Module, newId));
        }

        if (reloadGrid)
        {
            // Skipped when DisableAutoReload is set, and then the new row does not appear until a
            // manual refresh.
            RunLastGridFilter();
        }

        return newId;
    }

    /// <summary>
    /// Rows that do not implement IModuleLockArchiveDelete are skipped without error, so the result
    /// can be shorter than GridItems. The database search cases use it to pass the currently shown
    /// rows as sub-filter ids.
    /// </summary>
    protected List<int> GetAllGridItemIds()
    {
        if (GridItems == null || GridItems.Count == 0)
        {
            return [];
        }

        List<int> ids = [];
        foreach (TGridView item in GridItems)
        {
            if (item is IModuleLockArchiveDelete mod)
            {
                ids.Add(mod.Id);
            }
        }
        return ids;
    }

    /// <summary>
    /// Depends on PrimaryGridSelectionChanged having filled SelectedItems. Before the first
    /// selection event the list is null and the result is empty.
    /// </summary>
    protected List<int> GetSelectedIds()
    {
        if (SelectedItems == null || SelectedItems.Count == 0)
        {
            return [];
        }

        List<int> ids = [];
        foreach (IModuleLockArchiveDelete mod in SelectedItems)
        {
            ids.Add(mod.Id);
        }
        return ids;
    }

    /// <summary>
    /// The flags are OR-ed, and the else-if chain adds an item at most once. With isLocked and
    /// isDeleted set, the items {1 locked, 2 locked and deleted, 3 neither} give [1, 2], with 2
    /// added once.
    /// </summary>
    protected List<int> GetSelectedIdsFiltered(bool isArchived, bool isLocked, bool isDeleted)
    {
        if (SelectedItems == null || SelectedItems.Count == 0)
        {
            return [];
        }

        List<int> ids = [];
        foreach (IModuleLockArchiveDelete mod in SelectedItems)
        {
            if (isArchived && mod.IsArchived)
            {
                ids.Add(mod.Id);
            }
            else if (isLocked && mod.IsLocked)
            {
                ids.Add(mod.Id);
            }
            else if (isDeleted && mod.IsDeleted)
            {
                ids.Add(mod.Id);
            }
        }
        return ids;
    }

    /// <summary>
    /// Keeps the selection order and drops items that are not T instead of failing, so
    /// GetSelectedItems&lt;IModuleBase&gt;() can return fewer items than GetSelectedIds().
    /// </summary>
    protected List<T> GetSelectedItems<T>()
    {
        if (SelectedItems == null || SelectedItems.Count == 0)
        {
            return [];
        }

        List<T> items = [];
        foreach (IModuleLockArchiveDelete mod in SelectedItems)
        {
            if (mod is T item)
            {
                items.Add(item);
            }
        }
        return items;
    }

    // selected items type could be made generic and this moved to base register of messages
    private List<IModuleLockArchiveDelete> SelectedItems { get; set; }
    /// <summary>
    /// A new list replaces SelectedItems on each call, so earlier selections never build up. The
    /// foreach casts each element to IModuleLockArchiveDelete, so the grid has to report rows of
    /// that interface or an InvalidCastException is thrown.
    /// </summary>
    public void PrimaryGridSelectionChanged(IList selectedItems)
    {
        SelectedItems = [];

        if (selectedItems == null || selectedItems.Count == 0)
        {
            UpdateGridSelectedItemsCountMessage();
            return;
        }

        foreach (IModuleLockArchiveDelete item in selectedItems)
        {
            SelectedItems.Add(item);
        }
        UpdateGridSelectedItemsCountMessage();
    }

    /// <summary>
    /// The order of steps matters. DetailsViewModel and GridViewExtensions exist before
    /// WireCommands registers messenger handlers and starts the timer. ApiFilter is assigned before
    /// the first ReloadMainGrid uses it. Any exception is logged under 'GridObservableObject' and
    /// rethrown, so a grid that fails here is never built.
    /// </summary>
    protected GridObservableObject(ModuleType module) : base(module)
    {
        // Starting the clock at construction makes the status text read 'Less than 1 minute ago'
        // until the first reload finishes and resets it.
        _lastReloadTime = DateTime.Now;

        try
        {
            DetailsViewModel = new TDetailsViewModel();

            MainViewModel mainViewModel = Ioc.Default.GetService<MainViewModel>();

            // The link-count extension is given the visibility flags of seven modules from the
            // project config. The preference code below uses those flags to decide which counts
            // may be switched on.
            GridViewExtensions = new GridViewExtensions
            {
                LinkCounts = new GridViewExtensions.LinkCountsExt(
                    GridViewExtensions,
                    module,
                    mainViewModel.ProjectConfig.Application.Core().ModuleSettings.IsVisible,
                    mainViewModel.ProjectConfig.UserMigration.Core().ModuleSettings.IsVisible,
                    mainViewModel.ProjectConfig.Device.Core().ModuleSettings.IsVisible,
                    mainViewModel.ProjectConfig.Mailbox.Core().ModuleSettings.IsVisible,
                    mainViewModel.ProjectConfig.Bespoke.Core().ModuleSettings.IsVisible,
                    mainViewModel.ProjectConfig.Tasks.Core().ModuleSettings.IsVisible,
                    mainViewModel.ProjectConfig.Defect.Core().ModuleSettings.IsVisible)
            };

            try
            {
                // A saved preference turns a count on only when the matching module is visible.
                // Saved prefs with DeviceCount true leave DeviceCount off while the Device module
                // is hidden. If reading the preferences fails, the exception is caught and every
                // count keeps its default.
                UserGeneralPrefs prefs = UserPrefsFactory.GetUserPrefs().GetPreferences(mainViewModel.ProjectConfig.Project.ProjectId, (int)Module);

                if (prefs.GridLinkCounts.AppCount && GridViewExtensions.LinkCounts.AppIsVisible)
                {
                    GridViewExtensions.LinkCounts.AppCount = true;
                }

                if (prefs.GridLinkCounts.UserCount && GridViewExtensions.LinkCounts.UserIsVisible)
                {
                    GridViewExtensions.LinkCounts.UserCount = true;
                }

                if (prefs.GridLinkCounts.DeviceCount && GridViewExtensions.LinkCounts.DeviceIsVisible)
                {
                    GridViewExtensions.LinkCounts.DeviceCount = true;
                }

                if (prefs.GridLinkCounts.MailCount && GridViewExtensions.LinkCounts.MailIsVisible)
                {
                    GridViewExtensions.LinkCounts.MailCount = true;
                }

                if (prefs.GridLinkCounts.BespokeCount && GridViewExtensions.LinkCounts.BespokeIsVisible)
                {
                    GridViewExtensions.LinkCounts.BespokeCount = true;
                }

                if (prefs.GridLinkCounts.DefectCount && GridViewExtensions.LinkCounts.DefectIsVisible)
                {
                    GridViewExtensions.LinkCounts.DefectCount = true;
                }

                if (prefs.GridLinkCounts.TaskCount && GridViewExtensions.LinkCounts.TaskIsVisible)
                {
                    GridViewExtensions.LinkCounts.TaskCount = true;
                }
            }
            catch (Exception _)
            {
            }

            // the signal has been raised so we need to refresh grid columns
            GridViewExtensions.ReloadGridSignal += (object sender, EventArgs e) =>
            {
                // Assigning false and then true raises PropertyChanged twice, so each signal gives
                // any binding on StartAutoReloadGrid a fresh true. The handler then writes the
                // current link-count choices to user preferences, which the next construction
                // reads back.
                StartAutoReloadGrid = false;
                StartAutoReloadGrid = true;

                // update prefs
                SaveGridViewExtensionsToUserPrefs(mainViewModel.ProjectConfig.Project.ProjectId, (int)Module, GridViewExtensions.LinkCounts);
            };


            // The page title is the module's plural name from config; it is set once here and not
            // touched by reloads.
            PageTitle = ModuleConfig.ModuleSettings.PluralName;
            // The filter service is typed to TGridView, so every filter call in
            // ReloadMainGridInternalTask returns rows of this grid's own type.
            ApiFilter = this.Api.ServiceLocator.Filters<TGridView>(module);
            WireCommands();
            if (module == ModuleType.Defects)
            {
                // Only the Defects grid offers parent modules. Visible modules whose type is in
                // CoreSixModuleIds become menu entries, and their ModuleId is what
                // GridCtxDefectAddToParentCommand receives later. Every other grid gets an empty
                // list, so bindings never see null.
                PossibleDefectParents = ProjectConfig.Core
                    .Where(s => s.Value.ModuleSettings.IsVisible && ModuleTypeHelper.CoreSixModuleIds.Contains((int)s.Value.ModuleType))
                    .Select(s =>
                    {
                        MainModuleSettings m = s.Value.ModuleSettings;
                        return new DefectParentMenuItemViewModel(m.SingularName, m.FontIcon, m.ModuleId);
                    }).ToList();
            }
            else
            {
                PossibleDefectParents = [];
            }

            // Started without being awaited, so the constructor returns before any rows arrive.
            ReloadMainGrid(new PrimaryGridFilter(Module, "", 0));
        }
        catch (Exception ex)
        {
            this.Api.LogException(ex, "GridObservableObject");
            throw;
        }
    }

    /// <summary>
    /// Loads the whole store and replaces GridLinkCounts for this project and module with a
    /// snapshot of the current flags. It then writes the store back through UpdateUserPrefs.
    /// </summary>
    private void SaveGridViewExtensionsToUserPrefs(int projectId, int moduleId, GridViewExtensions.LinkCountsExt gridLinkCounts)
    {
        UserPrefsStore userPrefs = UserPrefsFactory.GetUserPrefs();
        UserGeneralPrefs prefs = userPrefs.GetPreferences(projectId, moduleId);
        prefs.GridLinkCounts = new GridLinkCounts(gridLinkCounts);
        UserPrefsFactory.UpdateUserPrefs(userPrefs);
    }

    private void WireCommands()
    {
        // The can-execute lambdas ask Api.User each time they are evaluated; the result is not
        // cached at wiring time.
        NewInstanceCommand = new RelayCommand(NewInstance, () => this.Api.User.CanCreate(Module));
        MoveNextCommand = new RelayCommand(MoveNext);
        MovePreviousCommand = new RelayCommand(MovePrevious);

        LaunchDataminingReportCommand = new RelayCommand(LaunchDataminingReport);
        LaunchSpecificDataminingReportCommand = new RelayCommand<DataMiningReport>(LaunchSpecificDataminingReport);
        LaunchDataminingSplitReportCommand = new RelayCommand(LaunchDataminingSplitReport);
        LaunchSpecificSplitReportCommand = new RelayCommand<DataMiningReport>(LaunchSpecificSplitReport);

        LaunchBlueprintReportCommand = new RelayCommand(LaunchBlueprintReport);
        LaunchProjectionReportCommand = new RelayCommand(LaunchProjectionReport);
        LaunchHistoryReportCommand = new RelayCommand<string>(LaunchHistoryReport);

        // WireSegmentsCommands also registers this instance with the messenger and starts the
        // status timer. The constructor calls WireCommands once.
        WireSegmentsCommands();
        WireContextMenuCommands();
    }

    public RelayCommand LaunchDataminingReportCommand { get; set; }

    private void LaunchDataminingReport()
    {
        // Opens the general data-mining window over the selected ids; with nothing selected, an
        // empty list is passed.
        new DataMiningReportWindow(Module, GetSelectedIds(), false).Show();
    }

    public RelayCommand<DataMiningReport> LaunchSpecificDataminingReportCommand { get; set; }

    private void LaunchSpecificDataminingReport(DataMiningReport report)
    {
        // A ReportId of -1 sends the report object itself to LoadReport, with the selected ids
        // given to the window's constructor. Any other id opens a window with no ids and runs the
        // saved report by id, with the selection passed at run time.
        if (report.ReportDescription.ReportId != -1)
        {
            DataMiningReportWindow reportWindow = new(Module, [], true);
            reportWindow.Show();
            reportWindow.LoadAndRunReportById(report.ReportDescription.ReportId, GetSelectedIds());
        }
        else
        {
            DataMiningReportWindow reportWindow = new(Module, GetSelectedIds(), true);
            reportWindow.Show();
            reportWindow.LoadReport(report, true);
        }
    }

    public RelayCommand LaunchDataminingSplitReportCommand { get; set; }

    private void LaunchDataminingSplitReport()
    {
        new DataMiningSplitReportWindow(Module, GetSelectedIds()).Show();
    }

    public RelayCommand<DataMiningReport> LaunchSpecificSplitReportCommand { get; set; }

    private void LaunchSpecificSplitReport(DataMiningReport report)
    {
        // The report is passed to the constructor here, so the split window starts with both the
        // selection and the chosen report.
        new DataMiningSplitReportWindow(Module, GetSelectedIds(), report).Show();
    }

    public RelayCommand LaunchBlueprintReportCommand { get; set; }

    private void LaunchBlueprintReport()
    {
        // Unlike the other reports, this one ignores the selection and gets only the module.
        new BlueprintReadinessReportWindow(Module).Show();
    }

    public RelayCommand LaunchProjectionReportCommand { get; set; }

    private void LaunchProjectionReport()
    {
        new ProjectionReportWindow(Module, GetSelectedIds()).Show();
    }

    public RelayCommand<string> LaunchHistoryReportCommand { get; set; }

    private void LaunchHistoryReport(string reportType)
    {
        // The TryParse result is discarded, so a non-numeric reportType such as 'x' leaves type at
        // 0, and 0 is still passed to the window.
        _ = int.TryParse(reportType, out int type);
        new HistoryReportWindow(Module, GetSelectedIds(), type).Show();
    }

    //
    // Segments
    //
    public void Dispose()
    {
        // Removes every messenger registration of this instance. The timer is null-checked because
        // it exists only after WireSegmentsCommands has run.
        DisposeSegments();
        _gridStatusUpdateTimer?.Stop();
    }

    // register commands
    public void WireContextMenuCommands()
    {
        // Most write-style actions check CanWrite on this module. The deployment-unit and
        // cross-project actions check named roles instead. The UI button and share commands have
        // no predicate, so they are always enabled.
        GridCxtNewNoteCommand = new RelayCommand(GridCxtNewNote, () => this.Api.User.CanWrite(Module));
        GridCxtNewTestSignOffCommand = new RelayCommand(GridCxtNewTestSignOff, () => this.Api.User.CanWrite(Module));
        GridCxtMoveProcessCommand = new RelayCommand<object>(GridCxtMoveProcess, _ => this.Api.User.CanWrite(Module));
        GridCxtAssignTeamCommand = new RelayCommand<object>(GridCxtAssignTeam, _ => this.Api.User.CanWrite(Module));
        GridCxtAddBlueprintCommand = new RelayCommand<object>(GridCxtAddBlueprint, _ => this.Api.User.CanWrite(Module));
        GridCxtRemoveBlueprintCommand = new RelayCommand<object>(GridCxtRemoveBlueprint, _ => this.Api.User.CanWrite(Module));
        GridCxtUpdateFieldCommand = new RelayCommand<object>(GridCxtUpdateField, _ => this.Api.User.CanWrite(Module));
        GridCxtUpdateCustomFormCommand = new RelayCommand<object>(GridCxtUpdateCustomForm, _ => this.Api.User.CanWrite(Module));
        GridCxtAddToDeploymentUnitCommand = new RelayCommand(GridCxtAddToDeploymentUnit, () => this.Api.User.IsInRole("DeploymentUnit-PopulateDeploymentUnits"));
        GridCxtRemoveFromDeploymentUnitCommand = new RelayCommand(GridCxtRemoveFromDeploymentUnit, () => this.Api.User.IsInRole("DeploymentUnit-PopulateDeploymentUnits"));
        GridCxtUpdateDeploymentUnitSlotCommand = new RelayCommand(GridCxtUpdateDeploymentUnitSlot, () => this.Api.User.IsInRole("DeploymentUnit-CustomiseSchedulingSlots"));
        GridCxtCrossProjectShareToCommand = new RelayCommand<object>(GridCxtCrossProjectShareTo, _ => this.Api.User.IsInRole("CrossProject-Share-Asset"));
        GridCxtCrossProjectRemoveFromCommand = new RelayCommand<object>(GridCxtCrossProjectRemoveFrom, _ => this.Api.User.IsInRole("CrossProject-Remove-Asset"));
        GridCxtUIButtonCommand = new RelayCommand<object>(GridCxtUIButton);
        GridCxtShareItemCommand = new RelayCommand(GridCxtShareItem);

        // Lock, Archive and Delete share one handler, and the string parameter picks the
        // operation, including the Un- variants. Each command's predicate checks its own role from
        // SecurityRoles, so an 'Unlock' parameter bound to GridCxtLockCommand is gated by the lock
        // role.
        GridCxtLockCommand = new RelayCommand<string>(GridCxtLockArchiveDeleteItems, x => this.Api.User.IsInRole(SecurityRoles.GetLockRole(Module)));
        GridCxtArchiveCommand = new RelayCommand<string>(GridCxtLockArchiveDeleteItems, x => this.Api.User.IsInRole(SecurityRoles.GetArchiveRole(Module)));
        GridCxtDeleteCommand = new RelayCommand<string>(GridCxtLockArchiveDeleteItems, x => this.Api.User.IsInRole(SecurityRoles.GetDeleteRole(Module)));
        GridCxtAddLinksCommand = new RelayCommand<string>(GridCxtAddLinks, x => this.Api.User.CanWriteAnd(Module, "Link-Create"));
        // Either the delete right or the reject right is enough, matching the reject and delete
        // paths in RemoveLinksTask.
        GridCxtRemoveLinksCommand = new RelayCommand<string>(GridCxtRemoveLinks, x => this.Api.User.CanWriteAnd(Module, "Link-Delete") || this.Api.User.CanWriteAnd(Module, "Link-Reject"));
        GridCxtAddNewTaskCommand = new RelayCommand(GridCxtAddNewTask, () => this.Api.User.CanWriteAnd(Module, "Task-Create"));
        GridCxtAddExistingTasksCommand = new RelayCommand(GridCxtAddExistingTasks, () => this.Api.User.CanWrite(Module));
        GridCxtAddNewDefectCommand = new RelayCommand(GridCxtAddNewDefect, () => this.Api.User.CanWriteAnd(Module, "Defect-Create"));
        GridCxtAddExistingDefectsCommand = new RelayCommand(GridCxtAddExistingDefects, () => this.Api.User.CanWrite(Module));
        GridCxtRemoveMultipleDefectsCommand = new RelayCommand(GridCxtRemoveMultipleDefects, () => this.Api.User.CanWrite(Module));
        // The parameter is a module id taken from PossibleDefectParents. The predicate checks
        // write rights on that parent module, not on this grid's module.
        GridCtxDefectAddToParentCommand = new RelayCommand<int>(AddToParent, id => this.Api.User.CanWrite((ModuleType)id));
    }

    public List<DefectParentMenuItemViewModel> PossibleDefectParents { get; }

    public RelayCommand GridCxtNewNoteCommand { get; set; }

    private void GridCxtNewNote()
    {
        // Locked items are allowed here, since the check runs with checkNotLocked false. ProcessId
        // and SubProcessId come from the first selected item only, even when the selection spans
        // several processes.
        if (!SelectedIdsCheck(false, out List<int> ids)) return;
        // set the process and ids from first item
        IModuleBase item = GetSelectedItems<IModuleBase>().First();

        // Created once per grid with this module's config, and loaded again through LoadNew before
        // each showing.
        _addNoteWindow ??= new AddNoteWindow(ModuleConfig);

        _addNoteWindow.LoadNew(new NewNote
        {
            InstanceIds = ids,
            ProcessId = item.ProcessId,
            SubProcessId = item.SubProcessId
        });

        // ShowDialog returns a bool?. Only an explicit true goes on, so closing the window counts
        // as cancel.
        if (_addNoteWindow.ShowDialog() != true)
        {
            return;
        }

        // The note is read from the window after it closes and handed to the background task,
        // which sends it and shows the returned message.
        TaskUtilities.FireAndForgetAsync(AddNoteTask(_addNoteWindow.NewNote), IsBusy["Grid"], "Adding new Note");
    }

    private async Task AddNoteTask(NewNote newNote)
    {
        // Uses the note service of this grid's module; the server's reply, whether success or
        // failure, reaches the user through AlertUI.
        MsMessage msg = await this.Api.ServiceLocator.Base(Module).Notes.AddAsync(newNote);
        this.AlertUI(msg);
    }

    public RelayCommand GridCxtNewTestSignOffCommand { get; set; }

    private void GridCxtNewTestSignOff()
    {
        if (!SelectedIdsCheck(false, out List<int> ids)) return;

        // A sign-off attaches to one item only, so any selection other than a single item is
        // refused with a warning.
        if (ids.Count != 1)
        {
            this.AlertUI("Please select only one " + ModuleConfig.ModuleSettings.PluralName + " to add a Test Sign-Off to.", MsMessageStatus.Warning);
            return;
        }

        _newTestWizard ??= new NewTestWizardWindow();

        _newTestWizard.ResetNew(Module, ids[0]);
        _newTestWizard.ShowDialog();
    }

    public RelayCommand<object> GridCxtMoveProcessCommand { get; set; }

    private void GridCxtMoveProcess(object menuitem)
    {
        // checkNotLocked is true, so a selection containing locked or deleted items blocks the
        // move.
        if (!SelectedIdsCheck(true, out List<int> ids)) return;
        if (menuitem is not MenuItem { } mi) return;
        // A menu item that has children stands for its first child, so picking a header targets
        // the first entry under it.
        if (mi.Items.Count > 0)
        {
            mi = mi.Items[0];
        }
        // Only process and subprocess entries can move items. Any other filter type returns
        // without a message.
        if (mi.MenuFilterType != "process" && mi.MenuFilterType != "subprocess") return;
        // For a subprocess, the confirm text shows the parent and child joined by a backslash, so
        // 'Build' under 'Phase 1' reads 'Phase 1\Build'.
        if (!ConfirmWindow.ShowConfirm("Confirm Process Move",
                "Move " + ids.Count + " " + ModuleConfig.ModuleSettings.PluralName + " to " +
                "'" + (mi.MenuFilterType == "process" ? mi.Text : mi.Parent.Text + "\\" + mi.Text) + "'?", "Move"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(MoveProcess(mi, ids), IsBusy["Grid"], "Moving Process");
    }

    private async Task MoveProcess(MenuItem mi, List<int> ids)
    {
        // A subprocess move sends the parent's id as the process and its own id as the subprocess.
        // A parent with id 4 and a child with id 17 give MoveToProcess(ids, 4, 17), while a
        // process move sends only 4.
        MoveToProcess moveInfo = mi.MenuFilterType == "process" ? new MoveToProcess(ids, mi.MenuFilterId) : new MoveToProcess(ids, mi.Parent.MenuFilterId, mi.MenuFilterId);
        MsMessage msg = await this.Api.ServiceLocator.Base(Module).Update.MoveToProcessAsync(moveInfo);

        // The reply goes to the messenger instead of AlertUI, so whichever recipient handles
        // MsMessage shows it.
        WeakReferenceMessenger.Default.Send(msg);

        await RunLastGridFilterTask();
    }

    public RelayCommand<object> GridCxtAddBlueprintCommand { get; set; }

    private void GridCxtAddBlueprint(object menuitem)
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;
        if (menuitem is not BlueprintTreeItem tree) return;
        // Only blueprint nodes can receive items; a folder node is refused with an alert before
        // any confirmation is shown.
        if (!tree.IsBlueprint)
        {
            this.AlertWindow("Can not add to a Folder of Blueprints");
            return;
        }
        if (!ConfirmWindow.ShowConfirm("Confirm Add to " + (tree.IsBlueprint ? "Blueprint" : "Folder"), $"Add {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to '{tree.ItemName}' {(tree.IsBlueprint ? "Blueprint" : "Folder")}?", "Add"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(AddRemoveBlueprint(ids, tree.ItemId, tree.IsBlueprint, true), IsBusy["Grid"], "Updating Blueprints");
    }

    public RelayCommand<object> GridCxtRemoveBlueprintCommand { get; set; }

    private void GridCxtRemoveBlueprint(object menuitem)
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;
        if (menuitem is not BlueprintTreeItem tree) return;

        // Removal accepts both node kinds. A folder target gets an extra warning line, because the
        // server call removes the items from every blueprint under that folder.
        string msg = $"Remove {ids.Count} {ModuleConfig.ModuleSettings.PluralName} from '{tree.ItemName}' {(tree.IsBlueprint ? "Blueprint" : "Folder")}?";
        if (!tree.IsBlueprint)
        {
            msg += "\nWarning, targeting a Folder will remove these " + ModuleConfig.ModuleSettings.PluralName + "\nfrom ALL Blueprints under this Folder";
        }

        // The removal uses a warning-style confirm, unlike the plain confirm for adding.
        if (!ConfirmWindow.ShowWarning("Confirm Remove from " + (tree.IsBlueprint ? "Blueprint" : "Folder"), msg, "Remove", "", false))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(AddRemoveBlueprint(ids, tree.ItemId, tree.IsBlueprint, false), IsBusy["Grid"], "Updating Blueprints");
    }

    /// <summary>
    /// Three combinations reach the API: add to a blueprint, remove from a blueprint and remove
    /// from a folder. The ids are copied into an array with [.. ids] for each call. The result is
    /// shown, but the grid is not reloaded here.
    /// </summary>
    private async Task AddRemoveBlueprint(List<int> ids, int id, bool isBlueprint, bool isAddOp)
    {
        MsMessage msg = null;
        if (isBlueprint)
        {
            if (isAddOp)
            {
                msg = await this.Api.ServiceLocator.Base(Module).Blueprints.AddToBlueprintIdAsync([.. ids], id);
            }
            else
            {
                msg = await this.Api.ServiceLocator.Base(Module).Blueprints.RemoveFromBlueprintIdAsync([.. ids], id);
            }
        }
        else
        {
            if (!isAddOp)
            {
                msg = await this.Api.ServiceLocator.Base(Module).Blueprints.RemoveFromFolderIdAsync([.. ids], id);
            }
        }

        this.AlertUI(msg);
    }

    public RelayCommand<object> GridCxtAssignTeamCommand { get; set; }

    private void GridCxtAssignTeam(object menuitem)
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;
        // MenuFilterType names the property to update and MenuFilterStr carries the team member's
        // value. A MenuFilterStr of '<any>' (in any case) is refused with 'No User selected'.
        if (menuitem is not MenuItem { } mi || string.IsNullOrWhiteSpace(mi.MenuFilterType)) return;
        if (mi.MenuFilterStr.Equals("<any>", StringComparison.OrdinalIgnoreCase))
        {
            this.AlertUI("No User selected", MsMessageStatus.Warning);
            return;
        }
        if (!ConfirmWindow.ShowConfirm("Confirm Assign Team Member", $"Assign {mi.Text} to {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", "Assign"))
        {
            return;
        }

        // The field name comes from MenuFilterType here, whereas GridCxtUpdateField takes it from
        // MenuFilterStr. Both build an UpdateSingleProperty from the selected ids, a field name
        // and a value string.
        TaskUtilities.FireAndForgetAsync(UpdateField(new UpdateSingleProperty(ids, mi.MenuFilterType, mi.MenuFilterStr)), IsBusy["Grid"], "Assigning to Team");
    }

    public RelayCommand<object> GridCxtUpdateFieldCommand { get; set; }

    private void GridCxtUpdateField(object menuitem)
    {
        // The menu item is checked before the selection, so a click on a bare header gives no 'No
        // items selected' alert.
        if (menuitem is not MenuItem { } mi || string.IsNullOrWhiteSpace(mi.MenuFilterType)) return;
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        UpdateSingleProperty p = null;
        // MenuFilterType holds the field's data type, compared in lower case, and MenuFilterStr
        // the field name. Values of the typed kinds are asked for in a window, a bool takes its
        // value from the item's Tag, and a list takes the chosen entry's id. Any other type leaves
        // p null, and nothing further happens.
        switch (mi.MenuFilterType.ToLower())
        {
            case "int":
            case "decimal":
            case "long":
            case "multiline":
            case "datetime":
            case "textline":
            case "utcoffset":
            {
                // open window
                _updatePropertyWindow ??= new GetUpdatePropertyWindow();

                // For these data types the menu item's Tag has to hold a DetailsFieldSetting,
                // because the cast fails otherwise. The window uses it to shape the input it asks
                // for.
                _updatePropertyWindow.Load((DetailsFieldSetting)mi.Tag);

                bool? res = _updatePropertyWindow.ShowDialog();

                if (res == true)
                {
                    p = new UpdateSingleProperty(ids, mi.MenuFilterStr, _updatePropertyWindow.GetValue());
                }

                break;
            }

            case "bool":
            {
                // Each bool menu entry carries its value in Tag, so the entry the user picks
                // decides whether true or false is written.
                p = new UpdateSingleProperty(ids, mi.MenuFilterStr, mi.Tag.ToString());
                break;
            }
            case "list":
            {
                // An id of 0 becomes an empty string, so MenuFilterId 0 sends '' while 12 sends
                // '12'.
                p = new UpdateSingleProperty(ids, mi.MenuFilterStr, mi.MenuFilterId != 0 ? mi.MenuFilterId.ToString() : "");
                break;
            }
        }

        // Reached when the input window was cancelled or the data type matched no case; nothing is
        // confirmed or sent.
        if (p == null) return;

        if (!ConfirmWindow.ShowConfirm("Confirm Update Field", $"Update {mi.Text} on {ids.Count} {ModuleConfig.ModuleSettings.PluralName}? ", "Update")) return;

        TaskUtilities.FireAndForgetAsync(UpdateField(p), IsBusy["Grid"], "Updating Values");
    }

    private async Task UpdateField(UpdateSingleProperty p)
    {
        // The property update uses this grid's module service. The reply is shown, and the last
        // filter is then replayed unless auto reload is disabled.
        MsMessage msg = await this.Api.ServiceLocator.Base(Module).Update.UpdatePropertyAsync(p);
        this.AlertUI(msg);

        await RunLastGridFilterTask();
    }

    public RelayCommand<object> GridCxtUpdateCustomFormCommand { get; set; }

    private void GridCxtUpdateCustomForm(object menuitem)
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;
        if (menuitem is not MenuItem { } mi || string.IsNullOrWhiteSpace(mi.MenuFilterType)) return;

        // No update call is made in this method. The window is loaded in update mode with the ids
        // and the form id, and a true result only triggers a grid reload.
        _customFormFilterOrUpdateWindow ??= new CustomFormFilterOrUpdateWindow(Module);

        _customFormFilterOrUpdateWindow.LoadInUpdateMode(ids, mi.MenuFilterId, mi.Text);
        if ((bool)_customFormFilterOrUpdateWindow.ShowDialog())
        {
            TaskUtilities.FireAndForgetAsync(RunLastGridFilterTask(), IsBusy["Grid"], "Reloading Grid");
        }
    }

    public RelayCommand<string> GridCxtLockCommand { get; set; }
    public RelayCommand<string> GridCxtArchiveCommand { get; set; }
    public RelayCommand<string> GridCxtDeleteCommand { get; set; }

    private void GridCxtLockArchiveDeleteItems(string cmd)
    {
        if (string.IsNullOrWhiteSpace(cmd)) return;
        // Parsing ignores case, so 'lock' and 'Lock' both select Lock. A name that matches no
        // LockArchiveDelete member returns without any message.
        if (!Enum.TryParse(cmd, true, out LockArchiveDelete cmdOpt)) return;

        // Locked and deleted items stay allowed here, since Unlock and Undelete need them.
        if (!SelectedIdsCheck(false, out List<int> ids)) return;
        // Delete uses the delete-style dialog with the cascade note added; every other operation
        // uses a plain confirm, such as 'Archive 3 Items?'.
        bool wasConfirmed = cmdOpt == LockArchiveDelete.Delete
            ? ConfirmWindow.ShowDelete("Confirm " + cmdOpt, $"{cmdOpt} {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?." +
                $"\r\n\r\nNote: If this is a shared asset project with cascade delete enabled then this delete also will flag these items for deletion in the child project.", cmdOpt.ToString())
            : ConfirmWindow.ShowConfirm("Confirm " + cmdOpt, $"{cmdOpt} {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", cmdOpt.ToString());

        if (!wasConfirmed)
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(LockArchiveDeleteItems(ids, cmdOpt), IsBusy["Grid"], "Updating Status");
    }

    /// <summary>
    /// Each enum value maps to one API call with a boolean that sets or clears the state. An
    /// unmatched value leaves msg null.
    /// </summary>
    private async Task LockArchiveDeleteItems(List<int> ids, LockArchiveDelete cmd)
    {
        MsMessage msg = null;

        switch (cmd)
        {
            case LockArchiveDelete.Lock:
                msg = await this.Api.ServiceLocator.Base(Module).Update.LockAsync(ids, true);
                break;
            case LockArchiveDelete.Unlock:
                msg = await this.Api.ServiceLocator.Base(Module).Update.LockAsync(ids, false);
                break;
            case LockArchiveDelete.Archive:
                msg = await this.Api.ServiceLocator.Base(Module).Update.ArchiveAsync(ids, true);
                break;
            case LockArchiveDelete.Unarchive:
                msg = await this.Api.ServiceLocator.Base(Module).Update.ArchiveAsync(ids, false);
                break;
            case LockArchiveDelete.Delete:
                msg = await this.Api.ServiceLocator.Base(Module).Update.DeleteAsync(ids, true, true);
                break;
            case LockArchiveDelete.Undelete:
                msg = await this.Api.ServiceLocator.Base(Module).Update.DeleteAsync(ids, false, false);
                break;
        }

        this.AlertUI(msg);

        // The reload shows the items' new state, and is skipped when DisableAutoReload is set.
        await RunLastGridFilterTask();
    }

    public RelayCommand<string> GridCxtAddLinksCommand { get; set; }

    private void GridCxtAddLinks(string targetModuleId)
    {
        // Enum.TryParse accepts a member name or a numeric string, so the menu can pass either
        // form of the target module.
        if (!Enum.TryParse(targetModuleId, out ModuleType toModule)) return;
        if (!SelectedIdsCheck(true, out List<int> fromIds)) return;

        TaskUtilities.FireAndForgetAsync(AddLinksTask(toModule, fromIds), IsBusy["Grid"], "Adding Links");
    }

    /// <summary>
    /// Shows one picker for the target module and, when the picker names a follow-up module, a
    /// second picker for it. After a single confirmation it creates every link in one API call.
    /// Cancelling a picker or the confirmation ends the method, and an empty id list is refused
    /// first.
    /// </summary>
    public async Task AddLinksTask(ModuleType linkToModule, List<int> ids)
    {
        if (!ids.Any())
        {
            this.AlertUI("No targets selected to Link to.", MsMessageStatus.Warning);
            return;
        }

        string followUpQuestion = "";

        // A new picker is built on each call, unlike the cached windows, so the selection from an
        // earlier link run never carries over.
        _addLinkTargetPicker = new ModuleItemPickerWindow(linkToModule,
            $"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName} " +
            $"to {ProjectConfig.Core[(int)linkToModule].ModuleSettings.PluralName}", followUpQuestion, "Create Links", "", false, true);


        // The picker's data loads in the background, and this call returns before ShowDialog
        // blocks, so the rows arrive while the modal window is already open.
        TaskUtilities.FireAndForgetAsync(_addLinkTargetPicker.GetGridDataTask(""), IsBusy["Grid"], "Reloading Grid");
        // The picker is given both module types. Its FollowUpLinkModule, read after it closes,
        // decides whether a second pick follows.
        _addLinkTargetPicker.SetupLinkSplitButton(ProjectConfig, Module, linkToModule);
        _addLinkTargetPicker.ShowDialog();

        if (_addLinkTargetPicker.DialogResult != true)
        {
            this.AlertUI("No targets selected to Link to.", MsMessageStatus.Warning);
            return;
        }

        List<int> toIds = _addLinkTargetPicker.SelectedItems.Select(x => x.Id).ToList();
        List<int> toIdsFollowUp = [];

        ModuleType followupModule = _addLinkTargetPicker.FollowUpLinkModule;
        bool hasFollowUp = false;

        // ModuleType.Invalid means no follow-up was chosen, and only the first pick's ids are
        // linked.
        if (followupModule != ModuleType.Invalid)
        {
            followUpQuestion = "link msg here...";

            // The second picker replaces the field, so _addLinkTargetPicker afterwards refers to
            // the follow-up window.
            _addLinkTargetPicker = new ModuleItemPickerWindow(followupModule,
                $"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName} " +
                $"and {toIds.Count} {ProjectConfig.Core[(int)linkToModule].ModuleSettings.PluralName} " +
                $"to {ProjectConfig.Core[(int)followupModule].ModuleSettings.PluralName}", followUpQuestion, "Create Links", "", false, true);


            TaskUtilities.FireAndForgetAsync(_addLinkTargetPicker.GetGridDataTask(""), IsBusy["Grid"], "Reloading Grid");
            _addLinkTargetPicker.ShowDialog();

            if (_addLinkTargetPicker.DialogResult != true)
            {
                this.AlertUI("No targets selected to Link to.", MsMessageStatus.Warning);
                return;
            }

            toIdsFollowUp = _addLinkTargetPicker.SelectedItems.Select(x => x.Id).ToList();
            hasFollowUp = true;
        }

        string confirmMsg;
        // With a follow-up, the text reads like 'Link 2 Items to 3 Devices and 1 Mailboxes', using
        // each module's plural name from config.
        if (hasFollowUp)
        {
            confirmMsg = $"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName} " +
                         $"to {toIds.Count} {ProjectConfig.Core[(int)linkToModule].ModuleSettings.PluralName} " +
                         $"and {toIdsFollowUp.Count} {ProjectConfig.Core[(int)followupModule].ModuleSettings.PluralName}";
        }
        else
        {
            confirmMsg = $"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName} " +
                         $"to {toIds.Count} {ProjectConfig.Core[(int)linkToModule].ModuleSettings.PluralName}?";
        }


        if (!ConfirmWindow.ShowConfirm($"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName}", confirmMsg, "Create Links"))
        {
            return;
        }

        // The busy flag is set and cleared here directly, and the finally block clears it even
        // when the API call throws.
        IsBusy["Grid"].IsBusy = true;
        try
        {
            MsMessage msg;
            if (hasFollowUp)
            {
                // The five-argument overload links the selected ids to both target sets in a
                // single request.
                msg = await this.Api.ServiceLocator.Links(this.Module).AddLinksAsync(ids, (int)linkToModule, toIds, (int)followupModule, toIdsFollowUp);
            }
            else
            {
                msg = await this.Api.ServiceLocator.Links(this.Module).AddLinksAsync(ids, (int)linkToModule, toIds);
            }

            this.AlertUI(msg);
        }
        finally
        {
            IsBusy["Grid"].IsBusy = false;
        }
    }

    /// <summary>
    /// Attaches the selected defects to one parent item of parentModule, chosen in a picker. The
    /// service used belongs to the parent module, not to this grid's module.
    /// </summary>
    public async Task AddDefectToParentTask(ModuleType parentModule)
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        string followUpQuestion = "";

        ModuleItemPickerWindow parentPicker = new ModuleItemPickerWindow(parentModule,
            $"Add {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to Parent {ProjectConfig.Core[(int)parentModule].ModuleSettings.SingularName}", followUpQuestion, "Add to Parent", "", false, false);


        TaskUtilities.FireAndForgetAsync(parentPicker.GetGridDataTask(""), IsBusy["Grid"], "Reloading Grid");
        parentPicker.ShowDialog();

        if (parentPicker.DialogResult != true)
        {
            this.AlertUI("No parent item selected.", MsMessageStatus.Warning);
            return;
        }

        // SelectedItem, not SelectedItems, is read here, so exactly one parent is used.
        IModuleBase parentItem = parentPicker.SelectedItem;

        string title = parentItem.Title;
        // Items that can name themselves supply a project-aware title for the confirmation; other
        // items fall back to Title.
        if (parentItem is IHasItemName hasItemName)
        {
            title = hasItemName.GetTitle(ProjectConfig.Project);
        }


        string confirmMsg = $"Add {ids.Count} {ModuleConfig.ModuleSettings.PluralName} " +
                     $"to {title}?";


        if (!ConfirmWindow.ShowConfirm($"Add {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to {ProjectConfig.Core[(int)parentModule].ModuleSettings.SingularName}", confirmMsg, "Add Parent"))
        {
            return;
        }

        IsBusy["Grid"].IsBusy = true;
        try
        {
            // The selected defect ids go in the second argument and the parent's id as the only
            // instance. AddExistingDefectTask uses the same order, defect ids first and then
            // instance ids.
            await this.Api.ServiceLocator.Base(parentModule).Defects.AddExistingDefectAsync(new DefectsToInstancesDto((int)parentModule, ids, [parentItem.Id]));
            this.AlertUI("Defect(s) Added to " + ProjectConfig.Core[(int)parentModule].ModuleSettings.SingularName + " " + parentItem.Title);
        }
        finally
        {
            IsBusy["Grid"].IsBusy = false;
        }
    }

    public RelayCommand<string> GridCxtRemoveLinksCommand { get; set; }

    private void GridCxtRemoveLinks(string targetModuleId)
    {
        if (!Enum.TryParse(targetModuleId, out ModuleType toModule)) return;
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        TaskUtilities.FireAndForgetAsync(RemoveLinksTask(toModule, ids), IsBusy["Grid"], "Removing Links");
    }

    public async Task RemoveLinksTask(ModuleType removeFromModule, List<int> ids)
    {
        if (!ids.Any())
        {
            this.AlertUI("No " + ModuleConfig.ModuleSettings.PluralName + " selected", MsMessageStatus.Warning);
            return;
        }

        // The removal window is reused, so its confirmation text box is emptied before each
        // showing.
        _removeLinksWindow ??= new RemoveLinksWindow();

        _removeLinksWindow.ConfirmRemoveTxtbx.Text = "";

        // ShowDialog returns a bool?, which is cast to bool here to read the outcome.
        if (!(bool)_removeLinksWindow.ShowDialog())
        {
            return;
        }

        IsBusy["Grid"].IsBusy = true;
        try
        {
            MsMessage msg;
            // RejectLink picks the reject call over the delete call, and WholeLink is passed
            // through unchanged to whichever one runs.
            if (_removeLinksWindow.RejectLink)
            {
                msg = await this.Api.ServiceLocator.Links(this.Module).RejectFromIdsToAllModuleTypeAsync(ids, (int)removeFromModule, _removeLinksWindow.WholeLink);
            }
            else
            {
                msg = await this.Api.ServiceLocator.Links(this.Module).DeleteFromIdsToAllModuleTypeAsync(ids, (int)removeFromModule, _removeLinksWindow.WholeLink);
            }

            this.AlertUI(msg);
            // The reload runs inside the try, so the busy flag stays set until the refreshed rows
            // are in.
            await RunLastGridFilterTask();
        }
        finally
        {
            IsBusy["Grid"].IsBusy = false;
        }
    }

    //
    // Cross Project
    //
    public RelayCommand<object> GridCxtCrossProjectShareToCommand { get; set; }

    private void GridCxtCrossProjectShareTo(object shareProj)
    {
        if (shareProj is not KeyValuePair<int, string> cp) return;                  // the selected child project
        if (!SelectedIdsCheck(true, out List<int> ids)) return;                     // 1 or more selections
        if (!ConfirmWindow.ShowConfirm("Confirm Cross Project Share", $"Share {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to {cp.Value}?" , "Share")) return;

        // The busy text uses the module's plural name, such as 'Sharing Devices'.
        TaskUtilities.FireAndForgetAsync(CrossProjectShareToTask(cp.Key, ids), IsBusy["Grid"], "Sharing " + ModuleConfig.ModuleSettings.PluralName);
    }

    private async Task CrossProjectShareToTask(int targetProjectId, List<int> ids)
    {
        // The key of the chosen pair is the target project's id, and its value is only used for
        // display in the confirmation.
        MsMessage msg = await this.Api.ServiceLocator.Base(Module).Update.CrossProjectAddAsync(targetProjectId, ids);
        // As with process moves, the reply goes to the messenger, and the grid is not reloaded.
        WeakReferenceMessenger.Default.Send(msg);
    }

    public RelayCommand<object> GridCxtCrossProjectRemoveFromCommand { get; set; }

    private void GridCxtCrossProjectRemoveFrom(object shareProj)
    {
        if (shareProj is not KeyValuePair<int, string> cp) return;                  // the selected child project
        if (!SelectedIdsCheck(true, out List<int> ids)) return;                     // 1 or more selections
        if (!ConfirmWindow.ShowConfirm("Confirm Remove from Cross Project", $"Remove {ids.Count} {ModuleConfig.ModuleSettings.PluralName} from {cp.Value}?", "Remove")) return;

        TaskUtilities.FireAndForgetAsync(GridCxtCrossProjectRemoveFromTask(cp.Key, ids), IsBusy["Grid"], "Removing " + ModuleConfig.ModuleSettings.PluralName);
    }

    private async Task GridCxtCrossProjectRemoveFromTask(int targetProjectId, List<int> ids)
    {
        MsMessage msg = await this.Api.ServiceLocator.Base(Module).Update.CrossProjectRemoveAsync(targetProjectId, ids);
        WeakReferenceMessenger.Default.Send(msg);
    }

    public RelayCommand GridCxtAddNewDefectCommand { get; set; }

    private void GridCxtAddNewDefect()
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;
        // Reset runs before the IsEnabled check, so a disabled window returns without showing
        // anything or giving a message.
        _newDefectWindow ??= new NewItemWindow(ProjectConfig, ModuleType.Defects);
        _newDefectWindow.Reset();
        if (!_newDefectWindow.IsEnabled) return;
        if (_newDefectWindow.ShowDialog() != true) return;

        // Seeding the DTO with InstanceIds attaches the new defect to every selected item; the
        // window then fills in the entered fields.
        NewDefect newDefect = _newDefectWindow.GetItemItemDto<NewDefect>((new NewDefect { InstanceIds = ids }));
        TaskUtilities.FireAndForgetAsync(NewDefectTask(newDefect, _newDefectWindow.OpenDetailsInNewWindow), IsBusy["Grid"], "Creating Defect(s)");
    }

    private async Task NewDefectTask(NewDefect newDefect, bool openDetailsInNewWindow)
    {
        // The defect is created through this grid's module service. The returned details supply
        // the id used to open a window.
        DefectDetails defect = await this.Api.ServiceLocator.Base(Module).Defects.AddAsync(newDefect);
        if (openDetailsInNewWindow)
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(ModuleType.Defects, defect.Id));
        }

        this.AlertUI("Defect(s) Created");
        // This reload calls ReloadMainGridInternalTask directly, so unlike RunLastGridFilterTask
        // it ignores DisableAutoReload.
        await ReloadMainGridInternalTask(LastGridFilter);
    }

    public RelayCommand GridCxtAddExistingDefectsCommand { get; set; }

    private void GridCxtAddExistingDefects()
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        TaskUtilities.FireAndForgetAsync(AddExistingDefectTask(ids), IsBusy["Grid"], "Adding Defects(s)");
    }

    private async Task AddExistingDefectTask(List<int> instanceIds)
    {
        _defectSelectorWindow ??= new ItemSelectorWindow();

        // Every defect is fetched for the selector, and the list is shown with 'Title' as its
        // display member.
        List<DefectsList> defects = await this.Api.Defects.Filters.AllAsync();
        _defectSelectorWindow.SetupDialog("Select Defect(s)", "Add existing Defect(s)", defects, "Title", true, "Add Defect(s)", true);

        if (_defectSelectorWindow.ShowDialog() != true) return;

        // Picking defect 8 twice gives [8]. Distinct keeps the server from being asked to add the
        // same pair twice.
        List<int> defectIds = _defectSelectorWindow.SelectedItems<DefectsList>().Select(x => x.DefectId).Distinct().ToList(); // a user can add the same defect more than once..
        await this.Api.ServiceLocator.Base(Module).Defects.AddExistingDefectAsync(new DefectsToInstancesDto((int)Module, defectIds, instanceIds));

        this.AlertUI("Defect(s) Added");
        await ReloadMainGridInternalTask(LastGridFilter);
    }

    public RelayCommand GridCxtRemoveMultipleDefectsCommand { get; set; }

    private void GridCxtRemoveMultipleDefects()
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        Dictionary<string, DefectsToInstancesDto> parents = [];

        // Rows are grouped by parent module and defect id. Defect 7 linked to items 3 and 5 of
        // module 1 gives the key '1-7' with InstanceIds [3, 5], so each defect needs one request
        // per parent module.
        foreach (IModuleLockArchiveDelete m in SelectedItems)
        {
            // Only defect rows with a positive InstanceId and a known InstanceModuleId count; the
            // rows of other types in SelectedItems are skipped.
            if (m is DefectsList { InstanceId: not null, InstanceModuleId: not null, InstanceId: > 0 } defect)
            {
                string key = (defect.InstanceModuleId + "-" + defect.Id).ToString();

                if (!parents.ContainsKey(key))
                {
                    parents.Add(key, new DefectsToInstancesDto(defect.InstanceModuleId.Value, defect.Id));
                }

                parents[key].InstanceIds.Add(defect.InstanceId.Value);
            }
        }

        // No parent rows means the grid is not showing parent columns. The alert names the ribbon
        // option that adds them.
        if (parents.Count == 0)
        {
            this.AlertWindow($"No {ModuleConfig.ModuleSettings.PluralName} with Parent items selected. \r\nPlease ensure the '{ModuleConfig.ModuleSettings.SingularName} Parent' option is selected in the ribbon.");

            return;
        }

        List<DefectsToInstancesDto> defs = [.. parents.Values];

        TaskUtilities.FireAndForgetAsync(GridCxtRemoveMultipleDefectsTask(defs), IsBusy["Grid"], "Removing Defects(s)");
    }

    private async Task GridCxtRemoveMultipleDefectsTask(List<DefectsToInstancesDto> defects)
    {
        // The removals are awaited one after another, so a failure stops the later groups, and the
        // alert and reload are skipped.
        foreach (DefectsToInstancesDto defect in defects)
        {
            await this.Api.Defects.Crud.RemoveMultipleDefectsAsync(defect);
        }

        this.AlertUI("Defect(s) Removed");
        await ReloadMainGridInternalTask(LastGridFilter);
    }

    public RelayCommand GridCxtAddNewTaskCommand { get; set; }

    private void GridCxtAddNewTask()
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        // Built for the Tasks module and reused. As with defects, a disabled window returns
        // without a message.
        _newTaskWindow ??= new NewItemWindow(ProjectConfig, ModuleType.Tasks);
        _newTaskWindow.Reset();
        if (!_newTaskWindow.IsEnabled) return;
        if (_newTaskWindow.ShowDialog() != true) return;

        // The task DTO starts empty; the link to the selected items is added later in NewTaskTask.
        NewTask newTask = _newTaskWindow.GetItemItemDto<NewTask>(new NewTask());
        TaskUtilities.FireAndForgetAsync(NewTaskTask(newTask, ids, _newTaskWindow.OpenDetailsInNewWindow), IsBusy["Grid"], "Creating Task(s)");
    }

    private async Task NewTaskTask(NewTask newTask, List<int> instanceIds, bool openDetailsInNewWindow)
    {
        // Sets the module and ids that the new task is linked to, so one task is created for the
        // whole selection.
        newTask.LinkedModuleId = (int)Module;
        newTask.LinkedInstanceIds = instanceIds;

        TaskDetails task = await this.Api.Tasks.Crud.CreateAsync(newTask);
        if (openDetailsInNewWindow)
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(ModuleType.Tasks, task.Id));
        }

        this.AlertUI("Task(s) Created");
        await ReloadMainGridInternalTask(LastGridFilter);
    }

    public RelayCommand GridCxtAddExistingTasksCommand { get; set; }

    private void GridCxtAddExistingTasks()
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        TaskUtilities.FireAndForgetAsync(AddExistingTaskTask(ids), IsBusy["Grid"], "Adding Task(s)");
    }

    private async Task AddExistingTaskTask(List<int> instanceIds)
    {
        _taskSelectorWindow ??= new ItemSelectorWindow();

        List<TasksList> tasks = await this.Api.Tasks.Filters.AllAsync();
        _taskSelectorWindow.SetupDialog("Select Task", "Add existing Task", tasks, "Title", true, "Add Task", true);

        if (_taskSelectorWindow.ShowDialog() != true) return;

        // A task picked twice is reduced to one id, in the same way as the defect selector.
        List<int> taskIds = _taskSelectorWindow.SelectedItems<TasksList>().Select(x => x.TaskId).Distinct().ToList(); // a user can add the same task more than once..
        await this.Api.ServiceLocator.Base(Module).Tasks.AddExistingTaskAsync(new AddExistingTasks(taskIds, instanceIds));

        this.AlertUI("Task(s) Added");
        await ReloadMainGridInternalTask(LastGridFilter);
    }

    public ICommand GridCtxDefectAddToParentCommand { get; private set; }

    /// <summary>
    /// The void return lets this method serve as a RelayCommand&lt;int&gt; action. The id received
    /// is a module id, which is cast back to ModuleType.
    /// </summary>
    private async void AddToParent(int moduleId)
    {
        await AddDefectToParentTask((ModuleType)moduleId);
    }

    public RelayCommand GridCxtAddToDeploymentUnitCommand { get; set; }

    private void GridCxtAddToDeploymentUnit()
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        // SetupDialog runs only when the window is first created; Reset with the current ids runs
        // on every use.
        if (_deployUnitSelectorWindow == null)
        {
            _deployUnitSelectorWindow = new DeployUnitSelectorWindow();
            _deployUnitSelectorWindow.SetupDialog(Module);
        }

        _deployUnitSelectorWindow.Reset(ids);
        _deployUnitSelectorWindow.ShowDialog();

        // The window does the assignment itself, and a true result only triggers the reload.
        if (_deployUnitSelectorWindow.DialogResult == true)
        {
            RunLastGridFilter();
        }
    }

    public RelayCommand GridCxtRemoveFromDeploymentUnitCommand { get; set; }

    private void GridCxtRemoveFromDeploymentUnit()
    {
        if (!SelectedIdsCheck(true, out List<int> ids)) return;

        // The confirm text warns that removing items from a deployment unit also clears their
        // migration slot.
        if (!ConfirmWindow.ShowDelete("Confirm Remove", $"Remove {ids.Count} {ModuleConfig.ModuleSettings.PluralName} from their {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName}?. Note, this will clear the Migration Slot if present.", "Remove"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(RemoveFromDeploymentUnitTask(ids, (int)Module), IsBusy["Grid"], "Removing to Deployment Unit");
    }

    private async Task RemoveFromDeploymentUnitTask(List<int> ids, int targetModuleId)
    {
        MsMessage msg = await this.Api.DeploymentUnits.RemoveItemsAsync(ids, targetModuleId);
        this.AlertUI(msg);

        await RunLastGridFilterTask();
    }

    public RelayCommand GridCxtUpdateDeploymentUnitSlotCommand { get; set; }

    private void GridCxtUpdateDeploymentUnitSlot()
    {
        // Every selected row is cast to IDeployUnitSlotInfo, so this command suits only grids
        // whose rows implement it; otherwise the cast throws.
        List<IDeployUnitSlotInfo> selectedItems = SelectedItems
            .Cast<IDeployUnitSlotInfo>()
            .ToList();

        List<IDeployUnitSlotInfo> selectedWithDeployUnitItems = selectedItems.Where(x => x.DeployUnitId != null).ToList();

        if (!selectedWithDeployUnitItems.Any())
        {
            this.AlertUI($"Only {ModuleConfig.ModuleSettings.PluralName} with a valid {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName} can have their slot updated.", MsMessageStatus.Error);
            return;
        }

        // A mixed selection goes ahead after a warning, and only the rows with a deployment unit
        // are updated.
        if (selectedItems.Count > selectedWithDeployUnitItems.Count)
        {
            this.AlertUI($"Warning: Some {ModuleConfig.ModuleSettings.PluralName} were excluded, only {ModuleConfig.ModuleSettings.PluralName} with a valid {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName} can have their slot updated.", MsMessageStatus.Warning);
        }

        _duUpdateSlotWindow ??= new DeploymentUnitUpdateSlotWindow();
        // The form is loaded again with this module's config on each use of the cached window.
        _duUpdateSlotWindow.LoadForm(ModuleConfig);

        bool? showDialog = _duUpdateSlotWindow.ShowDialog();
        if (showDialog != true)
        {
            return;
        }

        // Updates are grouped by deployment unit. Items 10 and 11 in unit 3 plus item 12 in unit 4
        // give {3: [10, 11], 4: [12]}.
        Dictionary<int, List<DeploymentUnitSlotUpdate>> slotUpdates = [];

        foreach (IDeployUnitSlotInfo item in selectedWithDeployUnitItems)
        {
            if (!slotUpdates.ContainsKey(item.DeployUnitId.Value))
            {
                slotUpdates.Add(item.DeployUnitId.Value, []);
            }

            // The window builds one update per item id from the values entered. The row is cast to
            // IId to read that id.
            DeploymentUnitSlotUpdate update = _duUpdateSlotWindow.GetUpdate(((IId)item).Id);
            slotUpdates[item.DeployUnitId.Value].Add(update);
        }

        TaskUtilities.FireAndForgetAsync(UpdateMigrationSlotTask(slotUpdates), IsBusy["Grid"], "Updating Migration Slot");
    }

    private async Task UpdateMigrationSlotTask(Dictionary<int, List<DeploymentUnitSlotUpdate>> slotUpdates)
    {
        // One API call is made per deployment unit, awaited in turn. The grid is then reloaded.
        foreach (int key in slotUpdates.Keys)
        {
            MsMessage msg = await this.Api.DeploymentUnits.UpdateManyMigrationSlotsAsync(key, slotUpdates[key]);
        }

        await RunLastGridFilterTask();
    }

    public RelayCommand GridCxtShareItemCommand { get; set; }

    private void GridCxtShareItem()
    {
        if (!SelectedIdsCheck(false, out List<int> ids)) return;

        _shareToWindow ??= new ShareToWindow(ProjectConfig);

        _shareToWindow.Reset();
        if (_shareToWindow.ShowDialog() != true) return;

        ShareToWindow.ShareToWindowData data = _shareToWindow.GetWindowData();

        // This uses the safe fire-and-forget variant without the grid busy indicator, so the grid
        // stays usable while emails are sent.
        TaskUtilities.FireAndForgetSafeAsync(GridCxtShareItemTask(data.UserNames, data.MessageToUser, ids));
    }

    private async Task GridCxtShareItemTask(List<string> userNames, string messageToUsers , List<int> ids)
    {
        MsMessage msg = await this.Api.Emails.ShareItemsViaEmailAsync(this.Module, userNames, messageToUsers, ids);

        this.AlertUI(msg);
    }

    // run script or ESM plan, or send email
    public RelayCommand<object> GridCxtUIButtonCommand { get; set; }

    private void GridCxtUIButton(object msButtonObj)
    {
        if (msButtonObj is not MsButton { } msButton) return;
        // A button carries at most one of script, ESM plan or email. Any other mix is reported as
        // an error and nothing runs.
        if (msButton.HasMultipleActions()) // should never happen, but just in case
        {
            this.AlertUI(new MsMessage("Error: Multiple actions have been attached to this button.", "Buttons can only target one action (Script, ESM Plan, Email). please fix.", MsMessageStatus.Error));
            return;
        }

        if (!SelectedIdsCheck(false, out List<int> ids)) return;

        // A LimitNumItems of 0 or less means no limit. With a limit of 5, a selection of 7 is
        // refused.
        if (msButton.LimitNumItems > 0 && ids.Count > msButton.LimitNumItems)
        {
            this.AlertUI(new MsMessage($"Error: Too many items selected, this button is limited to {msButton.LimitNumItems} items.", MsMessageStatus.Error));
            return;
        }

        // The email path returns early. The schedule, spread, parsing and look-back values are
        // read from the dialog after it closes and sent in EmailOptions.
        if (msButton.SendEmailId != null)
        {
            _scheduleSendEmailWindow ??= new ScheduleSendEmailWindow();
            _scheduleSendEmailWindow.Reset(msButton.ButtonLabel);
            bool? res = _scheduleSendEmailWindow.ShowDialog();
            if (res != true) return;

            DateTime? scheduleDt = _scheduleSendEmailWindow.GetScheduleEmailDateTime();
            int spreadHours = _scheduleSendEmailWindow.GetSpreadEmailsHours();
            bool jitParsing = _scheduleSendEmailWindow.IsJitParsing();
            int duplicationLookBack = _scheduleSendEmailWindow.GetDuplicationLookBack();

            TaskUtilities.FireAndForgetAsync(SendEmailButton(msButton.ButtonId, scheduleDt, spreadHours, ids, jitParsing, duplicationLookBack), IsBusy["Grid"], "Queuing Emails");
            return;
        }

        // get user input if required
        string userInput = "";
        // Input is asked for only when a script runs and its UserInputTypeId is positive. The
        // value collected is passed to the script as userInput.
        if (msButton.RunScriptId != null && msButton.UserInputTypeId != null && msButton.UserInputTypeId > 0)
        {
            // feed the script a target instance id if needed...
            bool wasInputed = false;

            // Type 11 is served by the module item picker. The chosen ids are joined with '|', so
            // picks 4, 9 and 12 give '4|9|12', and an empty pick counts as no input.
            if (msButton.UserInputTypeId == 11)
            {
                _userInputModuleItemsPicker ??= new ModuleItemPickerWindow();

                _userInputModuleItemsPicker.LoadFromUIButton(msButton);
                _userInputModuleItemsPicker.ReloadGridData("");
                bool? res = _userInputModuleItemsPicker.ShowDialog();

                if (res == true)
                {
                    List<int> targetIds = _userInputModuleItemsPicker.SelectedItems.Select(x => x.Id).ToList();
                    userInput = string.Join("|", targetIds);
                    if (!string.IsNullOrWhiteSpace(userInput))
                    {
                        wasInputed = true;
                    }
                }
            }
            else
            {
                // Every other positive input type goes through GetInputWindow, which reports
                // whether a value was entered.
                wasInputed = GetInputWindow.TryGetUserButtonInput(msButton, out userInput);
            }


            // Missing input stops the run with an Info message that names both the input and the
            // button.
            if (!wasInputed)
            {
                this.AlertUI(new MsMessage($"No '{msButton.UserInputLabel}' selected, '{msButton.ButtonLabel}' was not run.", MsMessageStatus.Info));
                return;
            }
        }

        // A button that targets neither a script nor an ESM plan, and has no email, does nothing
        // past this point.
        if (msButton.RunScriptId != null || msButton.RunEsmPlanId != null)
        {
            if (msButton.AreYouSure && !ConfirmWindow.ShowConfirm("Confirm: " + msButton.ButtonLabel, "Run: " + msButton.ButtonLabel + " ?\r\n" + msButton.ButtonToolTip, "Continue"))
            {
                return;
            }

            string busyMsg = "Running: " + msButton.ButtonLabel;

            TaskUtilities.FireAndForgetAsync(ExecuteButton(msButton.ButtonId, userInput, msButton.WaitForComplete, ids), IsBusy["Grid"], busyMsg);
        }
    }

    /// <summary>
    /// Each message the server returns is shown separately. The grid is reloaded only when the
    /// button waited for completion, because otherwise the results may not be ready.
    /// </summary>
    private async Task ExecuteButton(int buttonId, string userInput, bool wait, List<int> ids)
    {
        List<MsMessage> msgs = await this.Api.ServiceLocator.Base(Module).Actions.ExecuteButtonAsync(buttonId, userInput, wait, ids);
        foreach (MsMessage m in msgs)
        {
            this.AlertUI(m);
        }

        // do we want to refresh the grid? this is based on the msButton setting
        if (wait)
        {
            await RunLastGridFilterTask();
        }
    }

    /// <summary>
    /// Scheduling and spreading are passed through EmailOptions, and the single reply is shown.
    /// </summary>
    private async Task SendEmailButton(int buttonId, DateTime? scheduleSendAt, int spreadOverHours, List<int> ids, bool jitParsing, int duplicationLookBack)
    {
        MsMessage msg = await this.Api.Emails.SendByButtonIdAsync(Module, ids, buttonId, new EmailOptions(scheduleSendAt, spreadOverHours, jitParsing, duplicationLookBack));
        this.AlertUI(msg);
    }

    // check selected items
    private bool SelectedIdsCheck(bool checkNotLocked, out List<int> ids)
    {
        // ids is assigned before any return, so a caller always gets a list, even when the check
        // fails.
        ids = GetSelectedIds();
        if (ids.Count == 0)
        {
            this.AlertWindow("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return false;
        }

        // Filtering for locked or deleted items rejects a selection that contains either kind; the
        // alert names only locked ones.
        if (checkNotLocked && GetSelectedIdsFiltered(false, true, true).Any())
        {
            this.AlertWindow("Locked " + ModuleConfig.ModuleSettings.PluralName + " in selection");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Created on first use and shared by the id search and the name search cases.
    /// </summary>
    private SearchGridByWindow SearchGridByPopup { get; set; }

    public void WireSegmentsCommands()
    {
        // Each grid instance receives every PrimaryGridFilter. ReloadMainGridInternalTask drops
        // filters meant for other modules. The handlers use the recipient r instead of this, so
        // the weak messenger does not keep the grid alive.
        WeakReferenceMessenger.Default.Register<GridObservableObject<TGridView, TDetailsViewModel>, PrimaryGridFilter>(this, (r, m) =>
        {
            r.ReloadMainGrid(m);
        });

        WeakReferenceMessenger.Default.Register<GridObservableObject<TGridView, TDetailsViewModel>, PrimaryGridNavSetup>(this, (r, m) =>
        {
            r.GridNavSetup(m);
        });

        // advanced blueprint filter submitted to this module
        WeakReferenceMessenger.Default.Register<GridObservableObject<TGridView, TDetailsViewModel>, BlueprintAdvFilter>(this, (r, m) =>
        {
            r.RunBlueprintAdvFilter(m);
        });

        // These commands are wired here, next to the messenger handlers, because they feed the
        // same ReloadMainGrid path.
        RunGridFilterByNameCommand = new RelayCommand<string>(RunGridFilterByName);
        RunGridFilterByMenuCommand = new RelayCommand<object>(RunGridFilterByMenu);
        RunLastGridFilterCommand = new RelayCommand(RunLastGridFilterCmd);

        // A DispatcherTimer ticks on the UI thread, so the handler can set the bound status text
        // directly every 30 seconds.
        _gridStatusUpdateTimer = new DispatcherTimer();
        _gridStatusUpdateTimer.Interval = TimeSpan.FromSeconds(30);
        _gridStatusUpdateTimer.Tick += OnGridStatusUpdateTimerTick;
        _gridStatusUpdateTimer.Start();
    }

    /// <summary>
    /// ReloadMainGridInternalTask sets this before it queries. The search cases put their results
    /// on it, so replaying it reruns a search without asking again.
    /// </summary>
    protected PrimaryGridFilter LastGridFilter { get; set; }

    public bool StartAutoReloadGrid
    {
        get => _startAutoReloadGrid;
        set
        {
            // The field is flipped to the opposite value first, so SetProperty always sees a
            // change and raises PropertyChanged, even when the same value is assigned twice in a
            // row.
            _startAutoReloadGrid = !value;
            SetProperty(ref _startAutoReloadGrid, value);
        }
    }

    protected void GridNavSetup(PrimaryGridNavSetup navSetup)
    {
        // Every grid gets the message, and only the navigated module's grid takes it.
        if (navSetup.ModuleType != Module) return;

        // only run if changed values
        if (_myItemsOnly != navSetup.MyItemsOnly)
        {
            // A change of MyItemsOnly forces a reload. A repeated setup message with the same
            // value after a reload is ignored. Going from false to true, or back, reloads each
            // time.
            _runOnceGridSetupReload = false;
        }

        if (_runOnceGridSetupReload) return;
        _myItemsOnly = navSetup.MyItemsOnly;

        // MyItemsOnly is stored before the reload because GetFilterTitle and GridViewExtensions
        // read _myItemsOnly while it runs.
        ReloadMainGrid(new PrimaryGridFilter(navSetup.ModuleType, false));

        _runOnceGridSetupReload = true;
    }

    public RelayCommand RunLastGridFilterCommand { get; private set; }

    private void RunLastGridFilterCmd()
    {
        // The explicit refresh command does not check DisableAutoReload, so a user can always
        // reload by hand.
        ReloadMainGrid(LastGridFilter);
    }

    private void RunLastGridFilter()
    {
        if (DisableAutoReload) return;
        ReloadMainGrid(LastGridFilter);
    }

    public async Task RunLastGridFilterTask()
    {
        if (DisableAutoReload) return;
        await ReloadMainGridInternalTask(LastGridFilter);
    }

    public RelayCommand<string> RunGridFilterByNameCommand { get; private set; }

    private void RunGridFilterByName(string filter)
    {
        // 'Refresh' in any case replays LastGridFilter. Any other name builds a new filter for
        // this module with id 0, such as 'all' or 'my'.
        ReloadMainGrid(!filter.Equals("Refresh", StringComparison.InvariantCultureIgnoreCase) ? new PrimaryGridFilter(Module, filter, 0) : LastGridFilter);
    }

    public RelayCommand<object> RunGridFilterByMenuCommand { get; private set; }

    private void RunGridFilterByMenu(object filter)
    {
        // a menu preset item
        if (filter is MenuItem { } mi)
        {
            // An advanced custom-form filter first asks for its criteria, and only a confirmed
            // dialog reloads the grid with the window's filter object.
            if (mi.MenuFilterType == "CustomFormAdvFilter")
            {
                _customFormFilterOrUpdateWindow ??= new CustomFormFilterOrUpdateWindow(Module);

                _customFormFilterOrUpdateWindow.LoadInFilterMode(mi.MenuFilterId, mi.MenuFilterSubId, mi.FilterLabel);
                _customFormFilterOrUpdateWindow.ShowDialog();
                if (_customFormFilterOrUpdateWindow.DialogResult == true)
                {
                    ReloadMainGrid(new PrimaryGridFilter(Module, mi) { ParentFilterType = mi.ParentFilterType, FilterLabel = mi.FilterLabel , CustomFormAdvFilter = _customFormFilterOrUpdateWindow.AdvFilterObj });
                }

                return;
            }

            // A menu preset copies its parent type and label into the filter; GetFilterTitle uses
            // both when building the title.
            ReloadMainGrid(new PrimaryGridFilter(Module, mi) { ParentFilterType = mi.ParentFilterType, FilterLabel = mi.FilterLabel });
        }

        // a sidepanel item e.g. dependency or process
        if (filter is SidePanelListItem { } item)
        {
            // A side-panel item without a FilterType is ignored.
            if (string.IsNullOrWhiteSpace(item.FilterType)) return;
            ReloadMainGrid(new PrimaryGridFilter(Module, item) { ParentFilterType = item.FilterType, FilterLabel = item.StatusLabel });
        }

        if (filter is BlueprintTreeItem bp)
        {
            // The filter name is 'blueprint' or 'folder', with the item's id, and the label reads
            // like 'BP Folder - ' followed by the mini path.
            ReloadMainGrid(new PrimaryGridFilter(Module, bp.IsBlueprint ? "blueprint" : "folder", bp.ItemId) { FilterLabel = (bp.IsBlueprint ? "Blueprint" : "BP Folder") + " - " + bp.MiniPath });
        }
    }

    // advanced blueprint filter submitted to this module
    private void RunBlueprintAdvFilter(BlueprintAdvFilter filter)
    {
        // Every grid is registered for BlueprintAdvFilter, so only the grid whose module id
        // matches acts on it.
        if (filter.ModuleId != (int)Module) return;
        ReloadMainGrid(new PrimaryGridFilter(Module, "advblueprint", "advblueprint") { BlueprintAdvFilter = filter, FilterLabel = "Adv. Blueprints" });
    }

    // main run that actually hits the api
    protected void ReloadMainGrid(PrimaryGridFilter filter)
    {
        // ReloadMainGrid is the entry point that does not wait: it runs the query in the
        // background under the grid's busy indicator.
        TaskUtilities.FireAndForgetAsync(ReloadMainGridInternalTask(filter), IsBusy["Grid"], "Reloading Grid");
    }

    protected async Task ReloadMainGridInternalTask(PrimaryGridFilter filter)
    {
        // A null filter returns at once, which happens when a replay is asked for before any
        // filter has been run.
        if (filter == null) return;

        IsBusy["Grid"].BusyContent = "Reloading Grid";

        // Filters with an empty name, or meant for another module, return here before
        // LastGridFilter is touched.
        if (string.IsNullOrEmpty(filter.FilterName) || filter.ModuleType != Module) return;

        // The selection is captured before the rows are replaced, so it can be restored by id once
        // the new rows are in.
        List<int> selectedIds = GetSelectedIds();

        // The previous filter is kept so the search cases can restore it when their dialog is
        // cancelled.
        PrimaryGridFilter oldFilter = LastGridFilter;
        LastGridFilter = filter;

        FilterTitle = GetFilterTitle(filter);

        string fltName = filter.FilterName.ToLower();

        // The shared extensions object carries the my-items flag and the side-panel tag into every
        // API call below; the last-modified column follows its IncludeLastModified flag.
        GridViewExtensions.MyItemsOnly = _myItemsOnly;
        GridViewExtensions.GridSidePanel = SelectedSidePanelBar?.Tag.ToString() ?? "";
        ShowLastModifiedDateCol = GridViewExtensions.IncludeLastModified;

        // The lower-cased name picks the API call. Names with no case of their own fall to the
        // default, which calls FilterAsync with the id or the string.
        switch (fltName)
        {
            case "all":
            {
                List<TGridView> all = await ApiFilter.AllAsync(GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            case "my":
            {
                List<TGridView> all = await ApiFilter.MyAsync(GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            case "process":
            {
                List<TGridView> all = await ApiFilter.ByProcessIdAsync(filter.FilterId, GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            case "subprocess":
            {
                List<TGridView> all = await ApiFilter.BySubProcessIdAsync(filter.FilterId, GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            case "blueprint":
            {
                List<TGridView> all = await ApiFilter.ByBlueprintIdAsync(filter.FilterId, GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            case "folder":
            {
                List<TGridView> all = await ApiFilter.ByBlueprintFolderIdAsync(filter.FilterId, GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            case "advblueprint":
            {
                List<TGridView> all = await ApiFilter.ByAdvBlueprintFilterAsync(filter.BlueprintAdvFilter, GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            case "linktags":
            {
                // Link tags are chosen in a dialog. Cancelling leaves GridItems as they were,
                // while LastGridFilter already holds this filter.
                _linkTagSelectorWindow ??= new ItemSelectorWindow();

                _linkTagSelectorWindow.SetupDialog("Filter by Link Tags", "Select Link Tag(s) to filter by", ProjectConfig.Project.CombinedLinkTagsVisible, "ItemValue", true, "Filter", false);

                bool? result = _linkTagSelectorWindow.ShowDialog();
                if (result == true)
                {
                    filter.FilterIds = _linkTagSelectorWindow.SelectedItems<MenuItemViewDto>().Select(x => x.MenuItemId).ToList();
                    filter.SubFilterIds = [];
                    List<TGridView> all = await ApiFilter.FilterByObjectAsync(filter, GridViewExtensions);
                    GridItems = new ObservableCollection<TGridView>(all);
                    break;
                }
                else
                {
                    break;
                }
            }
            case "searchdbbyid":
            {
                // A filter that already carries ids, as a replayed LastGridFilter does after a
                // search, runs straight away without the popup.
                if (filter.FilterIds?.Count > 0)
                {
                    List<TGridView> all = await ApiFilter.FilterByObjectAsync(filter, GridViewExtensions);
                    GridItems = new ObservableCollection<TGridView>(all);
                    break;
                }

                SearchGridByPopup ??= new SearchGridByWindow();

                // The popup is filled with the text last entered for a search on this filter,
                // stored in SearchDbByInput.
                SearchGridByPopup.Load("List of Ids", "Tab, comma, space, newline delimited list. e.g. 1000, 1002, 1003... etc", LastGridFilter.SearchDbByInput);
                SearchGridByPopup.ShowDialog();
                if (SearchGridByPopup.DialogResult == true)
                {
                    LastGridFilter.SearchDbByInput = SearchGridByPopup.SearchString;

                    filter.FilterIds = new List<int>();
                    filter.SubFilterIds = new List<int>();
                    filter.FilterIds.AddRange(SearchGridByPopup.SearchIds);
                    filter.SubFilterMode = SearchGridByPopup.SearchByMode;

                    // Any mode other than Basic limits the search to the rows currently shown and
                    // switches on archived and deleted rows. Those two flags stay set on the
                    // shared extensions for later reloads.
                    if (filter.SubFilterMode != SearchByMode.Basic)
                    {
                        filter.SubFilterIds.AddRange(GetAllGridItemIds());
                        GridViewExtensions.IncludeArchived = true;
                        GridViewExtensions.IncludeDeleted = true;
                    }

                    List<TGridView> all = await ApiFilter.FilterByObjectAsync(filter, GridViewExtensions);
                    GridItems = new ObservableCollection<TGridView>(all);
                    break;
                }

                // On cancel, the earlier filter and its title come back, so the grid and the title
                // still match.
                LastGridFilter = oldFilter;
                FilterTitle = GetFilterTitle(oldFilter);
                break;
            }
            case "searchdbbyname":
            case "searchdbbyname2":
            case "searchdbbyname3":
            case "searchdbbyname4":
            {
                // Replays carry FilterNames and skip the popup, as the id search does. The four
                // name cases share the same flow.
                if (filter.FilterNames?.Count > 0)
                {
                    List<TGridView> all = await ApiFilter.FilterByObjectAsync(filter, GridViewExtensions);
                    GridItems = new ObservableCollection<TGridView>(all);
                    break;
                }

                string msg = "List of search terms";

                SearchGridByPopup ??= new SearchGridByWindow();

                SearchGridByPopup.Load(msg, "Tab, comma, space, newline delimited list. \r\ne.g. pc001,pc002, acc123, acc321 etc", LastGridFilter.SearchDbByInput);
                SearchGridByPopup.ShowDialog();
                if (SearchGridByPopup.DialogResult == true)
                {
                    LastGridFilter.SearchDbByInput = SearchGridByPopup.SearchString;

                    filter.FilterNames = new List<string>();
                    filter.SubFilterIds = new List<int>();
                    filter.FilterNames.AddRange(SearchGridByPopup.SearchNames);
                    filter.SubFilterMode = SearchGridByPopup.SearchByMode;

                    if (filter.SubFilterMode != SearchByMode.Basic)
                    {
                        filter.SubFilterIds.AddRange(GetAllGridItemIds());
                        GridViewExtensions.IncludeArchived = true;
                        GridViewExtensions.IncludeDeleted = true;
                    }

                    List<TGridView> all = await ApiFilter.FilterByObjectAsync(filter, GridViewExtensions);
                    GridItems = new ObservableCollection<TGridView>(all);
                    break;
                }

                LastGridFilter = oldFilter;
                FilterTitle = GetFilterTitle(oldFilter);
                break;
            }

            // These names go to the generic FilterAsync together with both the id and the string
            // of the filter.
            case "surveyid":
            case "customformfield":
            case "testsignoffid":
            case "defect":
            case "task":
            {
                List<TGridView> all = await ApiFilter.FilterAsync(fltName, filter.FilterId, filter.FilterStr, GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            case "customformadvfilter":
            {
                List<TGridView> all = await ApiFilter.ByAdvCustomFormFilterAsync(filter.CustomFormAdvFilter, GridViewExtensions);
                GridItems = new ObservableCollection<TGridView>(all);
                break;
            }
            default:
            {
                ObservableCollection<TGridView> newCol;
                // An empty FilterStr selects the id overload, and any other value the string
                // overload. So a team filter passes its string, while a status filter passes its
                // id.
                if (string.IsNullOrEmpty(filter.FilterStr))
                {
                    newCol = new ObservableCollection<TGridView>(await ApiFilter.FilterAsync(fltName, filter.FilterId, GridViewExtensions));
                }
                else
                {
                    newCol = new ObservableCollection<TGridView>(await ApiFilter.FilterAsync(fltName, filter.FilterStr, GridViewExtensions));
                }
                GridItems = newCol;
                break;
            }
        }

        // The reload time resets only after a query has finished; the early returns above leave it
        // unchanged.
        _lastReloadTime = DateTime.Now;
        UpdateGridStatusMessage();

        // The grid view handles SelectGridItemsByIdsMsg to select the same ids again. Ids that no
        // longer appear cannot be restored.
        if (selectedIds != null && selectedIds.Count > 0)
        {
            WeakReferenceMessenger.Default.Send(new SelectGridItemsByIdsMsg((int)Module, selectedIds));
        }

        // The busy flag is cleared only at the end; the early returns above do not clear it.
        IsBusy["Grid"].IsBusy = false;
    }

    private string GetFilterTitle(PrimaryGridFilter filter)
    {
        // With _myItemsOnly true and a plural name 'Items', 'archived' gives 'Segment: (My)
        // Archived Items'. All the database search names share one title.
        switch (filter.FilterName.ToLower())
        {
            case "all":
                return "Segment: " + (_myItemsOnly ? "All My" : "All") + " " + ModuleConfig.ModuleSettings.PluralName;
            case "my":
                return "Segment: My " + ModuleConfig.ModuleSettings.PluralName;
            case "customformfield":
            case "customformadvfilter":
                return "Segment: " + filter.FilterLabel;
            case "archived":
                return "Segment: " + (_myItemsOnly ? "(My) Archived" : "Archived") + " " + ModuleConfig.ModuleSettings.PluralName;
            case "deleted":
                return "Segment: " + (_myItemsOnly ? "(My) Deleted" : "Deleted") + " " + ModuleConfig.ModuleSettings.PluralName;
            case "locked":
                return "Segment: " + (_myItemsOnly ? "(My) Locked" : "Locked") + " " + ModuleConfig.ModuleSettings.PluralName;
            case "hasdependency":
                return "Segment: " + (_myItemsOnly ? "(My) " : "") + ModuleConfig.ModuleSettings.PluralName + " that have a Dependency";
            case "isdependency":
                return "Segment: " + (_myItemsOnly ? "(My) " : "") + ModuleConfig.ModuleSettings.PluralName + " that are a Dependency";
            case "advblueprint":
                return $"Segment: {(_myItemsOnly ? "(My) " : "")}Advanced {ModuleConfig.ModuleSettings.SingularName} Blueprints";
            case "process":
                return $"Segment: {(_myItemsOnly ? "(My) " : "")}{ModuleConfig.ModuleSettings.PluralName}: {GetMenuItemsCollectionPath("", ModuleConfig.ProcessMenu, filter.FilterId, "Process")}";
            case "subprocess":
                return $"Segment: {(_myItemsOnly ? "(My) " : "")}{ModuleConfig.ModuleSettings.PluralName}: {GetMenuItemsCollectionPath("", ModuleConfig.ProcessMenu, filter.FilterId, "SubProcess")}";
            case "searchdbbyname2":
            case "searchdbbyname3":
            case "searchdbbyname4":
            case "searchdbbyid":
            case "searchdbbyname":
                return "Segment: Database Search / Filter";
        }

        // Filters built from a name or a blueprint carry no ParentFilterType.
        if (filter.ParentFilterType?.ToLower() == "team")
        {
            // Team filters look up the menu path by the filter string, since team entries are
            // matched by MenuFilterStr, not by id.
            return $"Segment: {(_myItemsOnly ? "(My) " : "")}{ModuleConfig.ModuleSettings.PluralName}: {GetMenuItemsCollectionPath("", ModuleConfig.TeamsMenu, filter.FilterStr)}";
        }

        // Every other filter falls back to its label, such as a side-panel status label.
        return $"Segment: {(_myItemsOnly ? "(My) " : "")}{ModuleConfig.ModuleSettings.PluralName}: {filter.FilterLabel}";
    }

    /// <summary>
    /// Walks the tree depth-first and checks a node's children before the node itself, returning
    /// the path of the first match, such as 'Team A\Alice'. Only the untyped search is handled: a
    /// non-empty targetType returns ''.
    /// </summary>
    private string GetMenuItemsCollectionPath(string path, MenuItemsCollection tree, string targetId, string targetType = "")
    {
        if (string.IsNullOrEmpty(targetType))
        {
            foreach (MenuItem item in tree)
            {
                string foundPath = GetMenuItemsCollectionPath(path + "\\" + item.Text, item.Items, targetId);
                if (foundPath != "")
                {
                    return foundPath;
                }

                if (item.MenuFilterStr == targetId)
                {
                    return (path + "\\" + item.Text).TrimStart('\\');
                }
            }

            return "";
        }

        return "";
    }

    /// <summary>
    /// With no type, children are checked before the node itself. With a type, a node is checked
    /// before its children and must also match the type. Process 4 under no parent gives 'Build',
    /// and subprocess 17 under it gives 'Build\Compile'. No match gives ''.
    /// </summary>
    private string GetMenuItemsCollectionPath(string path, MenuItemsCollection tree, int targetId, string targetType = "")
    {
        if (string.IsNullOrEmpty(targetType))
        {
            foreach (MenuItem item in tree)
            {
                string foundPath = GetMenuItemsCollectionPath(path + "\\" + item.Text, item.Items, targetId, "");
                if (foundPath != "")
                {
                    return foundPath;
                }

                if (item.MenuFilterId == targetId)
                {
                    return (path + "\\" + item.Text).TrimStart('\\');
                }
            }

            return "";
        }
        else
        {
            foreach (MenuItem item in tree)
            {
                if (item.MenuFilterType.Equals(targetType, StringComparison.InvariantCultureIgnoreCase) && item.MenuFilterId == targetId)
                {
                    return (path + "\\" + item.Text).TrimStart('\\');
                }

                string foundPath = GetMenuItemsCollectionPath(path + "\\" + item.Text, item.Items, targetId, targetType);
                if (foundPath != "")
                {
                    return foundPath;
                }
            }

            return "";
        }
    }

    private void OnGridStatusUpdateTimerTick(object sender, EventArgs e)
    {
        UpdateGridStatusMessage();
    }

    private void UpdateGridStatusMessage()
    {
        // The minutes are cut down to whole numbers by the cast. 59 seconds give 0 and 'Less than
        // 1 minute ago', 90 seconds give 1, and 150 seconds give '2 minutes ago'.
        TimeSpan duration = DateTime.Now - _lastReloadTime;

        if ((int)duration.TotalMinutes < 1)
        {
            GridStatusMessage = "Last Reloaded: Less than 1 minute ago";
        } else if ((int)duration.TotalMinutes == 1)
        {
            GridStatusMessage = "Last Reloaded: 1 minute ago";
        }
        else
        {
            GridStatusMessage = $"Last Reloaded: {(int)duration.TotalMinutes} minutes ago";
        }
    }

    public string GridStatusMessage
    {
        get => _gridStatusMessage;
        set => SetProperty(ref _gridStatusMessage, value);
    }

    private void UpdateGridSelectedItemsCountMessage()
    {
        if (SelectedItems == null || SelectedItems.Count == 0)
        {
            // An empty or never-reported selection shows 'Selected: None'; otherwise the count is
            // shown, such as 'Selected: 3'.
            GridSelectedItemsCountMessage = "Selected: None";
            return;
        }
        GridSelectedItemsCountMessage = $"Selected: {SelectedItems.Count}";
    }

    public string GridSelectedItemsCountMessage
    {
        get => _gridSelectedItemsCountMessage;
        set => SetProperty(ref _gridSelectedItemsCountMessage, value);
    }

    public void DisposeSegments()
    {
        // One call removes all three messenger registrations made in WireSegmentsCommands; the
        // timer is stopped separately in Dispose.
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
    /// <summary>
    /// Assigned once in the constructor and used by every reload case for its API calls.
    /// </summary>
    protected readonly IFilters<TGridView> ApiFilter;
    private DispatcherTimer _gridStatusUpdateTimer;
    /// <summary>
    /// Set at construction and after each finished reload. The timer compares it with the current
    /// time.
    /// </summary>
    private DateTime _lastReloadTime;
    private bool _startAutoReloadGrid;
    /// <summary>
    /// Guards GridNavSetup so that a repeated navigation message with unchanged settings does not
    /// reload the grid again.
    /// </summary>
    private bool _runOnceGridSetupReload;
    /// <summary>
    /// Copied into GridViewExtensions on each reload and read by GetFilterTitle for the '(My)'
    /// prefix.
    /// </summary>
    private bool _myItemsOnly;
    private ItemSelectorWindow _linkTagSelectorWindow;
    private string _gridStatusMessage;
    private string _gridSelectedItemsCountMessage;
}
