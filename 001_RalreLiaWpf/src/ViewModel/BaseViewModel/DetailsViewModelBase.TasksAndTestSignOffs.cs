/*
 * Links selection, the Tasks tab and the Test Sign-Offs tab of a details view model, all scoped to
 * the current `Module` and `InstanceId`. Commands are assigned in the wire methods, with
 * can-execute checks based on the user's read, write or email rights and `IsNotLad()`. Until those
 * methods run, the commands are null, so the wire methods must run before any notify method or
 * binding touches them. Most work runs through `TaskUtilities.FireAndForgetAsync` under named
 * `IsBusy` entries, and after each change the affected list is fetched again and the tab counts
 * refreshed. Shared state includes the grid selections, a reused dialog window per kind, and
 * `_reloadTaskCallbackId`, which ties a task details window back to this view model.
 */
using RalreLia.Api;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Models.Modules.Links;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Links;
using RalreLia.Wpf.MVVM;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Enum.Modules.Links;
using RalreLia.Shared.Modules.Asports;
using RalreLia.Shared.Project.Common;
using RalreLia.Wpf.Project;
using RalreLia.Wpf.View.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api.Modules.Account;
using RalreLia.Shared.Modules.Release;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using RalreLia.Shared.Enum.Modules;
using RalreLia.Shared.Enum.Modules.Comms;
using RalreLia.Shared.Enum.Modules.Release;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Project.Launch;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Testing;
using RalreLia.Wpf.Assets.Windows;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Modules;
using RalreLia.Wpf.View.Windows.AssetSync;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

