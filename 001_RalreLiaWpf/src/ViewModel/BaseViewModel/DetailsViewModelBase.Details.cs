using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.History;
using RalreLia.Shared.Project.Notes;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Links;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.Windows;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

public partial class DetailsViewModelBase<TDetails>
{
    #region Details

    /// <summary>
    /// Raised after each load has put a new InstanceDetails in place.
    /// </summary>
    public event EventHandler InstanceLoaded;

    public RelayCommand? ReloadInstanceCommand { get; set; }
    public RelayCommand? UpdateInstanceCommand { get; set; }
    public RelayCommand? CreateNoteCommand { get; set; }
    public RelayCommand NewInstanceCommand { get; private set; }
    public RelayCommand CloneInstanceCommand { get; private set; }
    public RelayCommand<string> LockInstanceCommand { get; private set; }
    public RelayCommand<string> ArchiveInstanceCommand { get; private set; }
    public RelayCommand<string> DeleteInstanceCommand { get; private set; }
    public RelayCommand<object> AddToBlueprintCommand { get; private set; }
    public RelayCommand AddToDeploymentUnitCommand { get; private set; }
    public RelayCommand RemoveFromDeploymentUnitCommand { get; private set; }

    public bool ShowDeploymentUnitToolbar
    {
        get => _showDeploymentUnitToolbar;
        set => SetProperty(ref _showDeploymentUnitToolbar, value);
    }

    private void WireDetailsTabCommands()
    {
        ReloadInstanceCommand = new RelayCommand(ReloadInstance, () => Api.User.CanRead(Module));
        UpdateInstanceCommand = new RelayCommand(UpdateInstance, CanChangeDetails);
        CreateNoteCommand = new RelayCommand(CreateNote, () => Api.User.CanWrite(Module) && InstanceDetails != null);
        NewInstanceCommand = new RelayCommand(NewInstance, () => Api.User.CanCreate(Module));
        CloneInstanceCommand = new RelayCommand(CloneInstance, () => Api.User.CanCreate(Module) && InstanceDetails != null);
        // Lock, archive and delete share one handler; the parameter names the action.
        LockInstanceCommand = new RelayCommand<string>(LockArchiveDeleteInstance, CanLockSetting);
        ArchiveInstanceCommand = new RelayCommand<string>(LockArchiveDeleteInstance, CanArchiveRecord);
        DeleteInstanceCommand = new RelayCommand<string>(LockArchiveDeleteInstance, CanDeleteRecord);
        AddToBlueprintCommand = new RelayCommand<object>(AddToBlueprint, _ => Api.User.CanWrite(Module) && IsNotLad());
        AddToDeploymentUnitCommand = new RelayCommand(AddToDeploymentUnit, () => Api.User.IsInRole("DeploymentUnit-PopulateDeploymentUnits"));
        RemoveFromDeploymentUnitCommand = new RelayCommand(RemoveFromDeploymentUnit, () => Api.User.IsInRole("DeploymentUnit-PopulateDeploymentUnits"));
    }

