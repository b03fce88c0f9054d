/*
 * Loads, filters, saves and pops out service plan groups, and loads and saves extension and basic
 * extension custom forms for the administration view. Form names may carry a module suffix after
 * '_', such as "Form_Module". The load methods split that suffix off to pick the module, while the
 * full name is kept in CurrentServicePlanGroup or _lastCustomFormName. The save, create, rename
 * and delete paths reuse that stored name to reload, so a form must be loaded before any of them
 * run. Saves send the edited fields to the API. They then either show the server message or run
 * the pressed form button, and finally reload the same form. ExtensionTabList is shared, so it
 * holds the sections of whichever form loaded last.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Administration.Controls;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Events;
using RalreLia.Shared.Project.Extensions;
using RalreLia.Shared.Settings.Menus;
using Microsoft.Win32;
using RalreLia.Shared.Project.Connector;
using Telerik.Windows.Controls;


namespace RalreLia.Wpf.ViewModel.Administration
{
    public partial class AdministrationViewModel : ObservableObject, IAlertUI
    {
        /// <summary>
        /// Sends the plan group's custom field edits and every section's report data source in one
        /// update. If no form button was pressed, it shows the server message. Otherwise it runs
        /// the button and alerts each response. Both branches reload CurrentServicePlanGroup with
        /// isReload false, so no "Reloaded..." alert appears.
        /// </summary>
        private async Task SaveServicePlanGroupTask(CustomFormClientUpdater planCfUpdates)
        {
            var updates = new ExtensionServicePlansUpdates
            {
                CustomFieldUpdates = planCfUpdates.Fields
            };

            foreach (var ds in ServicePlanDataSources)
            {
                // Keys are section InstanceIds filled by LoadServicePlanGroupTask, so a group must
                // have been loaded for its data sources to be saved with it.
                updates.JsonDataSources.Add(new KeyValuePair<int, string>(ds.Key, ds.Value.ToJson()));
            }

                var message = await _api.Extensions.UpdateExtensionServicePlanAsync(updates);
                if (planCfUpdates.ExecuteButtonField == null)
                {
                    this.AlertUI(message);
                    await LoadServicePlanGroupTask(CurrentServicePlanGroup, false);
                }
                else
                {
                    // The busy text is switched while the button runs and again for the reload
                    // that follows, so the user sees which phase is active.
                    IsBusy.BusyContent = "Running Button";
                    var responses =  await CustomFormHelper.ExecuteCustomFormButton(ModuleType.RalreLia, planCfUpdates.ExecuteButtonField, IsBusy);
                    IsBusy.BusyContent = "Loading";
                    foreach (var response in  responses)
                    {
                        this.AlertUI(response);
                    }
                    await LoadServicePlanGroupTask(CurrentServicePlanGroup, false);
                }

        }
        public RelayCommand<string> LoadServicePlanGroupCommand { get; set; }

        /// <summary>
        /// A moduleId of -1 loads nothing. Any other id is cast to ModuleType and appended, so a
        /// form named "F" and module "M" give "F_M". The load task later splits this name apart
        /// again.
        /// </summary>
        private void LoadServicePlanGroup(int moduleId)
        {
            if(moduleId == -1)
                return;

            var customFormName = $"{CustomFormTypes.ExtensionServicingSettings.Name}_{(ModuleType)moduleId}";
            LoadServicePlanGroupTask(customFormName, false).FireAndForgetAsync(IsBusy, "Getting Service Plans");
        }
        private void LoadServicePlanGroup(string customFormName)
        {
            LoadServicePlanGroupTask(customFormName, true).FireAndForgetAsync(IsBusy, "Getting Service Plans");
        }

        /// <summary>
        /// The full name, suffix included, is stored before splitting so that
        /// LoadSelectedPlanCategory and PopoutServicePlan can re-derive the module from it. Only
        /// split[0] and split[1] are used, so any text after a second '_' is ignored. A name with
        /// no '_' keeps the RalreLia module.
        /// </summary>
        private async Task LoadServicePlanGroupTask(string customFormName, bool isReload = false, int selectPlanId = 0)
        {
            CurrentServicePlanGroup = customFormName;
            var currentServicePlanModule = ModuleType.RalreLia;
            // A name without '_' is treated as the project-level (RalreLia) module.
            if (customFormName.Contains('_'))
            {
                var split = customFormName.Split('_');
                customFormName = split[0];
                currentServicePlanModule = (ModuleType)ModuleTypeHelper.GetModuleId(split[1]);
            }
            var planGroup = await _api.Extensions.GetExtensionAsync(customFormName, (int)currentServicePlanModule);
            // Cleared before refilling so data sources from a previously loaded group are not
            // saved with this one. Add throws if two sections share an InstanceId.
            ServicePlanDataSources.Clear();
            foreach (var section in planGroup.Sections)
            {
                // Each section's stored data source is looked up by PKeyProxy, and a null value
                // becomes an empty string before the manager is built.
                ServicePlanDataSources.Add(section.InstanceId, new ReportDataSourceManager(currentServicePlanModule, planGroup.PlanDataSources[section.PKeyProxy] ?? ""));
            }
            ServicePlansList = await _api.Extensions.GetExtensionNamesAsync(customFormName);
            // The shown form is only replaced when ServicePlans already has an entry under the
            // full suffixed name.
            if(ServicePlans.ContainsKey(CurrentServicePlanGroup))
                ServicePlans[CurrentServicePlanGroup].ExtensionCustomForm = planGroup;
            ExtensionTabList = planGroup.Sections;

            BuildPlanCategories(planGroup.Sections);

            if (isReload)
            {
                this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Success, 0) { AddToSideBar = false });
            }

        }

    /// <summary>
    /// Builds the category menu from each plan's "Misc-Category" field, whose value holds one path
    /// per line with levels split by backslash. Each level becomes a node keyed by its lowercased
    /// cumulative path with a trailing backslash, so "Heating\Boilers" makes "heating\" and
    /// "heating\boilers\". The plan's PKeyProxy is added to every level on the path, so a parent's
    /// count includes its descendants' plans.
    /// </summary>
    private void BuildPlanCategories(List<CustomClientSection> plans)
    {
        ServicePlansCategories = new ObservableCollection<MenuItem>();
        string scrollTo = "";
        string ExpandTo = "";

        // The focused tab's plan is remembered so its category nodes can be expanded once the menu
        // is rebuilt.
        if (InFocusServicePlanTab is RadTabItem tabItem)
        {
            if (tabItem.Tag is CustomClientSection customClientSection)
            {
                scrollTo = customClientSection.PKeyProxy;
            }
        }

        MenuItem all = new MenuItem("** All Plans **");
        var none = new MenuItem("** No Category **");
        Dictionary<string, MenuItem> groups = new Dictionary<string, MenuItem>();
        foreach (var plan in plans)
        {
            // Only plans that have a "Misc-Category" field are counted, so plans without that
            // field appear in neither "All Plans" nor "No Category".
            foreach (var category in plan.CustomFormFields.Where(x => x.InternalName == "Misc-Category"))
            {
                all.FilterKeys.Add(plan.PKeyProxy);
                // An empty value puts the plan under "No Category". A value that holds only
                // whitespace passes this check but produces no usable line, so it adds the plan to
                // "All Plans" only.
                if (string.IsNullOrEmpty(category.FieldValue))
                {
                    none.FilterKeys.Add(plan.PKeyProxy);
                    continue;
                }
                foreach (var cat in category.FieldValue.TrimSafe().Split('\n'))
                {
                    var hierarchy = cat.TrimSafe();
                    if (!string.IsNullOrWhiteSpace(hierarchy))
                    {
                        var levels = hierarchy.Split('\\');

                        var key = "";
                        var lastKey = "";
                        foreach (var level in levels)
                        {
                            // Lowercasing makes "Heating" and "heating" share one node. That node
                            // keeps the label of whichever spelling was seen first.
                            key += level + "\\";
                            key = key.ToLower();
                            if (!groups.ContainsKey(key))
                            {
                                var newMenuItem = new MenuItem(level);
                                groups.Add(key, newMenuItem);
                                // lastKey is "" at the first level, and keys always end in '\', so
                                // "" is never a key and first-level nodes go to the root list.
                                if (groups.ContainsKey(lastKey))
                                {
                                    //Sort On Add
                                    var position = 0;
                                    // Scans for the first child whose text sorts after the new
                                    // one, ignoring case, and inserts there. For children "Alpha"
                                    // and "Gamma", a new "Beta" stops at position 1.
                                    for (; position < groups[lastKey].Items.Count; position++)
                                    {
                                        if (String.Compare(groups[lastKey].Items[position].Text, newMenuItem.Text,
                                                StringComparison.OrdinalIgnoreCase) > 0)
                                            break;
                                    }

                                    groups[lastKey].Items.Insert(position, newMenuItem);
                                }
                                else
                                {
                                    ServicePlansCategories.Add(newMenuItem);
                                }
                            }

                            groups[key].FilterKeys.Add(plan.PKeyProxy);
                            // Every level on the focused plan's path is expanded. ExpandTo ends as
                            // the last level visited, which is the deepest node of the last
                            // matching path.
                            if (scrollTo == plan.PKeyProxy)
                            {
                                groups[key].IsExpanded = true;
                                ExpandTo = key;
                            }

                            lastKey = key;
                        }
                    }
                }
            }
        }

        //Sort
        ServicePlansCategories = new ObservableCollection<MenuItem>(ServicePlansCategories.OrderBy(x=>x.Text));
        
        // Inserting "No Category" and then "All Plans" at index 0 leaves "All Plans" first and "No
        // Category" second, above the sorted roots.
        ServicePlansCategories.Insert(0, none);
        ServicePlansCategories.Insert(0, all);

        // Counts are appended only after all sorting is done, so the sort compares bare names. For
        // example, "Boilers" with three filter keys becomes "Boilers (3)".
        foreach (var f in groups.Values)
        {
            f.Text += $" ({f.FilterKeys.Count})";
        }
        none.Text += $" ({none.FilterKeys.Count})";
        all.Text += $" ({all.FilterKeys.Count})";

        // Selects the category holding the focused plan, or "No Category" when there is none. It
        // never falls back to "All Plans".
        SelectedPlanCategory = groups.ContainsKey(ExpandTo) ? groups[ExpandTo] : none;
    }

    private void SelectedPlanCategoryChanged(MenuItem item)
    {
        LoadSelectedPlanCategory(item).FireAndForgetAsync(IsBusy, "Getting Service Plans");
    }

    /// <summary>
    /// Fetches a fresh copy of the current group and keeps only the sections whose PKeyProxy is in
    /// the chosen category's FilterKeys. The cached group used by the tabs is left untouched.
    /// </summary>
    private async Task LoadSelectedPlanCategory(MenuItem item)
    {
        if(item == null)
            return;

        if (String.IsNullOrWhiteSpace(CurrentServicePlanGroup))
            return;

            string customFormName = "";
            var currentServicePlanModule = ModuleType.RalreLia;
            if (CurrentServicePlanGroup.Contains('_'))
            {
                var split = CurrentServicePlanGroup.Split('_');
                customFormName = split[0];
                currentServicePlanModule = (ModuleType)ModuleTypeHelper.GetModuleId(split[1]);
            }

            var tmpPlanGroup = await _api.Extensions.GetExtensionAsync(customFormName, (int)currentServicePlanModule);

            // Iterates backwards so that RemoveAt does not shift sections that have not been
            // checked yet.
            for(int i = tmpPlanGroup.Sections.Count-1;i >= 0; i--)
            {
                if (!item.FilterKeys.Contains(tmpPlanGroup.Sections[i].PKeyProxy))
                    tmpPlanGroup.Sections.RemoveAt(i);
            }

            ServicePlansFiltered[CurrentServicePlanGroup].ExtensionCustomForm = tmpPlanGroup;
    }

    public RelayCommand PopoutServicePlanCommand { get; set; }

    /// <summary>
    /// Needs a focused tab tagged with a plan section. It opens a window at 80% of the main
    /// window's size, with a 500 by 500 minimum, and loads that section's InstanceId for the module
    /// taken from the group name's suffix.
    /// </summary>
    private void PopoutServicePlan()
    {
        if (InFocusServicePlanTab is not RadTabItem tabItem || tabItem.Tag is not CustomClientSection customClientSection)
        {
            this.AlertUI("No plan selected to pop-out", MsMessageStatus.Error);
            return;
        }

        var plan = new ServicePlanPopoutWindow
        {
            Height = Application.Current.MainWindow.ActualHeight * 0.8,
            Width = Application.Current.MainWindow.ActualWidth * 0.8,
            MinHeight = 500,
            MinWidth = 500
        };

        var currentServicePlanModule = ModuleType.RalreLia;
        if (CurrentServicePlanGroup.Contains('_'))
        {
            var split = CurrentServicePlanGroup.Split('_');
            currentServicePlanModule = (ModuleType)ModuleTypeHelper.GetModuleId(split[1]);
        }

        plan.LoadPlan(customClientSection.InstanceId, (int)currentServicePlanModule);
        plan.Show();
    }


    #region Extensions

        /// <summary>
        /// Keyed by bare form name. It is filled by WireCustomFormBasedSettingsCommands, and the
        /// reload tasks read it.
        /// </summary>
        public Dictionary<string, ObservableCustomForm> ExtensionsCustomForm { get; set; }

        public Dictionary<int, string> ExtensionsList
        {
            get { return _extensionsList; }
            set
            {
                SetProperty(ref _extensionsList, value);
            }
        }



    /// <summary>
    /// Shared by the service plan, extension and basic form loaders, so it shows the sections of
    /// whichever loaded last.
    /// </summary>
    public List<CustomClientSection> ExtensionTabList
    {
        get { return _extensionTabList; }
        set { SetProperty(ref _extensionTabList, value); }
    }

    public string ExtensionLabel
    {
        get { return _extensionLabel; }
        set { SetProperty(ref _extensionLabel, value); }
    }

    /// <summary>
    /// Must run before any extension form is reloaded, because the reload tasks read
    /// ExtensionsCustomForm. Only the connector, plugin and custom settings forms get an entry
    /// here.
    /// </summary>
    private void WireCustomFormBasedSettingsCommands()
    {
        ExtensionsCustomForm = new Dictionary<string, ObservableCustomForm>
        {
            {CustomFormTypes.ExtensionConnectorSettings.Name, new ObservableCustomForm()},
            {CustomFormTypes.ExtensionPluginSettings.Name, new ObservableCustomForm()},
            {CustomFormTypes.ExtensionCustomSettings.Name, new ObservableCustomForm()}
        };

        //Custom Forms
        GetExtensionFormCommand = new RelayCommand<string>(GetExtensionForm);
        ReloadExtensionFormCommand = new RelayCommand<string>(ReloadExtensionForm);
        SaveExtensionFormCommand = new RelayCommand<CustomFormClientUpdater>(SaveExtensionForm);

        //Basic Extension Forms
        GetBasicExtensionFormCommand = new RelayCommand<string>(GetBasicExtensionForm);
        ReloadBasicExtensionFormCommand = new RelayCommand<string>(ReloadBasicExtensionForm);
        SaveBasicExtensionFormCommand = new RelayCommand<CustomFormClientUpdater>(SaveBasicExtensionForm);

        NewExtensionCommand = new RelayCommand<object>(NewExtension);
        RenameExtensionCommand = new RelayCommand<object>(RenameExtension);
        DeleteExtensionCommand = new RelayCommand<object>(DeleteExtension);
        ImportPluginCommand = new RelayCommand<object>(ImportPlugin);
    }
    #endregion

    public RelayCommand<string> GetExtensionFormCommand { get; set; }

    private void GetExtensionForm(string customFormName)
    {
        ReloadExtensionFormTask(customFormName, false).FireAndForgetAsync(IsBusy, "Get Data");
    }


    public RelayCommand<string> ReloadExtensionFormCommand { get; set; }


    private void ReloadExtensionForm(string customFormName)
    {
        ReloadExtensionFormTask(customFormName, true).FireAndForgetAsync(IsBusy, "Reload Data");
    }

    /// <summary>
    /// Records the full name in _lastCustomFormName, which the save and create, rename and delete
    /// commands reuse for their reloads. Without a '_' suffix, module id 0 is sent.
    /// </summary>
    private async Task ReloadExtensionFormTask(string customFormName, bool isReload)
    {
        _lastCustomFormName = customFormName;

        int moduleType = 0;
        if (customFormName.Contains('_'))
        {
            var split = customFormName.Split('_');
            customFormName = split[0];
            moduleType = ModuleTypeHelper.GetModuleId(split[1]);
        }

        //Custom Form

       
            var customForm = await _api.Extensions.GetExtensionAsync(customFormName, moduleType);
            ExtensionsList = await _api.Extensions.GetExtensionNamesAsync(customFormName);
            // The lookup uses the full name, so a suffixed name only refreshes ExtensionsList and
            // the tab list, not a bound form.
            if (ExtensionsCustomForm.ContainsKey(_lastCustomFormName))
                ExtensionsCustomForm[_lastCustomFormName].CustomForm = customForm;
            ExtensionTabList = customForm.Sections;

            if (isReload)
            {
                this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Success, 0) { AddToSideBar = false });
            }
    }

    public RelayCommand<CustomFormClientUpdater> SaveExtensionFormCommand { get; set; }

    private void SaveExtensionForm(CustomFormClientUpdater clientUpdater)
    {
        SaveExtensionTask(clientUpdater).FireAndForgetAsync(IsBusy, "Reload Data");
    }

    /// <summary>
    /// When the last form loaded was a servicing settings form with a module suffix, the updater is
    /// stamped with that form's id and name before the save. The rest follows the same
    /// message-or-button-then-reload pattern as the plan save.
    /// </summary>
    private async Task SaveExtensionTask(CustomFormClientUpdater clientUpdater)
    {
        if (_lastCustomFormName.Contains('_') && _lastCustomFormName.Split('_')[0] == CustomFormTypes.ExtensionServicingSettings.Name)
        {
            clientUpdater.CustomFormId = CustomFormTypes.ExtensionServicingSettings.Id;
            clientUpdater.CustomFormName = CustomFormTypes.ExtensionServicingSettings.Name;
        }

        // Other Form
        var message = await _api.Extensions.UpdateExtensionAsync(clientUpdater.Fields);

        if (clientUpdater.ExecuteButtonField == null)
        {
            this.AlertUI(message);
            await ReloadExtensionFormTask(_lastCustomFormName, false);
        }
        else
        {
            IsBusy.BusyContent = "Running Button";
            var responses =  await CustomFormHelper.ExecuteCustomFormButton(ModuleType.RalreLia, clientUpdater.ExecuteButtonField, IsBusy);
            IsBusy.BusyContent = "Loading";

            foreach (var response in responses)
            {
                this.AlertUI(response);
            }
            await ReloadExtensionFormTask(_lastCustomFormName, false);
        }
    }

    public RelayCommand<string> GetBasicExtensionFormCommand { get; set; }

    private void GetBasicExtensionForm(string customFormName)
    {
        ReloadBasicExtensionFormTask(customFormName, false).FireAndForgetAsync(IsBusy, "Get Data");
    }


    public RelayCommand<string> ReloadBasicExtensionFormCommand { get; set; }


    private void ReloadBasicExtensionForm(string customFormName)
    {
        ReloadBasicExtensionFormTask(customFormName, true).FireAndForgetAsync(IsBusy, "Reload Data");
    }

    /// <summary>
    /// Basic forms are fetched by project id and the name exactly as given, with no module suffix
    /// handling.
    /// </summary>
    private async Task ReloadBasicExtensionFormTask(string customFormName, bool isReload)
    {
        _lastCustomFormName = customFormName;
        var customForm = await _api.Extensions.BasicExtensionForms.GetAsync(_api.ProjectId, customFormName);

        //if active reset it to current
        if (ExtensionsCustomForm.ContainsKey(_lastCustomFormName))
            ExtensionsCustomForm[_lastCustomFormName].CustomForm = customForm;
        ExtensionTabList = customForm.Sections;

        if (isReload)
        {
            this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Success, 0) { AddToSideBar = false });
        }
    }

    public RelayCommand<CustomFormClientUpdater> SaveBasicExtensionFormCommand { get; set; }

    private void SaveBasicExtensionForm(CustomFormClientUpdater clientUpdater)
    {
        SaveBasicExtensionFormTask(clientUpdater).FireAndForgetAsync(IsBusy, "Saving");
    }

    /// <summary>
    /// Saves through the basic forms endpoint and then reloads _lastCustomFormName. This assumes a
    /// basic form was the last one loaded.
    /// </summary>
    private async Task SaveBasicExtensionFormTask(CustomFormClientUpdater clientUpdater)
    {
        //Basic Extension Form
        var message = await _api.Extensions.BasicExtensionForms.UpdateManyAsync(clientUpdater.Fields);
        if (clientUpdater.ExecuteButtonField == null)
        {
            this.AlertUI(message);
            await ReloadBasicExtensionFormTask(_lastCustomFormName,false);
        }
        else
        {
            IsBusy.BusyContent = "Running Button";
            var responses = await CustomFormHelper.ExecuteCustomFormButton(ModuleType.RalreLia, clientUpdater.ExecuteButtonField, IsBusy);
            IsBusy.BusyContent = "Loading";

            foreach (var response in responses)
            {
                this.AlertUI(response);
            }
            await ReloadBasicExtensionFormTask(_lastCustomFormName, false);
        }
    }

    #region Extension Commands
    public RelayCommand<object> NewExtensionCommand { get; set; }

    /// <summary>
    /// The command parameter must be a KeyValuePair&lt;int, string&gt;. Its Key is sent as the id
    /// to create under and its Value is the default name. Any other parameter, a cancelled dialog
    /// or a blank trimmed name stops the command before the API call.
    /// </summary>
    private async void NewExtension(object newExtItem)
    {
        KeyValuePair<int, string> ExtItem;
        if (newExtItem is KeyValuePair<int, string> kvp)
        {
            ExtItem = kvp;
        }
        else
        {
            return;
        }

        if (!GetInputWindow.TryGetInput($"New {ExtensionLabel}", $"New {ExtensionLabel} Name", ExtItem.Value, false, "", null, out var inputResult))
            return;

        inputResult = inputResult.TrimSafe();
        if (string.IsNullOrWhiteSpace(inputResult))
        {
            this.AlertUI("A Name is required.", MsMessageStatus.Error);
            return;
        }

        try
        {
            await _api.Extensions.NewExtensionAsync(ExtItem.Key, inputResult, 0);
        }
        catch (Exception ex)
        {
            this.AlertUI(ex.Message, MsMessageStatus.Error);
            return;
        }

        // Reloads with isReload true, so a "Reloaded..." alert follows the new item.
        ReloadExtensionForm(_lastCustomFormName);
    }

    public RelayCommand<object> RenameExtensionCommand { get; set; }

    /// <summary>
    /// Needs a CustomClientSection parameter. It renames by the section's SectionId and InstanceId,
    /// then reloads the last form.
    /// </summary>
    private async void RenameExtension(object extItem)
    {
        if (!(extItem is CustomClientSection extension))
        {
            return;
        }

        if (!GetInputWindow.TryGetInput($"Rename {ExtensionLabel}", $"Rename {ExtensionLabel} ", extension.SectionName, false, "", null, out var inputResult))
            return;

        inputResult = inputResult.TrimSafe();
        if (string.IsNullOrWhiteSpace(inputResult))
        {
            this.AlertUI("A Name is required.", MsMessageStatus.Error);
            return;
        }

        await _api.Extensions.RenameExtensionAsync(extension.SectionId, extension.InstanceId, inputResult);

        ReloadExtensionForm(_lastCustomFormName);
    }

    public RelayCommand<object> DeleteExtensionCommand { get; set; }

    /// <summary>
    /// Deletes only after the user confirms, identified by SectionId and InstanceId, then reloads
    /// the last form.
    /// </summary>
    private async void DeleteExtension(object extItem)
    {
        if (!(extItem is CustomClientSection extension))
        {
            return;
        }

        if (!ConfirmWindow.ShowDelete($"Delete {ExtensionLabel}", $"Delete {extension.SectionName}", "Delete"))
            return;

        await _api.Extensions.DeleteExtensionAsync(extension.SectionId, extension.InstanceId);

        ReloadExtensionForm(_lastCustomFormName);
    }

    public RelayCommand<object> ImportPluginCommand { get; set; }

    private void ImportPlugin(object extItem)
    {
        ImportPluginTask(extItem).FireAndForgetAsync(IsBusy, "Importing Plug-in");
    }

    /// <summary>
    /// Runs as a sequence. The user picks a zip, confirms the import, the file path is sent, and
    /// the server message is shown. The user is then offered a restart, and accepting it returns
    /// without reloading.
    /// </summary>
    private async Task ImportPluginTask(object extItem)
    {
        var openFileDialog = new OpenFileDialog
        {
            Filter = "ZIP files (*.zip)|*.zip"
        };

        if(openFileDialog.ShowDialog() != true)
            return;

        if (!ConfirmWindow.ShowConfirm("Confirm Import Plugin", $"Importing a plug-in can create Portal Pages/Forms, DMRs, ESMs etc.\r\n\r\nReimporting a new version of an existing plugin will overwrite any customisations that have been done to that previous version.\r\n\r\nConfirm import of '{openFileDialog.SafeFileName}'. \r\n", "I understand - Import"))
            return;

        var message = await _api.Project.Admin.ImportPluginAsync(openFileDialog.FileName);
        this.AlertUI(message);

        if (ConfirmWindow.ShowWarning("Plug-In Imported", "It is highly recommended that you restart the RalreLia client after importing a plug-in. Restart now?", "Restart", "", false))
        {
            RestartClient.Restart();
            return;
        }

        // Reloads the plugin settings form with the reload alert, which also makes it the new
        // _lastCustomFormName.
        await ReloadBasicExtensionFormTask(CustomFormTypes.ExtensionPluginSettings.Name, true);
    }

    #endregion
}
}
