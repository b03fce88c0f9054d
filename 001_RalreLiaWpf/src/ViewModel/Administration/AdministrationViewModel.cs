/*
 * Backs the administration window by pulling the project settings and API client from the
 * MainViewModel in the Ioc container, then building the navigation items, creating the commands
 * and running Setup, in that order. Setup fills lookup lists such as the process statuses and the
 * custom form field types, creates the field selectors and syncs the license while the shared busy
 * indicator is raised. Private fields, grouped by region, hold state for resources, blueprints,
 * cross-project sharing, deployment units, service plans, extensions, portal and surveys, test
 * types, accounts and registry items. Saving asks the user to confirm, then starts SaveChangesTask
 * in the background through TaskUtilities and passes it the same IsBusy object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Telerik.Windows.Data;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Shared.Project.Configuration.DTO;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.History;
using RalreLia.Shared.Project.Portal;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Project.Testing;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Modules.CoreSettings;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.View.Administration.Controls;
using RalreLia.Wpf.View.Administration.Resources;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using MenuItem = RalreLia.Shared.Settings.Menus.MenuItem;
using MenuItemViewDto = RalreLia.Shared.Project.MenuItems.MenuItemViewDto;

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel
    : ObservableObject, IAlertUI
{

    /// <summary>
    /// Static, so one client is shared by every instance of this view model, and each constructor
    /// call overwrites it with the client of the current MainViewModel.
    /// </summary>
    private static RalreLia.Api.Api _api;

    #region Window Level Props

    /// <summary>
    /// Window Level Busy Indicator
    /// </summary>
    public ObservableIsBusy IsBusy
    {
        get => _isBusy;
        set => SetProperty(ref _isBusy, value);
    }

    /// <summary>
    /// Created at declaration so Setup can set IsBusy.IsBusy right away without a null check.
    /// </summary>
    private ObservableIsBusy _isBusy = new ObservableIsBusy();

    private ProjectSettings _projectConfig;
    private Boolean _showAdminButtonDescription;

    /// <summary>
    /// Project level settings
    /// </summary>
    public ProjectSettings ProjectConfig
    {
        get => _projectConfig;
        // SetProperty runs first, so bound listeners see the new settings before their update
        // flags are cleared. ResetHasUpdatesFlags is called even when the same object is assigned
        // again, and the null-conditional call lets null be assigned without throwing.
        set
        {
            SetProperty(ref _projectConfig, value);
            ProjectConfig?.ResetHasUpdatesFlags();
        }
    }

    public Boolean ShowAdminButtonDescription
    {
        get => _showAdminButtonDescription;
        set => SetProperty(ref _showAdminButtonDescription, value);
    }

    /// <summary>
    /// Dynamically Gets from the enum for use in DDL for update functionality.
    /// </summary>
    public List<GenericMenuItemDto> ProcessStatus { get; set; }


    public Dictionary<String, String> CustomFormFieldTypes { get; set; }
    #endregion

    #region Project Resources
    private List<ProjectResourceCategory> _projectResourceCategories;
    private List<AttachmentListItem> _projectResources;
    private List<AttachmentListItem> _projectResourcesFiltered;
    private ObservableCollection<MenuItem> _resourceCategories;
    private MenuItem _selectedResourceCategory;
    #endregion

    #region Blueprints
    private List<BlueprintTreeItem> _blueprints;
    private List<BlueprintTreeItem> _selectedBlueprintsTreeItems = new List<BlueprintTreeItem>();
    #endregion

    #region Cross Project
    private ObservableCollection<ProjectCrossProjectDto> _crossProjectSettings;
    private List<KeyValuePair<Int32, String>> _crossProjectList;
    private ObservableCollection<MainModuleSettings> _crossModuleList;

    /// <summary>
    /// The key is the value that gets stored and the string is the caption shown. Key 0 ("Ignore")
    /// comes last, so the list order is not the same as key order.
    /// </summary>
    public List<KeyValuePair<Int32, String>> CrossProjectShareTypes { get; set; } = new List<KeyValuePair<int, string>>
    {
        new KeyValuePair<int, string>(1, "All To")
        , new KeyValuePair<int, string>(2, "All To & Back")
        , new KeyValuePair<int, string>(3, "Specific To")
        , new KeyValuePair<int, string>(4, "Specific To & Back")
        , new KeyValuePair<int, string>(0, "Ignore")
    };
    #endregion

    #region Deployment Units
    private ObservableCollection<PortalWrapper> _deployUnitPortalWrappers;
    private DeployUnitModuleConfig _deployUnitModuleConfig;
    private String _genericSelfScheduleUrl;
    #endregion

    #region Service Plans
    private Dictionary<Int32, String> _servicePlansList;
    private Dictionary<Int32, String> _servicePlansListFiltered;
    private ObservableCollection<MenuItem> _servicePlansCategories;
    private MenuItem _selectedPlanCategory;
    private Dictionary<Int32, ReportDataSourceManager> _servicePlanDataSources;
    private ReportDataSourceManager _servicePlanDataSource;
    private Object _inFocusServicePlanTab;
    #endregion

    #region Extensions
    private String _lastCustomFormName;
    private Dictionary<Int32, String> _extensionsList;
    private List<CustomClientSection> _extensionTabList;
    private String _extensionLabel;
    #endregion

    #region Settings Dictionaries
    private Dictionary<String, ObservableString> _projectSettingsDictionary;
    private Dictionary<String, ObservableString> _projectCoreEmailsDictionary;
    private Dictionary<String, ObservableString> _globalSettingsDictionary;
    #endregion

    private AdminNavItem _inFocusTab;
    private ActiveLicense _activeLicense;

    #region Main Module Menu Stuff

    /// <summary>
    /// Captions for the admin navigation categories. They are public instance fields, not
    /// properties, so each view model instance has its own editable copy.
    /// </summary>
    public string CategoryMainModule                       = "Main Modules";
    public string CategorySubMain1Module                   = "UI Tabs, Fields & Processes";
    public string CategorySubMain2Module                   = "Custom Forms";
    public string CategorySubMain4Module                   = "Emails & Buttons";
    public string CategorySubMain5Module                   = "Surveys, Sign-Offs & Self Schedule";
    public string CategorySecondaryModule                  = "Secondary Modules";
    public string CategorySettingsModule                   = "Project Settings";
    public string CategoryAutomationModule                 = "Automation";
    public string CategorySubAutomation1Module             = "Extensions";
    public string CategorySubAutomation2Module             = "Backing Extension Custom Forms";
    public string CategoryGlobalSettings                   = "Global Settings";
    public string CategoryUserAccModule                    = "User Accounts, Roles and Permissions";

    #region UI Visibility related props
    /// <summary>
    /// Every context toolbar starts collapsed.
    /// </summary>
    private Visibility _saveCancelToolBarVisibility = Visibility.Collapsed;
    private Visibility _previewDetailsToolBarVisibility = Visibility.Collapsed;
    private Visibility _customFormToolBarVisibility = Visibility.Collapsed;

    private Visibility _menuGroupToolBarVisibility = Visibility.Collapsed;
    private Visibility _surveyToolBarVisibility = Visibility.Collapsed;
    private Visibility _testTypeToolBarVisibility = Visibility.Collapsed;
    private Visibility _blueprintToolBarVisibility = Visibility.Collapsed;
    private Visibility _extensionsToolBarVisibility = Visibility.Collapsed;

    /// <summary>
    /// Flags for the license and updates panels. Both start false because they are never set here.
    /// </summary>
    private Boolean _showLicensePanel;

    private Boolean _showUpdatesPanel;

    private ObservableCollection<AdminNavItem> _adminNavItems = new ObservableCollection<AdminNavItem>();
    #endregion

    #region Anonymous Access =================================================================================

    /// <summary>
    /// Get-only list that binds anonymous access levels to their captions, with keys 0 to 7 in
    /// ascending order. Key 0 is the level with no anonymous access.
    /// </summary>
    public List<KeyValuePair<Int32, String>> AnonAccessLevels { get; } = new List<KeyValuePair<int, string>>
    {
        new KeyValuePair<int, string>(0, "No Anon Access"),
        new KeyValuePair<Int32, string>(1, "View Details Only")
        , new KeyValuePair<Int32, string>(2, "View Grid and Details")
        , new KeyValuePair<Int32, string>(3, "Create Item Only")
        , new KeyValuePair<Int32, string>(4, "Edit Details Only")
        , new KeyValuePair<Int32, string>(5, "Create Items, Edit Details")
        , new KeyValuePair<Int32, string>(6, "View Grid, Edit Details")
        , new KeyValuePair<Int32, string>(7, "View Grid, Edit Details, Create Items")
    };
    #endregion


    #region Custom Import File
    private Boolean _isUpdating;
    private Boolean _serverOffline;

    private String _updateLog;
    /// <summary>
    /// A DispatcherTimer raises its Tick on the dispatcher thread that created it, so tick handlers
    /// can touch bound properties directly.
    /// </summary>
    private DispatcherTimer _executeTimer;

    private MicroUpdateConfig _microUpdateConfig;
    #endregion
    private CollectionViewSource _adminNavPanelViewSource;
    private AdminNavItem _adminRoot;
    #endregion

    #region Portal/Survey Related Models
    private PortalConfigModel _portalConfigModel;
    private PortalSharedConfig _portalConfig;

    private List<KeyValuePair<Int32?, String>> _portalSurveyList;
    #endregion
    #region Survey Fields

    private QueryableCollectionView _surveyDisplayFields;
    private SurveyFieldSelector _surveyFieldSelector;
    private Int32 _previousSelectedFieldIdUiHelper;
    #endregion

    #region Survey
    private SurveySharedConfig _surveyConfig;
    private Dictionary<int, string> _surveyList;
    /// <summary>
    /// Nullable, so the state where no survey is selected can be held.
    /// </summary>
    private Nullable<int> _selectedSurveyListItem;
    private List<RalreLia.Shared.Project.MenuItems.MenuItemViewDto> _surveyAttachments;
    private List<MenuItemViewDto> _surveyAuthContactTypes;
    private ObservableCollection<MsEmailTemplate> _surveyConditionalSendEmailTemplates =
        new ObservableCollection<MsEmailTemplate>();
    #endregion

    #region Test Type
    private Int32 _previousSelectedTestTypeFieldIdUiHelper;
    private QueryableCollectionView _testTypeDisplayFields;
    private SurveyFieldSelector _testTypeFieldSelector;
    private CustomClientSection _testTypeSpecificCustomFormSection;
    private TestTypeConfig _testTypeConfig;
    private Dictionary<Int32, String> _testTypeList;
    private Nullable<Int32> _selectedTestTypeListItem;
    private List<RalreLia.Shared.Project.MenuItems.MenuItemViewDto> _testTypeAttachments;
    #endregion

    #region Security/Accounts Section
    private AccountAdminNewUserWindow _newUserAccountWindow;

    private AccountAdminCreateLoginToken _newLoginTokenWindow;
    private List<AdmRoleGroup> _roleGroups;

    private List<AdmBlueprintRule> _blueprintRules;
    #endregion

    private List<AdmUserAccount> _fullAccounts;
    private List<AdmUserAccount> _accounts;

    #region Registry Items

    private ObservableCollection<MsScript> _registryScripts;

    /// <summary>
    /// The filtered registry collections start as empty collections, not null, so they can be bound
    /// and cleared before any data is loaded.
    /// </summary>
    private ObservableCollection<MsScript> _registryScriptsFiltered =
        new ObservableCollection<MsScript>();

    private ObservableCollection<MsEmailTemplate> _registryEmailTemplates;
    private ObservableCollection<MsEmailTemplate> _registryEmailTemplatesFiltered =
        new ObservableCollection<MsEmailTemplate>();


    private ObservableCollection<MsButton> _registryButtons;

    private ObservableCollection<MsButton> _registryButtonsFiltered =
        new ObservableCollection<MsButton>();

    public List<String> RegistryButtonUserInputType = new List<string>
    {
        "Text - One Line", "Text - Multi Line", "Integer", "Decimal", "Date", "Date and Time"
    };

    private HashSet<Int32> _lastExpandedFolders;
    private RegistryTreeView _registryTree;
    private GridViewWindow _scriptRunHistoryWindow;

    private ObservableCollection<MsEmailTemplate> _registryEmailDropdownItems =
        new ObservableCollection<MsEmailTemplate>();

    private ObservableCollection<MsEsmPlan> _registryEsmPlansDropdownItems =
        new ObservableCollection<MsEsmPlan>();

    private ObservableCollection<MsScript> _registryScriptsDropdownItems =
        new ObservableCollection<MsScript>();

    private IEnumerable<EnumMemberViewModel> _scheduleIntervals;
    private ObservableCollection<AdmRoleGroup> _registryButtonAccessRoles;
    private ObservableCollection<MsSchedule> _registrySchedules;
    private Boolean _showConditionalTableColumns;
    private ObservableCollection<MsEsmPlan> _registryModuleEsmPlans;
    private ObservableCollection<MsScript> _registryModuleScripts;

    private List<ScriptsRanHistoryView> _scriptRunHistory;
    private ObservableCollection<AdmUserAccount> _registryScriptRunAsAccounts;
    private Dictionary<Int32, string> _registryBuiltInActions;

    #endregion
    /// <summary>
    /// Requires MainViewModel to be registered in Ioc.Default. GetService returns null otherwise,
    /// and reading main.ProjectConfig would then throw.
    /// </summary>
    public AdministrationViewModel()
    {
        var main = Ioc.Default.GetService<MainViewModel>();
        // Goes through the ProjectConfig setter, so the update flags on the received settings are
        // reset as part of construction.
        ProjectConfig = main.ProjectConfig;
        _api    = main.Api;

        // Runs before Setup, so the navigation items exist by the time Setup and the command
        // wiring run.
        LoadAdminNavItems();
        WireCommands();
        Setup();
    }

    private void Setup()
    {
        // The indicator is raised and cleared inside this one synchronous method, so it frames
        // only the steps in between.
        IsBusy.IsBusy = true;
        FillRegistryModulesDictionary();
        DeployUnitModuleConfigInit();

        ProcessStatus = new List<GenericMenuItemDto>();
        // Each enum name is parsed back to its value, and the pair becomes a menu item. For
        // example, a member named Done with value 3 gives ItemValue "Done" and MenuItemId 3. If
        // two names share a value, both are added with the same id. The list is rebuilt on each
        // Setup call, not appended to.
        foreach (var ps in Enum.GetNames(typeof(RalreLia.Shared.Enum.ProcessStatus)))
        {
            if (Enum.TryParse(ps, out RalreLia.Shared.Enum.ProcessStatus val))
            {
                ProcessStatus.Add(new GenericMenuItemDto() { ItemValue = ps, MenuItemId = (Int32)val });
            }
        }


        // Survey fields and test type fields get separate selector instances, so picking a field
        // in one does not change the other.
        SurveyFieldSelector    = new SurveyFieldSelector();
        TestTypeFieldSelector  = new SurveyFieldSelector();
        CustomFormFieldTypes   = CustomControlTypes.ControlTypesDictionary;


        SyncLicenseSilently();
        IsBusy.IsBusy = false;
    }

    /// <summary>
    /// Creates the commands shared by the whole window, then calls the wiring method for each
    /// feature area. Nothing here depends on the order of those later calls.
    /// </summary>
    private void WireCommands()
    {
        SaveChangesCommand               = new RelayCommand(SaveChanges);
        CancelChangesCommand             = new RelayCommand(CancelChanges);
        // The string argument comes from the command parameter of the bound control.
        RunHousekeepingJobCommand        = new RelayCommand<String>(RunHousekeepingJob);
        PreviewCustomFormPopupCommand    = new RelayCommand(PreviewCustomFormPopup);
        PreviewItemDetailsPopupCommand   = new RelayCommand(PreviewItemDetailsPopup);


        // Import is allowed only for users in the Manage-Module-TabsDetailsMenuItems role. _api is
        // read when CanExecute is checked, not when the command is built. The toolkit RelayCommand
        // re-checks only when NotifyCanExecuteChanged is called, so a role change shows up only
        // after that.
        ImportSettingsFromFileCommand = new RelayCommand(ImportSettingsFromFile,
            () => _api.User.IsInRole("Manage-Module-TabsDetailsMenuItems"));

        // Export has no CanExecute delegate, so it is always enabled.
        ExportSettingsFromFileCommand = new RelayCommand(ExportSettingsFromFile);

        // Fetching the core log zip is limited to the Manage-Project-Configuration role.
        GetCoreLogFilesZipCommand = new RelayCommand(GetCoreLogFilesZip,
                                                     () => _api.User.IsInRole("Manage-Project-Configuration"));

        WireCommandsUserAccounts();
        WireCommandsSurveys();
        WireCommandsTestTypes();
        WireCommandsBlueprints();
        WireCommandsRegistry();
        WireCommandsAttachResources();
        WireCustomFormBasedSettingsCommands();
        WireCrossProjectCommands();
        WireServicePlanCommands();
        WireCommandsAutoUpdate();
        WireCommandsGridAndDetails();
        WireCommandsRus();
    }

    #region Common Actions/Commands
    public RelayCommand SaveChangesCommand { get; private set; }
    /// <summary>
    /// If the user declines, nothing is saved and the busy flag is cleared. If the user confirms,
    /// the save task is handed to TaskUtilities with IsBusy and the label "Saving Changes", and
    /// this method returns without waiting for the save to finish.
    /// </summary>
    private void SaveChanges()
    {
        if (!ConfirmWindow.ShowConfirm("Confirm Save", "Save changes", "Save"))
        {
            IsBusy.IsBusy = false;
        }
        else
        {
            // SaveChangesTask() is called here, so the task already exists when it is handed over,
            // and TaskUtilities only observes it.
            TaskUtilities.FireAndForgetAsync(SaveChangesTask(), IsBusy, "Saving Changes", false);
        }
    }
    #endregion
}
