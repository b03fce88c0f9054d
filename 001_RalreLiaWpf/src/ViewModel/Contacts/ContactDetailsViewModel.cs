/*
 * Shows one contact's details and loads the data behind the focused tab on demand. Each fetch is
 * an async task started through TaskUtilities.FireAndForgetAsync with one of the IsBusy flags, so
 * commands return at once and the view can bind to the busy state. InstanceId is the shared key:
 * setting InstanceDetails rewrites it, and the detail, reload and history paths read it. Changing
 * InFocusTab triggers that tab's load, and a full load in GetInstanceTask also refreshes whichever
 * tab has focus. Commands are enabled only when the API user has read or write rights for the
 * module.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using RalreLia.Shared.Extensions;
using RalreLia.Wpf.ViewModel.BaseViewModel.Services;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.History;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.ModuleParts;

namespace RalreLia.Wpf.ViewModel.Contacts;

public class ContactDetailsViewModel : ObservableObject, ILoadInstance, IAlertUI
{
    /// <summary>
    /// Busy flags keyed "Details", "Surveys" and "History" and looked up by string, so a misspelled
    /// key throws KeyNotFoundException at the lookup.
    /// </summary>
    public Dictionary<string, ObservableIsBusy> IsBusy { get; set; }
    public SettingsCollection ModuleConfig { get; set; }
    public SurveyService SurveyService { get; set; }

    private bool _broadcastSave;
    private int? _closeWindowIdOnSave = null;

    private RalreLia.Api.Api _api;
    public ProjectSettings ProjectConfig;

    private int _clientWindowId;

    public int ClientWindowId
    {
        get => _clientWindowId;
        set => SetProperty(ref _clientWindowId, value);
    }

    private int _instanceId;

    public int InstanceId
    {
        get => _instanceId;
        set => SetProperty(ref _instanceId, value);
    }

    private ContactDetails? _instanceDetails;

    public ContactDetails? InstanceDetails
    {
        get => _instanceDetails;
        set
        {
            SetProperty(ref _instanceDetails, value);

            // Keeps InstanceId in step with the loaded contact; a null value resets it to 0, which
            // makes GetInstanceTask return without fetching.
            InstanceId = value?.Id ?? 0;
        }
    }

    private List<ContactRelatedItem>? _contactLinks;

    public List<ContactRelatedItem>? ContactLinks
    {
        get => _contactLinks;
        set => SetProperty(ref _contactLinks, value);
    }

    /// <summary>
    /// A field initializer, so it already holds Contacts when a constructor calls Init and Init
    /// indexes ModuleConfig with it.
    /// </summary>
    public ModuleType Module = ModuleType.Contacts;

    public ContactDetailsViewModel(bool broadcastSave = false, int? closeWindowIdOnSave = null)
    {
        Init(broadcastSave, closeWindowIdOnSave);
    }

    public ContactDetailsViewModel(int contactId, bool broadcastSave = false, int? closeWindowIdOnSave = null)
    {
        Init(broadcastSave, closeWindowIdOnSave);
        GetInstance(contactId);
    }

    private void Init(bool broadcastSave = false, int? closeWindowIdOnSave = null)
    {
        // Takes the API and project settings from the MainViewModel registered in the Ioc
        // container; the null-forgiving operator assumes it is registered.
        var main = Ioc.Default.GetService<MainViewModel>()!;

        _api = main.Api;
        ProjectConfig = main.ProjectConfig;
        ModuleConfig = main.ProjectConfig.Core[(int)Module];

        _broadcastSave = broadcastSave;
        _closeWindowIdOnSave = closeWindowIdOnSave;

        IsBusy = new Dictionary<string, ObservableIsBusy>
        {
            { "Details", new ObservableIsBusy() },
            { "Surveys", new ObservableIsBusy() },
            { "History", new ObservableIsBusy() }
        };

        // The survey service shares the "Surveys" flag, so its loads show in this view's busy
        // state.
        SurveyService = new SurveyService(_api, ModuleType.Contacts, IsBusy["Surveys"]);

        WireCommands();
    }

    private void WireCommands()
    {
        GetInstanceCommand = new RelayCommand(GetInstance, () => _api.User.CanRead(ModuleType.Contacts));
        ReloadedInstanceCommand = new RelayCommand(ReloadInstance, () => _api.User.CanRead(ModuleType.Contacts));
        UpdateInstanceCommand = new RelayCommand(UpdateInstance, () => _api.User.CanWrite(ModuleType.Contacts));
        DeleteInstanceCommand = new RelayCommand(DeleteInstance, () => _api.User.CanWrite(ModuleType.Contacts));

        ViewRelatedDetailsCommand =
            new RelayCommand<ContactRelatedItem>(ViewRelatedDetails, x => _api.User.CanRead(Module));
        GetRelatedInstancesCommand = new RelayCommand(GetRelatedInstances, () => _api.User.CanRead(Module));

        GetHistoryCommand = new RelayCommand(GetHistory, () => _api.User.CanRead(Module));
    }

    #region GetInstance

    public RelayCommand GetInstanceCommand { get; set; }

    private void GetInstance()
    {
        TaskUtilities.FireAndForgetAsync(GetInstanceTask(false), IsBusy["Details"], "Getting Details");
    }

    /// <summary>
    /// Sets the id before starting the task because GetInstanceTask reads InstanceId instead of
    /// taking it as an argument.
    /// </summary>
    public void GetInstance(int newInstanceId)
    {
        InstanceId = newInstanceId;

        TaskUtilities.FireAndForgetAsync(GetInstanceTask(false), IsBusy["Details"], "Getting Details");
    }

    #endregion

    #region ReloadInstance

    public RelayCommand ReloadedInstanceCommand { get; set; }

    protected void ReloadInstance()
    {
        TaskUtilities.FireAndForgetAsync(GetInstanceTask(true), IsBusy["Details"], "Reloading Details");
    }

    /// <summary>
    /// isReload only decides whether a success notice is posted at the end; the fetch itself is the
    /// same either way.
    /// </summary>
    protected async Task GetInstanceTask(bool isReload)
    {
        if (InstanceId == 0) return;

        try
        {
            InstanceDetails = await _api.Contacts.Crud.GetByIdAsync(InstanceId);

            // Points the survey service at the loaded id so later survey loads use it.
            SurveyService.SetInstanceId(InstanceId, false);

            // Refreshes the tab the user is looking at; the details tab needs nothing more because
            // its data was just loaded, and a null tab matches no case.
            switch (InFocusTab?.ToLower())
            {
                case "tabrelated":
                    await GetRelatedInstancesTask(InstanceId);
                    break;
                case "tabsurveys":
                    SurveyService.OnNavToSurveys();
                    break;
                case "tabhistory":
                    DetailsHistory = await _api.Contacts.History.GetDetailsHistoryAsync(InstanceId, HistoryStartTime,
                        HistoryEndTime, VerboseHistory);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Errors are not rethrown but posted as a message to the window identified by
            // ClientWindowId, kept out of the side bar.
            WeakReferenceMessenger.Default.Send(new MsMessage(ex.Message, MsMessageStatus.Error,
                ClientWindowId)
                { AddToSideBar = false });
        }

        // Sits after the try/catch, so a reload posts this notice once the catch has run as well.
        if (isReload)
            WeakReferenceMessenger.Default.Send(new MsMessage("Reloaded...", MsMessageStatus.Success,
                ClientWindowId)
                { AddToSideBar = false });
    }

    #endregion

    #region UpdateInstance

    public RelayCommand UpdateInstanceCommand { get; set; }

    private void UpdateInstance()
    {
        if (InstanceDetails is null)
        {
            this.AlertUI("No Contact Selected", MsMessageStatus.Error);
            return;
        }

        TaskUtilities.FireAndForgetAsync(UpdateInstanceTask(InstanceDetails), IsBusy["Details"]);
    }

    private async Task UpdateInstanceTask(ContactDetails instanceDetails)
    {
        await _api.Contacts.Crud.UpdateAsync(instanceDetails, false);

        // Reloads through GetInstanceTask so InstanceDetails is replaced by the stored copy and
        // the focused tab is refreshed before the alert.
        await GetInstanceTask(false);

        this.AlertUI("Contact Saved");
    }

    #endregion

    #region DeleteInstance

    public RelayCommand DeleteInstanceCommand { get; set; }

    private void DeleteInstance()
    {
        if (InstanceDetails is null)
        {
            this.AlertUI("No Contact Selected", MsMessageStatus.Error);
            return;
        }

        var instanceName = InstanceDetails.GetTitle(ProjectConfig.Project);

        // ShowDelete waits for the user's answer; anything but confirmation leaves the contact
        // untouched.
        if (!ConfirmWindow.ShowDelete("Delete: " + instanceName, $"Delete: {instanceName} ?", "Delete")) return;

        TaskUtilities.FireAndForgetAsync(DeleteInstanceTask(InstanceDetails), IsBusy["Details"]);
    }


    private async Task DeleteInstanceTask(ContactDetails instanceDetails)
    {
        // Deletes by a one-element id list; the returned text is shown to the user as it comes
        // back.
        var msg = await _api.Contacts.Update.DeleteAsync(new List<int> { instanceDetails.Id }, true, true);

        // Clearing the details also resets InstanceId to 0, so later reloads and detail loads do
        // nothing until a new id is set.
        InstanceDetails = null;

        this.AlertUI(msg);
    }

    #endregion

    #region GetRelatedInstances

    public RelayCommand GetRelatedInstancesCommand { get; set; }

    private void GetRelatedInstances()
    {
        if (InstanceDetails is null)
        {
            this.AlertUI("No Contact Selected", MsMessageStatus.Error);
            return;
        }

        // Uses the "Details" flag, so loading related items shows as a details load.
        TaskUtilities.FireAndForgetAsync(GetRelatedInstancesTask(InstanceDetails.Id), IsBusy["Details"],
            "Getting Related Items");
    }

    private async Task GetRelatedInstancesTask(int contactId)
    {
        ContactLinks = await _api.Contacts.Crud.GetRelatedInstancesAsync(contactId);
    }

    #endregion

    #region view related instance details

    public RelayCommand<ContactRelatedItem> ViewRelatedDetailsCommand { get; private set; }

    /// <summary>
    /// Project, survey and test sign-off items get an alert; every other module is sent as an
    /// OpenDetailsWindowMsg with the item's module and instance ids, for whichever recipient opens
    /// the window.
    /// </summary>
    public void ViewRelatedDetails(ContactRelatedItem related)
    {
        // ModuleId is cast straight to ModuleType, so an id with no named value falls to the
        // default branch.
        switch ((ModuleType)related.ModuleId)
        {
            case ModuleType.RalreLia:
                this.AlertUI("Can't view Details for Project Types");
                break;
            case ModuleType.Surveys:
                this.AlertUI("Can't view Details for Surveys Types yet");
                break;
            case ModuleType.TestSignOffs:
                this.AlertUI("Can't view Details for TestSignOffs Types yet");
                break;
            default:
                WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(related.ModuleId, related.InstanceId));
                break;
        }
    }

    #endregion

    #region history

    public RelayCommand GetHistoryCommand { get; private set; }

    private void GetHistory()
    {
        TaskUtilities.FireAndForgetAsync(GetHistoryTask(), IsBusy["History"], "Getting History");
    }

    /// <summary>
    /// The optional start and end times and the verbose flag filter the query; setting those
    /// properties alone does not refetch.
    /// </summary>
    private async Task GetHistoryTask()
    {
        DetailsHistory =
            await _api.Contacts.History.GetDetailsHistoryAsync(InstanceId, HistoryStartTime, HistoryEndTime,
                VerboseHistory);
    }

    private List<DetailsHistoryView>? _detailsHistory;

    public List<DetailsHistoryView>? DetailsHistory
    {
        get => _detailsHistory;
        set => SetProperty(ref _detailsHistory, value);
    }

    private DateTime? _historyStartTime;

    public DateTime? HistoryStartTime
    {
        get => _historyStartTime;
        set => SetProperty(ref _historyStartTime, value);
    }


    private DateTime? _historyEndTime;

    public DateTime? HistoryEndTime
    {
        get => _historyEndTime;
        set => SetProperty(ref _historyEndTime, value);
    }

    private bool _verboseHistory;

    public bool VerboseHistory
    {
        get => _verboseHistory;
        set => SetProperty(ref _verboseHistory, value);
    }

    #endregion

    #region currentTab

    private string _inFocusTab;

    public string InFocusTab
    {
        get => _inFocusTab;
        set
        {
            SetProperty(ref _inFocusTab, value);

            // Runs on every assignment, even with an unchanged value, so setting the same tab
            // again reloads its data.
            InFocusTabChangedBase();
        }
    }

    /// <summary>
    /// With the default false, the details tab loads nothing; only a caller passing true reloads
    /// the contact there. The related tab with no contact loaded shows an alert instead.
    /// </summary>
    private void InFocusTabChangedBase(bool ignoreIfIsDetailsTab = false)
    {
        if (string.IsNullOrEmpty(InFocusTab)) return;

        switch (InFocusTab.ToLower())
        {
            case "tabdetails":
                if (ignoreIfIsDetailsTab) GetInstance();

                break;
            case "tabrelated":
                GetRelatedInstances();
                break;
            case "tabsurveys":
                SurveyService.OnNavToSurveys();
                break;
            case "tabhistory":
                GetHistory();
                break;
        }
    }

    #endregion
}
