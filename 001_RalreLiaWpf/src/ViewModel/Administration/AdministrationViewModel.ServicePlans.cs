/*
 * Handles three admin areas: cross-project sharing settings, the deploy-unit self-schedule
 * configuration, and service plans built on extension servicing settings. Data comes from the
 * `_api` client into collections and properties the view binds to. Edits go back through the API,
 * and the affected data is then reloaded. The service plan commands act on the plan tab in focus,
 * a `RadTabItem` whose `Tag` holds a `CustomClientSection`, and on the group key in
 * `CurrentServicePlanGroup`. Most of them finish by calling `LoadServicePlanGroupTask` to refresh.
 * `WireServicePlanCommands` creates the service plan dictionaries and commands, so it has to run
 * before any of them is used.
 */
using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Api;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Extensions;
using RalreLia.Shared.Project.Portal;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Core;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Reporting.Editors;
using RalreLia.Wpf.View.Reporting.Viewers;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel : ObservableObject, IAlertUI
{
    #region Cross Project
    /// <summary>
    /// Replaces both the list of target projects and the editable settings collection with new
    /// instances built from one API result. Any unsaved local edits are dropped.
    /// </summary>
    private async Task GetCrossProjectSettings()
    {
        var data = await _api.Project.Admin.GetCrossProjectAsync();
        CrossProjectList = new List<KeyValuePair<int, string>>(data.Projects);
        CrossProjectSettings = new ObservableCollection<ProjectCrossProjectDto>(data.CrossProjectSettings);
    }

    /// <summary>
    /// Only rows flagged `HasUpdates` are sent. With none flagged, the user gets an alert and no
    /// API call is made. After saving, the settings are reloaded so the screen shows the stored
    /// state.
    /// </summary>
    public async Task UpdateCrossProjectSettings()
    {
        var updateItems = CrossProjectSettings.Where(x => x.HasUpdates).ToList();
        if (!updateItems.Any())
        {
            this.AlertUI("No new updates found to save");
            return;
        }

        await _api.Project.Admin.UpdateCrossProjectAsync(updateItems);
        await GetCrossProjectSettings();
    }

    public RelayCommand NewCrossProjectItemCommand { get; set; }
    private void NewCrossProjectItem()
    {
        // A new row links the current project to the first entry of `CrossProjectList` and the
        // first module of `CrossModuleList`, with `ShareType` set to 1. `First()` throws
        // `InvalidOperationException` if either list is empty.
        var newItem = new ProjectCrossProjectDto
        {
            FromProjectId = ProjectConfig.Project.ProjectId,
            ToProjectId = CrossProjectList.First().Key,
            ShareModuleId = CrossModuleList.First().ModuleId,
            ShareType = 1
        };
        // The row exists only locally. It is sent only if its `HasUpdates` flag is true when
        // `UpdateCrossProjectSettings` runs.
        CrossProjectSettings.Add(newItem);
    }

    public RelayCommand SyncCrossProjectNowCommand { get; set; }
    private void SyncCrossProjectNow()
    {
        // Refuses to sync while any row has unsaved changes, so the sync cannot run against
        // settings that differ from what the screen shows.
        if (CrossProjectSettings.Any(x => x.HasUpdates))
        {
            this.AlertUI("Save Cross Project updates before running this sync", Shared.Enum.MsMessageStatus.Error);
            return;
        }


        // Starts the named housekeeping job in the background; `FireAndForgetAsync` drives
        // `IsBusy` and shows the status text while it runs.
        RunHousekeepingJobTask("CrossProject_Sync_Assets_Now").FireAndForgetAsync(IsBusy, "Running Cross Project Sync", false);
    }
    #endregion

    #region Deploy Units
    /// <summary>
    /// Module choices as pairs of enum integer value and enum name, filled by
    /// `DeployUnitModuleConfigInit`.
    /// </summary>
    public List<KeyValuePair<int, string>> DeployUnitRelatedModules { get; set; }

    public ObservableCollection<PortalWrapper> DeployUnitPortalWrappers
    {
        get => _deployUnitPortalWrappers;
        set
        {
            // Assigning the same collection instance raises no change notification.
            if (Equals(value, _deployUnitPortalWrappers)) return;
            _deployUnitPortalWrappers = value;
            OnPropertyChanged();
        }
    }
    public DeployUnitModuleConfig DeployUnitModuleConfig
    {
        get => _deployUnitModuleConfig;
        set
        {
            // After storing the value, resets the global slot update flag and validates the slot
            // configuration on the new object. Assigning null skips both calls, because of the
            // null-conditional access.
            SetProperty(ref _deployUnitModuleConfig, value);
            DeployUnitModuleConfig?.ResetGlobalSlotConfigHasUpdatesFlag();
            DeployUnitModuleConfig?.ValidateSlotConfig();
        }
    }

    public string GenericSelfScheduleUrl
    {
        get => _genericSelfScheduleUrl;
        set
        {
            if (value == _genericSelfScheduleUrl) return;
            _genericSelfScheduleUrl = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Builds a fixed list of five module types and the generic self-schedule URL. For example, a
    /// `PublicUrl` of X and `ProjectId` 7 give "X/7/p/schedule".
    /// </summary>
    public void DeployUnitModuleConfigInit()
    {
        DeployUnitRelatedModules =
        [
            new(((int)RalreLia.Shared.Enum.ModuleType.Applications), nameof(RalreLia.Shared.Enum.ModuleType.Applications)),
            new(((int)RalreLia.Shared.Enum.ModuleType.UserMigrations), nameof(RalreLia.Shared.Enum.ModuleType.UserMigrations)),
            new(((int)RalreLia.Shared.Enum.ModuleType.Devices), nameof(RalreLia.Shared.Enum.ModuleType.Devices)),
            new(((int)RalreLia.Shared.Enum.ModuleType.Mailboxes), nameof(RalreLia.Shared.Enum.ModuleType.Mailboxes)),
            new(((int)RalreLia.Shared.Enum.ModuleType.BespokeModule), nameof(RalreLia.Shared.Enum.ModuleType.BespokeModule))
        ];

        GenericSelfScheduleUrl = $"{ProjectConfig.Project.PublicUrl}/{ProjectConfig.Project.ProjectId}/p/schedule";
    }

    public async Task GetSelfScheduleConfigTask()
    {
        var data = await _api.Project.Portal.GetPortalWrapperListAsync();

        DeployUnitPortalWrappers = new ObservableCollection<PortalWrapper>(data);

        // Clearing to null first makes the next assignment a real change, so the setter's
        // notification, flag reset and validation fire even if the same object comes back.
        DeployUnitModuleConfig = null;
        // The config is loaded for the module of the tab currently in focus.
        DeployUnitModuleConfig = await _api.Project.Portal.GetSelfScheduleConfigAsync(InFocusTab.ModuleId);
    }

    #endregion

    #region Service Plans
    /// <summary>
    /// Group key in the form "&lt;servicing settings name&gt;_&lt;ModuleType&gt;". `NewServicePlan`
    /// reads the module from the part after '_'.
    /// </summary>
    private string CurrentServicePlanGroup { get; set; }

    /// <summary>
    /// Keys are the ten group names created in `WireServicePlanCommands`.
    /// </summary>
    public Dictionary<string, ObservableServiceAdminPlans> ServicePlans { get; set; }

    /// <summary>
    /// `NewServicePlan` uses the first key of this dictionary as the section id for new plans.
    /// </summary>
    public Dictionary<int, string> ServicePlansList
    {
        get => _servicePlansList;
        set => SetProperty(ref _servicePlansList, value);
    }


    public Dictionary<string, ObservableServiceAdminPlans> ServicePlansFiltered { get; set; }

    public Dictionary<int, string> ServicePlansListFiltered
    {
        get => _servicePlansListFiltered;
        set => SetProperty(ref _servicePlansListFiltered, value);
    }

    public ObservableCollection<RalreLia.Shared.Settings.Menus.MenuItem> ServicePlansCategories
    {
        get => _servicePlansCategories;
        set => SetProperty(ref _servicePlansCategories, value);
    }

    /// <summary>
    /// The early return means `SelectedPlanCategoryChanged` runs only when a different category
    /// object is assigned, not on a repeated assignment of the same one.
    /// </summary>
    public RalreLia.Shared.Settings.Menus.MenuItem SelectedPlanCategory
    {
        get => _selectedPlanCategory;
        set
        {
            if (value == _selectedPlanCategory)
                return;

            SetProperty(ref _selectedPlanCategory, value);
            SelectedPlanCategoryChanged(SelectedPlanCategory);
        }
    }

    /// <summary>
    /// Maps a plan's `InstanceId` to its data source manager. `InFocusServicePlanTab` reads from
    /// it.
    /// </summary>
    public Dictionary<int, ReportDataSourceManager> ServicePlanDataSources
    {
        get => _servicePlanDataSources;
        set => SetProperty(ref _servicePlanDataSources, value);
    }

    public ReportDataSourceManager ServicePlanDataSource
    {
        get => _servicePlanDataSource;
        set => SetProperty(ref _servicePlanDataSource, value);
    }

    /// <summary>
    /// On a tab change, if the tab carries a `CustomClientSection` with a known `InstanceId`, that
    /// section's data source becomes current. In every other case the previous
    /// `ServicePlanDataSource` stays, and `ExportServicePlan` then uses it.
    /// </summary>
    public object InFocusServicePlanTab
    {
        get => _inFocusServicePlanTab;
        set
        {
            SetProperty(ref _inFocusServicePlanTab, value);

            if (InFocusServicePlanTab is not RadTabItem planItem)
                return;
            if (planItem.Tag is not CustomClientSection section)
                return;
            if (ServicePlanDataSources.ContainsKey(section.InstanceId))
                ServicePlanDataSource = ServicePlanDataSources[section.InstanceId];
        }
    }

    /// <summary>
    /// Creates an empty data source map and two dictionaries with the same ten keys. These are the
    /// base servicing settings name, plus that name suffixed with "_" and each listed module type,
    /// Invalid included.
    /// </summary>
    private void WireServicePlanCommands()
    {
        ServicePlanDataSources = new Dictionary<int, ReportDataSourceManager>();

        ServicePlans = new Dictionary<string, ObservableServiceAdminPlans>
        {
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Invalid}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Applications}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.UserMigrations}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Devices}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Mailboxes}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.BespokeModule}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.DeploymentUnits}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Defects}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Tasks}", new ObservableServiceAdminPlans() }
        };

        ServicePlansFiltered = new Dictionary<string, ObservableServiceAdminPlans>
        {
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Invalid}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Applications}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.UserMigrations}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Devices}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Mailboxes}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.BespokeModule}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.DeploymentUnits}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Defects}", new ObservableServiceAdminPlans() },
            { $"{CustomFormTypes.ExtensionServicingSettings.Name}_{Shared.Enum.ModuleType.Tasks}", new ObservableServiceAdminPlans() }
        };

        // `NewServicePlan` and `LoadServicePlanGroup` take the group key as a command parameter;
        // the rename, duplicate, delete, import, export and popout commands take none.
        NewServicePlanCommand = new RelayCommand<string>(NewServicePlan);
        RenameServicePlanCommand = new RelayCommand(RenameServicePlan);
        DuplicateServicePlanCommand = new RelayCommand(DuplicateServicePlan);
        DeleteServicePlanCommand = new RelayCommand(DeleteServicePlan);

        ImportServicePlanCommand = new RelayCommand(ImportServicePlan);
        ExportServicePlanCommand = new RelayCommand(ExportServicePlan);

        SaveServicePlanGroupCommand = new RelayCommand<RalreLia.Shared.Project.CustomForms.CustomFormClientUpdater>(SaveServicePlanGroup);
        LoadServicePlanGroupCommand = new RelayCommand<string>(LoadServicePlanGroup);
        PopoutServicePlanCommand = new RelayCommand(PopoutServicePlan);
    }

    #region Service Plan Commands
    public RelayCommand<string> NewServicePlanCommand { get; set; }
    /// <summary>
    /// Asks for a name first; a cancelled dialog ends the method. The module comes from the group
    /// key: "X_Devices" splits to "Devices", which `GetModuleId` maps to an id. A key without '_',
    /// or a result of -1, stops silently with no alert.
    /// </summary>
    private async void NewServicePlan(string planType)
    {
        if (!GetInputWindow.TryGetInput(new GetInputWindow.Options("New Service Plan")
        {
            ConfirmButton = "New Plan",
            InitialText = "",
            WaterMark = "Plan Name",
            IsMultiline = false
        }, out string planName, out _)) return;

        int moduleId = -1;
        if (CurrentServicePlanGroup.Contains('_'))
        {
            moduleId = Shared.Enum.ModuleTypeHelper.GetModuleId(CurrentServicePlanGroup.Split('_')[1]);
        }
        if (moduleId == -1)
            return;

        // The name is trimmed before the empty check, so an input of only spaces counts as
        // missing.
        planName = planName.TrimSafe();
        if (string.IsNullOrWhiteSpace(planName))
        {
            this.AlertUI("A Name is required.", Shared.Enum.MsMessageStatus.Warning);
            return;
        }

        // Creates the plan under the first section id in `ServicePlansList`. It then reloads the
        // group and passes the new plan's `InstanceId` to the reload.
        int sectionId = ServicePlansList.First().Key;
        var msg = await _api.Extensions.NewExtensionAsync(sectionId, planName, moduleId);
        await LoadServicePlanGroupTask(CurrentServicePlanGroup, false, msg.InstanceId);

    }


    public RelayCommand RenameServicePlanCommand { get; set; }
    private async void RenameServicePlan()
    {

        // One combined pattern check both rejects a missing or non-plan tab and binds `section`
        // for the rest of the method.
        if (InFocusServicePlanTab is not RadTabItem planItem || planItem.Tag is not CustomClientSection section)
        {
            this.AlertUI("No plan selected to rename", Shared.Enum.MsMessageStatus.Warning);
            return;
        }

        // The dialog is prefilled with the current plan name.
        if (!GetInputWindow.TryGetInput("Rename Service Plan", "Rename Service Plan", section.SectionName, false, "", null, out string newPlanName)) return;
        newPlanName = newPlanName.TrimSafe();
        if (string.IsNullOrWhiteSpace(newPlanName))
        {
            this.AlertUI("A Name is required.", Shared.Enum.MsMessageStatus.Warning);
            return;
        }

        // The rename needs both the section id and the plan's instance id. The group is reloaded
        // afterwards so the tab header shows the new name.
        await _api.Extensions.RenameExtensionAsync(section.SectionId, section.InstanceId, newPlanName);
        await LoadServicePlanGroupTask(CurrentServicePlanGroup, false);
    }

    public RelayCommand DuplicateServicePlanCommand { get; set; }
    private async void DuplicateServicePlan()
    {

        if (InFocusServicePlanTab is not RadTabItem planItem || planItem.Tag is not CustomClientSection section)
        {
            this.AlertUI("No plan selected to duplicate", Shared.Enum.MsMessageStatus.Warning);
            return;
        }

        // The suggested name adds " - Dup", so a plan named "Standard" is offered as "Standard -
        // Dup".
        if (!GetInputWindow.TryGetInput("Duplicate Service Plan Name", "Duplicate Service Plan Name", section.SectionName + " - Dup", false, "", null, out string newPlanName)) return;
        newPlanName = newPlanName.TrimSafe();
        if (string.IsNullOrWhiteSpace(newPlanName))
        {
            this.AlertUI("A Name is required.", Shared.Enum.MsMessageStatus.Warning);
            return;
        }

        await _api.Extensions.DuplicateExtensionServicePlanAsync(section.InstanceId, newPlanName);
        await LoadServicePlanGroupTask(CurrentServicePlanGroup);
    }

    public RelayCommand DeleteServicePlanCommand { get; set; }
    private async void DeleteServicePlan()
    {

        if (InFocusServicePlanTab is not RadTabItem planItem || planItem.Tag is not CustomClientSection section)
        {
            this.AlertUI("No plan selected to Delete", Shared.Enum.MsMessageStatus.Warning);
            return;
        }
        // Declining the confirmation leaves the plan untouched.
        if (!ConfirmWindow.ShowDelete("Delete Service Plan", "Delete " + section.SectionName, "Delete")) return;

        await _api.Extensions.DeleteExtensionAsync(section.SectionId, section.InstanceId);
        await LoadServicePlanGroupTask(CurrentServicePlanGroup);
    }

    public RelayCommand ImportServicePlanCommand { get; set; }
    private void ImportServicePlan()
    {
        // A local async function, so the file dialog, the check and the upload all run inside
        // `FireAndForgetAsync` while `IsBusy` is set.
        async Task ImportServicePlanTask()
        {
            OpenFileDialog opFile = new()
            {
                Filter = "ESM Plan Files(*.MsPlan)|*.MsPlan|All(*.*)|*",
            };


            if (opFile.ShowDialog() != true)
                return;

            // The file is parsed here only to check that its `ModuleId` matches the tab in focus.
            // Any failure to read or deserialize shows "Invalid ESM Plan File". A file holding
            // JSON null yields a null plan, and the resulting exception is caught the same way.
            try
            {
                var plan = JsonConvert.DeserializeObject<ExtensionServicePlans>(File.ReadAllText(opFile.FileName));
                if (plan.ModuleId != InFocusTab.ModuleId)
                {
                    this.AlertUI("ESM Plan Config is not for this Module", Shared.Enum.MsMessageStatus.Error);
                    return;
                }

            }
            catch
            {
                this.AlertUI("Invalid ESM Plan File", Shared.Enum.MsMessageStatus.Error);
                return;
            }

            // The API receives the file path, not the parsed object. The group is then reloaded to
            // show the imported plan.
            await _api.Extensions.ImportExtensionServicePlanAsync(opFile.FileName);
            await LoadServicePlanGroupTask(CurrentServicePlanGroup);

        }

        ImportServicePlanTask().FireAndForgetAsync(IsBusy, "Import ESM Plan");


    }

    public RelayCommand ExportServicePlanCommand { get; set; }

    private void ExportServicePlan()
    {
        // Export works only on a focused plan tab whose `Tag` is a `CustomClientSection`.
        if (InFocusServicePlanTab is not RadTabItem planItem || planItem.Tag is not CustomClientSection section)
        {
            this.AlertUI("No plan selected to export", Shared.Enum.MsMessageStatus.Warning);
            return;
        }


        // The data source comes from `ServicePlanDataSource`, which the focus setter selected for
        // this plan's `InstanceId` when one was registered.
        var plan = new ExtensionServicePlans
        {
            PlanName = section.SectionName,
            ModuleId = InFocusTab.ModuleId,
            DataSource = ServicePlanDataSource.ToReportDataSource()
        };

        // Fields with a blank `InternalName` are skipped. Each kept field is stored with id 0 and
        // its current value.
        foreach (var cf in section.CustomFormFields)
        {
            if (string.IsNullOrWhiteSpace(cf.InternalName)) continue;
            plan.PlanFields.Add(new CustomFieldUpdater(0, cf.InternalName, cf.FieldValue));
        }

        string planJson = JsonConvert.SerializeObject(plan, Formatting.Indented);


        // Suggests "<plan name>.MsPlan", for example "Standard.MsPlan". Nothing is written unless
        // the user confirms, and `File.WriteAllText` replaces an existing file.
        SaveFileDialog svFile = new()
        {
            FileName = plan.PlanName + ".MsPlan",
            Filter = "ESM Plan Files(*.MsPlan)|*.MsPlan|All(*.*)|*",
        };

        if (svFile.ShowDialog() == true)
            File.WriteAllText(svFile.FileName, planJson);
    }

    #endregion
    public RelayCommand<RalreLia.Shared.Project.CustomForms.CustomFormClientUpdater> SaveServicePlanGroupCommand { get; set; }
    /// <summary>
    /// Runs the save in the background, with `IsBusy` set and a status message shown.
    /// </summary>
    private void SaveServicePlanGroup(RalreLia.Shared.Project.CustomForms.CustomFormClientUpdater planCfUpdates)
    {
        SaveServicePlanGroupTask(planCfUpdates).FireAndForgetAsync(IsBusy, "Saving Service Plans");
    }

    #endregion

}