    private void CanExecuteChangedDetailsCommands()
    {
        UpdateInstanceCommand.NotifyCanExecuteChanged();
        CreateNoteCommand.NotifyCanExecuteChanged();
        CloneInstanceCommand.NotifyCanExecuteChanged();
        LockInstanceCommand.NotifyCanExecuteChanged();
        ArchiveInstanceCommand.NotifyCanExecuteChanged();
        DeleteInstanceCommand.NotifyCanExecuteChanged();
        AddToBlueprintCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Loads the given item; the tab in focus then loads its own data for it.
    /// </summary>
    public void GetInstance(int newInstanceId)
    {
        // Set before loading because GetInstanceTask reads InstanceId.
        InstanceId = newInstanceId;
        TaskUtilities.FireAndForgetAsync(GetInstanceTask(false, true), IsBusy["Details"], "Getting Details");
    }

    public void ReloadInstance()
    {
        TaskUtilities.FireAndForgetAsync(GetInstanceTask(true, true), IsBusy["Details"], "Reloading Details");
    }

    /// <summary>
    /// Loads the item; with loadInFocusTab the tab in focus then loads its data for it. Other
    /// loads leave the tab alone, because a tab that reloads the instance (the schedule config)
    /// would load itself again.
    /// </summary>
    protected async Task GetInstanceTask(bool isReload, bool loadInFocusTab = false)
    {
        // 0 means no item, the state of a grid's details panel before a row is picked.
        if (InstanceId == 0) return;

        _loadingInstanceId = InstanceId;
        TDetails details = await GetInstanceBase<TDetails>(InstanceId);
        // A slower load for an item the user has already left is dropped.
        if (_loadingInstanceId != InstanceId) return;

        InstanceDetails = details;
        SetTabCounts();
        Notes.GetInstanceNotes(InstanceId);
        // Surveys are read-only when the item is locked or deleted.
        SurveyService.SetInstanceId(InstanceId, !IsNotLad());
        CanExecuteChanged();

        InstanceLoaded?.Invoke(this, EventArgs.Empty);
        (this as IInstanceLoaded)?.OnInstanceLoaded();
        if (loadInFocusTab)
            InFocusTabChangedBase();

        if (isReload)
            this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Info) { AddToSideBar = false });
    }

    private void UpdateInstance()
    {
        TaskUtilities.FireAndForgetAsync(UpdateInstanceTask(), IsBusy["Details"], "Updating Details");
    }

    protected async Task UpdateInstanceTask(bool alertUI = true)
    {
        await UpdateInstanceBase(InstanceDetails);
        // The save is broadcast so open grids and boards can refresh the item.
        WeakReferenceMessenger.Default.Send(new BroadcastItemSaveMsg(Module, InstanceId));

        if (alertUI)
            this.AlertUI(ModuleConfig.ModuleSettings.SingularName + " Saved");

        await GetInstanceTask(false);
    }

    /// <summary>
    /// Before user quits an item details page, this method is called. False keeps the user on
    /// the page.
    /// </summary>
    public bool LastChanceSaveCheck()
    {
        // With no loaded details, or no edits, leaving needs no prompt.
        if (InstanceDetails is not { HasUpdates: true })
            return true;

        // A null result means Cancel, false means Don't Save, and true means Save.
        bool? shouldContinue = ConfirmWindow.ShowWarningCancel("Unsaved Changes",
            $"{InstanceDetails.GetTitle(ProjectConfig.Project)} has unsaved changes that will be lost.",
            "Save", "Don't Save", "Cancel", false);

        if (!shouldContinue.HasValue)
            return false;

        if (shouldContinue.Value)
        {
            try
            {
                Task.Run(() => UpdateInstanceBase(InstanceDetails)).GetAwaiter().GetResult();
                WeakReferenceMessenger.Default.Send(new BroadcastItemSaveMsg(Module, InstanceId));
            }
            catch (Exception ex)
            {
                this.AlertUI(ex.Message, MsMessageStatus.Error);
                return false;
            }
        }

        return true;
    }

    private void CreateNote()
    {
        Notes.CreateNote(new NewNote
        {
            InstanceId = InstanceId,
            ProcessId = InstanceDetails.ProcessId,
            SubProcessId = InstanceDetails.SubProcessId
        });
    }

    private void NewInstance()
    {
        TaskUtilities.FireAndForgetAsync(NewInstanceTask(), IsBusy["Details"], "Creating New Item");
    }

    /// <summary>
    /// Shows the new-item dialog and creates the item. Returns the new id, or null when the
    /// dialog is cancelled or disabled. The new item opens in a window of its own.
    /// </summary>
    protected async Task<int?> NewInstanceTask()
    {
        _newItemWindow ??= new NewItemWindow(ProjectConfig, Module);
        _newItemWindow.HideOpenDetailsInNewWindowOption();
        _newItemWindow.Reset(null);

        if (!_newItemWindow.IsEnabled || _newItemWindow.ShowDialog() != true)
        {
            IsBusy["Details"].IsBusy = false;
            return null;
        }

        int newId = await CreateInstance(_newItemWindow);
        WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(Module, newId));
        return newId;
    }

    private void CloneInstance()
    {
        _cloneItemWindow ??= new CloneItemWindow(ProjectConfig, Module);
        _cloneItemWindow.Init(InstanceDetails.GetTitle(ProjectConfig.Project), InstanceId);

        if (_cloneItemWindow.ShowDialog() != true) return;

        TaskUtilities.FireAndForgetAsync(CloneInstanceTask(_cloneItemWindow.CloneNewItem), IsBusy["Details"], "Cloning Item");
    }

    private async Task CloneInstanceTask(CloneNewItem cloneNewItem)
    {
        MsMessage msg = await Api.ServiceLocator.Base(Module).Update.CloneAsync(cloneNewItem);
        this.AlertUI(msg);
    }

    private void LockArchiveDeleteInstance(string cmd)
    {
        // The parameter is matched to the enum by name, ignoring case. Unknown names do nothing.
        if (!Enum.TryParse(cmd, true, out LockArchiveDelete lad)) return;

        string title = InstanceDetails.GetTitle(ProjectConfig.Project);
        bool confirmed = lad == LockArchiveDelete.Delete
            ? ConfirmWindow.ShowDelete($"Confirm {lad}", $"{lad} '{title}'?", lad.ToString())
            : ConfirmWindow.ShowConfirm($"Confirm {lad}", $"{lad} '{title}'?", lad.ToString());
        if (!confirmed) return;

        TaskUtilities.FireAndForgetAsync(LockArchiveDeleteInstanceTask(lad), IsBusy["Details"], "Updating Status");
    }

    private async Task LockArchiveDeleteInstanceTask(LockArchiveDelete lad)
    {
        var update = Api.ServiceLocator.Base(Module).Update;
        List<int> ids = [InstanceId];
        MsMessage msg = lad switch
        {
            LockArchiveDelete.Lock => await update.LockAsync(ids, true),
            LockArchiveDelete.Unlock => await update.LockAsync(ids, false),
            LockArchiveDelete.Archive => await update.ArchiveAsync(ids, true),
            LockArchiveDelete.Unarchive => await update.ArchiveAsync(ids, false),
            // The details screen deletes the same way as the grid: always a hard delete.
            LockArchiveDelete.Delete => await update.DeleteAsync(ids, true, true),
            _ => await update.DeleteAsync(ids, false, false),
        };
        this.AlertUI(msg);

        // A hard-deleted item cannot be loaded again.
        if (lad == LockArchiveDelete.Delete) return;
        await GetInstanceTask(false);
    }

    /// <summary>
    /// Adds the item to the blueprint picked on the details tab; a folder can not take items.
    /// </summary>
    private void AddToBlueprint(object item)
    {
        if (item is not BlueprintTreeItem { IsBlueprint: true } blueprint) return;

        TaskUtilities.FireAndForgetAsync(AddToBlueprintTask(blueprint.ItemId), IsBusy["Details"], "Updating Blueprints");
    }

    private async Task AddToBlueprintTask(int blueprintId)
    {
        MsMessage msg = await Api.ServiceLocator.Base(Module).Blueprints.AddToBlueprintIdAsync([InstanceId], blueprintId);
        this.AlertUI(msg);
        await RefreshTabCountsTask();
    }

    private void AddToDeploymentUnit()
    {
        TaskUtilities.FireAndForgetAsync(AddToDeploymentUnitTask(), IsBusy["Details"], "Adding to Deployment Unit");
    }

    /// <summary>
    /// Adds the item to the deployment unit picked from the units of its module and, for a user
    /// who may set slots, sets its slot from the slot window as the grid's menu does. Cancelling
    /// either window changes nothing.
    /// </summary>
    private async Task AddToDeploymentUnitTask()
    {
        string unitName = ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName;
        _duSelectorWindow ??= new ItemSelectorWindow();
        List<DeploymentUnitsList> units = await Api.DeploymentUnits.Filters.ByTargetModuleAsync((int)Module);
        _duSelectorWindow.SetupDialog($"Select {unitName}", $"Add to {unitName}", units, false, $"Add To {unitName}", true);
        if (_duSelectorWindow.ShowDialog() != true) return;

        bool setSlot = Api.User.IsInRole("DeploymentUnit-CustomiseSchedulingSlots");
        if (setSlot)
        {
            _duUpdateSlotWindow ??= new DeploymentUnitUpdateSlotWindow();
            _duUpdateSlotWindow.LoadForm(ModuleConfig);
            if (_duUpdateSlotWindow.ShowDialog() != true) return;
        }

        int duId = _duSelectorWindow.SelectedItem<DeploymentUnitsList>().Id;
        this.AlertUI(await Api.DeploymentUnits.AddItemsAsync(duId, [InstanceId], (int)Module));
        if (setSlot)
        {
            this.AlertUI(await Api.DeploymentUnits.UpdateManyMigrationSlotsAsync(duId, [_duUpdateSlotWindow.GetUpdate(InstanceId)]));
        }
        await GetInstanceTask(false);
    }

    private void RemoveFromDeploymentUnit()
    {
        if (!ConfirmWindow.ShowDelete("Confirm Remove", $"Remove '{InstanceDetails.GetTitle(ProjectConfig.Project)}' from its {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName}? Note, this will clear the Migration Slot if present.", "Remove"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(RemoveFromDeploymentUnitTask(), IsBusy["Details"], "Removing from Deployment Unit");
    }

    private async Task RemoveFromDeploymentUnitTask()
    {
        this.AlertUI(await Api.DeploymentUnits.RemoveItemsAsync([InstanceId], (int)Module));
        await GetInstanceTask(false);
    }

    /// <summary>
    /// Fetches the item again to bring the tab counts up to date, leaving any unsaved edits of the
    /// loaded item in place.
    /// </summary>
    protected async Task RefreshTabCountsTask()
    {
        if (InstanceId == 0 || InstanceDetails == null) return;

        TDetails details = await GetInstanceBase<TDetails>(InstanceId);
        if (details.Id != InstanceId) return;

        InstanceDetails.ExtraInfo = details.ExtraInfo;
        SetTabCounts();
        (this as IInstanceLoaded)?.OnTabCountsLoaded();
    }

    /// <summary>
    /// Each label is rebuilt from its display name, so counts never stack up across loads. A tab
    /// named "Links" with three entries in ExtraInfo becomes "Links (3)".
    /// </summary>
    private void SetTabCounts()
    {
        foreach (string key in ModuleConfig.TabDictionary.Keys)
        {
            string tabName = ModuleConfig.TabDictionary[key].DisplayName;
            if (InstanceDetails.ExtraInfo != null && InstanceDetails.ExtraInfo.ContainsKey(key))
            {
                tabName += $" ({InstanceDetails.ExtraInfo[key].Count})";
            }

            TabDictionary[key].String = tabName;
        }
    }

    #endregion

    #region Tabs & In Focus

    /// <summary>
    /// The x:Name of the details tab in focus. Each tab loads its data when it gains focus.
    /// </summary>
    public string InFocusTab
    {
        get => _inFocusTab;
        set
        {
            SetProperty(ref _inFocusTab, value);
            InFocusTabChangedBase();
        }
    }

    public Dictionary<int, LinkTabInstance> LinkTabs
    {
        get => _linkTabs;
        set => SetProperty(ref _linkTabs, value);
    }

    private void InFocusTabChangedBase()
    {
        if (string.IsNullOrEmpty(InFocusTab) || InstanceId == 0)
            return;

        switch (InFocusTab.ToLower())
        {
            case "tabattachments":
                OnNavToAttachments();
                break;
            case "tabcontacts":
                OnNavToContacts();
                break;
            case "tabdefects":
                OnNavToDefects();
                break;
            case "tabtasks":
                OnNavToTasks();
                break;
            case "tabtestsignoffs":
                OnNavToTestSignOffs();
                break;
            case "tabdatamining":
                OnNavToDatamining();
                break;
            case "tabhistory":
                GetHistory();
                break;
            case "tabsurveys":
                SurveyService.OnNavToSurveys();
                break;
            case "tabdependencies":
                GetDependencies();
                break;
            case "tablinkstab1":
            case "tablinkstab2":
            case "tablinkstab3":
            case "tablinkstab4":
                IsBusy["Links"].IsBusy = true;
                TaskUtilities.FireAndForgetAsync(LoadLinks(InFocusTab[^1] - '0'), IsBusy["Links"], "Getting Links");
                break;
        }

        // A custom form tab also loads its form. The tab name is completed into the registered
        // form name.
        if (CustomFormTypes.TryCompleteFormName(Module, InFocusTab, out string completeName))
        {
            GetCustomForm(completeName);
        }

        (this as IInFocusTabChanged)?.InFocusTabChanged();
    }

    #endregion

    #region History

    public Dictionary<HistoryReportType, string> HistoryTypes { get; private set; }

    public RelayCommand GetHistoryCommand { get; private set; }

    private void WireHistoryCommands()
    {
        HistoryTypes = new Dictionary<HistoryReportType, string>
        {
            { HistoryReportType.Details, "Details" },
            { HistoryReportType.CustomForm, "Custom Forms" },
            { HistoryReportType.Links, "Links" },
            { HistoryReportType.TestSignOff, "Test Sign-Offs" },
            { HistoryReportType.Survey, "Surveys" },
        };
        // The default range runs from midnight seven days ago to midnight tomorrow, so the whole
        // of today is included.
        _historyStartTime = DateTime.Now.Date.AddDays(-7);
        _historyEndTime = DateTime.Now.Date.AddDays(1);
        // Set before the command exists; InFocusTab is still null here, so nothing loads.
        ActiveHistory = HistoryReportType.Details;

        GetHistoryCommand = new RelayCommand(GetHistory, () => Api.User.CanRead(Module));
    }

    public HistoryReportType ActiveHistory
    {
        get => _activeHistory;
        set
        {
            SetProperty(ref _activeHistory, value);
            // Only the grid of the chosen history type is shown.
            DetailsHistoryVisibility = value == HistoryReportType.Details ? Visibility.Visible : Visibility.Collapsed;
            CustomFormsHistoryVisibility = value == HistoryReportType.CustomForm ? Visibility.Visible : Visibility.Collapsed;
            LinksHistoryVisibility = value == HistoryReportType.Links ? Visibility.Visible : Visibility.Collapsed;
            TestSignOffHistoryVisibility = value == HistoryReportType.TestSignOff ? Visibility.Visible : Visibility.Collapsed;
            SurveyHistoryVisibility = value == HistoryReportType.Survey ? Visibility.Visible : Visibility.Collapsed;

            // History is fetched again only while the history tab is in focus.
            if (InFocusTab?.ToLower() == "tabhistory")
                GetHistory();
        }
    }

    public DateTime? HistoryStartTime
    {
        get => _historyStartTime;
        set => SetProperty(ref _historyStartTime, value);
    }

    public DateTime? HistoryEndTime
    {
        get => _historyEndTime;
        set => SetProperty(ref _historyEndTime, value);
    }

    public bool VerboseHistory
    {
        get => _verboseHistory;
        set => SetProperty(ref _verboseHistory, value);
    }

    public Visibility DetailsHistoryVisibility
    {
        get => _detailsHistoryVisibility;
        set => SetProperty(ref _detailsHistoryVisibility, value);
    }

    public List<DetailsHistoryView> DetailsHistory
    {
        get => _detailsHistory;
        set => SetProperty(ref _detailsHistory, value);
    }

    public Visibility CustomFormsHistoryVisibility
    {
        get => _customFormsHistoryVisibility;
        set => SetProperty(ref _customFormsHistoryVisibility, value);
    }

    public List<CustomFormsHistoryView> CustomFormsHistory
    {
        get => _customFormsHistory;
        set => SetProperty(ref _customFormsHistory, value);
    }

    public Visibility LinksHistoryVisibility
    {
        get => _linksHistoryVisibility;
        set => SetProperty(ref _linksHistoryVisibility, value);
    }

    public List<LinksHistoryView> LinksHistory
    {
        get => _linksHistory;
        set => SetProperty(ref _linksHistory, value);
    }

    public Visibility TestSignOffHistoryVisibility
    {
        get => _testSignOffHistoryVisibility;
        set => SetProperty(ref _testSignOffHistoryVisibility, value);
    }

    public List<TestSignOffsHistoryView> TestSignOffHistory
    {
        get => _testSignOffHistory;
        set => SetProperty(ref _testSignOffHistory, value);
    }

    public Visibility SurveyHistoryVisibility
    {
        get => _surveyHistoryVisibility;
        set => SetProperty(ref _surveyHistoryVisibility, value);
    }

    public List<SurveysHistoryView> SurveyHistory
    {
        get => _surveyHistory;
        set => SetProperty(ref _surveyHistory, value);
    }

    private void GetHistory()
    {
        TaskUtilities.FireAndForgetAsync(GetHistoryTask(), IsBusy["History"], "Getting History");
    }

    /// <summary>
    /// Only the history type currently selected is fetched, for the current date range.
    /// </summary>
    private async Task GetHistoryTask()
    {
        var history = Api.ServiceLocator.Base(Module).History;
        // Survey and sign-off history is keyed by the module's id field, e.g. AppId.
        string idType = ModuleTypeHelper.GetModuleIdFieldName(Module, false);
        switch (ActiveHistory)
        {
            case HistoryReportType.Details:
                DetailsHistory = await history.GetDetailsHistoryAsync(InstanceId, HistoryStartTime, HistoryEndTime, VerboseHistory);
                break;
            case HistoryReportType.CustomForm:
                CustomFormsHistory = await history.GetCustomFormHistoryAsync(InstanceId, HistoryStartTime, HistoryEndTime);
                break;
            case HistoryReportType.Links:
                LinksHistory = await history.GetLinksHistoryAsync(InstanceId, HistoryStartTime, HistoryEndTime);
                break;
            case HistoryReportType.TestSignOff:
                TestSignOffHistory = await history.GetTestSignOffHistoryAsync(idType, InstanceId, HistoryStartTime, HistoryEndTime, VerboseHistory);
                break;
            case HistoryReportType.Survey:
                SurveyHistory = await history.GetSurveyHistoryAsync(idType, InstanceId, HistoryStartTime, HistoryEndTime, VerboseHistory);
                break;
        }
    }

    #endregion

    #region Defects

    public ObservableCollection<DefectsList> Defects
    {
        get => _defects;
        set => SetProperty(ref _defects, value);
    }

    public RelayCommand<object> ViewDefectCommand { get; private set; }

    private void ViewDefect(object defect)
    {
        if (defect is DefectsList defectsList) PopOutDetails(ModuleType.Defects, defectsList.Id);
        if (defect is DetailExtraInfo detailExtraInfo) PopOutDetails(ModuleType.Defects, detailExtraInfo.Id);
    }

    /// <summary>
    /// Grid rows are removed by DefectId and extra-info rows by Id, as for tasks.
    /// </summary>
    private async Task UnlinkDefectTask(object defect)
    {
        if (defect is DefectsList defectsList) await Api.ServiceLocator.Base(Module).Defects.RemoveAsync(InstanceId, defectsList.DefectId);
        if (defect is DetailExtraInfo detailExtraInfo) await Api.ServiceLocator.Base(Module).Defects.RemoveAsync(InstanceId, detailExtraInfo.Id);
        this.AlertUI("Defect Removed");
        await GetDefectsTask();
        await RefreshTabCountsTask();
    }

    #endregion

    #region Dependencies

    public RelayCommand ReloadDependenciesCommand { get; private set; }
    public RelayCommand AddDependencyCommand { get; private set; }
    public RelayCommand<ProjectMembership?> AddOtherProjectDependencyCommand { get; private set; }
    public RelayCommand<DependencyTreeItem> RemoveDependencyCommand { get; private set; }

    private void WireDependenciesCommands()
    {
        ReloadDependenciesCommand = new RelayCommand(GetDependencies, () => Api.User.CanRead(Module));
        AddDependencyCommand = new RelayCommand(() => AddDependency(null), () => Api.User.CanWrite(Module) && IsNotLad());
        AddOtherProjectDependencyCommand = new RelayCommand<ProjectMembership?>(AddDependency, _ => Api.User.CanWrite(Module) && IsNotLad());
        RemoveDependencyCommand = new RelayCommand<DependencyTreeItem>(RemoveDependency, _ => Api.User.CanWrite(Module) && IsNotLad());
    }

    private void CanExecuteChangedDependenciesCommands()
    {
        AddDependencyCommand.NotifyCanExecuteChanged();
        AddOtherProjectDependencyCommand.NotifyCanExecuteChanged();
        RemoveDependencyCommand.NotifyCanExecuteChanged();
    }

    public bool ShowDependenciesAsTree
    {
        get => _showDependenciesAsTree;
        set
        {
            SetProperty(ref _showDependenciesAsTree, value);
            GetDependencies();
        }
    }

    public List<DependencyTreeItem> DependencyOnList
    {
        get => _dependencyOnList;
        set => SetProperty(ref _dependencyOnList, value);
    }

    public List<DependencyTreeItem> DependencyOfList
    {
        get => _dependencyOfList;
        set => SetProperty(ref _dependencyOfList, value);
    }

    public List<DependencyTreeItem> DependencyOnTree
    {
        get => _dependencyOnTree;
        set => SetProperty(ref _dependencyOnTree, value);
    }

    public List<DependencyTreeItem> DependencyOfTree
    {
        get => _dependencyOfTree;
        set => SetProperty(ref _dependencyOfTree, value);
    }

    private void GetDependencies()
    {
        if (InstanceId == 0) return;
        TaskUtilities.FireAndForgetAsync(GetDependenciesTask(), IsBusy["Dependencies"], "Getting Dependencies");
    }

    /// <summary>
    /// Splits the report into what this item depends on and what depends on it, as flat lists or
    /// as trees built from each row's depth.
    /// </summary>
    private async Task GetDependenciesTask()
    {
        DependencyReport report = await Api.ServiceLocator.Base(Module).Dependencies
            .GetDependenciesAsync(InstanceId, ShowDependenciesAsTree, false, true, _maxDepth);

        List<DependencyTreeItem> items = (report?.Items ?? []).Select(x => new DependencyTreeItem
        {
            Id = x.InstanceId, Module = x.Module, ModuleId = x.ModuleId, ProjectId = x.ProjectId,
            InstanceId = x.InstanceId, ItemName = x.ItemName, Process = x.Process, Depth = x.Depth,
            IsTopLevel = x.IsTopLevel, IsDependency = x.IsDependency, TierDepth = x.TierDepth
        }).ToList();

        List<DependencyTreeItem> on = items.Where(x => x.IsDependency).ToList();
        List<DependencyTreeItem> of = items.Where(x => !x.IsDependency).ToList();

        if (ShowDependenciesAsTree)
        {
            DependencyOnTree = BuildDependencyTree(on);
            DependencyOfTree = BuildDependencyTree(of);
        }
        else
        {
            DependencyOnList = on;
            DependencyOfList = of;
        }
    }

    /// <summary>
    /// Rows come in report order, so each row belongs under the nearest row above it that is one
    /// level shallower.
    /// </summary>
    private static List<DependencyTreeItem> BuildDependencyTree(List<DependencyTreeItem> rows)
    {
        List<DependencyTreeItem> roots = [];
        Stack<DependencyTreeItem> path = new();
        foreach (DependencyTreeItem row in rows)
        {
            while (path.Count > 0 && path.Peek().Depth >= row.Depth)
                path.Pop();

            if (path.Count == 0) roots.Add(row);
            else path.Peek().DependencyTree.Add(row);

            path.Push(row);
        }
        return roots;
    }

    /// <summary>
    /// Picks an item through global search, in this project or in the given other project, and
    /// makes this item depend on it.
    /// </summary>
    private void AddDependency(ProjectMembership? otherProject)
    {
        _addDependenciesWindow ??= new GlobalSearchWindow();
        _addDependenciesWindow.Reset(otherProject?.ProjectId ?? 0);
        if (_addDependenciesWindow.ShowDialog() != true) return;

        GlobalSearchViewDto item = _addDependenciesWindow.GetSelectedItem();
        if (item == null) return;

        TaskUtilities.FireAndForgetAsync(AddDependencyTask(item.ModuleId, otherProject?.ProjectId, item.Id), IsBusy["Dependencies"], "Adding Dependency");
    }

    private async Task AddDependencyTask(int moduleId, int? projectId, int id)
    {
        MsMessage msg = await Api.ServiceLocator.Base(Module).Dependencies.AddAsync(InstanceId, moduleId, projectId, [id]);
        this.AlertUI(msg);
        await GetDependenciesTask();
        await RefreshTabCountsTask();
    }

    private void RemoveDependency(DependencyTreeItem item)
    {
        if (item == null) return;
        if (!ConfirmWindow.ShowWarning("Remove Dependency", $"Remove the dependency on '{item.ItemName}'?", "Remove")) return;

        TaskUtilities.FireAndForgetAsync(RemoveDependencyTask(item), IsBusy["Dependencies"], "Removing Dependency");
    }

    private async Task RemoveDependencyTask(DependencyTreeItem item)
    {
        // An item of this project is sent with no project id, as when it was added.
        int? projectId = item.ProjectId == Api.ProjectId ? null : item.ProjectId;
        MsMessage msg = await Api.ServiceLocator.Base(Module).Dependencies.RemoveAsync(InstanceId, item.ModuleId, projectId, [item.InstanceId]);
        this.AlertUI(msg);
        await GetDependenciesTask();
        await RefreshTabCountsTask();
    }

    #endregion
}
