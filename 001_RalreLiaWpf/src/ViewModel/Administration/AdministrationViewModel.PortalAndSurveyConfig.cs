/*
 * Builds the role-filtered administration menu for a module and holds the portal and survey
 * settings for the module in the focused tab. BuildSdtAdminMenu adds child pages to a parent node,
 * one role check at a time. The portal methods load the survey choices and the portal config from
 * the API, then build the example portal URLs locally; saving sends the config back and rebuilds
 * those URLs. SetupSurveyConfigPage collects the fields a survey can show and loads the survey
 * list. Picking a survey goes through SelectedSurveyListItem, and assigning SurveyConfig sorts its
 * display fields into a new grid view. All of these depend on InFocusTab.ModuleId, ProjectConfig
 * and _api being set.
 */
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Portal;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Project.TestTypes;
using RalreLia.Shared.Services.Registry;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Extensions.UIExtensions;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Administration.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Project.DeploymentUnits;
using RalreLia.Shared.Project.Extensions;
using RalreLia.Shared.Settings.ModuleParts;
using Telerik.Windows.Data;
using Telerik.Windows.Diagrams.Core;
using CommonExtensions = Telerik.Windows.Diagrams.Core.CommonExtensions;

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel : ObservableObject, IAlertUI
{
    //AdminNavItems
    private AdminNavItem BuildSdtAdminMenu(AdminNavItem parent, int moduleId, string pluralName, HashSet<string> ignorePage = null)
    {
        // A null ignorePage becomes an empty set, so the Contains checks below need no null tests;
        // callers put page keys such as "CustomForms", "Portal", "Surveys", "TestTypes",
        // "Scripts", "EmailTemplates" or "UIButtons" in it to leave those pages out.
        ignorePage ??= new HashSet<string>();

        // Each role block runs on its own, so a user gets the union of every page their roles
        // allow; each item carries a category, an order value, a page key and the module id.
        if (_api.User.IsInRole("Manage-Module-TabsDetailsMenuItems"))
        {
            parent.Children.Add(new AdminNavItem("Main Tabs", CategorySubMain1Module, 2, "MainTabs", moduleId, FontIcons.GetIcon("columns"), $"Show, hide and rename the Tabs shown when looking at the details of {pluralName}") { HelpTopicId = "14000108613" });
            parent.Children.Add(new AdminNavItem("Grid Config", CategorySubMain1Module, 4, "GridConfig", moduleId, FontIcons.GetIcon("table"), $"Show, hide and rename the columns shown on the main grid when viewing all {pluralName}") { HelpTopicId = "14000108613" });
            parent.Children.Add(new AdminNavItem("Details Config", CategorySubMain1Module, 6, "DetailsConfig", moduleId, FontIcons.GetIcon("list-alt"), "") { HelpTopicId = "14000108613" });
            parent.Children.Add(new AdminNavItem("Menu Items", CategorySubMain1Module, 8, "MenuItems", moduleId, FontIcons.GetIcon("chevron-square-down"), "") { HelpTopicId = "14000108613" });
        }

        if (_api.User.IsInRole("Manage-Module-Workflow"))
        {
            parent.Children.Add(new AdminNavItem("Process Workflow", CategorySubMain1Module, 10, "ProcessWorkflow", moduleId, FontIcons.GetIcon("align-left"), "Create work flow processes and sub-processes to organise items and flag readiness.") { HelpTopicId = "14000108614" });
        }

        if (_api.User.IsInRole("Manage-Module-CustomForms") && !ignorePage.Contains("CustomForms"))
        {
            // Custom form entries take order values from 20 upward, one per added form, so three
            // listed forms get 20, 21 and 22 and skipped forms leave no gap.
            var formStart = 20;
            // Connector and service plan form types are left out of this list, so only the
            // module's other custom forms get menu entries.
            var csFormIds = new HashSet<int>
            {
                CustomFormTypes.ApplicationConnectors.Id, CustomFormTypes.ApplicationServicePlans.Id,
                CustomFormTypes.UserMigrationConnectors.Id, CustomFormTypes.UserMigrationServicePlans.Id,
                CustomFormTypes.DeviceMigrationConnectors.Id, CustomFormTypes.DeviceMigrationServicePlans.Id,
                CustomFormTypes.MailboxConnectors.Id, CustomFormTypes.MailboxServicePlans.Id,
                CustomFormTypes.BespokeConnectors.Id, CustomFormTypes.BespokeServicePlans.Id,
                CustomFormTypes.DeploymentUnitConnectors.Id, CustomFormTypes.DeploymentUnitServicePlans.Id,
                CustomFormTypes.DefectConnectors.Id, CustomFormTypes.DefectServicePlans.Id,
                CustomFormTypes.TaskConnectors.Id, CustomFormTypes.TaskServicePlans.Id
            };
            foreach (var cf in CustomFormTypes.GetCustomFormsByModule((ModuleType)moduleId))
            {
                if (!csFormIds.Contains(cf.Id))
                {
                    parent.Children.Add(new AdminNavItem(cf.Label, CategorySubMain2Module, formStart, "CustomForms", moduleId, FontIcons.GetIcon("file-invoice"), "") { HelpTopicId = "14000108616", AltId = cf.Id });
                    formStart++;
                }
            }
        }

        // The Portal and Surveys entries both use order value 30 in CategorySubMain5Module.
        if (_api.User.IsInRole("Manage-Portal-Pages") && !ignorePage.Contains("Portal"))
        {
            parent.Children.Add(new AdminNavItem("Portal (Legacy)", CategorySubMain5Module, 30, "Portal", moduleId, FontIcons.GetIcon("globe"), "Allow Logged in Users to view " + pluralName + " on the Web Portal") { HelpTopicId = "14000130443" });
        }

        if (_api.User.IsInRole("Manage-Module-Surveys") && !ignorePage.Contains("Surveys"))
        {
            parent.Children.Add(new AdminNavItem("Surveys (Moved)", CategorySubMain5Module, 30, "Surveys", moduleId, FontIcons.GetIcon("poll-people"), "Create data collection Surveys to validate User data, allow Apps to be update anonymously etc.") { HelpTopicId = "14000108615" });
        }

        if (_api.User.IsInRole("Manage-Module-TestTypes") && !ignorePage.Contains("TestTypes"))
        {
            parent.Children.Add(new AdminNavItem("Test Sign-Offs (Moved)", CategorySubMain5Module, 32, "TestTypes", moduleId, FontIcons.GetIcon("vials"), "Create UAT's , QA's, Compatibility Tests etc. An item can have multiple tests of the same  time against it.") { HelpTopicId = "14000114323" });
        }

        if (_api.User.IsInRole("DeploymentUnit-Configuration"))
        {
            // The deployment unit page is added only for module ids 1 to 5; any other id adds
            // nothing.
            switch (moduleId)
            {
                case 1 or 2 or 3 or 4 or 5:
                    parent.Children.Add(new AdminNavItem("DeployUnit & Self-Schedule", CategorySubMain5Module, 34, "DeployUnitModuleSubConfig", moduleId, FontIcons.GetIcon("calendar-check"), "Configure " + pluralName + " section to support Deployment Units. Enable UI options and configure Self-Schedules.") { HelpTopicId = "14000110190" });
                    break;
            }
        }

        // All three conditions must hold: both extension roles and a module that ModuleTypeHelper
        // treats as one of the core eight.
        if (_api.User.IsInRole("Manage-Project-Extensions") && _api.User.IsInRole("Manage-Project-ExtEsmPlans") && ModuleTypeHelper.IsCoreEightModule(moduleId))
        {
            parent.Children.Add(new AdminNavItem("ESM Servicing Plans", CategorySubMain4Module, 40, "ExtensionServicingSettings", moduleId, FontIcons.GetIcon("file-invoice"), "") { HelpTopicId = "14000127642" });
        }

        //RegistryTree
        if (_api.User.IsInRole("Manage-Project-Scripts") && !ignorePage.Contains("Scripts"))
        {
            // The three registry entries share the "RegistryTree" page key and are told apart by
            // Tag; each holds one child list page whose order value is one above its parent's.
            parent.Children.Add(new AdminNavItem("PowerShell Scripts", CategorySubMain4Module, 42, "RegistryTree", moduleId, FontIcons.GetIcon("scroll"), "Edit PowerShell Scripts") { HelpTopicId = "14000111736", Tag = "Scripts", Children = { new AdminNavItem("Script List", CategorySubMain4Module, 43, "ProjectScriptRegistry", moduleId, FontIcons.GetIcon("scroll")) } });
        }

        //RegistryTree
        if (_api.User.IsInRole("Manage-Module-EmailTemplates") && !ignorePage.Contains("EmailTemplates"))
        {
            parent.Children.Add(new AdminNavItem("Email Templates", CategorySubMain4Module, 44, "RegistryTree", moduleId, FontIcons.GetIcon("mail-bulk"), "Edit Email Templates ") { HelpTopicId = "14000111733", Tag = "Emails", Children = { new AdminNavItem("Template List", CategorySubMain4Module, 45, "EmailTemplates", moduleId, FontIcons.GetIcon("mail-bulk")) } });
        }

        //RegistryTree
        if (_api.User.IsInRole("Manage-Module-UIButtons") && !ignorePage.Contains("UIButtons"))
        {
            parent.Children.Add(new AdminNavItem("UI Buttons", CategorySubMain4Module, 46, "RegistryTree", moduleId, FontIcons.GetIcon("bullseye-pointer"), "Edit UI Buttons on Grid Context menus") { HelpTopicId = "14000111732", Tag = "Buttons", Children = { new AdminNavItem("Button List", CategorySubMain4Module, 47, "UiButtons", moduleId, FontIcons.GetIcon("bullseye-pointer")) } });
        }

        // The same parent instance that was passed in is returned after its Children have been
        // filled.
        return parent;
    }

    public PortalConfigModel PortalConfigModel
    {
        get => _portalConfigModel;
        set
        {
            // Skipping an equal value stops needless change notifications to the bound view.
            if (Equals(value, _portalConfigModel)) return;
            _portalConfigModel = value;
            OnPropertyChanged();
        }
    }

    private void OnNavToPortalSettings()
    {
        // The portal model is created once on first navigation and reused, but ReloadAll runs on
        // every visit so it always shows fresh data.
        PortalConfigModel ??= new PortalConfigModel(_api, ProjectConfig);
        PortalConfigModel.ReloadAll();
    }

    public PortalSharedConfig PortalConfig
    {
        get => _portalConfig;
        set
        {
            SetProperty(ref _portalConfig, value);

            _ = SurveyConfig;
        }
    }

    public List<KeyValuePair<int?, string>> PortalSurveyList
    {
        get => _portalSurveyList;
        set => SetProperty(ref _portalSurveyList, value);
    }

    public void GetPortalConfig()
    {
        // The load runs without being awaited; IsBusy is passed along with the task.
        _ = GetPortalConfigTask().FireAndForgetAsync(IsBusy);
    }

    public async Task GetPortalConfigTask()
    {
        // Clearing the config first stops the view from showing the previous module's settings
        // while the new ones load.
        PortalConfig = null;

        var surveys = await _api.Project.Surveys.GetListSurveyConfigAsync(InFocusTab.ModuleId);

        // The first choice has a null key, so a portal can be left with no linked survey; after it
        // comes each survey of the module, keyed by SurveyId.
        var surveyList = new List<KeyValuePair<int?, string>>
        {
            new KeyValuePair<int?, string>(null, "No Linked Survey")
        };
        foreach (var s in surveys)
        {
            surveyList.Add(new KeyValuePair<int?, string>(s.SurveyId, s.SurveyName));
        }

        PortalSurveyList = surveyList;

        // The survey choices are set before the config arrives, so the list is already in place
        // when the config's linked survey binds.
        PortalConfig = await _api.Project.Portal.GetPortalConfigAsync(InFocusTab.ModuleId);

        // The example URLs are built on the client from project settings, not read from the
        // server.
        PopulateExampleUrls();
    }

    public void SavePortalConfig()
    {
        _ = SavePortalConfigTask().FireAndForgetAsync(IsBusy);
    }

    private async Task SavePortalConfigTask()
    {
        // Without a loaded config there is nothing to send, so the user gets an error and no API
        // call is made.
        if (PortalConfig == null)
        {
            this.AlertUI("No Portal config to save.", MsMessageStatus.Error);
            return;
        }

        // The module id is taken from the focused tab before sending; the object the server
        // returns replaces the bound one, so the example URLs are set again on it afterwards.
        PortalConfig.ModuleId = InFocusTab.ModuleId;
        PortalConfig = await _api.Project.Portal.UpdatePortalConfigAsync(PortalConfig);

        PopulateExampleUrls();
    }

    /// <summary>
    /// Each URL is PublicUrl/ProjectId/p/, then "u" for logged-in users or "a" for anonymous ones,
    /// then "new" or "list" and the module id; anonymous URLs end with that slot's access key. For
    /// project 7 and module 3, the logged-in grid URL ends in /7/p/u/list/3 and anonymous slot 2's
    /// new-item URL ends in /7/p/a/new/3/ followed by Anon2AccessKey.
    /// </summary>
    private void PopulateExampleUrls()
    {
        PortalConfig.LoggedInUserNewItemUrl =
            $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/u/new/{InFocusTab.ModuleId}";
        PortalConfig.LoggedInUserGridViewUrl =
            $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/u/list/{InFocusTab.ModuleId}";

        PortalConfig.AnonUser1NewItemUrl =
            $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/a/new/{InFocusTab.ModuleId}/{PortalConfig.Anon1AccessKey}";
        PortalConfig.AnonUser1GridViewUrl =
            $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/a/list/{InFocusTab.ModuleId}/{PortalConfig.Anon1AccessKey}";

        PortalConfig.AnonUser2NewItemUrl =
            $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/a/new/{InFocusTab.ModuleId}/{PortalConfig.Anon2AccessKey}";
        PortalConfig.AnonUser2GridViewUrl =
            $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/a/list/{InFocusTab.ModuleId}/{PortalConfig.Anon2AccessKey}";

        PortalConfig.AnonUser3NewItemUrl =
            $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/a/new/{InFocusTab.ModuleId}/{PortalConfig.Anon3AccessKey}";
        PortalConfig.AnonUser3GridViewUrl =
            $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/a/list/{InFocusTab.ModuleId}/{PortalConfig.Anon3AccessKey}";
    }

    private void WireCommandsSurveys()
    {
        // The can-execute checks read the user's roles; creating, importing and exporting need
        // Manage-Module-Surveys, while deleting needs the separate Manage-Module-Surveys-Delete
        // role.
        NewSurveyCommand = new RelayCommand(NewSurvey, () => _api.User.IsInRole("Manage-Module-Surveys"));
        ImportSurveyCommand = new RelayCommand(ImportSurvey, () => _api.User.IsInRole("Manage-Module-Surveys"));
        ExportSurveyCommand = new RelayCommand(ExportSurvey, () => _api.User.IsInRole("Manage-Module-Surveys"));
        DeleteSurveyCommand = new RelayCommand(DeleteSurvey, () => _api.User.IsInRole("Manage-Module-Surveys-Delete"));
    }

    public QueryableCollectionView SurveyDisplayFields
    {
        get => _surveyDisplayFields;
        set => SetProperty(ref _surveyDisplayFields, value);
    }

    public SurveyFieldSelector SurveyFieldSelector
    {
        get => _surveyFieldSelector;
        set => SetProperty(ref _surveyFieldSelector, value);
    }

    public SurveySharedConfig SurveyConfig
    {
        get => _surveyConfig;
        set
        {
            // A null config stops here, so the existing grid view and its selection are kept.
            SetProperty(ref _surveyConfig, value);
            if (SurveyConfig == null)
                return;

            // The FieldId of the current grid row is saved so the same field can be selected again
            // after the view is rebuilt; 0 means nothing was selected, and errors while reading it
            // are ignored.
            _previousSelectedFieldIdUiHelper = 0;
            if (SurveyDisplayFields != null)
            {
                try
                {
                    if (SurveyDisplayFields.CurrentItem != null)
                    {
                        _previousSelectedFieldIdUiHelper = ((SurveyDisplayField)SurveyDisplayFields.CurrentItem).FieldId;
                    }
                }
                catch (Exception e)
                {
                    //Ignored
                }
            }

            // The sorted copy is made before Clear, because clearing first would leave nothing to
            // sort; the config's own list ends up in DisplayOrder order, so orders 3, 1, 2 become
            // 1, 2, 3.
            var sortedFields = SurveyConfig.DisplayFields.OrderBy(x => x.DisplayOrder).ToList();
            SurveyConfig.DisplayFields.Clear();
            SurveyConfig.DisplayFields.AddRange(sortedFields);

            // A new view is made on every assignment, so the grid is bound to the re-sorted list.
            SurveyDisplayFields = new QueryableCollectionView(SurveyConfig.DisplayFields);

            // The loop checks every field, so if two fields had the same FieldId the last one
            // would stay current.
            if (_previousSelectedFieldIdUiHelper > 0)
            {
                try
                {
                    foreach (SurveyDisplayField field in SurveyDisplayFields.SourceCollection)
                    {
                        if (field.FieldId == _previousSelectedFieldIdUiHelper)
                        {
                            SurveyDisplayFields.MoveCurrentTo(field);
                        }
                    }
                }
                catch (Exception e)
                {
                    //Ignored
                }
            }
        }
    }

    public Dictionary<int, string> SurveyList
    {
        get => _surveyList;
        set => SetProperty(ref _surveyList, value);
    }

    public int? SelectedSurveyListItem
    {
        get => _selectedSurveyListItem;
        set
        {
            SetProperty(ref _selectedSurveyListItem, value);
            // SelectedSurveyChanged runs on every set, even when the value is unchanged, because
            // the result of SetProperty is not checked.
            SelectedSurveyChanged(SelectedSurveyListItem);
        }
    }

    public List<MenuItemViewDto> SurveyAttachments
    {
        get => _surveyAttachments;
        set => SetProperty(ref _surveyAttachments, value);
    }

    public List<MenuItemViewDto> SurveyAuthContactTypes
    {
        get => _surveyAuthContactTypes;
        set => SetProperty(ref _surveyAuthContactTypes, value);
    }

    private void SetupSurveyConfigPage()
    {
        // Both the dropdown lists and the field lists come from the settings of the module in the
        // focused tab.
        var modSettings = ProjectConfig.Core[InFocusTab.ModuleId];

        SurveyAttachments = modSettings.VisibleDropdownMenus["Attachment"];
        SurveyAuthContactTypes = modSettings.VisibleDropdownMenus["ContactType"];

        SurveyFieldSelector = new SurveyFieldSelector
        {
            DetailFields = new ObservableCollection<Field>()
        };

        //Set Detail Fields

        foreach (var field in modSettings.DetailFields
                     .Where(field => field.MsIsVisible && field.IsVisible)
                     .OrderBy(x => x.DisplayName))
        {
            // Only fields with both visibility flags set, whose upper-cased control type is a key
            // in ShowAsLookup, become detail fields, ordered by display name; their lookup data
            // source is passed along.
            if (DetailsFieldTypes.ShowAsLookup.TryGetValue(field.MsControlType.ToUpper(), out var dataSource))
            {
                SurveyFieldSelector.DetailFields.Add(Field.NewDetailField(field.MsInternalName, field.DisplayName, dataSource));
            }
        }


        SurveyFieldSelector.CustomFormFields = new ObservableCollection<Field>();

        // Custom form fields from the Discovery, CustomTab1, CustomTab2 and Connectors tabs are
        // added in that order to one collection.
        SurveyFieldSelector.CustomFormFields.AddRange(ParseCustomForm(modSettings, PrimaryModuleTabs.Discovery, CustomFromBaseTypes.Discovery));
        SurveyFieldSelector.CustomFormFields.AddRange(ParseCustomForm(modSettings, PrimaryModuleTabs.CustomTab1, CustomFromBaseTypes.CustomTab1));
        SurveyFieldSelector.CustomFormFields.AddRange(ParseCustomForm(modSettings, PrimaryModuleTabs.CustomTab2, CustomFromBaseTypes.CustomTab2));
        SurveyFieldSelector.CustomFormFields.AddRange(ParseCustomForm(modSettings, AdditionalTabs.Connectors, CustomFromBaseTypes.Connectors));


        SurveyFieldSelector.SpecialFields = new ObservableCollection<Field>(SurveySpecialFieldTypes.GetSpecialFields((ModuleType)InFocusTab.ModuleId, ProjectConfig));

        // No survey id is passed, so after loading, the first survey in the list is selected.
        _ = GetListSurveyConfigTask((ModuleType)InFocusTab.ModuleId, null).FireAndForgetAsync(IsBusy, "Getting Surveys");
    }

    //Surveys
    public RelayCommand NewSurveyCommand { get; private set; }

    private void NewSurvey()
    {
        // If the dialog does not return a name, for example when the user cancels it, nothing is
        // created.
        if (!GetInputWindow.TryGetInput("Create New Survey", "Survey Name:", false, "Survey name cannot be blank.", "e.g. Win 10 Sign-Off", false, out var selection))
            return;

        _ = NewSurveyConfigTask(selection).FireAndForgetAsync(IsBusy, "Creating Survey");
    }

    private async Task NewSurveyConfigTask(string surveyName)
    {
        var newSurvey = await _api.Project.Surveys.CreateNewSurveyAsync(surveyName, InFocusTab.ModuleId);
        this.AlertUI($"Survey '{surveyName}' has been created");

        // The list is reloaded with the new survey's id, so the new survey becomes the selected
        // one.
        await GetListSurveyConfigTask((ModuleType)InFocusTab.ModuleId, newSurvey.SurveyId);

    }

    private async Task SaveSurveyConfigTask(SurveySharedConfig surveySharedConfig)
    {
        // Nothing is sent when no survey is bound to the page.
        if (SurveyConfig == null)
        {
            this.AlertUI("No Survey selected to save.", MsMessageStatus.Error);
            return;
        }

        foreach (var field in surveySharedConfig.DisplayFields)
        {
            // Each display field's width is replaced by the value from GetSafeWidth before
            // sending.
            field.Width = field.GetSafeWidth();
        }

        surveySharedConfig.ModuleId = InFocusTab.ModuleId;
        var updatedConfig = await _api.Project.Surveys.UpdateSurveyConfigAsync(surveySharedConfig);

        // Reloading with the returned id keeps the saved survey selected once the list has
        // refreshed.
        await GetListSurveyConfigTask((ModuleType)InFocusTab.ModuleId, updatedConfig.SurveyId);
    }

    private async Task GetListSurveyConfigTask(ModuleType module, int? selectSurveyId)
    {
        var list = await _api.Project.Surveys.GetListSurveyConfigAsync((int)module);
        // ToDictionary throws if the API returns two surveys with the same SurveyId.
        SurveyList = list.ToDictionary(x => x.SurveyId, x => x.SurveyName);

        // The selection is cleared first, so SelectedSurveyChanged runs with null before any new
        // choice. Tracing a list with ids 4 and 9: a requested 9 selects 9, a requested 12 falls
        // back to the first key (4), and no request also selects the first key; an empty list
        // leaves the selection null.
        SelectedSurveyListItem = null;
        if (SurveyList.Count == 0)
        {
            SelectedSurveyListItem = null;
            return;
        }

        if (!selectSurveyId.HasValue)
        {
            SelectedSurveyListItem = SurveyList.Keys.First();
            return;
        }

        if (SurveyList.ContainsKey(selectSurveyId.Value))
        {
            SelectedSurveyListItem = selectSurveyId;
            return;
        }

        SelectedSurveyListItem = SurveyList.Keys.First();

    }

    public ObservableCollection<MsEmailTemplate> SurveyConditionalSendEmailTemplates
    {
        get => _surveyConditionalSendEmailTemplates;
        set => SetProperty(ref _surveyConditionalSendEmailTemplates, value);
    }

}
