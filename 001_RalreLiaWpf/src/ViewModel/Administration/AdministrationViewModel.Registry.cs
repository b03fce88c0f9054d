/*
 * Loads the registry part of the administration screen from the project API into observable
 * collections: scripts, email templates, UI buttons, schedules, ESM plans, run-as accounts and
 * role groups. GetRegistryTreeAsync rebuilds the registry tree, loading each section only for
 * users in the matching role, and then restores the earlier selection by category.
 * GetRegistryAsync is a lighter reload that fills the lists for the module of the tab in focus and
 * leaves the tree alone. Command handlers refuse items with a zero id or pending updates, then
 * start their work through TaskUtilities.FireAndForgetAsync with IsBusy.
 * UpdateRegistryButtonsAsync validates the buttons, confirms deletes, sends only the changed
 * buttons and then reloads unless told to defer.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Registry;
using RalreLia.Wpf.Assets.Controls;
using static RalreLia.Wpf.Assets.Controls.RegistryTreeView;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using Newtonsoft.Json;

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel
    : ObservableObject, IAlertUI
{
    #region Registry / Export

    private async Task GetRegistryTreeAsync()
    {
        // Read before RegistryTree.Reset runs, so the old selection can still be matched by
        // category at the end of the method.
        var selectedItem = RegistryTree.SelectedViewItem;

        await GetRegistrySchedulesTask();
        await GetProjectResourcesTask();

        RegistryBuiltInActions = [];
        // With no tab in focus moduleId is 0, and the tree sections below then list items from
        // every module instead of one.
        var moduleId = InFocusTab?.ModuleId ?? 0;
        // Run-as accounts and role groups load for every user; only the script, email and button
        // sections below are gated by role.
        List<AdmUserAccount> accounts = await _api.Project.Accounts.GetAccountsAsync(null, "Project-RunScriptsAs");
        RegistryScriptRunAsAccounts = new ObservableCollection<AdmUserAccount>(accounts);

        List<AdmRoleGroup> regRoles = await _api.Project.Accounts.GetRoleGroupsAsync();
        RegistryButtonAccessRoles = new ObservableCollection<AdmRoleGroup>(regRoles);

        // The tree and the module lists start empty here, so a user without Manage-Project-Scripts
        // ends up with no scripts or ESM plans.
        RegistryTree.Reset(ProjectConfig, moduleId);
        RegistryModuleScripts = new ObservableCollection<MsScript>();
        RegistryModuleEsmPlans = new ObservableCollection<MsEsmPlan>();
        RegistryScripts = new ObservableCollection<MsScript>();

        if (_api.User.IsInRole("Manage-Project-Scripts"))
        {
            var regScripts = await _api.Project.Registry.GetRegistryScriptsAsync();
            RegistryScripts = new ObservableCollection<MsScript>(regScripts);
            foreach (var script in RegistryScripts)
            {
                // Freshly loaded scripts are marked as unchanged. RunScript, GetScriptRunHistory
                // and GetScriptLogFilesZip refuse any script that has HasUpdates set.
                script.HasUpdates = false;
            }

            // Like the tree filter below, this uses moduleId, so a missing tab in focus lists
            // module 0 scripts. Scripts whose category contains
            // "[Global]" (any case) are listed for every module.
            foreach (var regScript in regScripts.Where(x => x.ModuleId == moduleId || x.Category.Contains("[Global]", StringComparison.OrdinalIgnoreCase)))
            {
                RegistryModuleScripts.Add(regScript);
            }

            // Module 0 adds every script's module and category to the tree. Otherwise only scripts
            // of the focused module are added. For example, on a module 3 tab a module 0 script in
            // category "[Global] Tools" appears in RegistryModuleScripts but not in the tree.
            if (moduleId == 0)
            {
                foreach (var scNull in regScripts)
                {
                    RegistryTree.PowerShellScripts.AddItem((ModuleType)scNull.ModuleId, scNull.Category);
                }
            }
            else
            {
                foreach (var script in regScripts.Where(x => x.ModuleId == moduleId))
                {
                    RegistryTree.PowerShellScripts.AddItem((ModuleType)script.ModuleId, script.Category);
                }
            }

            // ESM plans are not filtered by module; every plan returned is listed.
            var esmPlans = await _api.Project.Registry.GetRegistryEsmPlansAsync();
            foreach (var plan in esmPlans)
            {
                RegistryModuleEsmPlans.Add(plan);
            }
        }

        RegistryEmailTemplates = [];
        if (_api.User.IsInRole("Manage-Module-EmailTemplates"))
        {
            // This passes -1 where GetRegistryEmailsTask passes the focused module id. The full
            // list is kept in RegistryEmailTemplates, and only the tree entries are filtered by
            // module.
            var regEmails = await _api.Project.Registry.GetEmailTemplatesAsync(-1);
            foreach (var email in regEmails)
            {
                email.ResetHasUpdates();
            }

            RegistryEmailTemplates = new ObservableCollection<MsEmailTemplate>(regEmails);

            if (moduleId == 0)
            {
                foreach (var emailNull in regEmails)
                {
                    RegistryTree.EmailTemplates.AddItem((ModuleType)emailNull.ModuleId, emailNull.Category);
                }
            }
            else
            {
                foreach (var email in regEmails.Where(x => x.ModuleId == moduleId))
                {
                    RegistryTree.EmailTemplates.AddItem((ModuleType)email.ModuleId, email.Category);
                }
            }
        }

        RegistryButtons = [];
        if (_api.User.IsInRole("Manage-Module-UIButtons"))
        {
            // As with emails, -1 is passed, the full result is kept in RegistryButtons, and only
            // the tree entries follow the moduleId filter.
            var regButtons = await _api.Project.Registry.GetUIButtonsAsync(-1);
            foreach (var button in regButtons)
            {
                button.ResetHasUpdates();
            }

            RegistryButtons = new ObservableCollection<MsButton>(regButtons);

            if (moduleId == 0)
            {
                foreach (var btnNull in regButtons)
                {
                    RegistryTree.UIButtons.AddItem((ModuleType)btnNull.ModuleId, btnNull.Category);
                }
            }
            else
            {
                foreach (var button in regButtons.Where(x => x.ModuleId == moduleId))
                {
                    RegistryTree.UIButtons.AddItem((ModuleType)button.ModuleId, button.Category);
                }
            }
        }

        // Runs only after all three tree sections have been filled.
        RegistryTree.RemoveZeroCategories();
        if (InFocusTab != null)
        {
            ReApplyDropdownModuleFilters(InFocusTab.ModuleId);
        }

        if (selectedItem != null)
        {
            // A previous selection with a blank category clears the selection and returns early.
            // In that case TriggerSelectedItemChanged is not called.
            if (string.IsNullOrWhiteSpace((selectedItem as RegistryTreeItem).Category))
            {
                RegistryTree.SelectedViewItem = null;
                return;
            }

            // Searches scripts, then email templates, then buttons, and takes the first category
            // that matches exactly (case-sensitive). If two sections share a category name, the
            // script entry wins.
            var newSelected = RegistryTree.PowerShellScripts.ModuleItems.SelectMany(m => m.Categories).Concat(
                RegistryTree.EmailTemplates.ModuleItems.SelectMany(m => m.Categories)).Concat(RegistryTree.UIButtons.ModuleItems.SelectMany(m => m.Categories)).FirstOrDefault(i => i.Category.Equals((selectedItem as RegistryTreeItem).Category));
            if (newSelected == null)
            {
                newSelected = RegistryTree.EmailTemplates.ModuleItems.SelectMany(m => m.Categories).FirstOrDefault(i => i.Category.Equals((selectedItem as RegistryTreeItem).Category));
            }

            // Can be null when the category no longer exists after the reload, which leaves
            // nothing selected.
            RegistryTree.SelectedViewItem = newSelected;
        }
        else
        {
            // With no earlier selection, the tree is still told to run its selection-changed
            // handling, so views bound to the selection refresh.
            RegistryTree.TriggerSelectedItemChanged();
        }
    }

    /// <summary>
    /// Runs the loads one after another. It needs InFocusTab to be non-null, because the script,
    /// email and button tasks read InFocusTab.ModuleId. It does not rebuild RegistryTree.
    /// </summary>
    private async Task GetRegistryAsync()
    {
        RegistryBuiltInActions = [];

        await GetRegistryScriptsTask();
        await GetRegistryEmailsTask();
        await GetRegistryButtonsTask();
        await GetRegistrySchedulesTask();
        await GetProjectResourcesTask();
    }

    private async Task GetRegistrySchedulesTask()
    {
        List<MsSchedule> schedules = await _api.Project.Registry.GetRegistrySchedulesAsync();
        RegistrySchedules = new ObservableCollection<MsSchedule>(schedules);
        foreach (var schedule in RegistrySchedules)
        {
            // Cleared after loading so that RunScheduledTask sees the schedules as saved.
            schedule.HasUpdates = false;
        }
    }

    public RelayCommand<MsSchedule> RunScheduledTaskCommand { get; set; }

    private void RunScheduledTask(MsSchedule schedule)
    {
        // A ScheduleId of 0 or pending edits means the server copy differs from what is shown, so
        // running is refused.
        if (schedule.ScheduleId == 0 || schedule.HasUpdates)
        {
            ConfirmWindow.ShowErrorMessage("Run Scheduled Task Now ?", "Warning - Schedule has unsaved changes.", "OK");
            return;
        }

        // Uses the delete-style confirmation because the run ignores the schedule's time and day
        // limits.
        if (!ConfirmWindow.ShowDelete("Run Scheduled Task Now?", $"Run '{schedule.Name}' Now. Warning this will run all tasks against this schedule right away (regardless of scheduled time or day restrictions).", "Yes - Run Now"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(RunScheduledTaskTask(schedule), IsBusy, "Running '" + schedule.Name + "'");
    }

    private async Task RunScheduledTaskTask(MsSchedule schedule)
    {
        var results = await _api.Project.Registry.RunScheduledTaskAsync(schedule.ScheduleId);
        // All results go to AlertUI in a single call, unlike RunScriptTask, which alerts per
        // message.
        this.AlertUI(results);
    }

    private async Task GetRegistryEmailsTask()
    {
        List<MsEmailTemplate> regEmails = await _api.Project.Registry.GetEmailTemplatesAsync(InFocusTab.ModuleId);
        RegistryEmailTemplates = new ObservableCollection<MsEmailTemplate>(regEmails);
        foreach (var email in RegistryEmailTemplates)
        {
            email.ResetHasUpdates();
        }
    }

    private async Task GetRegistryScriptsTask()
    {
        List<AdmUserAccount> accounts = await _api.Project.Accounts.GetAccountsAsync(null, "Project-RunScriptsAs");
        RegistryScriptRunAsAccounts = new ObservableCollection<AdmUserAccount>(accounts);

        List<MsScript> regScripts = await _api.Project.Registry.GetRegistryScriptsAsync();
        RegistryScripts = new ObservableCollection<MsScript>(regScripts);
        foreach (var script in RegistryScripts)
        {
            script.HasUpdates = false;
        }

        RegistryModuleScripts = new ObservableCollection<MsScript>();
        // Uses the same filter as GetRegistryTreeAsync: scripts of the focused module plus any
        // whose category contains "[Global]" in any case.
        foreach (var script in RegistryScripts.Where(x => x.ModuleId == InFocusTab.ModuleId || x.Category.Contains("[Global]", StringComparison.OrdinalIgnoreCase)))
        {
            RegistryModuleScripts.Add(script);
        }
    }

    public RelayCommand<MsScript> RunScriptCommand { get; set; }

    private void RunScript(MsScript script)
    {
        if (script.ScriptId == 0 || script.HasUpdates)
        {
            ConfirmWindow.ShowErrorMessage("Run Script Directly", "Warning - Script has unsaved changes.", "OK");
            return;
        }

        if (!ConfirmWindow.ShowConfirm("Run Script Directly?", $"Run '{script.Name}'"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(RunScriptTask(script), IsBusy, "Running '" + script.Name + "'");
    }

    private async Task RunScriptTask(MsScript script)
    {
        List<MsMessage> results;
        // Module 0 scripts run through the project-level actions API; other scripts go through the
        // service for their module. Both calls send empty inputs, an empty id list, and wait for
        // the results.
        if (script.ModuleId == 0)
        {
            results = await _api.Actions.ExecuteScriptAsync(script.ScriptId, userInput: "", callerInput: "", wait: true, ids: new List<int>());
        }
        else
        {
            results = await _api.ServiceLocator.Base(script.ModuleId).Actions.ExecuteScriptAsync(script.ScriptId, userInput: "", callerInput: "", wait: true, ids: new List<int>());
        }

        foreach (var message in results)
        {
            this.AlertUI(message);

            // A message whose ExtData holds DownloadSessionKey carries a server-side file. It is
            // fetched and offered for saving, with Item1 as the file name and Item2 as the bytes.
            if (message.ExtData is { Count: > 0 } && message.ExtData.TryGetValue("DownloadSessionKey", out var value))
            {
                var kFile = await _api.Common.DownloadSessionFileAsync(value);
                var sfd = new SaveFileDialog
                {
                    FileName = kFile.Item1
                };
                if (sfd.ShowDialog() != true)
                {
                    // Cancelling the save dialog returns at once, so any later messages are
                    // neither alerted nor downloaded.
                    return;
                }

                try
                {
                    // The StreamWriter is used only for its BaseStream; disposing it also closes
                    // the file. A failed write is swallowed and the loop moves on to the next
                    // message.
                    var fileStreamKfile = sfd.OpenFile();
                    using StreamWriter writer = new StreamWriter(fileStreamKfile);
                    await writer.BaseStream.WriteAsync(kFile.Item2, 0, kFile.Item2.Length);
                    continue;
                }
                catch
                {
                }
            }
        }
    }

    public RelayCommand<MsScript> GetScriptRunHistoryCommand { get; set; }

    private void GetScriptRunHistory(MsScript script)
    {
        if (script.ScriptId == 0 || script.HasUpdates)
        {
            ConfirmWindow.ShowErrorMessage("Get Script History", "Warning - Script has unsaved changes.", "OK");
            return;
        }

        TaskUtilities.FireAndForgetAsync(GetScriptRunHistoryTask(script.ScriptId), IsBusy, "Getting Data");
    }

    private async Task GetScriptRunHistoryTask(int scriptId)
    {
        ScriptRunHistory = await _api.Project.Registry.GetScriptRunHistoryAsync(scriptId);
        // Created on first use and reused afterwards, so later calls reload and re-show the same
        // window.
        _scriptRunHistoryWindow ??= new GridViewWindow();
        _scriptRunHistoryWindow.LoadData("Script Run History", ScriptRunHistory);
        _scriptRunHistoryWindow.Show();
    }

    public RelayCommand<MsEmailTemplate> PreviewEmailTemplateCommand { get; set; }

    private void PreviewEmailTemplate(MsEmailTemplate email)
    {
        // Cast before the checks; the module type picks both the route name and the service used
        // for the preview.
        ModuleType moduleType = (ModuleType)email.ModuleId;
        if (email.EmailId == 0 || email.HasUpdates)
        {
            ConfirmWindow.ShowErrorMessage("Email Preview", "Save email before previewing.", "OK");
            return;
        }

        // Module 0 emails have no module service to parse against, so they are stopped here.
        if (email.ModuleId == 0)
        {
            ConfirmWindow.ShowErrorMessage("Email Preview", "Project Emails can not be previewed at this time, please select a module email such as Applications", "OK");
            return;
        }

        int instanceId = 0;
        int testSignOffId = 0;
        var pluralModuleItems = moduleType.GetModuleRouteName();
        var moduleItems = moduleType.GetModuleRouteName();

        // Built from the route name and the email id. For example, with EmailId 12 it becomes
        // "[<route>-Url-Email-12]". Cancelling either input prompt below ends the preview.
        var urlKeyword = $"[{moduleItems}-Url-Email-{email.EmailId}]";
        if (!GetInputWindow.TryGetInputInt("Id of " + pluralModuleItems + " Preview Item", pluralModuleItems + " Id of Preview Item", 1000, int.MaxValue, 1000, out instanceId))
        {
            return;
        }

        // Test sign-off emails also ask for a sign-off id, and their keyword uses the TestSignOffs
        // route name. The request still goes to the email's own module service.
        if (email.IsTestSignOffEmail)
        {
            if (!GetInputWindow.TryGetInputInt("Test Sign-Off Id of " + pluralModuleItems + " Preview Item", "Test Sign-Off Id of Preview Item", 1000, int.MaxValue, 1000, out testSignOffId))
            {
                return;
            }

            moduleItems = ModuleType.TestSignOffs.GetModuleRouteName();
            urlKeyword = $"[{moduleItems}-Url-Email-{email.EmailId}]";
        }

        TaskUtilities.FireAndForgetAsync(PreviewEmailTemplateTask(moduleType, urlKeyword, email.EmailId, instanceId, testSignOffId), IsBusy, "Getting Email Preview");
    }

    public async Task PreviewEmailTemplateTask(ModuleType moduleType, string urlKeyword, int emailId, int instanceId, int testSignOffId)
    {
        string result;
        // A testSignOffId of 0 selects plain text parsing; non-test emails always leave it at 0.
        if (testSignOffId == 0)
        {
            result = await _api.ServiceLocator.Base((int)moduleType).Misc.ParseTextBlockAsync(instanceId, urlKeyword, false);
        }
        else
        {
            result = await _api.ServiceLocator.Base((int)moduleType).Misc.ParseTestSignOffBlockAsync(instanceId, testSignOffId, urlKeyword, false);
        }

        // The parse result is either an error text beginning "Error:" or a URL, which is opened.
        if (result.StartsWith("Error:"))
        {
            ConfirmWindow.ShowErrorMessage(result, result, "OK");
            return;
        }

        OpenUrlHelper.OpenUrl(result);
    }

    public RelayCommand<MsScript> GetScriptLogFilesZipCommand { get; set; }

    private void GetScriptLogFilesZip(MsScript script)
    {
        if (script.ScriptId == 0 || script.HasUpdates)
        {
            ConfirmWindow.ShowErrorMessage("Get Script History", "Warning - Script has unsaved changes.", "OK");
            return;
        }

        // Characters that are invalid in file names are removed by splitting on them and joining
        // the parts. For example, "Nightly:Sync" becomes "NightlySync_logs.zip".
        TaskUtilities.FireAndForgetAsync(GetScriptLogFilesZipTask(script.ScriptId, string.Concat(script.Name.Split(Path.GetInvalidFileNameChars())) + "_logs.zip"), IsBusy, "Getting Data");
    }

    public async Task GetScriptLogFilesZipTask(int scriptId, string filename)
    {
        // The zip is downloaded before the dialog opens, so cancelling throws away a completed
        // download.
        var file = await _api.Project.Registry.GetScriptLogFilesZipAsync(scriptId);
        var sfd = new SaveFileDialog
        {
            FileName = filename
        };
        if (sfd.ShowDialog() != true)
        {
            return;
        }

        var fileStream = sfd.OpenFile();
        using (StreamWriter writer = new StreamWriter(fileStream))
        {
            await writer.BaseStream.WriteAsync(file, 0, file.Length);
        }

        this.AlertUI("Script Logs Downloaded");
    }

    public RelayCommand<MsScript> ExportScriptToJsonCommand { get; set; }

    private void ExportScriptToJson(MsScript script)
    {
        // Unlike the other script commands, export has no saved-state check, so unsaved edits in
        // the object are written out. WriteLine adds a trailing newline.
        var json = JsonConvert.SerializeObject(script, Formatting.Indented);
        var sfd = new SaveFileDialog
        {
            FileName = script.Name + ".MsScript"
        };
        if (sfd.ShowDialog() != true)
        {
            return;
        }
        var fileStream = sfd.OpenFile();
        using (StreamWriter writer = new(fileStream))
        {
            writer.WriteLine(json);
        }

        this.AlertUI("Script Exported");
    }

    #endregion

    #region Registry Buttons

    private async Task GetRegistryButtonsTask()
    {
        List<AdmRoleGroup> regRoles = await _api.Project.Accounts.GetRoleGroupsAsync();
        RegistryButtonAccessRoles = new ObservableCollection<AdmRoleGroup>(regRoles);

        List<MsButton> regButtons = await _api.Project.Registry.GetUIButtonsAsync(InFocusTab.ModuleId);
        RegistryButtons = new ObservableCollection<MsButton>(regButtons);
        foreach (var button in RegistryButtons)
        {
            button.ResetHasUpdates();
        }
    }

    /// <summary>
    /// Returns false when validation fails or the user declines the delete confirmation, and true
    /// otherwise. A null RegistryButtons counts as success and nothing is sent.
    /// </summary>
    private async Task<bool> UpdateRegistryButtonsAsync(bool deferRefresh)
    {
        if (RegistryButtons == null)
        {
            return true;
        }

        if (RegistryButtons.Any(x => x.HasErrors()))
        {
            var vMessage = "Button Validation Error(s) present, Please correct before saving" + Environment.NewLine;
            // Appends each button's ValidationErrors on its own line, including blank lines for
            // buttons that have no errors.
            vMessage = RegistryButtons.Aggregate(vMessage, (current, script) => current + (script.ValidationErrors() + Environment.NewLine));

            ConfirmWindow.ShowErrorMessage("Button Validation Errors", vMessage, "OK");
            return false;
        }

        bool hasDelete = false;
        // Only finds out whether any delete is pending, so a single confirmation covers all
        // deletes.
        foreach (var button in RegistryButtons)
        {
            if (button.HasDeleteCmd())
            {
                hasDelete = true;
            }
        }

        if (hasDelete)
        {
            if (!ConfirmWindow.ShowDelete("Confirm Save", "Delete action(s) present, Confirm changes", "Confirm"))
            {
                return false;
            }
        }

        // Only buttons marked for update or delete are sent, and an empty list skips the API call.
        var updatedButtons = RegistryButtons.Where(x => x.HasUpdateCmd() || x.HasDeleteCmd()).ToList();
        if (updatedButtons.Any())
        {
            await _api.Project.Registry.UpdateUIButtonsAsync(updatedButtons);
        }

        // When deferRefresh is true the caller is left to reload. The reload here is
        // GetRegistryAsync, not a tree rebuild.
        if (!deferRefresh)
        {
            await GetRegistryAsync();
        }

        return true;
    }

    #endregion
}