public partial class DetailsViewModelBase<TDetails> : CommonViewModelBase, IDetailsObservableObject, IDetailsSettingsCollection, IInstanceId, ILoadInstance, IDetailsObservableObjectCommands, ITestingGrid
    where TDetails : CommonDetailsViewProperties, IModuleItemDetails
{
    #region Links
    // All link, mail and bespoke functionality to be used ONLY on the CommonDetailsView

    #region Services

    protected List<int> GetSelectedMailIdLinkIds(bool? isRejected)
    {
        // A null `isRejected` means no rejection filter; otherwise only links whose `IsRejected`
        // equals it are kept. `Distinct` removes repeats when several selected links point at one
        // mail, e.g. selected mail ids 5, 5, 7 give [5, 7].
        if (isRejected != null)
        {
            return GetSelectedLinks().Where(x => x.MailId.HasValue && x.IsRejected == isRejected).Select(x => x.MailId!.Value).Distinct().ToList();
        }
        return GetSelectedLinks().Where(x => x.MailId.HasValue).Select(x => x.MailId!.Value).Distinct().ToList();
    }

    /// <summary>
    /// Same shape as the mail version but keyed on `BespokeId`; links without a bespoke id are
    /// skipped.
    /// </summary>
    protected List<int> GetSelectedBespokeIdLinkIds(bool? isRejected)
    {
        if (isRejected != null)
        {
            return GetSelectedLinks().Where(x => x.BespokeId.HasValue && x.IsRejected == isRejected).Select(x => x.BespokeId!.Value).Distinct().ToList();
        }
        return GetSelectedLinks().Where(x => x.BespokeId.HasValue).Select(x => x.BespokeId!.Value).Distinct().ToList();
    }


    /// <summary>
    /// Return link based on what the Crud method requires, if none selected return new empty list
    /// </summary>
    /// <returns></returns>
    protected List<FullModuleLink> GetSelectedLinks()
    {
        // Null and empty both yield a fresh empty list, so the callers' LINQ chains never see
        // null.
        return SelectedLinks == null || SelectedLinks.Count == 0
            ? new List<FullModuleLink>()
            : SelectedLinks;
    }

    /// <summary>
    /// Maintain state for selected list, as shared by Commands. cleared on every
    /// selection change.
    /// </summary>
    private List<FullModuleLink>? SelectedLinks { get; set; }

    #endregion

    #region Links Grid

    /// <summary>
    /// Receives the grid's selected items and forwards them to `LinksGridSelectionChanged`.
    /// </summary>
    public RelayCommand<IList> LinksGridSelectionChangedCommand { get; private set; } = null!;

    public void LinksGridSelectionChanged(IList selectedItems)
    {
        // A new list replaces the old one on every change, so clearing the grid leaves an empty,
        // non-null selection rather than stale links.
        SelectedLinks = [];

        if (selectedItems == null || selectedItems.Count == 0)
            return;

        foreach (var item in selectedItems)
        {
            // Every selected grid item must be a `FullModuleLink`; any other type throws
            // `InvalidCastException` here.
            SelectedLinks.Add((FullModuleLink)item);
        }
    }

    #endregion

    #region Top Level Links

    /// <summary>
    /// Only toggled by `TriggerAutoLinksRefresh`; a binding reacts to the change notifications.
    /// </summary>
    public bool StartAutoLinksRefresh
    {
        get => _startAutoLinksRefresh;
        set => SetProperty(ref _startAutoLinksRefresh, value);
    }

    private void TriggerAutoLinksRefresh()
    {
        // This is a way to force the autocomplete tickets filter to refresh whenever a link is added or
        // removed from a link group, resulting in the list of suggestions needing to change.
        StartAutoLinksRefresh = false;
        // `SetProperty` raises a notification only when the value changes, so going through false
        // first makes sure a true is observed even when the flag was already true.
        StartAutoLinksRefresh = true;
    }

    #endregion

    #endregion

    #region Tasks

    // Trigger when tab navigated to
    private void OnNavToTasks()
    {
        // Fetches the task list in the background under the "Tasks" busy indicator.
        TaskUtilities.FireAndForgetAsync(GetTasksTask(), IsBusy["Tasks"], "Getting Tasks");
    }

    // Setup commands for when the view is loaded
    private void WireTasksCommands()
    {
        // load up command logic and can executes
        GetTasksCommand = new RelayCommand(GetTasks, () => Api.User.CanRead(Module));

        // Viewing and reloading need only read rights; creating, adding and unlinking also need
        // write rights and `IsNotLad()`.
        ReloadTasksCommand = new RelayCommand(ReloadTasks, () => Api.User.CanRead(Module));
        NewTaskCommand = new RelayCommand(NewTask, () => Api.User.CanWrite(Module) && IsNotLad());
        AddExistingTaskCommand = new RelayCommand(AddExistingTask, () => Api.User.CanWrite(Module) && IsNotLad());
        ViewTaskCommand = new RelayCommand<object>(ViewTask, x => Api.User.CanRead(Module));
        UnlinkTaskCommand = new RelayCommand<object>(UnlinkTask, x => Api.User.CanWrite(Module) && IsNotLad());

        // Register for messaging
        WeakReferenceMessenger.Default.Register<DetailsViewModelBase<TDetails>, ReloadTaskMsg>(this, (r, m) => r.ReloadTaskMsgReceived(m));
    }

    // sets the can execute state for all commands, as called by the task when it has completed.
    private void CanExecuteChangedTasksCommands()
    {
        // Only the three write-gated task commands are re-evaluated here.
        NewTaskCommand.NotifyCanExecuteChanged();
        AddExistingTaskCommand.NotifyCanExecuteChanged();
        UnlinkTaskCommand.NotifyCanExecuteChanged();
    }

    private void ReloadTaskMsgReceived(ReloadTaskMsg msg)
    {
        // Each `ViewTask` call overwrites the id, so only a message from the most recently opened
        // task window reloads this list; other messages are ignored.
        if (msg.CallbackId == _reloadTaskCallbackId)
        {
            ReloadTasks();
        }
    }

    #region Get Tasks

    public RelayCommand GetTasksCommand { get; private set; } = null!;

    /// <summary>
    /// `GetTasks`, `ReloadTasks` and `GetTasksTask` share one fetch. Unlike `GetTasksTask`, this
    /// one cannot be awaited, and it sets the busy flag itself because it is not run through
    /// `FireAndForgetAsync`.
    /// </summary>
    public async void GetTasks()
    {
        IsBusy["Tasks"].IsBusy = true;
        Tasks = await Api.ServiceLocator.Base(Module).Tasks.GetTasksAsync(InstanceId);
        IsBusy["Tasks"].IsBusy = false;
    }

    #endregion

    #region Reload Tasks

    public RelayCommand ReloadTasksCommand { get; private set; } = null!;

    public async void ReloadTasks()
    {
        IsBusy["Tasks"].IsBusy = true;
        Tasks = await Api.ServiceLocator.Base(Module).Tasks.GetTasksAsync(InstanceId);
        IsBusy["Tasks"].IsBusy = false;
        // The success alert is kept out of the side bar.
        this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Success) { AddToSideBar = false });
    }

    // Called by generic tasks that require Tasks to refresh
    public async Task GetTasksTask()
    {
        IsBusy["Tasks"].IsBusy = true;
        Tasks = await Api.ServiceLocator.Base(Module).Tasks.GetTasksAsync(InstanceId);
        IsBusy["Tasks"].IsBusy = false;
    }

    #endregion

    #region New Task

    public RelayCommand NewTaskCommand { get; private set; } = null!;

    private void NewTask()
    {
        // The window is created once and reused; `Reset` clears earlier input before each showing.
        _newTaskWindow ??= new RalreLia.Wpf.View.Windows.NewItemWindow(ProjectConfig, ModuleType.Tasks);

        // Reset and Show
        _newTaskWindow.Reset();
        if (!_newTaskWindow.IsEnabled)
            return;
        // `ShowDialog` returns a nullable bool; cancel or close gives something other than true
        // and nothing is created.
        if (_newTaskWindow.ShowDialog() != true)
            return;

        // Pull updated info out of window
        var newTask = _newTaskWindow.GetItemItemDto(new NewTask());
        // Both the Tasks and Details busy indicators are set because creating a task also changes
        // tab counts.
        TaskUtilities.FireAndForgetAsync(NewTaskTask(newTask,_newTaskWindow.OpenDetailsInNewWindow), IsBusy["Tasks"], IsBusy["Details"], "Creating Tasks");
    }

    private async Task NewTaskTask(NewTask newTask, bool openDetailsInNewWindow)
    {
        // The new task is linked at creation to this module, with its enum value cast to int, and
        // to this single instance.
        newTask.LinkedModuleId = (int)Module;
        newTask.LinkedInstanceIds = [InstanceId];
        var newItemDetails = await Api.Tasks.Crud.CreateAsync(newTask);
        
        if (openDetailsInNewWindow)
        {
	        // Opening the new task is requested by message; the dialog's checkbox decides whether
	        // it is sent.
	        WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(ModuleType.Tasks, newItemDetails.Id));
        }
        
        this.AlertUI("Task Created");

        // The list reload and the count refresh run in sequence, so the counts are refreshed only
        // after the new task shows in the list.
        await GetTasksTask();
        await RefreshTabCountsTask();
    }

    #endregion

    #region Add Existing Task

    public RelayCommand AddExistingTaskCommand { get; private set; } = null!;

    private void AddExistingTask()
    {
        TaskUtilities.FireAndForgetAsync(AddExistingTaskTask(), IsBusy["Tasks"], "Adding Tasks");
    }

    private async Task AddExistingTaskTask()
    {
        // The selector window is reused across calls.
        _taskSelectorWindow ??= new ItemSelectorWindow();


        // Reset and Show
        var released = await Api.Tasks.Filters.AllAsync();
        // Every call offers the full task list from the filter API, with multi-select enabled.
        _taskSelectorWindow.SetupDialog("Select Task", "Add existing Task", released, "Title", true, "Add Task", true);
        if (_taskSelectorWindow.ShowDialog() != true)
            return;

        // Duplicate task ids are removed, and all chosen tasks are linked to this one instance.
        var selectedIds = _taskSelectorWindow.SelectedItems<TasksList>().Select(x => x.TaskId).Distinct().ToList();
        await Api.ServiceLocator.Base(Module).Tasks.AddExistingTaskAsync(new AddExistingTasks(selectedIds, [InstanceId]));
        this.AlertUI("Task(s) Added");

        await GetTasksTask();
        // The counts refresh is not awaited here, unlike in `NewTaskTask`; it runs under the
        // Details busy indicator.
        TaskUtilities.FireAndForgetAsync(RefreshTabCountsTask(), IsBusy["Details"]);
    }

    #endregion

    #region View Task

    public RelayCommand<object> ViewTaskCommand { get; private set; } = null!;

    public void ViewTask(object? task)
    {
        // A fresh id per view lets `ReloadTaskMsgReceived` match a reload request to this window
        // only.
        _reloadTaskCallbackId = Guid.NewGuid();

        // From Tasks Tab List
        if (task is TasksList tasksList) WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg((int)ModuleType.Tasks, tasksList.Id, _reloadTaskCallbackId!));

        // From Criteria Tab
        if (task is DetailExtraInfo detailExtraInfo) WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg((int)ModuleType.Tasks, detailExtraInfo.Id, _reloadTaskCallbackId!));
    }

    #endregion

    #region Unlink Task

    public RelayCommand<object> UnlinkTaskCommand { get; private set; } = null!;

    public void UnlinkTask(object? task)
    {
        // Nothing is sent to the API unless the warning is confirmed.
        if (!ConfirmWindow.ShowWarning("Remove Task", "Confirm Remove Task?", "Remove Task")) return;
        TaskUtilities.FireAndForgetAsync(UnlinkTaskTask(task), IsBusy["Tasks"], IsBusy["Details"], "Removing Task");
    }

    public async Task UnlinkTaskTask(object? task)
    {
        // handle back end api call
        if (task is TasksList tasksList) await Api.ServiceLocator.Base(Module).Tasks.RemoveAsync(InstanceId, tasksList.TaskId);
        // A `TasksList` row is removed by its `TaskId`, while a `DetailExtraInfo` row is removed
        // by its `Id`.
        if (task is DetailExtraInfo detailExtraInfo) await Api.ServiceLocator.Base(Module).Tasks.RemoveAsync(InstanceId, detailExtraInfo.Id);
        this.AlertUI("Task Removed");
        await GetTasksTask();
        await RefreshTabCountsTask();
    }

    #endregion

    // Property
    public List<TasksList>? Tasks
    {
        get => _tasks;
        set => SetProperty(ref _tasks, value);
    }

    #endregion

    #region Test Sign-Offs

    // Trigger when tab navigated to
    private void OnNavToTestSignOffs()
    {
        // Passing false skips the "Reloaded" alert on plain tab navigation.
        TaskUtilities.FireAndForgetAsync(ReloadTestSignOffsTask(false), IsBusy["TestSignOff"], "Getting Test Sign-Offs");
    }

    // Setup commands for when the view is loaded
    private void WireNewTestSignOffCommands()
    {
        NewTestSignOffCommand = new RelayCommand(NewTestSignOff, () => Api.User.CanWrite(Module) && IsNotLad());
        // The command parameter is the test result id passed to the wizard.
        UpdateTestSignOffCommand = new RelayCommand<int>(UpdateTestSignOff, x => Api.User.CanWrite(Module) && IsNotLad());

        ReloadTestSignOffsCommand = new RelayCommand(ReloadTestSignOffs, () => Api.User.CanRead(Module));

        TestSignOffsLockArchiveDeleteCtxCommand = new RelayCommand<string>(TestSignOffsLockArchiveDelete, x => Api.User.CanWrite(Module) && IsNotLad());
        TestSignOffsSendEmailCtxCommand = new RelayCommand<string>(TestSignOffsSendEmail, x => Api.User.CanEmail(Module) && IsNotLad());
        // There is no can-execute check, so copying URLs stays enabled for every user.
        TestSignOffsCopyUrlCtxCommand = new RelayCommand(TestSignOffsCopyUrl);
    }

    // sets the can execute state for all commands, as called by the task when it has completed.
    private void CanExecuteChangedTestSignOffsCommands()
    {
        // The copy and reload commands are not notified here.
        NewTestSignOffCommand.NotifyCanExecuteChanged();
        UpdateTestSignOffCommand.NotifyCanExecuteChanged();

        TestSignOffsLockArchiveDeleteCtxCommand.NotifyCanExecuteChanged();
        TestSignOffsSendEmailCtxCommand.NotifyCanExecuteChanged();
    }


    // Property
    public List<TestSignOffListItem>? TestSignOffs
    {
        get => _testSignOffs;
        set => SetProperty(ref _testSignOffs, value);
    }

    // Property
    public bool IncludeArchiveTestSignOffs
    {
        get => _includeArchiveTestSignOffs;
        set => SetProperty(ref _includeArchiveTestSignOffs, value);
    }

    #region New test Sign-Off

    /// <summary>
    ///     Create a new test sign off
    /// </summary>
    public RelayCommand NewTestSignOffCommand { get; private set; } = null!;

    public void NewTestSignOff()
    {
        // The wizard is built lazily, and `Closed` is subscribed only at creation, so reuse never
        // stacks handlers. `NewTestSignOff` and `UpdateTestSignOff` share this instance and differ
        // only in the reset call.
        if (_newTestWizard == null)
        {
            _newTestWizard = new NewTestWizardWindow();
            _newTestWizard.Closed += NewTestWizard_Closed;
        }

        _newTestWizard.ResetNew(Module, InstanceId);
        _newTestWizard.ShowDialog();
    }

    #endregion

    #region Update Test Sign-Off

    /// <summary>
    ///     Update a test sign off
    /// </summary>
    public RelayCommand<int> UpdateTestSignOffCommand { get; private set; } = null!;

    public void UpdateTestSignOff(int testResultId)
    {
        if (_newTestWizard == null)
        {
            _newTestWizard = new NewTestWizardWindow();
            _newTestWizard.Closed += NewTestWizard_Closed;
        }

        _newTestWizard.ResetExisting(Module, InstanceId, testResultId);
        _newTestWizard.ShowDialog();
    }

    private void NewTestWizard_Closed(object? sender, WindowClosedEventArgs e)
    {
        // Every close of the wizard, saved or cancelled, reloads the list with an alert.
        TaskUtilities.FireAndForgetAsync(ReloadTestSignOffsTask(true), IsBusy["TestSignOff"], "Getting Test Sign-Offs");
    }

    #endregion

    #region Reload Test Sign-Offs

    public RelayCommand ReloadTestSignOffsCommand { get; private set; } = null!;

    public void ReloadTestSignOffs()
    {
        TaskUtilities.FireAndForgetAsync(ReloadTestSignOffsTask(true), IsBusy["TestSignOff"], "Getting Test Sign-Offs");
    }

    public async Task ReloadTestSignOffsTask(bool alertUI)
    {
        // Archived rows are included only when `IncludeArchiveTestSignOffs` is set; changing that
        // flag has no effect until the next reload.
        TestSignOffs = await Api.ServiceLocator.Base(Module).TestSignOffs.GetResultsForInstanceAsync(InstanceId, IncludeArchiveTestSignOffs);
        if (alertUI) this.AlertUI("Reloaded Test Sign-Offs");
        await RefreshTabCountsTask();
    }

    #endregion

    #region Email Test Sign-Offs

    public RelayCommand<string> TestSignOffsSendEmailCtxCommand { get; private set; } = null!;

    private void TestSignOffsSendEmail(string? emailTypeName)
    {
        TaskUtilities.FireAndForgetAsync(TestSignOffsSendEmailTask(emailTypeName), IsBusy["TestSignOff"], "Sending Test Sign-Offs Emails");
    }

    private async Task TestSignOffsSendEmailTask(string? emailTypeName)
    {
        // Any locked row blocks the whole send with an error dialog; this check runs before the
        // empty-selection check.
        if (GetSelectedItems().Any(x => x.IsLocked))
        {
            ConfirmWindow.ShowErrorMessage("Locked Test Sign-Offs", "Selected Test Sign-Off(s) contain Locked Tests, please unlock these before continuing.","OK");
            return;
        }
        var ids = GetSelectedIds();
        if (ids.Count == 0)
        {
            this.AlertUI("No Test Sign-Offs selected on the Grid", MsMessageStatus.Warning);
            return;
        }

        // The parse is case-insensitive and its result only labels the dialog title; on failure
        // the enum's default shows there. The API still receives the raw name, trimmed and
        // lower-cased.
        Enum.TryParse(emailTypeName, true, out Std5EmailTypes emailType);
        _scheduleSendEmailWindow ??= new ScheduleSendEmailWindow();
        _scheduleSendEmailWindow.Reset($"Test Sign-Off Email: {emailType}", true);
        var result = _scheduleSendEmailWindow.ShowDialog();
        if (result != true)
            return;
        // The scheduling options are read only after the dialog is confirmed.
        var scheduledDateTime = _scheduleSendEmailWindow.GetScheduleEmailDateTime();
        var spreadHours = _scheduleSendEmailWindow.GetSpreadEmailsHours();
        var jitParsing = _scheduleSendEmailWindow.IsJitParsing();
        var duplicationLookBack = _scheduleSendEmailWindow.GetDuplicationLookBack();
        
        var msg = await Api.Emails.SendTestSignOffEmailsAsync(Module, ids, emailTypeName!.TrimSafe().ToLower(), new EmailOptions(scheduledDateTime, spreadHours, jitParsing, duplicationLookBack));
        if (msg != null) this.AlertUI(msg);
        await ReloadTestSignOffsTask(false);
    }

    #endregion

    #region Lock Archive Delete Test Sign-Offs

    public RelayCommand<string> TestSignOffsLockArchiveDeleteCtxCommand { get; private set; } = null!;

    private void TestSignOffsLockArchiveDelete(string? cmd)
    {
        TaskUtilities.FireAndForgetAsync(TestSignOffsLockArchiveDeleteTask(cmd), IsBusy["TestSignOff"], "Updating Test Sign-Offs");
    }

    private async Task TestSignOffsLockArchiveDeleteTask(string? cmd)
    {
        var ids = GetSelectedIds();
        if (ids.Count == 0)
        {
            this.AlertUI("No Test Sign-Offs selected on the Grid", MsMessageStatus.Warning);
            return;
        }

        // Only delete asks for confirmation, with the row count in the text, e.g. 3 selected rows
        // give "Delete 3 Test Sign-Off(s)".
        if (cmd!.TrimSafe().ToLower() == "delete")
        {
            if (!ConfirmWindow.ShowConfirm("Confirm Delete", $"Delete {ids.Count} Test Sign-Off(s). This can not be undone ?",
                "Delete"))
                return;
        }

        MsMessage? msg = null;
        // The command text is compared trimmed and lower-cased, so "Lock" matches too. An unknown
        // value makes no API call and leaves `msg` null, but the list is still reloaded.
        switch (cmd!.TrimSafe().ToLower())
        {
            case "lock":
                msg = await Api.ServiceLocator.Base(Module).TestSignOffs.LockAsync(ids, true);
                break;
            case "unlock":
                msg = await Api.ServiceLocator.Base(Module).TestSignOffs.LockAsync(ids, false);
                break;
            case "archive":
                msg = await Api.ServiceLocator.Base(Module).TestSignOffs.ArchiveAsync(ids, true);
                break;
            case "unarchive":
                msg = await Api.ServiceLocator.Base(Module).TestSignOffs.ArchiveAsync(ids, false);
                break;
            case "delete":
                msg = await Api.ServiceLocator.Base(Module).TestSignOffs.DeleteAsync(ids);
                break;
        }

        if (msg != null) this.AlertUI(msg);
        await ReloadTestSignOffsTask(false);
    }

    #endregion

    #region Copy Url Test Sign-Offs

    public RelayCommand TestSignOffsCopyUrlCtxCommand { get; private set; } = null!;

    private void TestSignOffsCopyUrl()
    {
        if (SelectedItems == null || SelectedItems.Count == 0)
        {
            this.AlertUI("No rows selected to copy from");
            return;
        }
        // Each URL is prefixed with a newline and the result is trimmed, so rows a and b build
        // "\na\nb", which becomes "a\nb".
        var clipText = SelectedItems.Aggregate("", (current, item) => current + (Environment.NewLine + item.TestSignOffUrl));
        clipText = clipText.TrimSafe();
        try
        {
            // `Clipboard.SetText` can throw while another process holds the clipboard; the failure
            // is reported and the count message skipped.
            System.Windows.Clipboard.SetText(clipText);
        }
        catch (Exception _)
        {
            this.AlertUI("Clipboard access was unavailable, please try again.", MsMessageStatus.Warning);
            return;
        }
        this.AlertUI($"{SelectedItems.Count} Urls copied to the clipboard");
    }

    #endregion

    /// <summary>
    /// Maps the selected grid rows to their `TestResultId`s in selection order, keeping any
    /// duplicates, and returns an empty list when nothing is selected. The email and
    /// lock/archive/delete actions use it.
    /// </summary>
    protected List<int> GetSelectedIds()
    {
        if (SelectedItems == null || SelectedItems.Count == 0)
            return new List<int>();

        var ids = new List<int>();
        foreach (var item in SelectedItems)
        {
            ids.Add(item.TestResultId);
        }
        return ids;
    }

    #endregion
}
