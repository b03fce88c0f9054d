/*
 * Drives a deployment unit's details screen: it loads the unit's schedule grid, slot
 * configuration, slot calendar and up to four related-item lists, and runs the commands that
 * change them. Switching tabs or finishing an instance or tab-count load starts background tasks.
 * Those tasks call the DeploymentUnits and per-module APIs and then assign the bound properties.
 * Most actions read the current grid or slot selection, confirm through a dialog, call the API,
 * and then reload the schedule and/or the schedule config. The ScheduleConfig setter rebuilds the
 * calendar appointments and refreshes command availability. For that reason the commands must be
 * wired before any config is assigned.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.DeploymentUnits.Support;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Registry;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.DeploymentUnits.Support;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;

namespace RalreLia.Wpf.ViewModel.DeploymentUnits;

/// <summary>
/// Details view model keyed by the deployment unit instance. Its InstanceDetails.TargetModuleId
/// decides which module's items fill the schedule grid and which related modules feed the four
/// related tabs.
/// </summary>
public class DeploymentUnitDetailsViewModel : DetailsViewModelBase<DeploymentUnitDetails>, IInFocusTabChanged,
    IInstanceLoaded, IDisposable
{
    #region Constructors

    public DeploymentUnitDetailsViewModel(int instanceId)
        : base(ModuleType.DeploymentUnits)
    {
        // Commands are wired before the instance is requested because the ScheduleConfig setter
        // calls NotifyCanExecuteChanged on three commands without a null check.
        WireCommands();
        GetInstance(instanceId);
    }

    public DeploymentUnitDetailsViewModel()
        : base(ModuleType.DeploymentUnits)
    {
        // No instance is requested here, so InstanceDetails stays null until loaded elsewhere; the
        // schedule-tab and header code both guard against that.
        WireCommands();
    }

    #endregion

    #region IInFocusTabChanged Implementation

    /// <summary>
    /// Dispatches on the focused tab's name, compared in lower case, and starts the matching
    /// background load. Tab names not listed in the switch do nothing.
    /// </summary>
    public void InFocusTabChanged()
    {
        if (string.IsNullOrEmpty(InFocusTab))
        {
            return;
        }

        switch (InFocusTab.ToLower())
        {
            case "tabschedule":
                // The schedule load is skipped until the loaded details match InstanceId. It is
                // not lost: OnInstanceLoaded rebuilds the headers, and that starts the schedule
                // load itself when the schedule tab is still in focus.
                if (InstanceDetails is null || InstanceDetails.Id != InstanceId)
                {
                    break;
                }

                OnNavToScheduleTab();
                break;
            case "tabscheduleconfig":
                OnNavToScheduleConfigTab();
                break;
            // Each related tab passes its number 1–4, which GetRelatedItemsTask maps to the
            // RelatedModuleNId of the target module's config.
            case "tabrelatedmodule1":
                OnNavTotRelatedItems(1);
                break;
            case "tabrelatedmodule2":
                OnNavTotRelatedItems(2);
                break;
            case "tabrelatedmodule3":
                OnNavTotRelatedItems(3);
                break;
            case "tabrelatedmodule4":
                OnNavTotRelatedItems(4);
                break;
        }
    }

    #endregion

    #region Wire Commands

    private void WireCommands()
    {
        WireScheduleCommands();
    }

    private void WireScheduleCommands()
    {
        // Each command's CanExecute checks either a named role or the module read/write/email
        // permission. Buttons bound to these commands are enabled or disabled from those checks.
        SaveScheduleConfigCommand = new RelayCommand(SaveScheduleConfig,
            () => Api.User.IsInRole("DeploymentUnit-CustomiseSchedulingSlots"));
        CopyGlobalSlotsToLocalCommand = new RelayCommand(CopyGlobalSlotsToLocal, CanExecuteCopyGlobalSlotsToLocal);
        // This command deliberately reuses the copy-global predicate, so copying to other units is
        // only enabled when a config is loaded, the user has the customise role and the config is
        // using local slots.
        CopyLocalSlotsToLocalCommand = new RelayCommand(CopyLocalSlotsToLocal, CanExecuteCopyGlobalSlotsToLocal);
        ReloadScheduleConfigCommand = new RelayCommand(ReloadScheduleConfig, () => Api.User.CanRead(Module));
        ReloadScheduleCommand = new RelayCommand(ReloadSchedule, () => Api.User.CanRead(Module));
        ReloadRelatedItemsCommand = new RelayCommand<int>(ReloadRelatedItems, _ => Api.User.CanRead(Module));
        ScheduleGridSelectionChangedCommand = new RelayCommand<IList>(ScheduleGridSelectionChanged);
        SlotUtilisationSelectionChangedCommand = new RelayCommand<IList>(SlotUtilisationSelectionChanged);
        AutoScheduleSlotsCommand = new RelayCommand(AutoScheduleSlots,
            () => Api.User.IsInRole("DeploymentUnit-UpdateMigrationSlot"));
        PickScheduleSlotCommand = new RelayCommand<DeploymentUnitSlotUtilisation>(PickScheduleSlot,
            _ => Api.User.IsInRole("DeploymentUnit-UpdateMigrationSlot"));
        OverrideMigrationSlotsCommand = new RelayCommand(OverrideMigrationSlots,
            () => Api.User.IsInRole("DeploymentUnit-UpdateMigrationSlot"));
        ClearScheduleSlotsCommand = new RelayCommand(ClearScheduleSlots,
            () => Api.User.IsInRole("DeploymentUnit-UpdateMigrationSlot"));
        SendStandardFiveEmailCtxCommand = new RelayCommand<string>(SendStandardFiveEmail,
            _ => Api.User.CanEmail(ModuleType.DeploymentUnits));
        CopySelfScheduleUrlToClipboardCommand = new RelayCommand(CopySelfScheduleUrlToClipboard,
            () => Api.User.CanRead(ModuleType.DeploymentUnits));
        AddToDeployUnitCommand = new RelayCommand(AddToDeployUnit,
            () => Api.User.CanWrite(ModuleType.DeploymentUnits));
        RemoveFromDeployUnitCommand = new RelayCommand(RemoveFromDeployUnit,
            () => Api.User.CanWrite(ModuleType.DeploymentUnits));
        BlockSlotsCommand = new RelayCommand<int>(BlockSlots,
            _ => Api.User.IsInRole("DeploymentUnit-PopulateDeploymentUnits"));
        UnblockSlotsCommand = new RelayCommand<int>(UnblockSlots,
            _ => Api.User.IsInRole("DeploymentUnit-PopulateDeploymentUnits"));
    }

    #endregion

    #region IInstanceLoaded Implementation

    /// <summary>
    /// Called after the instance loads. The relay is raised because its getter reads
    /// InstanceDetails.UseGlobalSchedule, which has just changed.
    /// </summary>
    public void OnInstanceLoaded()
    {
        RefreshDeployUnitTabHeaders();
        OnPropertyChanged(nameof(UseGlobalScheduleRelay));
    }

    public void OnTabCountsLoaded()
    {
        RefreshDeployUnitTabHeaders();
    }

    /// <summary>
    /// Rebuilds all five tab headers from the loaded instance and the module config. Blanking them
    /// first means a null InstanceDetails leaves empty headers rather than stale ones from a
    /// previous instance.
    /// </summary>
    private void RefreshDeployUnitTabHeaders()
    {
        ScheduleTabHeader = "";
        RelatedModule1TabHeader = "";
        RelatedModule2TabHeader = "";
        RelatedModule3TabHeader = "";
        RelatedModule4TabHeader = "";

        if (InstanceDetails is null)
        {
            return;
        }

        // If the schedule tab already has focus when the instance arrives, the schedule is loaded
        // here because InFocusTabChanged skipped it earlier.
        if (InFocusTab?.ToLower() is "tabschedule")
        {
            OnNavToScheduleTab();
        }

        // Header is the target module's plural name plus the schedule count, e.g. a plural name
        // "Devices" with a Schedule count of 12 gives "Devices (12)". The lookup throws if
        // TabHeaderCount has no "Schedule" key.
        ScheduleTabHeader = ProjectConfig.Core[InstanceDetails.TargetModuleId].ModuleSettings.PluralName;
        ScheduleTabHeader += $" ({InstanceDetails.TabHeaderCount["Schedule"]})";

        var relatedId = ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].RelatedModule1Id;
        var moduleKey = "RelatedModule1";
        RelatedModule1TabHeader = ModuleConfig.TabDictionary[moduleKey].DisplayName;
        // The configured tab display name is kept unless a related module is set and the name is a
        // placeholder, either "-" or anything containing "related" in any case. Example: a display
        // name "Related Items" with RelatedModule1Id set is replaced by that module's plural name,
        // or by "" if the plural name is null.
        if (relatedId is not null && (RelatedModule1TabHeader == "-" ||
                                      RelatedModule1TabHeader.ToLower().Contains("related")))
        {
            RelatedModule1TabHeader = ProjectConfig.Core[relatedId.Value].ModuleSettings.PluralName ?? "";
        }

        relatedId = ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].RelatedModule2Id;
        moduleKey = "RelatedModule2";
        RelatedModule2TabHeader = ModuleConfig.TabDictionary[moduleKey].DisplayName;
        if (relatedId is not null && (RelatedModule2TabHeader == "-" ||
                                      RelatedModule2TabHeader.ToLower().Contains("related")))
        {
            RelatedModule2TabHeader = ProjectConfig.Core[relatedId.Value].ModuleSettings.PluralName ?? "";
        }

        relatedId = ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].RelatedModule3Id;
        moduleKey = "RelatedModule3";
        RelatedModule3TabHeader = ModuleConfig.TabDictionary[moduleKey].DisplayName;
        if (relatedId is not null && (RelatedModule3TabHeader == "-" ||
                                      RelatedModule3TabHeader.ToLower().Contains("related")))
        {
            RelatedModule3TabHeader = ProjectConfig.Core[relatedId.Value].ModuleSettings.PluralName ?? "";
        }

        relatedId = ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].RelatedModule4Id;
        moduleKey = "RelatedModule4";
        RelatedModule4TabHeader = ModuleConfig.TabDictionary[moduleKey].DisplayName;
        if (relatedId is not null && (RelatedModule4TabHeader == "-" ||
                                      RelatedModule4TabHeader.ToLower().Contains("related")))
        {
            RelatedModule4TabHeader = ProjectConfig.Core[relatedId.Value].ModuleSettings.PluralName ?? "";
        }
    }

    #endregion


    #region Disposable

    /// <summary>
    /// Drops the references to the grid items and instance details; no windows or tasks are closed
    /// here.
    /// </summary>
    public void Dispose()
    {
        ScheduleItemList = null;
        InstanceDetails = null;
    }

    #endregion

    #region Schedule Properties

    private string _scheduleTabHeader;
    /// <summary>
    /// The calendar starts at the current time until a ScheduleConfig assignment moves it.
    /// </summary>
    private DateTime _slotCalFirstDay = DateTime.Now;
    /// <summary>
    /// The default "slot" grouping matches _isInSlotMode starting true; the GroupSlotsBy setter
    /// keeps the two in step afterwards.
    /// </summary>
    private string _groupSlotsBy = "slot";
    private bool _isInSlotMode = true;
    private string _relatedModule1TabHeader;
    private string _relatedModule2TabHeader;
    private string _relatedModule3TabHeader;
    private string _relatedModule4TabHeader;
    /// <summary>
    /// Dialog windows held in fields are created on first use and reused, so their state carries
    /// over between invocations unless they are reset or reloaded.
    /// </summary>
    private ItemSelectorWindow _itemSelectorWindow;
    private bool _showSendEmailOnScheduleTab;

    public string ScheduleTabHeader
    {
        get => _scheduleTabHeader;
        set => SetProperty(ref _scheduleTabHeader, value);
    }

    public string RelatedModule1TabHeader
    {
        get => _relatedModule1TabHeader;
        set => SetProperty(ref _relatedModule1TabHeader, value);
    }

    public string RelatedModule2TabHeader
    {
        get => _relatedModule2TabHeader;
        set => SetProperty(ref _relatedModule2TabHeader, value);
    }

    public string RelatedModule3TabHeader
    {
        get => _relatedModule3TabHeader;
        set => SetProperty(ref _relatedModule3TabHeader, value);
    }

    public string RelatedModule4TabHeader
    {
        get => _relatedModule4TabHeader;
        set => SetProperty(ref _relatedModule4TabHeader, value);
    }

    #endregion

    #region ComboBox Prompts

    public RelayCommand<int> ReloadRelatedItemsCommand { get; private set; }

    private void ReloadRelatedItems(int relatedTabNumber)
    {
        // Related-tab loads and reloads share the "RelatedItems" busy key, whichever of the four
        // tabs is involved.
        TaskUtilities.FireAndForgetAsync(GetRelatedItemsTask(relatedTabNumber), IsBusy["RelatedItems"],
            "Reloading Related Items");
    }

    private void OnNavToScheduleTab()
    {
        TaskUtilities.FireAndForgetAsync(OnNavToScheduleTabTask(), IsBusy["Schedule"],
            "Getting Schedule");
    }

    private async Task OnNavToScheduleTabTask()
    {
        // The flag is read from the target module's deployment-unit config on every schedule-tab
        // visit, so config changes apply on the next visit. InstanceDetails must be non-null here.
        ShowSendEmailOnScheduleTab =
            ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].ShowSendEmailOnScheduleTab;

        await GetDeployUnitScheduleTask();
    }


    private void OnNavToScheduleConfigTab()
    {
        TaskUtilities.FireAndForgetAsync(OnNavToScheduleConfigTabTask(), IsBusy["ScheduleConfig"],
            "Getting Schedule Config");
    }

    private async Task OnNavToScheduleConfigTabTask()
    {
        await GetDeployUnitScheduleConfigTask();
    }


    private void OnNavTotRelatedItems(int tabNumber)
    {
        TaskUtilities.FireAndForgetAsync(GetRelatedItemsTask(tabNumber), IsBusy["RelatedItems"],
            "Getting Related Items");
    }

    /// <summary>
    /// Works in two passes. The first resolves the related module id for the tab; a missing id
    /// becomes 0, which clears that tab's list, warns and stops. The second fetches the items into
    /// the matching list. A tab number outside 1–4 leaves moduleId at 0 and matches no case in
    /// either switch, so no API call is made and no list changes.
    /// </summary>
    private async Task GetRelatedItemsTask(int relatedTabNumber)
    {
        var moduleId = 0;
        switch (relatedTabNumber)
        {
            case 1:
                moduleId = ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].RelatedModule1Id ??
                           0;
                if (moduleId == 0)
                {
                    RelatedItems1List = [];
                    this.AlertUI("Related Items not configured for Related Tab #1",
                        MsMessageStatus.Warning);
                    return;
                }

                break;
            case 2:
                moduleId = ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].RelatedModule2Id ??
                           0;
                if (moduleId == 0)
                {
                    RelatedItems2List = [];
                    this.AlertUI("Related Items not configured for Related Tab #2",
                        MsMessageStatus.Warning);
                    return;
                }

                break;
            case 3:
                moduleId = ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].RelatedModule3Id ??
                           0;
                if (moduleId == 0)
                {
                    RelatedItems3List = [];
                    this.AlertUI("Related Items not configured for Related Tab #3",
                        MsMessageStatus.Warning);
                    return;
                }

                break;
            case 4:
                moduleId = ProjectConfig.DeploymentUnit.ModuleConfig[InstanceDetails.TargetModuleId].RelatedModule4Id ??
                           0;
                if (moduleId == 0)
                {
                    RelatedItems4List = [];
                    this.AlertUI("Related Items not configured for Related Tab #4",
                        MsMessageStatus.Warning);
                    return;
                }

                break;
        }

        switch (relatedTabNumber)
        {
            case 1:
                RelatedItems1List =
                    await Api.DeploymentUnits.GetRelatedItemsAsync(InstanceId, relatedTabNumber,
                        moduleId);
                break;
            case 2:
                RelatedItems2List =
                    await Api.DeploymentUnits.GetRelatedItemsAsync(InstanceId, relatedTabNumber,
                        moduleId);
                break;
            case 3:
                RelatedItems3List =
                    await Api.DeploymentUnits.GetRelatedItemsAsync(InstanceId, relatedTabNumber,
                        moduleId);
                break;
            case 4:
                RelatedItems4List =
                    await Api.DeploymentUnits.GetRelatedItemsAsync(InstanceId, relatedTabNumber,
                        moduleId);
                break;
        }
    }

    #endregion

    #region Schedule Commands

    public RelayCommand ReloadScheduleCommand { get; private set; }

    private void ReloadSchedule()
    {
        TaskUtilities.FireAndForgetAsync(GetDeployUnitScheduleTask(), IsBusy["Schedule"],
            "Reloading Schedule");
    }

    /// <summary>
    /// Loads the grid items for the unit's target module and then the slots offered in the grid's
    /// context menu. The request asks for self-schedule links and slot status, includes archived
    /// items and requests full data.
    /// </summary>
    private async Task GetDeployUnitScheduleTask()
    {
        var context = new GridViewExtensions
        {
            SelfSchedule =
            {
                IncSelfScheduleLink = true,
                IncSlotStatus = true
            },
            IncludeArchived = true,
            FullData = true
        };

        // The unit id and instance id are captured before any await. After each call they are
        // compared with the current values, so a result that arrives after the user moved to
        // another unit is dropped instead of overwriting that unit's grid.
        var deployUnitId = InstanceDetails.DeployUnitId;
        var instanceId = InstanceId;
        List<DeploymentUnitSlotUtilisation> scheduleSlots;
        // Only these five target module types fill the grid. Any other type leaves
        // ScheduleItemList unchanged but still loads the context-menu slots.
        switch ((ModuleType)InstanceDetails.TargetModuleId)
        {
            case ModuleType.Applications:
            {
                var scheduleItems = await Api.Applications.Filters.ByDeployUnitIdAsync(deployUnitId, context);
                if (InstanceDetails.DeployUnitId != deployUnitId)
                {
                    return;
                }

                // Items are shown ordered by their slot start, giving a chronological schedule.
                scheduleItems = scheduleItems.OrderBy(x => x.DeployUnitSlotStart).ToList();
                ScheduleItemList = new ObservableCollection<object>(scheduleItems);
                break;
            }
            case ModuleType.UserMigrations:
            {
                var scheduleItems = await Api.UserMigrations.Filters.ByDeployUnitIdAsync(deployUnitId, context);
                if (InstanceDetails.DeployUnitId != deployUnitId)
                {
                    return;
                }

                scheduleItems = scheduleItems.OrderBy(x => x.DeployUnitSlotStart).ToList();
                ScheduleItemList = new ObservableCollection<object>(scheduleItems);
                break;
            }
            case ModuleType.Devices:
            {
                var scheduleItems = await Api.Devices.Filters.ByDeployUnitIdAsync(deployUnitId, context);
                if (InstanceDetails.DeployUnitId != deployUnitId)
                {
                    return;
                }

                scheduleItems = scheduleItems.OrderBy(x => x.DeployUnitSlotStart).ToList();
                ScheduleItemList = new ObservableCollection<object>(scheduleItems);
                break;
            }
            case ModuleType.Mailboxes:
            {
                var scheduleItems = await Api.Mailboxes.Filters.ByDeployUnitIdAsync(deployUnitId, context);
                if (InstanceDetails.DeployUnitId != deployUnitId)
                {
                    return;
                }

                scheduleItems = scheduleItems.OrderBy(x => x.DeployUnitSlotStart).ToList();
                ScheduleItemList = new ObservableCollection<object>(scheduleItems);
                break;
            }
            case ModuleType.BespokeModule:
            {
                var scheduleItems = await Api.Bespoke.Filters.ByDeployUnitIdAsync(deployUnitId, context);
                if (InstanceDetails.DeployUnitId != deployUnitId)
                {
                    return;
                }

                scheduleItems = scheduleItems.OrderBy(x => x.DeployUnitSlotStart).ToList();
                ScheduleItemList = new ObservableCollection<object>(scheduleItems);
                break;
            }
        }

        scheduleSlots = await Api.DeploymentUnits.GetMigrationSlotsAsync(InstanceId);
        if (instanceId != InstanceId)
        {
            return;
        }

        // Only available slots are offered for picking, earliest first.
        AvailableContextMenuSlots = scheduleSlots.Where(x => x.IsAvailable).OrderBy(x => x.SlotsStartTime).ToList();
    }

    public RelayCommand<DeploymentUnitSlotUtilisation> PickScheduleSlotCommand { get; private set; }

    /// <summary>
    /// Assigns the selected grid items to the slot chosen from the context menu. Nothing is sent
    /// unless at least one item is selected and the user confirms the count.
    /// </summary>
    private void PickScheduleSlot(DeploymentUnitSlotUtilisation slot)
    {
        if (!TryGetSelectedScheduleItemsIds(out var instanceIds))
        {
            this.AlertUI("No Items selected on the Grid", MsMessageStatus.Warning);
            return;
        }

        if (!ConfirmWindow.ShowConfirm("Confirm Migration Slots", $"Schedule {instanceIds.Count} Slots?",
                "Confirm Slots"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(PickScheduleSlotTask(slot, instanceIds), IsBusy["Schedule"],
            "Scheduling Slots");
    }

    private async Task PickScheduleSlotTask(DeploymentUnitSlotUtilisation slot, List<int> instanceIds)
    {
        // The two trailing flags are passed as fixed values for this single-slot pick. Afterwards
        // the schedule and config are reloaded one after the other so the grid and slot
        // utilisation both reflect the change.
        var result =
            await Api.DeploymentUnits.UpdateSpecificMigrationSlotsAsync(InstanceId, instanceIds, slot.SlotsStartTime, true, false);
        this.AlertUI(result);

        await GetDeployUnitScheduleTask();
        await GetDeployUnitScheduleConfigTask();
    }

    public bool ShowSendEmailOnScheduleTab
    {
        get => _showSendEmailOnScheduleTab;
        set => SetProperty(ref _showSendEmailOnScheduleTab, value);
    }

    public RelayCommand<string> SendStandardFiveEmailCtxCommand { get; private set; }

    private void SendStandardFiveEmail(string emailTypeName)
    {
        TaskUtilities.FireAndForgetAsync(SendStandardFiveEmailTask(emailTypeName), IsBusy["Schedule"],
            "Sending Schedule Emails");
    }

    private ScheduleSendEmailWindow _scheduleSendEmailWindow;

    /// <summary>
    /// The selection check runs inside the background task here, unlike the other schedule
    /// commands, so the warning appears after the task has started.
    /// </summary>
    private async Task SendStandardFiveEmailTask(string emailTypeName)
    {
        if (!TryGetSelectedScheduleItemsIds(out var instanceIds))
        {
            this.AlertUI("No Items selected on the Grid", MsMessageStatus.Warning);
            return;
        }

        if (_scheduleSendEmailWindow is null)
        {
            _scheduleSendEmailWindow = new ScheduleSendEmailWindow();
        }

        // Parsing ignores case. If the name does not match an Std5EmailTypes member, emailType
        // keeps the enum's default value, which only affects the dialog title. The API still
        // receives the trimmed original string.
        Enum.TryParse(emailTypeName, true, out Std5EmailTypes emailType);

        _scheduleSendEmailWindow.Reset($"Self-Schedule Email: {emailType}");

        if (_scheduleSendEmailWindow.ShowDialog() != true)
        {
            return;
        }

        // All four email options are read from the dialog after it closes with OK. Cancel or close
        // returns before any email is requested.
        var scheduleEmailDateTime = _scheduleSendEmailWindow.GetScheduleEmailDateTime();
        var spreadEmailsHours = _scheduleSendEmailWindow.GetSpreadEmailsHours();
        var isJitParsing = _scheduleSendEmailWindow.IsJitParsing();
        var duplicationLookBack = _scheduleSendEmailWindow.GetDuplicationLookBack();
        var emailOptions = new EmailOptions(scheduleEmailDateTime, spreadEmailsHours, isJitParsing,
            duplicationLookBack);
        var result = await Api.Emails.SendSelfScheduleEmailsByModuleAsync((ModuleType)InstanceDetails.TargetModuleId,
            instanceIds, emailTypeName.TrimSafe(), emailOptions);

        // A null result produces no alert, so the user sees nothing when the API returns no
        // result.
        if (result is not null)
        {
            this.AlertUI(result);
        }
    }

    private ModuleItemPickerWindow _addToDuPickerWindow;

    public RelayCommand AddToDeployUnitCommand { get; private set; }

    /// <summary>
    /// Opens a module item picker for the unit's target module and adds the chosen items to this
    /// unit.
    /// </summary>
    private void AddToDeployUnit()
    {
        if (_addToDuPickerWindow is null)
        {
            _addToDuPickerWindow = new ModuleItemPickerWindow(
                (ModuleType)InstanceDetails.TargetModuleId,
                "Add to Deployment Unit",
                "Select a group of Items to add to this Deployment Unit",
                "Add to DeployUnit", "", false, true);
        }

        //Ensure Module then reload
        if ((int)_addToDuPickerWindow.Module != InstanceDetails.TargetModuleId)
        {
            // The cached picker is rebuilt when it was created for a different target module, so
            // it never lists items of the wrong type.
            _addToDuPickerWindow = new ModuleItemPickerWindow(
                (ModuleType)InstanceDetails.TargetModuleId,
                "Add to Deployment Unit",
                "Select a group of Items to add to this Deployment Unit",
                "Add to DeployUnit", "", false, true);
        }

        // Grid data is reloaded on every open so items added elsewhere since the last use appear.
        _addToDuPickerWindow.ReloadGridData("");

        var result = _addToDuPickerWindow.ShowDialog();
        if (result != true)
        {
            return;
        }

        var ids = _addToDuPickerWindow.SelectedItems.Select(x => x.Id).ToList();
        if (ids.Count == 0)
        {
            return;
        }

        // InstanceDetails.Id and the target module are read now, before the task starts, so the
        // task uses the values that were shown in the dialog.
        TaskUtilities.FireAndForgetAsync(AddToDeployUnitTask(InstanceDetails.Id, ids, InstanceDetails.TargetModuleId),
            IsBusy["Schedule"], "Adding to Deployment Unit");
    }

    private async Task AddToDeployUnitTask(int duId, List<int> ids, int targetModuleId)
    {
        await Api.DeploymentUnits.AddItemsAsync(duId, ids, targetModuleId);
        // The schedule reload and the tab-count refresh do not depend on each other, so they run
        // concurrently and the task completes when both finish.
        await Task.WhenAll(GetDeployUnitScheduleTask(), RefreshTabCountsTask());
    }

    public RelayCommand RemoveFromDeployUnitCommand { get; private set; }

    private void RemoveFromDeployUnit()
    {
        if (!TryGetSelectedScheduleItemsIds(out var ids))
        {
            this.AlertUI("No Items selected to remove from Deployment Unit",
                MsMessageStatus.Warning);
            return;
        }

        if (!ConfirmWindow.ShowConfirm("Remove from Deployment Unit",
                $"Remove {ids.Count} Item(s) from Deployment Unit"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(RemoveFromDeployUnitTask(ids, InstanceDetails.TargetModuleId),
            IsBusy["Schedule"], "Removing from Deployment Unit");
    }

    private async Task RemoveFromDeployUnitTask(List<int> ids, int targetModuleId)
    {
        // Removal is by item ids and module type only. The unit's id is not passed to this call.
        await Api.DeploymentUnits.RemoveItemsAsync(ids, targetModuleId);
        await Task.WhenAll(GetDeployUnitScheduleTask(), RefreshTabCountsTask());
    }

    private DeploymentUnitAutoScheduleWindow _autoScheduleWindow;

    public RelayCommand AutoScheduleSlotsCommand { get; private set; }

    /// <summary>
    /// Collects the selected items, lets the user pick a date range and fill percentage, then asks
    /// the API to auto-schedule those items.
    /// </summary>
    private void AutoScheduleSlots()
    {
        if (!TryGetSelectedScheduleItemsIds(out var ids))
        {
            this.AlertUI("No Items selected on the Grid", MsMessageStatus.Warning);
            return;
        }

        if (_autoScheduleWindow is null)
        {
            _autoScheduleWindow = new DeploymentUnitAutoScheduleWindow();
        }

        // The form is seeded with the unit's start and end dates each time. The chosen dates may
        // still be null when passed on.
        _autoScheduleWindow.LoadForm(InstanceDetails.StartDate, InstanceDetails.EndDate);
        var result = _autoScheduleWindow.ShowDialog();
        if (result != true) return;

        var scheduleFrom = _autoScheduleWindow.ScheduleFrom.SelectedDate;
        var scheduleTo = _autoScheduleWindow.ScheduleTo.SelectedDate;
        // An empty percentage box sends 0. A fractional value is truncated by the cast, e.g. 80.6
        // becomes 80.
        var slotFillPercent = 0;
        if (_autoScheduleWindow.PercentToSchedule.Value.HasValue)
        {
            slotFillPercent = (int)_autoScheduleWindow.PercentToSchedule.Value.Value;
        }

        TaskUtilities.FireAndForgetAsync(AutoScheduleSlotsByInstanceIdsTask(scheduleFrom, scheduleTo, slotFillPercent,
            ids), IsBusy["Schedule"], "Auto Scheduling Slots");
    }

    private async Task AutoScheduleSlotsByInstanceIdsTask(DateTime? scheduleFrom, DateTime? scheduleTo,
        int slotFillPercent, List<int> instanceIds)
    {
        var apiResult = await Api.DeploymentUnits.AutoScheduleMigrationSlotsByInstanceIdsAsync(
            InstanceDetails.TargetModuleId, instanceIds, scheduleFrom, scheduleTo, slotFillPercent, false);

        this.AlertUI(apiResult.GetApiClientResult());

        await GetDeployUnitScheduleTask();
        await GetDeployUnitScheduleConfigTask();
    }

    private DeploymentUnitUpdateSlotWindow _duUpdateSlotWindow;

    public RelayCommand OverrideMigrationSlotsCommand { get; private set; }

    private void OverrideMigrationSlots()
    {
        if (!TryGetSelectedScheduleItemsIds(out var ids))
        {
            this.AlertUI("No Items selected on the Grid", MsMessageStatus.Warning);
            return;
        }

        if (_duUpdateSlotWindow is null)
        {
            _duUpdateSlotWindow = new DeploymentUnitUpdateSlotWindow();
        }

        _duUpdateSlotWindow.LoadForm(ProjectConfig.Core[InstanceDetails.TargetModuleId]);
        if (_duUpdateSlotWindow.ShowDialog() != true)
        {
            return;
        }

        // The dialog turns the selected ids into one slot update per item using the values the
        // user entered; the form was loaded with the target module's core config.
        var slots = _duUpdateSlotWindow.GetUpdates(ids);
        TaskUtilities.FireAndForgetAsync(UpdateMigrationSlotTask(InstanceId, slots),
            IsBusy["Schedule"], "Updating Migration Slot");
    }

    private async Task UpdateMigrationSlotTask(int duId, List<DeploymentUnitSlotUpdate> updates)
    {
        var result = await Api.DeploymentUnits.UpdateManyMigrationSlotsAsync(duId, updates);
        this.AlertUI(result);

        await GetDeployUnitScheduleTask();
        await GetDeployUnitScheduleConfigTask();
    }

    public RelayCommand ClearScheduleSlotsCommand { get; private set; }

    private void ClearScheduleSlots()
    {
        if (!TryGetSelectedScheduleItemsIds(out var ids))
        {
            this.AlertUI("No Items selected on the Grid", MsMessageStatus.Warning);
            return;
        }

        // Clearing uses a warning-style confirmation rather than the normal confirm dialog.
        if (!ConfirmWindow.ShowWarning("Clear Migration Slots", "Clear Migration Slots?", "Clear Slots"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(ClearScheduleSlotsTask(ids),
            IsBusy["Schedule"], "Clearing Slots");
    }

    private async Task ClearScheduleSlotsTask(List<int> instanceIds)
    {
        // Slots are cleared by target module and item ids; the result is wrapped through
        // GetApiClientResult before it is shown.
        var result = await Api.DeploymentUnits.ClearMigrationSlotsByInstanceIdsAsync(InstanceDetails.TargetModuleId,
            instanceIds);

        this.AlertUI(result.GetApiClientResult());

        await GetDeployUnitScheduleTask();
        await GetDeployUnitScheduleConfigTask();
    }

    public RelayCommand CopySelfScheduleUrlToClipboardCommand { get; private set; }

    private void CopySelfScheduleUrlToClipboard()
    {
        if (!TryGetSelectedScheduleItemsIds(out _))
        {
            this.AlertUI("No Items selected on the Grid", MsMessageStatus.Warning);
            return;
        }

        // Joins each selected item's self-schedule link with a newline after it, then trims the
        // trailing newline characters. Example: links "a" and "b" give "a" + NewLine + "b". The
        // cast throws if a selected item does not implement IDeployUnitSlotInfo.
        var allLinks = SelectedScheduleItems.Aggregate("",
            (current, item) =>
                current + (((IDeployUnitSlotInfo)item).ExtSelfScheduleLink + Environment.NewLine));
        // TrimEnd removes any run of trailing CR/LF characters, so a final item with an empty link
        // adds nothing at the end.
        allLinks = allLinks.TrimEnd(Environment.NewLine.ToCharArray());

        try
        {
            // Any exception from the clipboard becomes a warning and the success alert is skipped.
            Clipboard.SetText(allLinks);
        }
        catch (Exception)
        {
            this.AlertUI("Clipboard access was unavailable, please try again.", MsMessageStatus.Warning);
            return;
        }

        this.AlertUI("Self-Schedule Urls Copied to Clipboard");
    }

    /// <summary>
    /// Returns True if there are any selected items in the schedule grid
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    protected bool TryGetSelectedScheduleItemsIds(out List<int> ids)
    {
        // ids is always a new non-null list, empty when false is returned, so callers can use it
        // without a null check. When true, ids follow the order of SelectedScheduleItems.
        ids = [];

        if (SelectedScheduleItems is null || SelectedScheduleItems.Count == 0)
        {
            return false;
        }

        foreach (var item in SelectedScheduleItems)
        {
            ids.Add(item.Id);
        }

        return true;
    }

    #endregion

    #region Slot Utilisation commands

    public RelayCommand<IList> SlotUtilisationSelectionChangedCommand { get; private set; }

    /// <summary>
    /// Replaces the selection with a new list on every change, raising the property change even
    /// when the new selection is empty. Each item is cast, so an item of another type throws.
    /// </summary>
    public void SlotUtilisationSelectionChanged(IList selectedItems)
    {
        SelectedSlotUtilisationItems = [];

        if (selectedItems is null || selectedItems.Count == 0)
        {
            return;
        }

        foreach (DeploymentUnitSlotUtilisation item in selectedItems)
        {
            SelectedSlotUtilisationItems.Add(item);
        }
    }

    #endregion

    #region Schedule Configuration Commands

    public RelayCommand ReloadScheduleConfigCommand { get; private set; }

    internal void ReloadScheduleConfig()
    {
        TaskUtilities.FireAndForgetAsync(GetDeployUnitScheduleConfigTask(), IsBusy["ScheduleConfig"],
            "Reloading Schedule Config");
    }

    public RelayCommand SaveScheduleConfigCommand { get; private set; }

    private void SaveScheduleConfig()
    {
        TaskUtilities.FireAndForgetAsync(SaveDeployUnitScheduleConfigTask(), IsBusy["ScheduleConfig"],
            "Saving Schedule Config");
    }

    public RelayCommand CopyGlobalSlotsToLocalCommand { get; private set; }

    private void CopyGlobalSlotsToLocal()
    {
        TaskUtilities.FireAndForgetAsync(CopyGlobalSlotsToLocalTask(), IsBusy["ScheduleConfig"],
            "Saving Schedule Config");
    }

    /// <summary>
    /// Unlike most commands here, the setter is public.
    /// </summary>
    public RelayCommand CopyLocalSlotsToLocalCommand { get; set; }

    private void CopyLocalSlotsToLocal()
    {
        TaskUtilities.FireAndForgetAsync(CopyLocalSlotsToLocalTask(), IsBusy["ScheduleConfig"],
            "Copying Schedule Config");
    }

    /// <summary>
    /// Lists the other units that target the same module, lets the user pick several, confirms the
    /// count, and copies this unit's local slot schedule to them.
    /// </summary>
    private async Task CopyLocalSlotsToLocalTask()
    {
        var deployUnitsList =
            await Api.DeploymentUnits.Filters.ByTargetModuleAsync(InstanceDetails.TargetModuleId, null);
        // This unit is excluded by comparing each listed DeployUnitId with InstanceId, so it
        // cannot be picked as a copy target.
        deployUnitsList = deployUnitsList.Where(x => x.DeployUnitId != InstanceId).ToList();

        if (!deployUnitsList.Any())
        {
            this.AlertUI($"No other {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.PluralName} " +
                         $"targeting {ModuleConfig.ModuleSettings.PluralName} were found", MsMessageStatus.Warning);
            return;
        }

        // The selector is created once and set up again on every use with the current list and
        // labels.
        _itemSelectorWindow ??= new ItemSelectorWindow();
        _itemSelectorWindow.SetupDialog(
            $"Select {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.PluralName}",
            $"Select {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.PluralName}",
            deployUnitsList, "Title", true,
            $"Copy to {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName}", true);

        var result = _itemSelectorWindow.ShowDialog();
        if (result != true)
        {
            return;
        }

        //From SelectedItem to List<DeploymentUnitsList>()
        var toCopyTo = _itemSelectorWindow.SelectedItems<DeploymentUnitsList>();

        result = ConfirmWindow.ShowConfirm(
            $"Copy local schedule to {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName}",
            $"Copy local schedule to {toCopyTo.Count} {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.PluralName}");
        if (result != true)
        {
            return;
        }

        // Only the picked units' DeployUnitId values are sent. The config of this unit is not
        // reloaded afterwards.
        var apiResult = await Api.DeploymentUnits.CopyLocalSlotsToLocalAsync(InstanceId,
            toCopyTo.Select(x => x.DeployUnitId).ToList());

        this.AlertUI(apiResult);
    }


    public RelayCommand<int> BlockSlotsCommand { get; set; }

    /// <summary>
    /// Each selected slot's start time is added once per slot to block. Example: two selected slots
    /// with numSlotsToBook 3 give six entries, three per start time. A count of zero or less gives
    /// an empty list, which is still sent.
    /// </summary>
    private void BlockSlots(int numSlotsToBook)
    {
        if (SelectedSlotUtilisationItems is null || SelectedSlotUtilisationItems.Count == 0)
        {
            // This alert passes no status, unlike the warnings elsewhere.
            this.AlertUI("No Slots selected to Block");
            return;
        }

        var items = new List<DateTime>();
        foreach (var slot in SelectedSlotUtilisationItems)
        {
            for (var counter = 0; counter < numSlotsToBook; counter++)
            {
                items.Add(slot.SlotsStartTime);
            }
        }

        TaskUtilities.FireAndForgetAsync(BlockUnblockSlotsTask(true, items), IsBusy["ScheduleConfig"],
            "Block Slots");
    }

    public RelayCommand<int> UnblockSlotsCommand { get; set; }

    private void UnblockSlots(int numSlotsToBook)
    {
        if (SelectedSlotUtilisationItems is null || SelectedSlotUtilisationItems.Count == 0)
        {
            this.AlertUI("No Slots selected to Unblock");
            return;
        }

        // Built in the same way as in BlockSlots: each start time is repeated numSlotsToBook
        // times.
        var items = new List<DateTime>();
        foreach (var slot in SelectedSlotUtilisationItems)
        {
            for (var counter = 0; counter < numSlotsToBook; counter++)
            {
                items.Add(slot.SlotsStartTime);
            }
        }

        TaskUtilities.FireAndForgetAsync(BlockUnblockSlotsTask(false, items), IsBusy["ScheduleConfig"],
            "Unblock Slots");
    }

    /// <summary>
    /// After blocking or unblocking, only the config is reloaded, using the current grouping. The
    /// schedule grid and instance are not refreshed.
    /// </summary>
    private async Task BlockUnblockSlotsTask(bool isBlockAction, List<DateTime> items)
    {
        if (isBlockAction)
        {
            await Api.DeploymentUnits.BlockDeploymentUnitSlotsAsync(InstanceId, items);
        }
        else
        {
            await Api.DeploymentUnits.UnblockDeploymentUnitSlotsAsync(InstanceId, items);
        }

        ScheduleConfig = await Api.DeploymentUnits.GetScheduleConfigAsync(InstanceId, GroupSlotsBy);
    }


    /// <summary>
    /// Requires all three conditions: a loaded config, the customise-slots role and a config using
    /// local slots. The ScheduleConfig setter re-evaluates this after each assignment.
    /// </summary>
    private bool CanExecuteCopyGlobalSlotsToLocal()
    {
        return ScheduleConfig is not null
               && Api.User.IsInRole("DeploymentUnit-CustomiseSchedulingSlots")
               && ScheduleConfig.IsLocalSlots();
    }


    /// <summary>
    /// Fetches the config grouped by the current GroupSlotsBy value. It then reloads the instance
    /// through the base class so the details shown alongside the config stay in step.
    /// </summary>
    private async Task GetDeployUnitScheduleConfigTask()
    {
        ScheduleConfig = await Api.DeploymentUnits.GetScheduleConfigAsync(InstanceId, GroupSlotsBy);
        await GetInstanceTask(true);
    }

    private async Task SaveDeployUnitScheduleConfigTask()
    {
        // Nothing is saved when validation fails, including the instance fields.
        var result = ScheduleConfig.ValidateSlotConfig();
        if (!result)
        {
            this.AlertUI("The Schedule contains invalid Slots, please fix before saving.", MsMessageStatus.Error);
            return;
        }

        // The instance is saved first and the slot schedule second. The config is then fetched
        // again, and assigning it through the setter clears its update flag and rebuilds the
        // calendar.
        await UpdateInstanceTask(false);

        var apiResult = await Api.DeploymentUnits.UpdateSlotScheduleAsync(InstanceId, ScheduleConfig);
        this.AlertUI(apiResult);

        ScheduleConfig = await Api.DeploymentUnits.GetScheduleConfigAsync(InstanceId, GroupSlotsBy);
    }

    /// <summary>
    /// Runs after UseGlobalScheduleRelay changes the flag. It saves the instance so the new
    /// global/local choice is stored, then fetches the config that now applies.
    /// </summary>
    private async Task SwitchGlobalLocalScheduleConfigTask()
    {
        await UpdateInstanceTask(false);
        ScheduleConfig = await Api.DeploymentUnits.GetScheduleConfigAsync(InstanceId, GroupSlotsBy);
    }

    private async Task CopyGlobalSlotsToLocalTask()
    {
        // The confirmation runs inside the background task, so the busy indicator is already shown
        // while the dialog is open.
        if (!ConfirmWindow.ShowConfirm(
                $"Copy Global Slots to this {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName}",
                $"Copy Global Slots to this {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName}?"))
        {
            return;
        }

        var result = await Api.DeploymentUnits.CopyGlobalSlotsToLocalAsync(InstanceId);
        this.AlertUI(result);

        ScheduleConfig = await Api.DeploymentUnits.GetScheduleConfigAsync(InstanceId, GroupSlotsBy);
    }

    #endregion

    #region Frontend logic

    public RelayCommand<IList> ScheduleGridSelectionChangedCommand { get; private set; }

    /// <summary>
    /// Rebuilds SelectedScheduleItems from the grid's selection. The ids read by every schedule
    /// action come from this list. Each item is cast to IModuleBase, so other item types throw.
    /// </summary>
    public void ScheduleGridSelectionChanged(IList selectedItems)
    {
        SelectedScheduleItems = [];

        if (selectedItems is null || selectedItems.Count == 0)
        {
            return;
        }

        foreach (IModuleBase item in selectedItems)
        {
            SelectedScheduleItems.Add(item);
        }
    }

    public DateTime SlotCalFirstDay
    {
        get => _slotCalFirstDay;
        set => SetProperty(ref _slotCalFirstDay, value);
    }

    private ObservableCollection<Appointment> _slotCalAppointments;

    /// <summary>
    /// Each assignment sends a scroll message through the weak-reference messenger so listeners can
    /// bring the appointments into view. The message is sent even when SetProperty finds the same
    /// collection.
    /// </summary>
    public ObservableCollection<Appointment> SlotCalAppointments
    {
        get => _slotCalAppointments;
        set
        {
            SetProperty(ref _slotCalAppointments, value);
            WeakReferenceMessenger.Default.Send(new ScrollCalAppointmentsIntoView());
        }
    }

    /// <summary>
    /// IsInSlotMode is true only when the grouping equals "slot" ignoring case, e.g. "Slot" gives
    /// true and "day" gives false. A null value throws at ToLower. Changing the grouping does not
    /// refetch the config here; the next load uses it.
    /// </summary>
    public string GroupSlotsBy
    {
        get => _groupSlotsBy;
        set
        {
            SetProperty(ref _groupSlotsBy, value);
            IsInSlotMode = _groupSlotsBy.ToLower() == "slot";
        }
    }

    public bool IsInSlotMode
    {
        get => _isInSlotMode;
        set => SetProperty(ref _isInSlotMode, value);
    }

    /// <summary>
    /// Reads false when no instance is loaded. The setter dereferences InstanceDetails, so it must
    /// only run once an instance exists.
    /// </summary>
    public bool UseGlobalScheduleRelay
    {
        get => InstanceDetails?.UseGlobalSchedule ?? false;
        set
        {
            // The warning dialog is shown only for a real change. Cancelling returns before
            // anything is changed or saved.
            if (InstanceDetails.UseGlobalSchedule != value)
            {
                if (!ConfirmWindow.ShowDelete("Switch Global / Local Schedule",
                    "Switching between Global and Local Schedules can cause users Migration Slots to become invalid. Are you sure?",
                    "Switch"))
                {
                    return;
                }
            }
            
            // When the value is unchanged no dialog appears, but the property is still raised and
            // the save-and-reload task still runs.
            InstanceDetails.UseGlobalSchedule = value;
            OnPropertyChanged(nameof(UseGlobalScheduleRelay));

            TaskUtilities.FireAndForgetAsync(SwitchGlobalLocalScheduleConfigTask(),
                IsBusy["ScheduleConfig"], "Switching Global / Local Schedule");
        }
    }

    /// <summary>
    /// The backing field is set directly rather than through SetProperty, so every assignment
    /// rebuilds the calendar and refreshes the commands even if the same object is assigned.
    /// </summary>
    private DeployUnitScheduleConfig _scheduleConfig;

    public DeployUnitScheduleConfig ScheduleConfig
    {
        get => _scheduleConfig;
        set
        {
            _scheduleConfig = value;
            // The update flag is reset on each incoming config, so a freshly loaded or saved
            // config starts out unmodified.
            ScheduleConfig?.ResetHasUpdateFlag();

            OnPropertyChanged(nameof(ScheduleConfig));
            if (ScheduleConfig is null)
            {
                // A null config leaves an empty calendar, and the command refresh below still
                // runs.
                SlotCalAppointments = [];
            }
            else
            {
                var aptColl = new ObservableCollection<Appointment>();

                // Brushes come from application resources. FindResource throws when a key is
                // missing, and a resource that is not a SolidColorBrush gives null.
                var red = Application.Current.FindResource("ErrorForegroundBrush") as SolidColorBrush;
                var amber = Application.Current.FindResource("WarningForegroundBrush") as SolidColorBrush;
                var green = Application.Current.FindResource("SuccessForegroundBrush") as SolidColorBrush;
                var brushX = Application.Current.FindResource("ReadOnlyBorderColorBrush") as SolidColorBrush;

                foreach (var slotsUtilisation in ScheduleConfig.SlotUtilisation)
                {
                    var apt = new Appointment
                    {
                        Start = slotsUtilisation.SlotsStartTime,
                        End = slotsUtilisation.SlotsEndTime,
                        Body = slotsUtilisation.CalendarAptMessage,
                        Subject = slotsUtilisation.CalendarAptMessage
                    };

                    // Live slots are coloured by utilisation: below 0.75 red, below 0.95 amber,
                    // otherwise green. For example 0.8 is amber and exactly 0.95 is green. Slots
                    // that are not live are marked expired with the read-only border brush.
                    if (slotsUtilisation.IsLive)
                    {
                        if (slotsUtilisation.Utilisation < 0.75)
                        {
                            apt.Category = new Category("Low Utilisation", red);
                            apt.Subject += " Status: Red - Low Utilisation";
                        }
                        else if (slotsUtilisation.Utilisation < 0.95)
                        {
                            apt.Category = new Category("Medium Utilisation", amber);
                            apt.Subject += " Status: Amber - Medium Utilisation";
                        }
                        else
                        {
                            apt.Category = new Category("High Utilisation", green);
                            apt.Subject += " Status: Green - High Utilisation";
                        }
                    }
                    else
                    {
                        apt.Category = new Category("Expired", brushX);
                        apt.Subject += " Status: Expired";
                    }

                    aptColl.Add(apt);
                }

                // The calendar opens on the start of the last slot in the list, or on the current
                // time when there are no slots. It is moved forward to the current time if that
                // start is already past, so e.g. a last slot yesterday opens the calendar today.
                var latest = ScheduleConfig.SlotUtilisation.LastOrDefault();
                SlotCalFirstDay = latest?.SlotsStartTime ?? DateTime.Now;
                if (SlotCalFirstDay < DateTime.Now)
                {
                    SlotCalFirstDay = DateTime.Now;
                }

                // Assigned after SlotCalFirstDay so the scroll message sent by the setter follows
                // the new first day.
                SlotCalAppointments = aptColl;
            }

            // These predicates read ScheduleConfig, so bound buttons must be told to re-query
            // after each assignment.
            SaveScheduleConfigCommand.NotifyCanExecuteChanged();
            CopyGlobalSlotsToLocalCommand.NotifyCanExecuteChanged();
            CopyLocalSlotsToLocalCommand.NotifyCanExecuteChanged();
        }
    }

    private List<DeploymentUnitSlotUtilisation> _availableContextMenuSlots;

    public List<DeploymentUnitSlotUtilisation> AvailableContextMenuSlots
    {
        get => _availableContextMenuSlots;
        set => SetProperty(ref _availableContextMenuSlots, value);
    }

    private ObservableCollection<object> _scheduleItemList;

    public ObservableCollection<object> ScheduleItemList
    {
        get => _scheduleItemList;
        set => SetProperty(ref _scheduleItemList, value);
    }

    /// <summary>
    /// Filled only by ScheduleGridSelectionChanged. Until the first selection change it is null,
    /// which TryGetSelectedScheduleItemsIds treats as no selection.
    /// </summary>
    private List<IModuleBase> _selectedScheduleItems;

    public List<IModuleBase> SelectedScheduleItems
    {
        get => _selectedScheduleItems;
        set => SetProperty(ref _selectedScheduleItems, value);
    }


    /// <summary>
    /// Filled by SlotUtilisationSelectionChanged. BlockSlots and UnblockSlots repeat each entry's
    /// start time to build their request.
    /// </summary>
    private List<DeploymentUnitSlotUtilisation> _selectedSlotUtilisationItems;

    public List<DeploymentUnitSlotUtilisation> SelectedSlotUtilisationItems
    {
        get => _selectedSlotUtilisationItems;
        set => SetProperty(ref _selectedSlotUtilisationItems, value);
    }

    #endregion

    #region Related Items

    /// <summary>
    /// Each of the four related lists is filled by GetRelatedItemsTask for its tab number and set
    /// to an empty list when that tab has no related module configured.
    /// </summary>
    private List<object> _relatedItems1List;

    public List<object> RelatedItems1List
    {
        get => _relatedItems1List;
        set => SetProperty(ref _relatedItems1List, value);
    }

    private List<object> _relatedItems2List;

    public List<object> RelatedItems2List
    {
        get => _relatedItems2List;
        set => SetProperty(ref _relatedItems2List, value);
    }

    private List<object> _relatedItems3List;

    public List<object> RelatedItems3List
    {
        get => _relatedItems3List;
        set => SetProperty(ref _relatedItems3List, value);
    }

    private List<object> _relatedItems4List;

    public List<object> RelatedItems4List
    {
        get => _relatedItems4List;
        set => SetProperty(ref _relatedItems4List, value);
    }

    #endregion
}
