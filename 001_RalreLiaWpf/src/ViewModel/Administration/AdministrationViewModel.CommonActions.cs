/*
 * Handles the administration screen's save and cancel actions, picking what to do from the page
 * name of the focused tab (`InFocusTab`). Most saves send the edited part of the shared
 * `ProjectConfig` to `_api`, then reload the whole config and may suggest a client restart.
 * Custom-form pages are saved or reloaded through `WeakReferenceMessenger` messages rather than
 * direct API calls. The rest of the file wires commands that run a housekeeping job, import and
 * export settings workbooks, download core logs, and list, upload, replace and annotate project
 * resource files. Longer work runs through `TaskUtilities` with the shared `IsBusy` indicator, and
 * each resource change re-fetches the resource list.
 */
using System;
using System.IO;
using System.Windows;
using Telerik.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.Administration.Resources.Messages;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalreLia.Wpf.ViewModel.Administration
{
    public partial class AdministrationViewModel : ObservableObject, IAlertUI
    {
        /// <summary>
        /// Checks and saves the focused page's edits, then reloads the config and may offer a
        /// restart. A validation failure or a failed registry update returns early, so the reload
        /// and the restart prompt are both skipped and the unsaved edits stay on screen.
        /// </summary>
        private async Task SaveChangesTask()
        {
            // With no focused tab there is no page to save, so nothing happens.
            if (InFocusTab is null) return;

            // Starts true, and each case whose changes need no restart clears it; `UiButtons` and
            // most config pages keep the prompt.
            bool showRestartWarning = true;

            switch (InFocusTab.Page)
            {
                case "ProjectSettings":
                    // The core project is saved before the general settings, and both finish
                    // before the reload at the end.
                    await _api.Project.Admin.UpdateCoreAsync(ProjectConfig.Project);
                    await UpdateGeneralSettings();
                    break;
                case "GlobalSettings":
                    await UpdateGlobalSettings();
                    break;
                case "CrossProjectSettings":
                    await UpdateCrossProjectSettings();
                    showRestartWarning = false;
                    break;
                case "MainTabs":
                {
                    // Nothing is sent while any tab has errors. For example, with two failing tabs
                    // the message is the heading line followed by each tab's `ValidationErrors`
                    // text on its own line, in collection order.
                    if (ProjectConfig.Core[InFocusTab.ModuleId].Tabs.Any(x => x.HasErrors()))
                    {
                        string error = "Validation Error(s) present, Please correct before saving" + Environment.NewLine;
                        error = ProjectConfig.Core[InFocusTab.ModuleId].Tabs.Where(item => item.HasErrors())
                            .Aggregate(error, (current, item) => current + (item.ValidationErrors() + Environment.NewLine));
                        ConfirmWindow.ShowErrorMessage("Validation Errors", error);
                        return;
                    }
                    await _api.Project.Admin.UpdateTabsAsync(ProjectConfig.Core[InFocusTab.ModuleId].Tabs);
                    break;
                }
                case "GridConfig":
                {
                    // Same pattern as the tabs case: any grid column with errors blocks the save
                    // and lists every failing column's errors under the heading.
                    if (ProjectConfig.Core[InFocusTab.ModuleId].GridColumns.Any(x => x.HasErrors()))
                    {
                        string error = "Validation Error(s) present, Please correct before saving" + Environment.NewLine;
                        error = ProjectConfig.Core[InFocusTab.ModuleId].GridColumns.Where(item => item.HasErrors())
                            .Aggregate(error, (current, item) => current + (item.ValidationErrors() + Environment.NewLine));
                        ConfirmWindow.ShowErrorMessage("Validation Errors", error);
                        return;
                    }
                    await _api.Project.Admin.UpdateGridAsync(ProjectConfig.Core[InFocusTab.ModuleId].GridColumns);
                    break;
                }
                case "DetailsConfig":
                {
                    // Same check for detail fields. Only once all of them pass are the fields and
                    // then the custom fields saved.
                    if (ProjectConfig.Core[InFocusTab.ModuleId].DetailFields.Any(x => x.HasErrors()))
                    {
                        string error = "Validation Error(s) present, Please correct before saving" + Environment.NewLine;
                        error = ProjectConfig.Core[InFocusTab.ModuleId].DetailFields.Where(item => item.HasErrors())
                            .Aggregate(error, (current, item) => current + (item.ValidationErrors() + Environment.NewLine));
                        ConfirmWindow.ShowErrorMessage("Validation Errors", error);
                        return;
                    }
                    await _api.Project.Admin.UpdateDetailAsync(ProjectConfig.Core[InFocusTab.ModuleId].DetailFields);
                    // Only custom fields flagged `HasUpdates` get the focused module's id. The
                    // whole collection, unchanged entries included, is sent on the next call.
                    foreach (var item in ProjectConfig.Core[InFocusTab.ModuleId].DetailCustomFields)
                    {
                        if (item.HasUpdates)
                        {
                            item.ModuleId = InFocusTab.ModuleId;
                        }
                    }
                    await _api.Project.Admin.UpdateDetailCustomFieldsAsync(ProjectConfig.Core[InFocusTab.ModuleId].DetailCustomFields);
                    break;
                }
                case "ProcessWorkflow":
                {
                    // Sends the module's raw process list as it stands, without a client-side
                    // validation step.
                    await _api.Project.Processes.UpdateAsync(InFocusTab.ModuleId, ProjectConfig.Core[InFocusTab.ModuleId].RawProcessList);

                    break;
                }
                case "MenuItems":
                {
                    // Flattens every dropdown menu into one list of changed items only. For
                    // example, menus of 3 and 2 items with one flagged item each send 2 DTOs in a
                    // single call.
                    List<MenuItemViewDto> toUpdate = new List<MenuItemViewDto>();
                    foreach (var item in ProjectConfig.Core[InFocusTab.ModuleId].DropdownMenus)
                    {
                        foreach (var dto in item.Value)
                        {
                            if (dto.HasUpdates)
                            {
                                toUpdate.Add(dto);
                            }
                        }
                    }

                    await _api.Project.MenuItems.UpdateAsync(toUpdate, true);

                    break;
                }
                case "CustomForms":
                    // The save is done by whoever receives this message. The tab's `ModuleId` is
                    // cast to `ModuleType`, and `AltId` identifies the form.
                    WeakReferenceMessenger.Default.Send(new CustomFormAdminCmds.Save((ModuleType)InFocusTab.ModuleId, InFocusTab.AltId));
                    showRestartWarning = false;
                    break;
                case "ExtensionCustomForms" or "ExtensionPluginSettings":
                    // Extension pages are not tied to a module, so 0 is passed as the module type.
                    WeakReferenceMessenger.Default.Send(new CustomFormAdminCmds.Save(0, InFocusTab.AltId));
                    showRestartWarning = false;
                    break;
                case "ProjectContacts":
                    // Contacts saves grid columns and detail fields with no `HasErrors` check,
                    // unlike the `GridConfig` and `DetailsConfig` pages.
                    await _api.Project.Admin.UpdateGridAsync(ProjectConfig.Core[InFocusTab.ModuleId].GridColumns);
                    await _api.Project.Admin.UpdateDetailAsync(ProjectConfig.Core[InFocusTab.ModuleId].DetailFields);
                    break;
                case "Portal":
                    // `FireAndAwaitAsync` is awaited, so the portal save finishes before the
                    // config reload that follows the switch.
                    await TaskUtilities.FireAndAwaitAsync(SavePortalConfigTask(), this.IsBusy, "Saving Portal Settings");
                    showRestartWarning = false;
                    break;
                case "Surveys":
                    await TaskUtilities.FireAndAwaitAsync(SaveSurveyConfigTask(SurveyConfig), this.IsBusy, "Saving Survey");
                    showRestartWarning = false;
                    break;
                case "TestTypes":
                    await TaskUtilities.FireAndAwaitAsync(SaveTestTypeConfigTask(TestTypeConfig), this.IsBusy, "Saving Test Type");
                    showRestartWarning = false;
                    break;
                case "DeployUnitModuleSubConfig":
                {
                    // The module id is set before validation and saving, so the stored schedule
                    // belongs to the focused module.
                    DeployUnitModuleConfig.ModuleId = InFocusTab.ModuleId;

                    if (!DeployUnitModuleConfig.ValidateSlotConfig())
                    {
                        // Invalid slots block the save with a warning instead of an error dialog.
                        this.AlertUI("The DeployUnit Schedule contains invalid Slots, please fix before saving.", MsMessageStatus.Warning);
                        return;
                    }

                    await _api.Project.Portal.UpdateSelfScheduleConfigAsync(DeployUnitModuleConfig);
                    // Re-fetches the schedule so the page shows the server copy after saving.
                    await GetSelfScheduleConfigTask();
                    break;
                }
                case "RegistryTree":
                {
                    // Cleared before validation, so no restart prompt appears on any path from
                    // this page.
                    showRestartWarning = false;

                    // Every registry validation error is shown, one per line, and nothing is saved
                    // while any exist.
                    if (!PreSaveRegistryValidationCheck(out var errors))
                    {
                        string error = string.Join(Environment.NewLine, errors);
                        ConfirmWindow.ShowErrorMessage("Validation Errors", error);
                        return;
                    }

                    // All three updates run in turn even if an earlier one fails, because the
                    // results are only checked afterwards. The `true` argument is passed here,
                    // while the standalone pages below pass `false`.
                    bool scriptsOk = await UpdateRegistryScriptsAsync(true);
                    bool emailsOk = await UpdateRegistryEmailTemplatesAsync(true);
                    bool buttonOk = await UpdateRegistryButtonsAsync(true);

                    // If any update failed, both the tree refresh and the config reload are
                    // skipped.
                    if (!scriptsOk || !emailsOk || !buttonOk)
                    {
                        return;
                    }

                    await GetRegistryTreeAsync();

                    break;
                }
                case "ProjectScriptRegistry":
                {
                    // A failed script update stops the save before the reload.
                    if (!await UpdateRegistryScriptsAsync(false)) return;
                    showRestartWarning = false;
                    break;
                }
                case "EmailTemplates":
                {
                    if (!await UpdateRegistryEmailTemplatesAsync(false)) return;
                    showRestartWarning = false;
                    break;
                }
                case "UiButtons":
                {
                    // Unlike the other registry pages, buttons leave `showRestartWarning` set, so
                    // the restart prompt follows.
                    if (!await UpdateRegistryButtonsAsync(false)) return;
                    break;
                }
                case "ProjectScheduledTasks":
                {
                    if (!await UpdateRegistrySchedulesAsync()) return;
                    showRestartWarning = false;
                    break;
                }
                case "ProjectMicroUpdateService":
                {
                    // Micro-update settings are saved by a synchronous call and are not awaited.
                    SaveMicroUpdateSettings();
                    showRestartWarning = false;
                    break;
                }
                default:
                    // Any page value without a case throws, so a new admin page needs its own case
                    // here.
                    throw new Exception("Save not implemented for this page: " + InFocusTab.Page);
            }
            // Replaces `ProjectConfig` with a fresh server copy, so later reads see the saved
            // state.
            await ReloadProjectConfig();

            if (showRestartWarning)
            {
                // If the user declines the restart, `InFocusTabChanged` refreshes the focused tab
                // from the reloaded config.
                if (ConfirmWindow.ShowWarning("Restart Client", "It is recommended that you restart RalreLia client after updating Admin settings. Restart now?", "Restart"))
                {
                    RestartClient.Restart();
                }
                else
                {
                    // ReSharper disable once RedundantArgumentDefaultValue
                    InFocusTabChanged();
                }
            }
        }

        /// <summary>
        /// Reassigns the whole object rather than patching it.
        /// </summary>
        private async Task ReloadProjectConfig()
        {
            ProjectConfig = await _api.Project.GetProjectConfigAsync();
        }

        public RelayCommand CancelChangesCommand { get; private set; }

        /// <summary>
        /// `async void` command handler that discards unsaved edits by reloading the focused page's
        /// data. `IsBusy` is set here and cleared at the end, but the fire-and-forget loads manage
        /// the indicator themselves through `TaskUtilities`.
        /// </summary>
        private async void CancelChanges()
        {
            if (InFocusTab is null) return;

            IsBusy.IsBusy = true;

            // Pages that reload their own selected list item clear this so `InFocusTabChanged`
            // doesn't also refresh the tab.
            var applyInFocusTabChanged = true;

            switch (InFocusTab.Page)
            {
                case "Surveys":
                    applyInFocusTabChanged = false;
                    // Reloads the survey list while keeping the current selection, and is not
                    // awaited.
                    TaskUtilities.FireAndForgetAsync(GetListSurveyConfigTask((ModuleType)InFocusTab.ModuleId, SelectedSurveyListItem), this.IsBusy, "Getting Surveys");
                    break;
                case "Portal":
                    TaskUtilities.FireAndForgetAsync(GetPortalConfigTask(), this.IsBusy, "Getting Portal Settings");
                    break;
                case "TestTypes":
                    applyInFocusTabChanged = false;
                    TaskUtilities.FireAndForgetAsync(GetListTestTypeConfigTask((ModuleType)InFocusTab.ModuleId, SelectedTestTypeListItem), this.IsBusy, "Getting Test Types");
                    break;
                case "DeployUnitModuleSubConfig":
                    TaskUtilities.FireAndForgetAsync(GetSelfScheduleConfigTask(), this.IsBusy, "Getting Self-Schedule Config");
                    break;
                case "ProjectMicroUpdateService":
                    GetMicroUpdateSettings();
                    break;
                case "RegistryTree":
                {
                    applyInFocusTabChanged = false;
                    // The registry tree is awaited, so it is reloaded before `IsBusy` is cleared.
                    await GetRegistryTreeAsync();
                    break;
                }
                case "CustomForms":
                    // Custom forms reload through a message, mirroring how they are saved.
                    WeakReferenceMessenger.Default.Send(new CustomFormAdminCmds.Reload((ModuleType)InFocusTab.ModuleId, InFocusTab.AltId));
                    break;
                default:
                    // Any other page discards edits by replacing the whole project config.
                    ProjectConfig = await _api.Project.GetProjectConfigAsync();
                    break;
            }

            if (applyInFocusTabChanged)
            {
                // ReSharper disable once RedundantArgumentDefaultValue
                InFocusTabChanged();
            }

            IsBusy.IsBusy = false;
        }

        public RelayCommand<string> RunHousekeepingJobCommand { get; private set; }

        /// <summary>
        /// Runs only after confirmation. Declining clears `IsBusy` and starts nothing.
        /// </summary>
        private void RunHousekeepingJob(string jobName)
        {
            if (!ConfirmWindow.ShowConfirm("Run Housekeeping Job", "Run Housekeeping Job?", "Run"))
            {
                this.IsBusy.IsBusy = false;
                return;
            }
            TaskUtilities.FireAndForgetAsync(RunHousekeepingJobTask(jobName), this.IsBusy, "Running Housekeeping Job");
        }

        private async Task RunHousekeepingJobTask(string jobName)
        {
            // The API returns a message text, and it is shown to the user as is.
            var msg = await _api.Project.Admin.RunHouseKeepingJobAsync(jobName);
            this.AlertUI(msg);
        }


        /// <summary>
        /// The Compiled list of modules and their plural names
        /// </summary>
        public Dictionary<int, string> RegistryScriptModules { get; set; }

        /// <summary>
        /// Fills method for <see cref="RegistryScriptModules"/> dict
        /// </summary>
        private void FillRegistryModulesDictionary()
        {
            // Builds a new module-id-to-plural-name map on each call. The first entry is a fixed
            // label, and the others read `ProjectConfig.Core`, so the config must be loaded before
            // this runs.
            RegistryScriptModules = new()
            {
                {(int)ModuleType.RalreLia, "RalreLia"},
                {(int)ModuleType.Applications, ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.PluralName },
                {(int)ModuleType.UserMigrations, ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.PluralName },
                {(int)ModuleType.Devices, ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.PluralName },
                {(int)ModuleType.Mailboxes, ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.PluralName },
                {(int)ModuleType.BespokeModule, ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.PluralName },
                {(int)ModuleType.DeploymentUnits, ProjectConfig.Core[(int)ModuleType.DeploymentUnits].ModuleSettings.PluralName },
                {(int)ModuleType.Defects, ProjectConfig.Core[(int)ModuleType.Defects].ModuleSettings.PluralName },
                {(int)ModuleType.Tasks, ProjectConfig.Core[(int)ModuleType.Tasks].ModuleSettings.PluralName },
            };
        }

        public RelayCommand PreviewCustomFormPopupCommand { get; private set; } 

        private void PreviewCustomFormPopup()
        {
            // The preview is shown by the message's receiver, using the focused tab's module and
            // `AltId`.
            WeakReferenceMessenger.Default.Send(new CustomFormAdminCmds.Preview((ModuleType)InFocusTab.ModuleId, InFocusTab.AltId));
        }

        public RelayCommand PreviewItemDetailsPopupCommand { get; private set; } 

        private void PreviewItemDetailsPopup()
        {
            WeakReferenceMessenger.Default.Send(new PreviewDetailsMessage((ModuleType)InFocusTab.ModuleId));
        }

        public RelayCommand ImportSettingsFromFileCommand { get; private set; }

        /// <summary>
        /// `async void` handler that picks a workbook, confirms, sends it for import and restarts
        /// the client on success.
        /// </summary>
        private async void ImportSettingsFromFile()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // ReSharper disable once StringLiteralTypo
            dlg.Filter = "Excel Worksheets (*.xls;*.xlsx)|*.xls;*.xlsx";
            // ReSharper disable once StringLiteralTypo
            dlg.FilterIndex = 5;

            // Show open file dialog box
            bool? result = dlg.ShowDialog();
            // A cancelled dialog gives false and a null result counts as false, so both return.
            if (!result.GetValueOrDefault())
                return;

            var filepath = dlg.FileName;

            if (string.IsNullOrWhiteSpace(filepath))
                return;

            // Uses the delete-style confirmation because the import replaces existing project
            // settings.
            if (!ConfirmWindow.ShowDelete("Import Project Settings", "Confirm Import Project Settings", "Confirm"))
                return;

            IsBusy.IsBusy = true;

            try
            {
                await _api.Project.Admin.ImportSettingsAsync(filepath);
                // The restart warning is shown before the restart, and the restart is only reached
                // if the import didn't throw.
                ConfirmWindow.ShowRestartWarning();
                RestartClient.Restart();
            }
            catch (IOException)
            {
                ConfirmWindow.ShowErrorMessage("File in use", "The import file is in use, please close the file and try again.");
            }
            catch (Exception ex)
            {
                // `ToString` includes inner exceptions, so an `IOException` wrapped in another
                // exception is still reported as a file-in-use error.
                var msg = ex.ToString();
                if (msg.Contains("System.IO.IOException"))
                {
                    ConfirmWindow.ShowErrorMessage("File in use", "The import file is in use, please close the file and try again.");
                }
                else
                {
                    ConfirmWindow.ShowErrorMessage("Import Project Settings Error", msg);
                }
            }
            finally
            {
                // Runs on every path, clearing the busy indicator even when an error dialog was
                // shown.
                IsBusy.IsBusy = false;
            }
        }

        public RelayCommand ExportSettingsFromFileCommand { get; private set; }

        private void ExportSettingsFromFile()
        {
            TaskUtilities.FireAndForgetAsync(ExportSettingsFromFileTask(), this.IsBusy, "Exporting Project Config");
        }

        private async Task ExportSettingsFromFileTask()
        {
            // The export is fetched before the save dialog opens, so it is downloaded even if the
            // user then cancels.
            byte[] data = await _api.Project.Admin.ExportSettingsAsync();

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "Project Config Export.xlsx";

            bool? result = dlg.ShowDialog();

            if (!result.GetValueOrDefault())
                return;

            dlg.FileName = dlg.FileName;

            try
            {
                // Both streams are disposed at the end of the `try` block. The bytes go to
                // `BaseStream`, so `StreamWriter` adds no text encoding.
                await using Stream fs = dlg.OpenFile();
                await using StreamWriter sr = new StreamWriter(fs);
                await sr.BaseStream.WriteAsync(data, 0, data.Length);
            }
            catch (NotSupportedException ex)
            {
                // Only `NotSupportedException` is caught here and shown as an alert centred on the
                // main window. Other errors propagate to `TaskUtilities`.
                RadWindow.Alert(new DialogParameters()
                {
                    Content = ex.Message,
                    Owner = Application.Current.MainWindow,
                    DialogStartupLocation = WindowStartupLocation.CenterOwner
                });
            }
        }

        public RelayCommand GetCoreLogFilesZipCommand { get; set; }

        private void GetCoreLogFilesZip()
        {
            // Supplies the default file name offered in the save dialog.
            TaskUtilities.FireAndForgetAsync(GetCoreLogFilesZipTask("MS_Core_Logs.zip"), this.IsBusy, "Getting Logs");
        }

        public async Task GetCoreLogFilesZipTask(string filename)
        {
            // Like the export, the logs are fetched before the dialog and written as raw bytes to
            // the chosen file.
            var data = await _api.Project.Admin.GetCoreLogFilesAsync();

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = filename;

            bool? result = dlg.ShowDialog();

            if (!result.GetValueOrDefault())
                return;

            dlg.FileName = dlg.FileName;
            Stream fs = dlg.OpenFile();
            await using StreamWriter sr = new StreamWriter(fs);
            await sr.BaseStream.WriteAsync(data, 0, data.Length);

            // Only reached after the write completes, not when the dialog is cancelled.
            this.AlertUI("Logs Downloaded");
        }


        public List<ProjectResourceCategory> ProjectResourceCategories
        {
            get {return this._projectResourceCategories;}
            // `SetProperty` raises change notification so bound views pick up a new list.
            set { SetProperty(ref _projectResourceCategories, value); }
        }

        /// <summary>
        /// Creates the resource commands. The commands that change resources only run for users in
        /// the "Manage-Project-Resources" role, while fetching and downloading are not gated. The
        /// categories start as an empty list.
        /// </summary>
        private void WireCommandsAttachResources()
        {
            ProjectResourceCategories = new List<ProjectResourceCategory>();

            GetProjectResourcesCommand = new RelayCommand(GetProjectResources);
            UploadProjectResourceCommand = new RelayCommand<string>(UploadProjectResource, x => _api.User.IsInRole("Manage-Project-Resources"));
            ReplaceProjectResourceCommand = new RelayCommand<KeyValuePair<int, string>>(ReplaceProjectResource, x => _api.User.IsInRole("Manage-Project-Resources"));
            DownloadProjectResourceCommand = new RelayCommand<AttachmentListItem>(DownloadProjectResource);
            SetCommentProjectResourceCommand = new RelayCommand<AttachmentListItem>(SetCommentProjectResource, x => _api.User.IsInRole("Manage-Project-Resources"));
            SetProjectResourceInternalNameCommand = new RelayCommand<AttachmentListItem>(SetProjectResourceInternalName, x => _api.User.IsInRole("Manage-Project-Resources"));
            RemoveProjectResourceCommand = new RelayCommand<AttachmentListItem>(RemoveProjectResource, x => _api.User.IsInRole("Manage-Project-Resources"));
        }

        public RelayCommand GetProjectResourcesCommand { get; private set; } 

        private void GetProjectResources()
        {
            TaskUtilities.FireAndForgetAsync(GetProjectResourcesTask(), this.IsBusy, "Getting Project Resources");
        }

        private async Task GetProjectResourcesTask()
        {
            // Fetches the current project's attachments and rebuilds the categories from them.
            // Every resource change below awaits this afterwards to refresh the view.
            this.ProjectResources = await _api.Project.ResourceFiles.GetAttachmentsAsync(_api.ProjectId);
            this.BuildResourceCategories(ProjectResources);
        }

        public RelayCommand<string> UploadProjectResourceCommand { get; private set; }

        private void UploadProjectResource(string filepath)
        {
            TaskUtilities.FireAndForgetAsync(UploadProjectResourceTask(filepath), this.IsBusy, "Uploading Resource");
        }

        private async Task UploadProjectResourceTask(string filepath)
        {
            // Uploads the file at the given path to the current project, then refreshes the list.
            await _api.Project.ResourceFiles.AddAsync(filepath, _api.ProjectId, 0);
            await GetProjectResourcesTask();
        }

        public RelayCommand<KeyValuePair<int, string>> ReplaceProjectResourceCommand { get; private set; }
        

        private void ReplaceProjectResource(KeyValuePair<int, string> replacement)
        {
            TaskUtilities.FireAndForgetAsync(ReplaceProjectResourceTask(replacement), this.IsBusy, "Replacing Resource");
        }

        private async Task ReplaceProjectResourceTask(KeyValuePair<int, string> replacement)
        {
            // Passes the pair's key and value straight through, then refreshes the list.
            await _api.Project.ResourceFiles.ReplaceAsync(replacement.Key, replacement.Value);
            await GetProjectResourcesTask();
        }

        public RelayCommand<AttachmentListItem> SetCommentProjectResourceCommand { get; private set; } 

        private void SetCommentProjectResource(AttachmentListItem attachment)
        {
            // The input box is prefilled with the current comment. Cancelling returns without
            // calling the API.
            if (!GetInputWindow.TryGetInput("Set Comment", "Set Comment", attachment.Comment, false, "", null, out var input)) return;
            TaskUtilities.FireAndForgetAsync(SetCommentProjectResourceTask(attachment.AttachmentId, input), this.IsBusy, "Set Comment");
        }

        private async Task SetCommentProjectResourceTask(int id, string comment)
        {
            // The single id is wrapped in a list because the update call takes a list of ids.
            await _api.Project.ResourceFiles.UpdateAttachmentCommentAsync(new UpdateSingleProperty(new List<int> { id }, "", comment));
            await GetProjectResourcesTask();
        }

        public RelayCommand<AttachmentListItem> SetProjectResourceInternalNameCommand { get; private set; }

        private void SetProjectResourceInternalName(AttachmentListItem attachment)
        {
            // Same flow as the comment command, prefilled with the current internal name.
            if (!GetInputWindow.TryGetInput("Set Internal Name", "Set Internal Name", attachment.InternalName, false, "", null, out var input)) return;
            TaskUtilities.FireAndForgetAsync(SetProjectResourceInternalNameTask(attachment.AttachmentId, input), this.IsBusy, "Set Internal Name");
        }
    }
}
