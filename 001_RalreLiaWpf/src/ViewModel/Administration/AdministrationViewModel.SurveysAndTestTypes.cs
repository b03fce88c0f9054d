/*
 * Drives the survey and test type parts of the administration screen, loading each config from
 * `_api` and building the field lists its pickers offer. Choosing a survey or test type id starts
 * a fire-and-forget load through `TaskUtilities.FireAndForgetAsync` with `IsBusy`, and the result
 * is assigned to `SurveyConfig` or `TestTypeConfig`. Each command method only wraps an async task.
 * After a create, import, delete or save, the task reloads the list and passes the id to reselect.
 * For test types, setting `SelectedTestTypeListItem` calls `SelectedTestTypeChanged`, which loads
 * the chosen config. Field selector lists come from the module's settings in `ProjectConfig.Core`,
 * keyed by the in-focus tab's module id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Api;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Project.Testing;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Administration.Resources;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Diagrams.Core;

namespace RalreLia.Wpf.ViewModel.Administration
{
    public partial class AdministrationViewModel : ObservableObject, IAlertUI
    {
        #region Survey Config

        /// <summary>
        /// Loads the survey config and the email templates that can be used for conditional sends.
        /// </summary>
        /// <param name="surveyId"></param>
        private async Task GetSurveyConfigTask(int surveyId)
        {
            // Clearing the config first leaves the view empty while loading. The new config is
            // assigned only at the end, after the template list is rebuilt, so bindings never pair
            // it with a stale template list.
            SurveyConfig = null;
            SurveySharedConfig tmpSurveyConfig = await _api.Project.Surveys.GetSurveyConfigAsync(InFocusTab.ModuleId, surveyId);
            // Templates are sorted by name, so the conditional-send list keeps that order after
            // filtering.
            List<MsEmailTemplate> emailTemplates = (await _api.Project.Registry.GetEmailTemplatesAsync(InFocusTab.ModuleId)).OrderBy(x => x.Name).ToList();

            SurveyConditionalSendEmailTemplates.Clear();
            // For example, templates 1, 2, 3 and 4 with request 1, reminder 3 and complete 0 leave
            // only 2 and 4 in the list.
            foreach (MsEmailTemplate emailTemplate in emailTemplates)
            {
                // skip templates already used as request, reminder or complete email
                if (emailTemplate.EmailId == tmpSurveyConfig.RequestEmailId
                    || emailTemplate.EmailId == tmpSurveyConfig.ReminderEmailId
                    || emailTemplate.EmailId == tmpSurveyConfig.CompleteEmailId)
                {
                    continue;
                }

                SurveyConditionalSendEmailTemplates.Add(emailTemplate);
            }

            // Assigned last, once everything it depends on is ready.
            SurveyConfig = tmpSurveyConfig;
        }

        /// <summary>
        /// Builds the list of custom form fields for a module tab, flagging fields hidden via settings.
        /// </summary>
        private List<Field> ParseCustomForm(SettingsCollection settings, ModuleTab moduleTab, CustomFromBaseTypes customForm)
        {
            // Returns an empty list when the tab is absent from `TabDictionary` or the module has
            // no custom form for the base type. Callers add the result with `AddRange`, so that
            // tab then contributes nothing.
            if (!settings.TabDictionary.TryGetValue(moduleTab.Value, out ModuleTabSetting? tab)
                || !CustomFormTypes.TryGetCustomFormIdByModuleAndBaseType(InFocusTab.ModuleType, customForm, out CustomFormEnum customFormId))
            {
                return new List<Field>();
            }

            // The first entry has field id 0 and a blank control type, and serves as a separator
            // labelled with the tab's name.
            List<Field> fields = new List<Field>() { Field.NewCustomField(0, "--- " + tab.DisplayName + " ---", "") };
            foreach (CustomClientSection section in settings.CustomFormDictionary[(int)customFormId])
            {
                // A section counts as visible only when both its tab and the section itself are
                // visible.
                bool sectionVisible = tab.IsVisible;
                if (!section.IsVisible)
                    sectionVisible = false;

                foreach (CustomFieldClientConfig field in section.CustomFormFields.OrderBy(x => x.DisplayOrder).ToList())
                {
                    // Built for every field but used only when the field is hidden. With the tab
                    // visible and both section and field hidden, this gives "Section Field
                    // Visibility". `Trim` removes only the ends, so the inner double space stays.
                    string hiddenBy = (tab.IsVisible ? "" : "Tab ") + (section.IsVisible ? "" : "Section ") + (field.IsVisible ? "" : "Field ") + " Visibility";
                    string warning = "** Warning: Hidden via Settings (" + hiddenBy.Trim() + ") **\r\n";
                    // Reverse lookup: takes the dictionary key whose value matches the field's
                    // control type. With no match, `FirstOrDefault` yields a default pair, whose
                    // key is null.
                    string controlType = CustomControlTypes.ControlTypesDictionary.FirstOrDefault(x => x.Value == field.ControlType).Key;
                    // The display name is the path Tab\Section\Field. The warning prefix is added
                    // when the section is hidden (including through its tab) or the field is
                    // hidden.
                    string displayName = $"{(sectionVisible && field.IsVisible ? "" : warning)}{tab.DisplayName}\\{section.SectionName}\\{field.FieldName}";
                    fields.Add(Field.NewCustomField(field.FieldId, displayName, controlType));
                }
            }

            return fields;
        }

        /// <summary>
        /// Trigger when the selected survey is changed
        /// </summary>
        /// <param name="surveyId"></param>
        private void SelectedSurveyChanged(int? surveyId)
        {
            // `FirstOrDefault` on a dictionary returns a default pair with key 0 when `surveyId`
            // is null or not found, so 0 is treated as no selection.
            var survey = SurveyList.FirstOrDefault(x => x.Key == surveyId);

            if (survey.Key == 0)
            {
                SurveyConfig = null;
                return;
            }

            // Not awaited; `IsBusy` and the message are passed along so the helper can show
            // progress while the config loads.
            TaskUtilities.FireAndForgetAsync(GetSurveyConfigTask(survey.Key), IsBusy, "Getting Survey", false);
        }

        #region Delete Survey Command

        /// <summary>
        /// Deletes a Survey
        /// </summary>
        public RelayCommand DeleteSurveyCommand { get; private set; }
        private void DeleteSurvey()
        {
            TaskUtilities.FireAndForgetAsync(DeleteSurveyTask(), IsBusy, "Deleting Survey", false);
        }

        /// <summary>
        /// Needs a loaded `SurveyConfig`; the selection alone is not checked.
        /// </summary>
        private async Task DeleteSurveyTask()
        {
            if (SurveyConfig == null)
            {
                this.AlertUI("No Survey selected to delete", MsMessageStatus.Error);
                return;
            }

            // The name is captured before deleting, because the reload that follows can replace
            // `SurveyConfig`.
            string surveyName = SurveyConfig.SurveyName;
            if (!ConfirmWindow.ShowDelete("Delete Survey", "This will delete all Survey data including:\n\t1. Survey Config\n\t2. All Survey Results\n\t3. Survey Email Templates\n\t4. Survey UI Buttons\nDelete Survey: " + surveyName + "?", "Delete"))
            {
                return;
            }

            // Deletion only happens after confirmation. The list is then reloaded with no id to
            // reselect.
            await _api.Project.Surveys.DeleteSurveyConfigAsync(InFocusTab.ModuleId, SurveyConfig.SurveyId);
            await GetListSurveyConfigTask((ModuleType)InFocusTab.ModuleId, null);
            this.AlertUI("Survey '" + surveyName + "' has been deleted", MsMessageStatus.Success);
        }
        #endregion

        #region Import Survey Command

        /// <summary>
        /// Imports a Survey Pack
        /// </summary>
        public RelayCommand ImportSurveyCommand { get; private set; }
        private void ImportSurvey()
        {
            TaskUtilities.FireAndForgetAsync(ImportSurveyTask(), IsBusy, "Import Survey", false);
        }

        private async Task ImportSurveyTask()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "MS Survey Pack(*.zip)|*.zip|All(*.*)|*"
            };
            // `ShowDialog` returns a nullable bool, so comparing with true treats both cancel and
            // null as "do nothing".
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }

            MsMessage result = await _api.Project.Surveys.ImportSurveyConfigAsync(openFileDialog.FileName);
            // The API message is shown whether the import succeeded or failed.
            this.AlertUI(result);

            if (result.IsSuccess())
            {
                // Passes the imported instance id so the reloaded list can select the new survey.
                await GetListSurveyConfigTask((ModuleType)InFocusTab.ModuleId, result.InstanceId);
            }
        }
        #endregion

        #region Export Survey Command

        /// <summary>
        /// Exports the selected Survey as a Survey Pack
        /// </summary>
        public RelayCommand ExportSurveyCommand { get; private set; }
        private void ExportSurvey()
        {
            TaskUtilities.FireAndForgetAsync(ExportSurveyTask(), IsBusy, "Export Survey", false);
        }

        private async Task ExportSurveyTask()
        {
            // A config with id 0 is treated the same as no selection.
            if (SurveyConfig == null || SurveyConfig.SurveyId == 0)
            {
                this.AlertUI("No Survey selected to Export", MsMessageStatus.Error);
                return;
            }

            // The pack is downloaded before the save dialog opens, so cancelling the dialog throws
            // the bytes away.
            byte[] surveyPack = await _api.Project.Surveys.ExportSurveyConfigAsync(SurveyConfig.SurveyId);
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = SurveyConfig.SurveyName + " - Survey Pack.zip",
                Filter = "(*.zip)|*.zip|All(*.*)|*"
            };
            if (saveFileDialog.ShowDialog() == true)
            {
                // `File.WriteAllBytes` overwrites any existing file at the chosen path.
                File.WriteAllBytes(saveFileDialog.FileName, surveyPack);
            }
        }
        #endregion

        #endregion

        #region Test Type Config -> UI Events

        #region Events

        /// <summary>
        /// Wires up the Test Type commands.
        /// </summary>
        private void WireCommandsTestTypes()
        {
            // Each command's can-execute checks a role; deleting needs its own role, separate from
            // creating.
            NewTestTypeCommand = new RelayCommand(NewTestType, () => _api.User.IsInRole("Manage-Module-TestTypes"));
            DeleteTestTypeCommand = new RelayCommand(DeleteTestType, () => _api.User.IsInRole("Manage-Module-TestTypes-Delete"));
        }

        public QueryableCollectionView TestTypeDisplayFields { get => _testTypeDisplayFields; set => SetProperty(ref _testTypeDisplayFields, value); }
        public SurveyFieldSelector TestTypeFieldSelector { get => _testTypeFieldSelector; set => SetProperty(ref _testTypeFieldSelector, value); }
        public CustomClientSection TestTypeSpecificCustomFormSection
        {
            get => _testTypeSpecificCustomFormSection;
            set
            {
                // After the new section is stored, its update flags are reset so it starts with no
                // pending changes. `SaveTestTypeConfigTask` later sends this same section to
                // `UpdateSectionAsync`.
                SetProperty(ref _testTypeSpecificCustomFormSection, value);
                _testTypeSpecificCustomFormSection.ResetFieldHasUpdatesFlag();
            }
        }
        public TestTypeConfig TestTypeConfig
        {
            get => _testTypeConfig;
            set
            {
                SetProperty(ref _testTypeConfig, value);

                // Assigning null only stores the value; nothing below runs for null.
                if (TestTypeConfig != null)
                {
                    // Remembers which display field is current in the old view, so it can be
                    // selected again in the rebuilt view.
                    _previousSelectedTestTypeFieldIdUiHelper = 0;
                    if (TestTypeDisplayFields != null)
                    {
                        try
                        {
                            if (TestTypeDisplayFields.CurrentItem != null)
                                _previousSelectedTestTypeFieldIdUiHelper = ((SurveyDisplayField)TestTypeDisplayFields.CurrentItem).FieldId;
                        }
                        catch { }
                    }

                    // Sorts by `DisplayOrder` into a copy, then clears and refills the same
                    // collection instance, so the config keeps its own collection, now in order.
                    List<SurveyDisplayField> list = TestTypeConfig.DisplayFields.OrderBy(x => x.DisplayOrder).ToList();
                    TestTypeConfig.DisplayFields.Clear();
                    TestTypeConfig.DisplayFields.AddRange(list);

                    // A new view is created over the reordered collection, replacing the previous
                    // view object.
                    TestTypeDisplayFields = new QueryableCollectionView(TestTypeConfig.DisplayFields);

                    if (_previousSelectedTestTypeFieldIdUiHelper > 0)
                    {
                        try
                        {
                            // Matches by `FieldId`, not by reference, because the items can come
                            // from a freshly loaded config. The loop does not stop at the first
                            // match.
                            foreach (SurveyDisplayField item in TestTypeDisplayFields.SourceCollection)
                            {
                                if (item.FieldId == _previousSelectedTestTypeFieldIdUiHelper)
                                {
                                    TestTypeDisplayFields.MoveCurrentTo(item);
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
        }
        public Dictionary<int, string> TestTypeList { get => _testTypeList; set => SetProperty(ref _testTypeList, value); }
        /// <summary>
        /// `SelectedTestTypeChanged` runs on every set, even when `SetProperty` finds the value
        /// unchanged, so setting the same id loads that config again.
        /// </summary>
        public int? SelectedTestTypeListItem { get => _selectedTestTypeListItem; set { SetProperty(ref _selectedTestTypeListItem, value); SelectedTestTypeChanged(SelectedTestTypeListItem); } }
        public List<MenuItemViewDto> TestTypeAttachments { get => _testTypeAttachments; set => SetProperty(ref _testTypeAttachments, value); }

        /// <summary>
        /// Builds and loads the Test Type Config.
        /// </summary>
        private void SetupTestTypeConfigPage()
        {
            // Gets the Module Settings from ProjectSettings
            SettingsCollection moduleSetting = ProjectConfig.Core[InFocusTab.ModuleId];

            // Setup Dropdown attachments
            TestTypeAttachments = moduleSetting.VisibleDropdownMenus["Attachment"];

            #region Get Display Fields from Settings and add it to the Ui List
            // Rebuilt on each setup. Only fields with both `MsIsVisible` and `IsVisible` are kept,
            // ordered by display name, and only when their upper-cased control type has an entry
            // in `ShowAsLookup`; all others are dropped.
            TestTypeFieldSelector.DetailFields = [];
            foreach (DetailsFieldSetting? field in moduleSetting.DetailFields.Where(field => field.MsIsVisible && field.IsVisible)
                                                                      .OrderBy(x => x.DisplayName))
            {
                if (DetailsFieldTypes.ShowAsLookup.TryGetValue(field.MsControlType.ToUpper(), out string? fieldType))
                {
                    TestTypeFieldSelector.DetailFields.Add(Field.NewDetailField(field.MsInternalName, field.DisplayName, fieldType));
                }
            }
            #endregion

            // Passing null makes `GetListTestTypeConfigTask` select the first test type.
            TaskUtilities.FireAndForgetAsync(GetListTestTypeConfigTask((ModuleType)InFocusTab.ModuleId, null), IsBusy, "Getting Test Types", false);
        }

        #region New Test Type Command
        private RelayCommand? _newTestTypeCommand;
        /// <summary>
        /// Creates a new Test Type.
        /// </summary>
        public RelayCommand? NewTestTypeCommand { get => _newTestTypeCommand; private set => _newTestTypeCommand = value; }
        /// <summary>
        /// Creates a new Test Type.
        /// </summary>
        private void NewTestType()
        {
            TaskUtilities.FireAndForgetAsync(NewTestTypeTask(), IsBusy, "Creating Test Type", false);
        }

        private async Task NewTestTypeTask()
        {
            // Existing names are collected once, case-insensitively, before prompting. For
            // example, with "UAT Test" present, "uat test" is rejected.
            var tmpConfigs = (await _api.Project.Surveys.GetListTestTypeConfigAsync(InFocusTab.ModuleId)).Select(x => x.SurveyName).ToHashSet(StringComparer.OrdinalIgnoreCase);
            string testTypeName = string.Empty;
            // Keeps prompting until the name is unused; cancelling the input window leaves without
            // creating anything.
            while (true)
            {
                bool result = GetInputWindow.TryGetInput("Create New Test Type", "Test Type Name:", false, "Test Type name cannot be blank.", "e.g. UAT Test", false, out testTypeName);
                if (!result)
                {
                    return;
                }
                if (!tmpConfigs.Contains(testTypeName))
                    break;
                this.AlertWindow("Test Type \"" + testTypeName + "\" already exists!");
            }


            await NewTestTypeConfigTask(testTypeName);
        }

        /// <summary>
        /// Worker function for task queue. Creates a new Test Type Config.
        /// </summary>
        /// <param name="testTypeName"></param>
        private async Task NewTestTypeConfigTask(string testTypeName)
        {
            // After the test type is created, the list is reloaded with the new id so it becomes
            // the selection.
            TestTypeConfig newConfig = await _api.Project.Surveys.CreateNewTestTypeAsync(testTypeName, InFocusTab.ModuleId);
            this.AlertUI($"Test Type '{testTypeName}' has been created", MsMessageStatus.Success);

            await GetListTestTypeConfigTask((ModuleType)InFocusTab.ModuleId, newConfig.SurveyId);

        }
        #endregion

        #region Save Test Type Config Command

        /// <summary>
        /// Saves the test type config and custom form and reloads the list.
        /// </summary>
        /// <param name="testTypeConfig"></param>
        /// <returns></returns>
        private async Task SaveTestTypeConfigTask(TestTypeConfig testTypeConfig)
        {
            // The guard checks the `TestTypeConfig` property, while the rest of the method works
            // on the parameter.
            if (TestTypeConfig == null)
            {
                this.AlertUI("No Test Type selected to save.", MsMessageStatus.Warning);
                return;
            }

            testTypeConfig.ModuleId = InFocusTab.ModuleId;

            // The custom form section is saved before the config, and the reload comes only after
            // both have finished.
            await _api.Project.CustomForms.UpdateSectionAsync(TestTypeSpecificCustomFormSection);
            testTypeConfig = await _api.Project.Surveys.UpdateTestTypeConfigAsync(testTypeConfig);

            // Reselecting the saved id triggers a fresh load, so the editor then shows the
            // server's copy of the config.
            await GetListTestTypeConfigTask((ModuleType)InFocusTab.ModuleId, testTypeConfig.SurveyId);
        }

        #endregion

        /// <summary>
        /// Helper function to get the config
        /// </summary>
        private async Task GetListTestTypeConfigTask(ModuleType module, int? selectTestTypeId)
        {
            List<TestTypeConfig> configs = await _api.Project.Surveys.GetListTestTypeConfigAsync((int)module);
            // `ToDictionary` throws if two configs share a `SurveyId`.
            TestTypeList = configs.ToDictionary(x => x.SurveyId, x => x.SurveyName);

            if (TestTypeList.Count == 0)
            {
                // there are no test types so return out and clear selected
                SelectedTestTypeListItem = null;
                return;
            }

            if (selectTestTypeId == null)
            {
                // no test type selected set to first
                SelectedTestTypeListItem = TestTypeList.Keys.First();
            }
            else
            {
                // test type selected so select it if still existing
                if (TestTypeList.ContainsKey(selectTestTypeId.Value))
                {
                    // test type selected so select it
                    SelectedTestTypeListItem = selectTestTypeId;
                }
                else
                {
                    // test type no longer exists so select the first
                    SelectedTestTypeListItem = TestTypeList.Keys.First();
                }
            }
        }

        private async Task GetTestTypeConfigTask(int surveyId)
        {
            TestTypeConfig config = await _api.Project.Surveys.GetTestTypeConfigAsync(InFocusTab.ModuleId, surveyId);
            // The section is fetched using the config's `CustomFormSectionId`, so the config must
            // load first.
            CustomClientSection section = await _api.Project.CustomForms.GetSectionByIdAsync(config.CustomFormSectionId);

            TestTypeSpecificCustomFormSection = section;

            #region Setup form sections into fields

            // The sign-off list holds only visible fields of the test type's own section, in
            // display order.
            TestTypeFieldSelector.CustomFormTestSignOffFields = [];

            #region Sign Off

            foreach (CustomFieldClientConfig? field in section.CustomFormFields.OrderBy(x => x.DisplayOrder).ToList())
            {
                // Check if this field is visible
                if (!field.IsVisible)
                {
                    // skip this field its not visible
                    continue;
                }

                var controlType = CustomControlTypes.ControlTypesDictionary.FirstOrDefault(x => x.Value == field.ControlType).Key;
                TestTypeFieldSelector.CustomFormTestSignOffFields.Add(Field.NewCustomField(field.FieldId, field.FieldName, controlType));
            }

            #endregion

            #region Discovery and Custom
            SettingsCollection moduleSetting = ProjectConfig.Core[InFocusTab.ModuleId];

            // Custom form fields are gathered from four tabs in a fixed order: Discovery,
            // CustomTab1, CustomTab2, Connectors. Each non-empty group starts with its separator
            // entry.
            TestTypeFieldSelector.CustomFormFields = [];
            TestTypeFieldSelector.CustomFormFields.AddRange(ParseCustomForm(moduleSetting, PrimaryModuleTabs.Discovery, CustomFromBaseTypes.Discovery));
            TestTypeFieldSelector.CustomFormFields.AddRange(ParseCustomForm(moduleSetting, PrimaryModuleTabs.CustomTab1, CustomFromBaseTypes.CustomTab1));
            TestTypeFieldSelector.CustomFormFields.AddRange(ParseCustomForm(moduleSetting, PrimaryModuleTabs.CustomTab2, CustomFromBaseTypes.CustomTab2));
            TestTypeFieldSelector.CustomFormFields.AddRange(ParseCustomForm(moduleSetting, AdditionalTabs.Connectors, CustomFromBaseTypes.Connectors));

            #endregion
            #endregion


            #region Regular way without event
                // Assigning null first makes the next assignment always count as a change, so the
                // setter rebuilds `TestTypeDisplayFields`. The field selector lists above are
                // already filled by then.
                TestTypeConfig = null;
                TestTypeConfig = config;
            #endregion
        }


        /// <summary>
        /// Trigger when the selected item is changed
        /// </summary>
        /// <param name="surveyId"></param>
        private void SelectedTestTypeChanged(int? surveyId)
        {
            // As with surveys, a missing or null id gives key 0, which clears the config.
            var testType = TestTypeList.FirstOrDefault(x => x.Key == surveyId);

            if (testType.Key == 0)
            {
                TestTypeConfig = null;
                return;
            }

            TaskUtilities.FireAndForgetAsync(GetTestTypeConfigTask(testType.Key), IsBusy, "Getting Test Type", false);
        }

        #region Delete Test Type Command

        private RelayCommand? _deleteTestTypeCommand;
        /// <summary>
        /// Deletes A Test Type
        /// </summary>
        public RelayCommand? DeleteTestTypeCommand { get => _deleteTestTypeCommand; private set => _deleteTestTypeCommand = value; }
        private void DeleteTestType()
        {
            // Runs the delete task without awaiting it, showing "Deleting Test Type" through
            // `IsBusy`.
            TaskUtilities.FireAndForgetAsync(DeleteTestTypeTask(), IsBusy, "Deleting Test Type", false);
        }
        #endregion

        #endregion

        #endregion
    }
}
