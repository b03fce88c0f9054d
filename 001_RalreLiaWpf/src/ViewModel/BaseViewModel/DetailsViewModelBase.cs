/*
 * Serves as the generic base view model for a details window that shows one item of a module. The
 * constructor gives the window a random id and builds per-module state from the module
 * configuration: a custom form and busy flag for each custom form, a display name for each tab,
 * four link tabs, and the notes and survey services. It then wires every section's commands. Read
 * commands check that the user can read the module. Write commands also need loaded details that
 * are not LAD (`IsNotLad`), and `CanExecuteChanged` re-evaluates them all. Attachments and
 * contacts are fetched through `Api.ServiceLocator.Base(Module)` and replace their observable
 * collections, while named entries in `IsBusy` track each load. Pop-out commands send an
 * `OpenDetailsWindowMsg` over `WeakReferenceMessenger` rather than opening windows directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.History;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Testing;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Links;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.DeploymentUnits.Support;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.BaseViewModel.Services;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

public partial class DetailsViewModelBase<TDetails> : CommonViewModelBase, IDetailsObservableObject,
    IDetailsSettingsCollection, IInstanceId, ILoadInstance, IDetailsObservableObjectCommands, ITestingGrid
    where TDetails : CommonDetailsViewProperties, IModuleItemDetails
{
    /// <summary>
    /// Random number chosen once in the constructor and passed to `NotesService`; it stays 0 in
    /// design mode.
    /// </summary>
    private int _clientWindowId;
    private int _instanceId;
    private TDetails _instanceDetails;
    private Dictionary<string, ObservableString> _tabDictionary;

    public int ClientWindowId
    {
        get => _clientWindowId;
        set => SetProperty(ref _clientWindowId, value);
    }

    public int InstanceId
    {
        get => _instanceId;
        set => SetProperty(ref _instanceId, value);
    }

    /// <summary>
    /// Assigning new details also clears their `HasUpdates` flag, so a freshly loaded item starts
    /// with no pending changes.
    /// </summary>
    public TDetails InstanceDetails
    {
        get => _instanceDetails;
        set
        {
            SetProperty(ref _instanceDetails, value);
            // Runs after `SetProperty` has raised the change notification, and it dereferences the
            // new value, so the setter needs a non-null object.
            InstanceDetails.HasUpdates = false;
        }
    }

    /// <summary>
    /// Maps each configured tab key to its own observable display name.
    /// </summary>
    public Dictionary<string, ObservableString> TabDictionary
    {
        get => _tabDictionary;
        set => SetProperty(ref _tabDictionary, value);
    }

    /// <summary>
    /// Keyed by custom form name, with one entry for each custom form the module defines.
    /// </summary>
    public Dictionary<string, ObservableCustomForm> CustomForms { get; set; }

    public NotesService Notes { get; set; }
    public SurveyService SurveyService { get; set; }

    #region View Drop Down Links

    public CancellationTokenSource DataminingReportCancellationTokenSource = new();
    private int _maxDepth = 15;

    #endregion

    /// <summary>
    /// In design mode the constructor returns at once, so the dictionaries, services and commands
    /// all stay null in the designer.
    /// </summary>
    protected DetailsViewModelBase(ModuleType module) : base(module)
    {
        if (DesignMode.IsInDesignMode) return;
        // `Next(1000, int.MaxValue)` gives a value from 1000 to `int.MaxValue - 1`.
        ClientWindowId = new Random().Next(1000, int.MaxValue);

        CustomForms = new Dictionary<string, ObservableCustomForm>();
        // Each form name is added to both `CustomForms` and `IsBusy`. `Dictionary.Add` throws if a
        // name repeats or if `IsBusy` already holds that key.
        foreach (var customForm in CustomFormTypes.GetCustomFormsByModule(Module))
        {
            CustomForms.Add(customForm.Name, new ObservableCustomForm());
            IsBusy.Add(customForm.Name, new ObservableIsBusy());
        }

        TabDictionary = new Dictionary<string, ObservableString>();
        // Copies each tab's configured `DisplayName` into a new `ObservableString`, so the view
        // binds to these copies and not to the config entries.
        foreach (var tabItemName in ModuleConfig.TabDictionary.Keys)
            TabDictionary.Add(tabItemName, new ObservableString(ModuleConfig.TabDictionary[tabItemName].DisplayName));

        // Link tabs 1 to 4 are keyed by the same number that is passed to each `LinkTabInstance`.
        LinkTabs = new Dictionary<int, LinkTabInstance>
        {
            { 1, new LinkTabInstance(module, 1) },
            { 2, new LinkTabInstance(module, 2) },
            { 3, new LinkTabInstance(module, 3) },
            { 4, new LinkTabInstance(module, 4) }
        };
        // `IsBusy["Notes"]` and `IsBusy["Surveys"]` must already exist at this point, or the
        // indexer throws `KeyNotFoundException` before the commands are wired.
        Notes = new NotesService(ModuleConfig, Api, IsBusy["Notes"], ClientWindowId);
        SurveyService = new SurveyService(Api, module, IsBusy["Surveys"]);
        // Runs last because command predicates and handlers use `Api`, `Module` and the services
        // created above.
        WireCommands();
    }

    private void WireCommands()
    {
        PopOutDetailsCommand = new RelayCommand<object>(PopOutDetails);
        // Each typed pop-out command checks read permission on the target module, not on this view
        // model's module.
        PopOutApplicationDetailsCommand = new RelayCommand<int>(PopOutApplicationDetails, x => Api.User.CanRead(ModuleType.Applications));
        PopOutUserMigrationDetailsCommand = new RelayCommand<int>(PopOutUserMigrationDetails, x => Api.User.CanRead(ModuleType.UserMigrations));
        PopOutDeviceDetailsCommand = new RelayCommand<int>(PopOutDeviceDetails, x => Api.User.CanRead(ModuleType.Devices));
        PopOutMailboxDetailsCommand = new RelayCommand<int>(PopOutMailboxDetails, x => Api.User.CanRead(ModuleType.Mailboxes));
        PopOutBespokeDetailsCommand = new RelayCommand<int>(PopOutBespokeDetails, x => Api.User.CanRead(ModuleType.BespokeModule));
        PopOutDeployUnitDetailsCommand = new RelayCommand<int>(PopOutDeployUnitDetails, x => Api.User.CanRead(ModuleType.DeploymentUnits));
        // Has no can-execute predicate; the project check happens inside the handler instead.
        PopOutInstanceDetailsCommand = new RelayCommand<IInstanceModuleProjectId>(PopOutInstanceDetails);

        // Each section wires its own commands; the contacts wiring also starts the search timer
        // and registers the reload message handler.
        WireDetailsTabCommands();
        WireCustomFormCommands();
        WireDataminingCommands();
        WireHistoryCommands();
        WireDefectsCommands();
        WireContactsCommands();
        WireTasksCommands();
        WireNewTestSignOffCommands();
        WireLinksCommands();
        WireDependenciesCommands();
        WireAttachmentsCommands();
    }

    /// <summary>
    /// Call this after permissions or `InstanceDetails` change, because the write predicates read
    /// both. Only commands whose section notifier includes them are re-queried.
    /// </summary>
    public void CanExecuteChanged()
    {
        CanExecuteChangedDetailsCommands();
        CanExecuteChangedCustomFormCommands();
        CanExecuteChangedDefectsCommands();
        CanExecuteChangedContactsCommands();
        CanExecuteChangedDependenciesCommands();
        CanExecuteChangedAttachmentsCommands();
        CanExecuteChangedTasksCommands();
        CanExecuteChangedTestSignOffsCommands();
        CanExecuteChangedLinksCommands();
        CanExecuteChangedDataminingCommands();
    }

    /// <summary>
    /// Returns false while no details are loaded, so every write command that uses it stays
    /// disabled until `InstanceDetails` is set.
    /// </summary>
    public bool IsNotLad()
    {
        return InstanceDetails != null && !InstanceDetails.IsLAD();
    }

    #region PopOut Details Commands

    public RelayCommand<IInstanceModuleProjectId> PopOutInstanceDetailsCommand { get; set; }

    /// <summary>
    /// Items from another project are refused with an error alert. Otherwise `ModuleId` is cast
    /// straight to `ModuleType`.
    /// </summary>
    private void PopOutInstanceDetails(IInstanceModuleProjectId instance)
    {
        if (instance.ProjectId != Api.ProjectId)
        {
            this.AlertUI("Can't launch details of item in a different project", MsMessageStatus.Error);
            return;
        }
        PopOutDetails((ModuleType)instance.ModuleId, instance.Id);
    }


    public RelayCommand<object> PopOutDetailsCommand { get; set; }

    /// <summary>
    /// Each type test is independent. An item of none of these list types does nothing, including
    /// deployment units, which only have the `int`-based command.
    /// </summary>
    private void PopOutDetails(object item)
    {
        if (item is ApplicationsList app) PopOutDetails(ModuleType.Applications, app.Id);
        if (item is UserMigrationsList userMigration) PopOutDetails(ModuleType.UserMigrations, userMigration.Id);
        if (item is DeviceMigrationsList deviceMigration) PopOutDetails(ModuleType.Devices, deviceMigration.Id);
        if (item is MailMigrationsList mailMigration) PopOutDetails(ModuleType.Mailboxes, mailMigration.Id);
        if (item is BespokeMigrationsList bespokeMigration) PopOutDetails(ModuleType.BespokeModule, bespokeMigration.Id);
    }

    public RelayCommand<int> PopOutApplicationDetailsCommand { get; set; }

    private void PopOutApplicationDetails(int id)
    {
        PopOutDetails(ModuleType.Applications, id);
    }

    public RelayCommand<int> PopOutUserMigrationDetailsCommand { get; set; }

    private void PopOutUserMigrationDetails(int id)
    {
        PopOutDetails(ModuleType.UserMigrations, id);
    }

    public RelayCommand<int> PopOutDeviceDetailsCommand { get; set; }

    private void PopOutDeviceDetails(int id)
    {
        PopOutDetails(ModuleType.Devices, id);
    }

    public RelayCommand<int> PopOutMailboxDetailsCommand { get; set; }

    private void PopOutMailboxDetails(int id)
    {
        PopOutDetails(ModuleType.Mailboxes, id);
    }

    public RelayCommand<int> PopOutBespokeDetailsCommand { get; set; }

    private void PopOutBespokeDetails(int id)
    {
        PopOutDetails(ModuleType.BespokeModule, id);
    }

    public RelayCommand<int> PopOutDeployUnitDetailsCommand { get; set; }

    private void PopOutDeployUnitDetails(int id)
    {
        PopOutDetails(ModuleType.DeploymentUnits, id);
    }

    /// <summary>
    /// An id of 0 is ignored. Otherwise the module is sent as an int, and whichever recipient
    /// handles `OpenDetailsWindowMsg` opens the window.
    /// </summary>
    private void PopOutDetails(ModuleType module, int id)
    {
        if (id == 0) return;
        WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg((int)module, id));
    }

    #endregion

    #region Attachments

    public ObservableCollection<AttachmentListItem> Attachments
    {
        get => _attachments;
        set => SetProperty(ref _attachments, value);
    }

    private ObservableCollection<AttachmentListItem> _attachments;

    /// <summary>
    /// Loads the attachments in the background under the Attachments busy flag, without the
    /// "Reloaded..." alert.
    /// </summary>
    private void OnNavToAttachments()
    {
        TaskUtilities.FireAndForgetAsync(GetAttachmentsTask(), IsBusy["Attachments"], "Getting Attachments");
    }

    /// <summary>
    /// Both attachment windows are created on first use and then reused on later calls.
    /// </summary>
    private UploadAttachmentsWindow _uploadAttachments;
    private DownloadAttachmentsWindow _downloadAttachments;
    private void WireAttachmentsCommands()
    {
        ReloadAttachmentsCommand = new RelayCommand(ReloadAttachments, () => Api.User.CanRead(Module));
        AddAttachmentsCommand = new RelayCommand(AddAttachments, () => Api.User.CanWrite(Module) && IsNotLad());
        RemoveAttachmentCommand =
            new RelayCommand<object>(RemoveAttachment, x => Api.User.CanWrite(Module) && IsNotLad());
        DownloadAttachmentCommand = new RelayCommand<object>(DownloadAttachment, x => Api.User.CanRead(Module));
    }

    /// <summary>
    /// Only the write commands are re-queried; the predicates for Reload and Download depend only
    /// on read permission.
    /// </summary>
    private void CanExecuteChangedAttachmentsCommands()
    {
        AddAttachmentsCommand.NotifyCanExecuteChanged();
        RemoveAttachmentCommand.NotifyCanExecuteChanged();
    }

    #region Reload Attachments

    public RelayCommand ReloadAttachmentsCommand { get; private set; }

    public void ReloadAttachments()
    {
        // Passing true makes `GetAttachmentsTask` show a brief info message that is not added to
        // the side bar.
        TaskUtilities.FireAndForgetAsync(GetAttachmentsTask(true), IsBusy["Attachments"], "Getting Attachments");
    }
    
    /// <summary>
    /// Fetches the attachments for the current `InstanceId` and swaps in a new collection, so the
    /// `Attachments` setter raises a change for bindings.
    /// </summary>
    public async Task GetAttachmentsTask(bool alertUI = false)
    {
        var attachments = await Api.ServiceLocator.Base(Module).Attachments.GetAttachmentsAsync(InstanceId);
        Attachments = new ObservableCollection<AttachmentListItem>(attachments);
        if (alertUI) this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Info) { AddToSideBar = false });
    }
    #endregion

    #region Add Attachment

    public RelayCommand AddAttachmentsCommand { get; private set; }
    
    private void AddAttachments()
    {
        // The window is built with the module's visible "Attachment" dropdown menu the first time.
        // After that it is only re-initialised with the current `InstanceId`.
        _uploadAttachments ??= new UploadAttachmentsWindow(Api, Module, ModuleConfig.VisibleDropdownMenus["Attachment"]);
        _uploadAttachments.Init(InstanceId);
        // `ShowDialog` returns `bool?`, so a cancel (false) or a close without a result (null)
        // both stop here with no refresh.
        if (_uploadAttachments.ShowDialog() != true) return;
        // Reloading the list and refreshing the tab counts run concurrently, each under its own
        // busy flag.
        TaskUtilities.FireAndForgetAsync(GetAttachmentsTask(), IsBusy["Attachments"], "Getting Attachments");
        TaskUtilities.FireAndForgetAsync(RefreshTabCountsTask(), IsBusy["Details"], "Getting Attachments");
        this.AlertUI("Attachments Added");
    }

    #endregion

    #region Remove Attachment

    public RelayCommand<object> RemoveAttachmentCommand { get; private set; }

    /// <summary>
    /// Accepts either list row type. For `DetailExtraInfo`, `IdAlt` is used as the instance id,
    /// `Id` as the attachment id and `Title` as the name shown in the confirmation. Any other type
    /// is ignored.
    /// </summary>
    public void RemoveAttachment(object attachment)
    {
        if (attachment is AttachmentListItem attachmentListItem)
            TaskUtilities.FireAndForgetAsync(RemoveAttachmentTask(attachmentListItem.InstanceId,
                attachmentListItem.AttachmentId, attachmentListItem.FileNameOrig), IsBusy["Attachments"],
                IsBusy["Details"], "Removing Attachment");
        if (attachment is DetailExtraInfo detailExtraInfo)
            TaskUtilities.FireAndForgetAsync(RemoveAttachmentTask(detailExtraInfo.IdAlt, detailExtraInfo.Id,
                detailExtraInfo.Title), IsBusy["Attachments"], IsBusy["Details"], "Removing Attachment");
    }

    /// <summary>
    /// Asks for confirmation first, and a decline returns before any API call. After removal it
    /// reloads the list and then the tab counts, in sequence.
    /// </summary>
    public async Task RemoveAttachmentTask(int instanceId, int attachmentId, string attachmentName)
    {
        if (!ConfirmWindow.ShowWarning("Confirm Remove Attachment", "Confirm Remove Attachment: " + attachmentName,
                "Remove")) return;

        await Api.ServiceLocator.Base(Module).Attachments.RemoveAsync(instanceId, attachmentId);
        this.AlertUI("Attachment Removed");
        await GetAttachmentsTask();
        await RefreshTabCountsTask();
    }

    #endregion

    #region Download Attachment

    public RelayCommand<object> DownloadAttachmentCommand { get; private set; }

    /// <summary>
    /// If `Init` returns false the dialog is not shown. An argument of neither type skips `Init`
    /// and opens the reused window as it was last set up.
    /// </summary>
    public void DownloadAttachment(object attachment)
    {
        _downloadAttachments ??= new DownloadAttachmentsWindow(Api, Module);
        if (attachment is AttachmentListItem attachmentListItem)
            if (!_downloadAttachments.Init(attachmentListItem.AttachmentId, attachmentListItem.FileNameOrig)) return;
        if (attachment is DetailExtraInfo detailExtraInfo)
            if (!_downloadAttachments.Init(detailExtraInfo.Id, detailExtraInfo.AltName)) return;

        _downloadAttachments.ShowDialog();
    }

    #endregion

    #endregion

    #region Contacts

    /// <summary>
    /// A 750 ms dispatcher timer whose tick runs `OnSearchTimerTick`; it is created during wiring
    /// but not started there.
    /// </summary>
    private DispatcherTimer _searchTimer;
    /// <summary>
    /// A `ReloadContactMsg` triggers a reload only when its `CallbackId` equals this value, so
    /// messages meant for other windows are ignored.
    /// </summary>
    private Guid _reloadContactCallbackId;
    private string _contactSearchTerm;
    private ContactSearchViewDto _selectedContactSearchItem;
    private MenuItemViewDto _selectedContactType;
    private bool _isSearchDropdownOpen;
    private ObservableCollection<ContactSearchViewDto> _contactSearchResults;
    private ObservableCollection<ContactInstance> _contacts;

    private void OnNavToContacts()
    {
        TaskUtilities.FireAndForgetAsync(GetContactsTask(), IsBusy["Contacts"], "Getting Contacts");
    }

    private void WireContactsCommands()
    {
        GetContactsCommand = new RelayCommand(GetContacts, () => Api.User.CanRead(Module));
        ReloadContactsCommand = new RelayCommand(ReloadContacts, () => Api.User.CanRead(Module));
        NewContactCommand = new RelayCommand(NewContact, () => Api.User.CanWrite(Module) && IsNotLad());
        ShowAddContactWindowCommand = new RelayCommand(ShowAddContactWindow, () => Api.User.CanWrite(Module) && IsNotLad());
        AddContactCommand = new RelayCommand(AddContact, () => Api.User.CanWrite(Module) && IsNotLad());
        ViewContactCommand = new RelayCommand<object>(ViewContact, x => Api.User.CanRead(Module));
        UnlinkContactCommand = new RelayCommand<object>(UnlinkContact, x => Api.User.CanWrite(Module) && IsNotLad());

        _searchTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(750)
        };
        _searchTimer.Tick += OnSearchTimerTick;
        
        // The static lambda receives the recipient as `r` instead of capturing `this`, and the
        // weak messenger does not keep this view model alive through the registration.
        WeakReferenceMessenger.Default.Register<DetailsViewModelBase<TDetails>, ReloadContactMsg>(this,
            static (r, m) => r.ReloadContactMsgReceived(m));
    }

    private void CanExecuteChangedContactsCommands()
    {
        NewContactCommand.NotifyCanExecuteChanged();
        ShowAddContactWindowCommand.NotifyCanExecuteChanged();
        AddContactCommand.NotifyCanExecuteChanged();
        UnlinkContactCommand.NotifyCanExecuteChanged();
    }

    private void ReloadContactMsgReceived(ReloadContactMsg msg)
    {
        if (msg.CallbackId == _reloadContactCallbackId) ReloadContacts();
    }

    #region Get Contacts

    public RelayCommand GetContactsCommand { get; private set; }

    /// <summary>
    /// async void so it can back a RelayCommand. A failed call is reported to the user and the
    /// Contacts busy flag is cleared either way.
    /// </summary>
    public async void GetContacts()
    {
        IsBusy["Contacts"].IsBusy = true;
        try
        {
            Contacts = await Api.ServiceLocator.Base(Module).Contacts.GetContactsAsync(InstanceId);
        }
        catch (Exception e)
        {
            this.AlertUI(e.Message, MsMessageStatus.Error);
        }
        finally
        {
            IsBusy["Contacts"].IsBusy = false;
        }
    }

    #endregion

    #region Reload Contacts

    public RelayCommand ReloadContactsCommand { get; private set; }

    /// <summary>
    /// Same fetch as `GetContacts`, plus a short "Reloaded..." info alert on success; errors are
    /// alerted and the busy flag is always cleared.
    /// </summary>
    public async void ReloadContacts()
    {
        IsBusy["Contacts"].IsBusy = true;
        try
        {
            Contacts = await Api.ServiceLocator.Base(Module).Contacts.GetContactsAsync(InstanceId);
            this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Info) { AddToSideBar = false });
        }
        catch (Exception e)
        {
            this.AlertUI(e.Message, MsMessageStatus.Error);
        }
        finally
        {
            IsBusy["Contacts"].IsBusy = false;
        }
    }

    /// <summary>
    /// Unlike the async void variants, it has no try/finally. An exception reaches the awaiting
    /// caller and skips the reset of the busy flag and the refresh of `ViewContactCommand`.
    /// </summary>
    public async Task GetContactsTask()
    {
        IsBusy["Contacts"].IsBusy = true;
        Contacts = await Api.ServiceLocator.Base(Module).Contacts.GetContactsAsync(InstanceId);
        ViewContactCommand.NotifyCanExecuteChanged();
        IsBusy["Contacts"].IsBusy = false;
    }

    #endregion

    #region Add Contact

    private AddContactsWindow _addContactsWindow;
    private NewItemWindow _newContactWindow;

    public RelayCommand ShowAddContactWindowCommand { get; private set; }

    /// <summary>
    /// Needs loaded details and at least one visible contact type; otherwise it shows an error and
    /// opens nothing.
    /// </summary>
    public void ShowAddContactWindow()
    {
        if (InstanceDetails == null)
        {
            this.AlertUI("No valid Item selected", MsMessageStatus.Error);
            return;
        }

        var visibleDropdownMenuContactType = ModuleConfig.VisibleDropdownMenus["ContactType"];
        // The property pattern fails both for a null menu list and for an empty one.
        if (visibleDropdownMenuContactType is not { Count: > 0 })
        {
            this.AlertUI("No valid Contact Types available", MsMessageStatus.Error);
            return;
        }

        _addContactsWindow ??= new AddContactsWindow();

        // Defaults the selection to the first contact type, which the check above guarantees
        // exists.
        SelectedContactType = ModuleConfig.VisibleDropdownMenus["ContactType"][0];
        _addContactsWindow.Header = "Add a Contact";
        _addContactsWindow.Owner = Application.Current.MainWindow;
        _addContactsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // The reused window binds straight to this view model, so its commands and search fields
        // act on this instance.
        _addContactsWindow.DataContext = this;

        // Clears any search text left from the previous time the window was open.
        _addContactsWindow.SearchContactsBox.Text = "";
        _addContactsWindow.ShowDialog();
    }

    public RelayCommand AddContactCommand { get; private set; }

    #endregion

    #endregion

    #region Datamining

    /// <summary>
    /// The datamining report list, the selected report and its result sit beside a nullable id for
    /// the last selected report, and null can stand for no earlier selection.
    /// </summary>
    private ObservableCollection<DataMiningReport> _dmrReportsList;
    private DataMiningReport _selectedDmrReport;
    private DataminingReportResult _dmrReportResult;
    private int? _lastSelectedDmrReportId;

    #endregion

    #region Defects

    private NewItemWindow _newDefectWindow;
    private ItemSelectorWindow _defectSelectorWindow;
    private ObservableCollection<DefectsList> _defects;

    #endregion

    #region Dependencies

    #region Dependencies Window

    private GlobalSearchWindow _addDependenciesWindow;

    #endregion

    /// <summary>
    /// Dependencies are held both as flat lists and as trees, for the "on" and "of" directions,
    /// alongside a flag that chooses between the tree and flat forms.
    /// </summary>
    private bool _showDependenciesAsTree;

    private List<DependencyTreeItem> _dependencyOnList;
    private List<DependencyTreeItem> _dependencyOfList;
    private List<DependencyTreeItem> _dependencyOnTree;

    private List<DependencyTreeItem> _dependencyOfTree;

    #endregion

    #region Send Email

    private ScheduleSendEmailWindow _scheduleSendEmailWindow;

    #endregion

    #region Load Instance

    private int _loadingInstanceId;

    #endregion

    #region Deployment Units

    #region DuSelectorWindow

    private ItemSelectorWindow _duSelectorWindow;
    private DeploymentUnitUpdateSlotWindow _duUpdateSlotWindow;

    #endregion

    private bool _showDeploymentUnitToolbar;

    #endregion

    #region Details

    private CloneItemWindow _cloneItemWindow;

    private NewItemWindow _newItemWindow;

    #endregion

    #region History Loaders

    #region Details History

    private DateTime? _historyStartTime;
    private DateTime? _historyEndTime;
    private bool _verboseHistory;

    /// <summary>
    /// Each history kind has its own visibility field and result list next to the shared start and
    /// end times, verbose flag and active report type.
    /// </summary>
    private HistoryReportType _activeHistory;
    private Visibility _detailsHistoryVisibility;

    private List<DetailsHistoryView> _detailsHistory;

    #endregion

    #region CustomForms History

    private Visibility _customFormsHistoryVisibility;
    private List<CustomFormsHistoryView> _customFormsHistory;

    #endregion

    #region Links History

    private Visibility _linksHistoryVisibility;
    private List<LinksHistoryView> _linksHistory;

    #endregion
    #region Test SignOffs History

    private Visibility _testSignOffHistoryVisibility;
    private List<TestSignOffsHistoryView> _testSignOffHistory;

    #endregion
    #region Surveys History

    private Visibility _surveyHistoryVisibility;
    private List<SurveysHistoryView> _surveyHistory;

    #endregion
    #endregion

    private string _inFocusTab;
    private int _inFocusLinksTab;

    #region Links

    /// <summary>
    /// The constructor fills these link tabs with four entries keyed 1 to 4.
    /// </summary>
    private Dictionary<int, LinkTabInstance> _linkTabs;

    private ItemSelectorWindow _linkTagSelectorWindow;

    private bool _startAutoLinksRefresh;

    #endregion

    #region Tasks Window

    /// <summary>
    /// A callback id like the contacts one; it is kept separately so task reload messages can be
    /// matched on their own.
    /// </summary>
    private Guid _reloadTaskCallbackId;

    #endregion

    #region Task Selector Window

    private NewItemWindow _newTaskWindow;
    private ItemSelectorWindow _taskSelectorWindow;

    #endregion

    #region Task Collection

    private List<TasksList> _tasks;

    #endregion

    #region TestSignOffs

    private NewTestWizardWindow _newTestWizard;
    
    private List<TestSignOffListItem> _testSignOffs;
    /// <summary>
    /// When set, archived test sign-offs are included alongside the current list and selection.
    /// </summary>
    private bool _includeArchiveTestSignOffs;

    private TestSignOffListItem _selectedTestSignOff;

    #endregion
}
