/*
 * The view model runs the task module screen. It loads task rows from the API into TaskGridList
 * and, each time that list is set, rebuilds the Kanban cards from it. It also runs bulk actions on
 * the rows recorded by PrimaryGridSelectionChanged: process moves, team assignment, field updates,
 * lock, archive, delete and tags. The constructor takes the API and configuration from
 * MainViewModel, registers messenger handlers, wires commands and then calls SetupTasksViewModel,
 * which builds the category and tag lookups that card building reads before the first load runs.
 * Most write actions run through FireAndForgetAsync with IsBusy and finish by awaiting
 * ReloadTasksTask, so the grid and board reflect the server state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Modules.Teams;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.Reporting;
using RalreLia.Wpf.View.Tasks;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.Common;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TaskBoard;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.ViewModel.Tasks;

/// <summary>
/// Implements IModuleProjectConfig by exposing Module, ProjectConfig and ModuleConfig, all set in
/// the constructor.
/// </summary>
public class TaskManagerViewModel : ObservableObject, IModuleProjectConfig
{
    public ModuleType Module { get; set; }
    private Api.Api Api { get; set; }

    #region View Properties

    /// <summary>
    /// Passed to every FireAndForgetAsync call so the view can show progress while API work runs.
    /// </summary>
    private ObservableIsBusy _isBusy = new();
    public ObservableIsBusy IsBusy
    {
        get => _isBusy;
        set => SetProperty(ref _isBusy, value);
    }

    private ProjectSettings _projectConfig;
    public ProjectSettings ProjectConfig
    {
        get => _projectConfig;
        set => SetProperty(ref _projectConfig, value);
    }

    private SettingsCollection _moduleConfig;
    public SettingsCollection ModuleConfig
    {
        get => _moduleConfig;
        set => SetProperty(ref _moduleConfig, value);
    }    

    /// <summary>
    /// Read when building each query and when writing card descriptions, so changing it only shows
    /// up after a reload.
    /// </summary>
    private bool _isMyTasksOnly;
    public bool IsMyTasksOnly
    {
        get => _isMyTasksOnly;
        set => SetProperty(ref _isMyTasksOnly, value);
    }

    #endregion

    #region Constructor & Supporting

    public TaskManagerViewModel()
    {
        // In the designer the constructor stops here: no messages are registered, no commands are
        // created and the API and configuration stay null.
        if (DesignMode.IsInDesignMode) return;

        var mainViewModel = Ioc.Default.GetService<MainViewModel>();

        // The handlers receive the recipient as r and do not capture this, so the registration
        // does not keep the view model alive.
        WeakReferenceMessenger.Default.Register<TaskManagerViewModel, PrimaryGridNavSetup>(this, (r, m) => r.GridNavSetup(m));
        WeakReferenceMessenger.Default.Register<TaskManagerViewModel, BroadcastItemSaveMsg>(this, (r, m) => r.TaskHasBeenSavedMsg(m));

        Api = mainViewModel.Api;
        Module = ModuleType.Tasks;
        ProjectConfig = mainViewModel.ProjectConfig;
        // The module's settings are found by using the enum's numeric value as an index into
        // ProjectConfig.Core.
        ModuleConfig = ProjectConfig.Core[(int)Module];

        WireCommands();
        SetupTasksViewModel();
    }

    protected void GridNavSetup(PrimaryGridNavSetup navSetup)
    {
        // Navigation messages for other modules are ignored. A Tasks message sets the my-items
        // filter and then reloads.
        if (navSetup.ModuleType != ModuleType.Tasks) return;
        IsMyTasksOnly = navSetup.MyItemsOnly;
        ReloadTasks();
    }

    protected void TaskHasBeenSavedMsg(BroadcastItemSaveMsg msg)
    {
        // The reload is started but not awaited, so the detail pane is refreshed for the current
        // selection while the grid reload may still be running.
        if (msg.ModuleId != ModuleType.Tasks) return;

        ReloadTasks();
        if (_selectedGridTask != null)
        {
            SelectedGridTaskViewModel?.GetInstance(SelectedGridTask.TaskId);
        }
    }

    public void WireCommands()
    {
        // Each CanExecute delegate asks Api.User for permission every time it is evaluated, so
        // buttons follow the user's current rights.
        NewTaskCommand = new RelayCommand(NewTaskTask, () => Api.User.CanCreate(ModuleType.Tasks));
        ViewTaskDetailsCommand = new RelayCommand<object>(ViewTaskDetails, x => Api.User.CanRead(ModuleType.Tasks));

        ReloadTasksCommand = new RelayCommand(ReloadTasks, () => Api.User.CanRead(ModuleType.Tasks));
        RunGridFilterByNameCommand = new RelayCommand<string>(RunGridFilterByName);

        LaunchDataminingReportCommand = new RelayCommand(LaunchDataminingReport, () => Api.User.CanRead(ModuleType.Tasks));
        GridCxtMoveProcessCommand = new RelayCommand<object>(GridCxtMoveProcess, x => Api.User.CanWrite(Module));
        GridCxtAssignTeamCommand = new RelayCommand<object>(GridCxtAssignTeam, x => Api.User.CanWrite(Module));
        GridCxtUpdateFieldCommand = new RelayCommand<object>(GridCxtUpdateField, x => Api.User.CanWrite(Module));
        // Lock, archive and delete share one handler, and the string parameter chooses the action.
        // Each command is enabled only for the role that SecurityRoles returns for this module.
        GridCxtLockCommand = new RelayCommand<string>(GridCxtLockArchiveDeleteItems, x => Api.User.IsInRole(SecurityRoles.GetLockRole(Module)));
        GridCxtArchiveCommand = new RelayCommand<string>(GridCxtLockArchiveDeleteItems, x => Api.User.IsInRole(SecurityRoles.GetArchiveRole(Module)));
        GridCxtDeleteCommand = new RelayCommand<string>(GridCxtLockArchiveDeleteItems, x => Api.User.IsInRole(SecurityRoles.GetDeleteRole(Module)));
        GridCxtAddTagCommand = new RelayCommand<MenuItemViewDto>(GridCxtAddTag, (MenuItemViewDto x) => Api.User.CanWrite(Module));
        GridCxtRemoveTagCommand = new RelayCommand<MenuItemViewDto>(GridCxtRemoveTag, (MenuItemViewDto x) => Api.User.CanWrite(Module));
    }

    private void SetupTasksViewModel()
    {
        WeakReferenceMessenger.Default.Register<TaskManagerViewModel, TaskManagerMoveTask>(this, (r, m) => r.OnTaskManagerMoveTask(m));

        // One BrushConverter turns every configured ColorHex into a brush for both categories and
        // tags.
        var converter = new BrushConverter();

        TaskCategories = [];
        foreach (var menuItem in ProjectConfig.Tasks.Settings.VisibleDropdownMenus["Category"])
        {
            var item = new CategoryModel { CategoryName = menuItem.ItemValue };
            // A color string that the converter cannot parse or that throws falls back to light
            // gray, so one bad menu setting does not stop the screen from loading.
            try
            {
                item.CategoryBrush = (Brush)converter.ConvertFromString(menuItem.ColorHex)!;
            }
            catch (Exception)
            {
                item.CategoryBrush = new SolidColorBrush(Colors.LightGray);
            }
            TaskCategories.Add(item);
        }

        TaskTags = [];
        // TaskTags must be filled before any cards are built, because the TaskGridList setter
        // looks up each tag id here.
        foreach (var menuItem in ProjectConfig.Tasks.Settings.VisibleDropdownMenus["Tag"])
        {
            var item = new TagModel(menuItem.MenuItemId, menuItem.ItemValue);
            try
            {
                item.TagColor = (Brush)converter.ConvertFromString(menuItem.ColorHex)!;
            }
            catch (Exception)
            {
                item.TagColor = new SolidColorBrush(Colors.LightGray);
            }
            TaskTags.Add(item);
        }

        // A details view model is created with a null argument, so SelectedGridTaskViewModel is
        // not null when the SelectedGridTask setter calls it.
        SelectedGridTaskViewModel = new TaskDetailsViewModel(null);

        // Going through the property setter sets the card height to 100 and starts the first
        // ReloadTasks, which is how the initial data load happens.
        IsInTaskKanbanCardFullView = false;
    }

    #endregion

    #region LaunchDataminingReport

    public RelayCommand LaunchDataminingReportCommand { get; set; }
    private void LaunchDataminingReport()
    {
        // The report window gets the ids of the current grid selection, or an empty list if none
        // are selected.
        new DataMiningReportWindow(Module, GetSelectedIds(), false, false).Show();
    }

    #endregion

    #region NewTask

    public RelayCommand NewTaskCommand { get; set; }
    private void NewTaskTask()
    {
        // The dialog is created on first use and kept. Reset clears the earlier input before each
        // showing.
        _newTaskWindow ??= new NewItemWindow(ProjectConfig, ModuleType.Tasks);

        _newTaskWindow.HideOpenDetailsInNewWindowOption(); 

        _newTaskWindow.Reset(null);

        // Nothing happens if the window is disabled after Reset or if the dialog is not accepted.
        if (!_newTaskWindow.IsEnabled) return;
        if (_newTaskWindow.ShowDialog() != true) return;

        // The dialog copies its fields into a fresh NewTask, which is then sent to the API.
        var newTask = _newTaskWindow.GetItemItemDto(new NewTask());

        NewTaskTask(newTask).FireAndForgetAsync(IsBusy);
    }

    /// <summary>
    /// The steps are awaited in order: create, then reload the list, then refresh the detail pane
    /// for the selected row.
    /// </summary>
    private async Task NewTaskTask(NewTask newTask)
    {
        await Api.Tasks.Crud.CreateAsync(newTask);

        await ReloadTasksTask();

        if (_selectedGridTask != null)
        {
            SelectedGridTaskViewModel?.GetInstance(SelectedGridTask.TaskId);
        }
    }
    private NewItemWindow _newTaskWindow;

    private void OnTaskManagerMoveTask(TaskManagerMoveTask moveTask)
    {
        // Moves a single task to the process named in the message. Unlike the context menu move,
        // no reload follows the API call.
        MoveTaskToProcess(moveTask).FireAndForgetAsync(IsBusy);
    }

    private async Task MoveTaskToProcess(TaskManagerMoveTask moveTask)
    {
        await Api.Tasks.Update.MoveToProcessAsync(new MoveToProcess([moveTask.TaskId], moveTask.ProcessId));
    }

    #endregion

    #region ViewTaskDetails

    public RelayCommand<object> ViewTaskDetailsCommand { get; private set; }
    public void ViewTaskDetails(object item)
    {
        if (item is not TaskBoardCardModel card) return;
        // Card ids are written from task.Id.ToString() in the TaskGridList setter, so int.Parse
        // turns them back into the task id. An id that is not a number would throw here.
        WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(ModuleType.Tasks,int.Parse(card.Id)));
    }
    #endregion

    #region ReloadTasks

    public RelayCommand ReloadTasksCommand { get; private set; }
    public void ReloadTasks()
    {
        ReloadTasksTask().FireAndForgetAsync(IsBusy);
    }

    private async Task ReloadTasksTask()
    {
        // The current IsMyTasksOnly value is copied into the shared GridViewExtensions before each
        // query so that the server applies it.
        GridViewExtensions.MyItemsOnly = IsMyTasksOnly;
        // Setting TaskGridList rebuilds all board cards through its setter.
        TaskGridList = await Api.Tasks.Filters.AllAsync(GridViewExtensions, "");
    }
    #endregion

    #region RunGridFilterByName

    public RelayCommand<string> RunGridFilterByNameCommand { get; private set; }
    public void RunGridFilterByName(string filter)
    {
        RunGridFilterByNameTask(filter).FireAndForgetAsync(IsBusy);
    }

    private async Task RunGridFilterByNameTask(string filter)
    {
        GridViewExtensions.MyItemsOnly = IsMyTasksOnly;
        // The same filter text is passed as both of the first two arguments.
        TaskGridList = await Api.Tasks.Filters.FilterAsync(filter, filter, GridViewExtensions, "");
    }
    #endregion

    #region Task-related Lists
    public CategoryCollection TaskCategories { get; set; }
    public List<TagModel> TaskTags { get; set; }

    public GridViewExtensions GridViewExtensions { get => _gridViewExtensions; set => SetProperty(ref _gridViewExtensions, value); }
    private GridViewExtensions _gridViewExtensions = new();

    public List<TasksList> TaskGridList
    {
        get => _taskGridList;
        // Each assignment throws away the old cards and builds a new collection from the list.
        // Card content is fixed at build time, so it changes only through this setter.
        set
        {
            SetProperty(ref _taskGridList, value);
            TaskBoardCards = new ObservableItemCollection<TaskBoardCardModel>();
            // Tasks that have a due date come first, earliest date first, and subject breaks ties.
            // For example, B due Mar-05, C due Mar-01 and A with no date end up ordered C, B, A.
            foreach (var task in TaskGridList.OrderByDescending(x => x.DueDate.HasValue).ThenBy(x => x.DueDate).ThenBy(x => x.Subject) )
            {

                // Title joins priority and subject, so High with Fix login becomes "High | Fix
                // login". State holds the process id as text.
                var item = new TaskBoardCardModel
                {
                    Id = task.Id.ToString(),
                    Title = task.Priority + " | " + task.Subject,
                    State = task.ProcessId.ToString(),
                    CategoryName = task.Category
                  };
                // With a due date and the all-tasks view, an unassigned task reads "Due Mar-05 |
                // Not Assigned". In my-tasks mode the assignee part is left out, which leaves "Due
                // Mar-05 | ".
                var description = "";
                if (task.DueDate != null) description += $"Due {task.DueDate?.ToString("MMM-dd")} | ";
                if (!IsMyTasksOnly)
                {
                    description += string.IsNullOrWhiteSpace(task.AssignedToDisplayName) ? "Not Assigned" : task.AssignedToDisplayName;
                }
                // Full view adds a line break and the task's own description under the summary
                // line.
                item.Description = IsInTaskKanbanCardFullView ? description + " \r\n" + task.Description : description;
                if (!string.IsNullOrWhiteSpace(task.TagIdList))
                {
                    // TagIdList is a comma-separated list of ids. Entries that do not parse as
                    // int, or ids not found in TaskTags, are skipped, so "3,x,7" with only tag 3
                    // configured gives one tag.
                    foreach (var tagIdString in task.TagIdList.Split(','))
                    {
                        if (!int.TryParse(tagIdString, out var tagId)) continue;
                        var tagName = TaskTags.FirstOrDefault(x => x.TagId == tagId);

                        if(tagName != null)                        
                         item.Tags.Add(tagName);              
                    }                   
                }
                TaskBoardCards.Add(item);
            }                
        }
    }
    private List<TasksList> _taskGridList;

    public TasksList SelectedGridTask
    {
        get => _selectedGridTask;
        set
        {
            // The new row is stored first. A null selection leaves the detail pane as it is, and
            // if LastChanceSaveCheck returns false the pane keeps its current task even though the
            // selection has moved.
            SetProperty(ref _selectedGridTask, value);
            if (_selectedGridTask == null) return;
            if (!SelectedGridTaskViewModel.LastChanceSaveCheck()) return;
            SelectedGridTaskViewModel.GetInstance(SelectedGridTask.TaskId);
        }
    }

    private TasksList _selectedGridTask;

    public TaskDetailsViewModel SelectedGridTaskViewModel
    {
        get => _selectedGridTaskViewModel;
        set => SetProperty(ref _selectedGridTaskViewModel, value);
    }
    private TaskDetailsViewModel _selectedGridTaskViewModel;

    #endregion

    #region Kanban

    public ObservableCollection<TaskBoardCardModel> TaskBoardCards
    {
        get => _taskBoardCards;
        set => SetProperty(ref _taskBoardCards, value);
    }
    private ObservableCollection<TaskBoardCardModel> _taskBoardCards;

    public bool IsInTaskKanbanView { get => _isInTaskKanbanView; set => SetProperty(ref _isInTaskKanbanView, value); }
    private bool _isInTaskKanbanView = false;

    public bool IsInTaskKanbanCardFullView
    {
        get => _isInTaskKanbanCardFullView;
        set
        {
            SetProperty(ref _isInTaskKanbanCardFullView, value);
            // Full view cards are 200 high and compact cards 100. The field starts at 200, but
            // SetupTasksViewModel switches to compact, so screens open at 100.
            IsInTaskKanbanCardHeight = value ? 200 : 100;
            // A reload is needed because descriptions are built only when cards are created, and
            // full view changes that text.
            ReloadTasks();
        }
    }
    private bool _isInTaskKanbanCardFullView = false;

    public int IsInTaskKanbanCardHeight { get => _isInTaskKanbanCardHeight; set => SetProperty(ref _isInTaskKanbanCardHeight, value); }
    private int _isInTaskKanbanCardHeight = 200;

    #endregion

    #region Grid Context Menus

    protected List<int> GetSelectedIds()
    {
        // Returns an empty list, never null, so callers can check Count.
        if (SelectedItems == null || SelectedItems.Count == 0) return []; //nothing selected. Ignore quietly

        List<int> ids = [];
        // The foreach casts each selected item to IModuleLockArchiveDelete, so an item that does
        // not implement it would throw InvalidCastException.
        foreach (IModuleLockArchiveDelete item in SelectedItems)
        {
            ids.Add(item.Id);
        }
        return ids;
    }

    private List<IModuleLockArchiveDelete> SelectedItems { get; set; }
    public void PrimaryGridSelectionChanged(IList selectedItems)
    {
        // The stored selection is replaced on every call, and an empty or null input leaves it
        // empty rather than keeping the old rows.
        SelectedItems = [];
        if (selectedItems == null || selectedItems.Count == 0) return; //nothing selected. Ignore quietly

        foreach (IModuleLockArchiveDelete item in selectedItems)
        {
            SelectedItems.Add(item);
        }
    }

    #region MoveProcess
    public RelayCommand<object> GridCxtMoveProcessCommand { get; set; }
    void GridCxtMoveProcess(object menuitem)
    {
        if (menuitem is not MenuItem mi) return;

        // When the clicked entry has sub-items, its first sub-item is used instead.
        if (mi.Items.Count > 0)
        {
            mi = mi.Items[0];
        }

        // Only entries typed process or subprocess can move tasks, and anything else is ignored.
        if ((mi.MenuFilterType != "process") && (mi.MenuFilterType != "subprocess")) return;

        var ids = GetSelectedIds();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        // The label shown in the confirmation is the process name or the parent and sub name. For
        // example, Waiting under Open shows as Open\Waiting.
        var process = (mi.MenuFilterType == "process") ? mi.Text : mi.Parent.Text + "\\" + mi.Text;
        if (!ConfirmWindow.ShowConfirm("Confirm Process Move", $"Move {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to '{process}'?", "Move")) return;

        MoveProcess(mi, ids).FireAndForgetAsync(IsBusy, "Moving Process");
    }

    private async Task MoveProcess(MenuItem mi, List<int> ids)
    {
        // A process move sends only the process id. A subprocess move sends the parent's id as the
        // process and its own id as the subprocess.
        MoveToProcess moveToProcess = (mi.MenuFilterType == "process")
            ? new MoveToProcess(ids, mi.MenuFilterId)
            : new MoveToProcess(ids, mi.Parent.MenuFilterId, mi.MenuFilterId);

        var results = await Api.ServiceLocator.Base(Module).Update.MoveToProcessAsync(moveToProcess);
        // The API result is broadcast through the messenger before the list is reloaded.
        WeakReferenceMessenger.Default.Send(results);

        await ReloadTasksTask();
    }
    #endregion

    #region AssignTeam
    public RelayCommand<object> GridCxtAssignTeamCommand { get; set; }
    void GridCxtAssignTeam(object menuitem)
    {
        if (menuitem is not MenuItem mi) return;
        if (string.IsNullOrWhiteSpace(mi.MenuFilterType)) return;
        // The "<any>" entry, compared without regard to case, is a menu choice that assigns
        // nothing.
        if (mi.MenuFilterStr.Equals("<any>", StringComparison.OrdinalIgnoreCase)) return;

        var ids = GetSelectedIds();

        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        if (!ConfirmWindow.ShowConfirm("Confirm Assign Team Member", $"Assign {mi.Text} to {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", "Assign")) return;

        // Here MenuFilterType gives the property to change and MenuFilterStr gives the value. This
        // is the reverse of field updates, where MenuFilterStr names the property.
        UpdateField(new UpdateSingleProperty(ids, mi.MenuFilterType, mi.MenuFilterStr)).FireAndForgetAsync(IsBusy, "Assigning to Team");
    }

    #endregion

    #region UpdateField
    public RelayCommand<object> GridCxtUpdateFieldCommand { get; set; }

    private GetUpdatePropertyWindow _updatePropertyWindow;
    void GridCxtUpdateField(object menuitem)
    {
        if (menuitem is not MenuItem mi) return; //Should never happen

        if (string.IsNullOrWhiteSpace(mi.MenuFilterType)) return;

        var ids = GetSelectedIds();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        // The field type is compared in lower case. Types not listed here do nothing.
        switch (mi.MenuFilterType.ToLower())
        {
            case "textline":
            case "multiline":
            case "decimal":
            case "long":
            case "int":
            case "datetime":

                // One prompt window is reused for all text, number and date fields. It is loaded
                // with the field setting stored in the menu item's Tag, and its value is sent only
                // if the prompt is accepted.
                _updatePropertyWindow ??= new GetUpdatePropertyWindow();
                _updatePropertyWindow.Load((DetailsFieldSetting)mi.Tag);

                if (_updatePropertyWindow.ShowDialog() == true)
                    UpdateField(new UpdateSingleProperty(ids, mi.MenuFilterStr, _updatePropertyWindow.GetValue())).FireAndForgetAsync(IsBusy, "Updating Values");
                break;
            case "bool":
                // For booleans the menu item's Tag already holds the value, which is sent as its
                // string form.
                UpdateField(new UpdateSingleProperty(ids, mi.MenuFilterStr, mi.Tag.ToString())).FireAndForgetAsync(IsBusy, "Updating Values");
                break;
            case "list":
                // A list choice sends the menu item id as text. An id of 0 is sent as an empty
                // string.
                UpdateField(new UpdateSingleProperty(ids, mi.MenuFilterStr, mi.MenuFilterId != 0 ? mi.MenuFilterId.ToString() : "")).FireAndForgetAsync(IsBusy, "Updating Values");
                break;
        }
    }

    private async Task UpdateField(UpdateSingleProperty update)
    {
        await Api.ServiceLocator.Base(Module).Update.UpdatePropertyAsync(update);
        await ReloadTasksTask();
    }

    #endregion

    #region LockArchiveDelete

    public RelayCommand<string> GridCxtLockCommand { get; set; }
    public RelayCommand<string> GridCxtArchiveCommand { get; set; }
    public RelayCommand<string> GridCxtDeleteCommand { get; set; }
    private void GridCxtLockArchiveDeleteItems(string cmd)
    {
        if (string.IsNullOrWhiteSpace(cmd)) return;
        // The command text is parsed without regard to case, so "archive" maps to Archive. Text
        // that matches no enum value is ignored.
        if (!Enum.TryParse(cmd, true, out LockArchiveDelete lad)) return;

        var ids = GetSelectedIds();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        // Delete gets the delete-style confirmation dialog, and every other action gets the
        // ordinary confirm dialog.
        if (lad == LockArchiveDelete.Delete)
        {
            if (!ConfirmWindow.ShowDelete($"Confirm {lad.ToString()}", $"{lad.ToString()} {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", lad.ToString())) return;
        }
        else
        {
            if (!ConfirmWindow.ShowConfirm($"Confirm {lad.ToString()}", $"{lad.ToString()} {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", lad.ToString())) return;
        }

        LockArchiveDeleteItems(ids, lad).FireAndForgetAsync(IsBusy, "Updating Status");
    }

    private async Task LockArchiveDeleteItems(List<int> ids, LockArchiveDelete cmd)
    {
        // Each enum value maps to one API call. The bool argument chooses applying or undoing
        // lock, archive or delete.
        switch (cmd)
        {
            case LockArchiveDelete.Lock:
                await Api.ServiceLocator.Base(Module).Update.LockAsync(ids, true);
                break;
            case LockArchiveDelete.Unlock:
                await Api.ServiceLocator.Base(Module).Update.LockAsync(ids, false);
                break;
            case LockArchiveDelete.Archive:
                await Api.ServiceLocator.Base(Module).Update.ArchiveAsync(ids, true);
                break;
            case LockArchiveDelete.Unarchive:
                await Api.ServiceLocator.Base(Module).Update.ArchiveAsync(ids, false);
                break;
            case LockArchiveDelete.Delete:
                await Api.ServiceLocator.Base(Module).Update.DeleteAsync(ids, true, true); //Always hard delete in the UI.
                break;
            case LockArchiveDelete.Undelete:
                await Api.ServiceLocator.Base(Module).Update.DeleteAsync(ids, false, false);
                break;
        }

        await ReloadTasksTask();
    }
    #endregion

    #region Tags

    public RelayCommand<MenuItemViewDto> GridCxtAddTagCommand { get; set; }

    private void GridCxtAddTag(MenuItemViewDto item)
    {
        GridCxtAddTagTask(item).FireAndForgetAsync(IsBusy);
    }

    private async Task GridCxtAddTagTask(MenuItemViewDto item)
    {
        // Tags are added without a confirmation and without the empty-selection alert, so the API
        // call can receive an empty id list.
        var ids = GetSelectedIds();
        await Api.Tasks.Crud.AddTagAsync(ids, item.MenuItemId, false, item.ItemValue);
        await ReloadTasksTask();
    }

    public RelayCommand<MenuItemViewDto> GridCxtRemoveTagCommand { get; set; }

    private void GridCxtRemoveTag(MenuItemViewDto item)
    {
        GridCxtRemoveTagTask(item).FireAndForgetAsync(IsBusy);
    }

    private async Task GridCxtRemoveTagTask(MenuItemViewDto item)
    {
        // Removal mirrors adding: the same ids and menu item values are sent, and the list is
        // reloaded afterwards.
        var ids = GetSelectedIds();
        await Api.Tasks.Crud.RemoveTagAsync(ids, item.MenuItemId, false, item.ItemValue);
        await ReloadTasksTask();
    }

    /// <summary>
    /// Holds one configured tag for card display. TagColor is set during setup from the tag's
    /// ColorHex, or light gray if that fails.
    /// </summary>
    public class TagModel
    {
        public TagModel(int tagId, string tagName)
        {
            TagId = tagId;
            TagName = tagName;
        }
        public int TagId { get; set; }
        public string TagName { get; set; }
        public Brush TagColor { get; set; }

        /// <summary>
        /// Returns the tag name so anything that shows the object as text shows the name.
        /// </summary>
        public override string ToString()
        {
            return TagName;
        }
    }

    #endregion
    #endregion
}
