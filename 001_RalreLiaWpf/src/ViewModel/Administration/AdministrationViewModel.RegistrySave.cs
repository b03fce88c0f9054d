/*
 * Holds the bindable registry collections for the administration screen and the routines that save
 * them. The email template, script and schedule save methods share one pattern: validate the
 * collection, show the combined errors and stop, ask for confirmation when deletions are marked,
 * send the data to the registry API, then reload. PreSaveRegistryValidationCheck collects errors
 * from the same three collections as text and shows no dialog. UpdateBlueprintFolderFlags sets or
 * clears one flag on a list of blueprint folders, sends each changed folder to the API and then
 * reloads the blueprint tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.History;
using RalreLia.Shared.Project.Registry;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel : ObservableObject, IAlertUI {
    /// <summary>
    /// A tree node made of a label and nested child categories. The constructor creates an empty
    /// SubCategories list, so callers can add children without checking for null.
    /// </summary>
    public class ProjectResourceCategory {
        public string Label { get; set; }
        public List<ProjectResourceCategory> SubCategories { get; set; }

        public ProjectResourceCategory() {
            SubCategories = new List<ProjectResourceCategory>();
        }
    }

    /// <summary>
    /// SetProperty raises PropertyChanged only when a different collection is assigned. Adding or
    /// removing items relies on ObservableCollection's own change events.
    /// </summary>
    public ObservableCollection<MsScript> RegistryScripts {
        get => _registryScripts;
        set => SetProperty(ref _registryScripts, value);
    }

    /// <summary>
    /// Kept separate from RegistryScripts. The save path reads RegistryScripts, so items hidden by
    /// filtering are still validated and saved.
    /// </summary>
    public ObservableCollection<MsScript> RegistryScriptsFiltered {
        get => _registryScriptsFiltered;
        set => SetProperty(ref _registryScriptsFiltered, value);
    }
    
    public ObservableCollection<MsEmailTemplate> RegistryEmailTemplates {
        get => _registryEmailTemplates;
        set => SetProperty(ref _registryEmailTemplates, value);
    }
    
    public ObservableCollection<MsEmailTemplate> RegistryEmailTemplatesFiltered {
        get => _registryEmailTemplatesFiltered;
        set => SetProperty(ref _registryEmailTemplatesFiltered, value);
    }

    public ObservableCollection<MsButton> RegistryButtons {
        get => _registryButtons;
        set => SetProperty(ref _registryButtons, value);
    }

    public ObservableCollection<MsButton> RegistryButtonsFiltered {
        get => _registryButtonsFiltered;
        set => SetProperty(ref _registryButtonsFiltered, value);
    }

    /// <summary>
    /// Built once from the ScheduleInterval enum on first read and cached with ??=, so every later
    /// read returns the same sequence.
    /// </summary>
    public IEnumerable<EnumMemberViewModel> ScheduleIntervals =>
        (_scheduleIntervals ??= EnumDataSource.FromType<ScheduleInterval>());
    
    public ObservableCollection<AdmRoleGroup> RegistryButtonAccessRoles {
        get => _registryButtonAccessRoles;
        set => SetProperty(ref _registryButtonAccessRoles, value);
    }

    public ObservableCollection<MsSchedule> RegistrySchedules {
        get => _registrySchedules;
        set => SetProperty(ref _registrySchedules, value);
    }

    public bool ShowConditionalTableColumns {
        get => _showConditionalTableColumns;
        set => SetProperty(ref _showConditionalTableColumns, value);
    }
    
    public ObservableCollection<MsEsmPlan> RegistryModuleEsmPlans {
        get => _registryModuleEsmPlans;
        set
        {
            SetProperty(ref _registryModuleEsmPlans, value);
        } 
    }

    public ObservableCollection<MsEmailTemplate> RegistryEmailDropdownItems {
        get => _registryEmailDropdownItems;
        set => SetProperty(ref _registryEmailDropdownItems, value);
    }

    public ObservableCollection<MsEsmPlan> RegistryEsmPlansDropdownItems {
        get => _registryEsmPlansDropdownItems;
        set => SetProperty(ref _registryEsmPlansDropdownItems, value);
    }

    public ObservableCollection<MsScript> RegistryModuleScripts {
        get => _registryModuleScripts;
        set
        {
            SetProperty(ref _registryModuleScripts, value);
        }
    }
    
    public ObservableCollection<MsScript> RegistryScriptsDropdownItems {
        get => _registryScriptsDropdownItems;
        set => SetProperty(ref _registryScriptsDropdownItems, value);
    }

    public List<ScriptsRanHistoryView> ScriptRunHistory {
        get => _scriptRunHistory;
        set => SetProperty(ref _scriptRunHistory, value);
    }
    
    public ObservableCollection<AdmUserAccount> RegistryScriptRunAsAccounts {
        get => _registryScriptRunAsAccounts;
        set => SetProperty(ref _registryScriptRunAsAccounts, value);
    }

    public Dictionary<int, string> RegistryBuiltInActions {
        get => _registryBuiltInActions;
        set => SetProperty(ref _registryBuiltInActions, value);
    }
    
    /// <summary>
    /// Returns false when validation fails or the user declines the delete prompt, and true
    /// otherwise, including when the collection is null. Callers pass deferRefresh as true to batch
    /// several saves and reload once at the end.
    /// </summary>
    private async Task<bool> UpdateRegistryEmailTemplatesAsync(bool deferRefresh) {
        if (RegistryEmailTemplates == null) { return true; }

        // Any template with errors blocks the whole save. The message starts with a heading, and
        // Aggregate then appends each template's ValidationErrors text followed by a newline.
        if (RegistryEmailTemplates.Any(x => x.HasErrors())) {
            var errorMsg =
                "Email Validation Error(s) present, Please correct before saving" + Environment.NewLine;
            errorMsg = RegistryEmailTemplates.Aggregate(errorMsg,
                (current, script) => current + script.ValidationErrors() + Environment.NewLine);
            
            ConfirmWindow.ShowErrorMessage("Email Validation Errors", errorMsg, "OK");
            return false;
        }
        
        var displayWarning = false;

        foreach (var item in RegistryEmailTemplates) {
            // One template with a delete command is enough to require confirmation. Declining
            // stops the method before any request is sent.
            if (item.HasDeleteCmd()) {
                displayWarning = true;
            }
        }
        
        if (displayWarning)
        {
            var confirm = ConfirmWindow.ShowDelete(
                "Confirm Save", "Delete action(s) present, Confirm changes", "Confirm");
            if (!confirm) { return false; }
        }
        
        // Only changed or delete-marked templates are sent. The loop below adds matching child
        // templates from each parent's Items, so one request carries both levels. For example, one
        // updated parent plus two children, one of them marked for deletion, sends two items.
        var templates =  RegistryEmailTemplates
            .Where(x => x.HasUpdates || x.DeleteThis).ToList();
        
        foreach (var item in RegistryEmailTemplates.Where(x=>x.Items.Any())) {
            templates.AddRange(item.Items.Where(x=>x.HasUpdates || x.DeleteThis));
        }
        
        // The API call is skipped when nothing changed. Each message the API returns is shown to
        // the user through AlertUI.
        if (templates.Any()) {
           var response = await _api.Project.Registry.UpdateEmailTemplatesAsync(templates);
           foreach (var message in response)
           {
               this.AlertUI(message);
           }
        }

        // Reloads the registry unless the caller will do it after several saves.
        if (!deferRefresh) { await GetRegistryAsync(); }

        return true;
    }
    
    /// <summary>
    /// Follows the same steps as the email template save, except that the delete prompt is
    /// triggered by DeleteThis and the API response is not shown to the user.
    /// </summary>
    private async Task<bool> UpdateRegistryScriptsAsync(bool deferRefresh) {
        if (RegistryScripts == null) { return true; }

        if (RegistryScripts.Any(x => x.HasErrors())) {
            var errorMsg =
                "PowerShell Validation Error(s) present, Please correct before saving" + Environment.NewLine;
            errorMsg = RegistryScripts.Aggregate(errorMsg,
                (current, script) => current + script.ValidationErrors() + Environment.NewLine);
            
            ConfirmWindow.ShowErrorMessage("PowerShell Validation Errors", errorMsg, "OK");
            return false;
        }
        
        var displayWarning = false;

        foreach (var item in RegistryScripts) {
            if (item.DeleteThis) {
                displayWarning = true;
            }
        }
        
        if (displayWarning)
        {
            var confirm = ConfirmWindow.ShowDelete(
                "Confirm Save", "Delete action(s) present, Confirm changes", "Confirm");
            if (!confirm) { return false; }
        }
        
        var scripts =  RegistryScripts
            .Where(x => x.HasUpdates || x.DeleteThis).ToList();
        
        if (scripts.Any()) {
           await _api.Project.Registry.UpdateRegistryScriptsAsync(scripts);
        }

        if (!deferRefresh) { await GetRegistryAsync(); }

        return true;
    }
    
    /// <summary>
    /// This method takes no deferRefresh flag. It sends the entire RegistrySchedules list, whether
    /// or not an item changed, and reloads only the schedules through GetSchedulesAsync.
    /// </summary>
    private async Task<bool> UpdateRegistrySchedulesAsync() {
        if (RegistrySchedules == null) { return true; }

        if (RegistrySchedules.Any(x => x.HasErrors())) {
            var errorMsg =
                "Validation Error(s) present, Please correct before saving" + Environment.NewLine;
            errorMsg = RegistrySchedules.Aggregate(errorMsg,
                (current, script) => current + script.ValidationErrors() + Environment.NewLine);
            
            ConfirmWindow.ShowErrorMessage("Validation Errors", errorMsg, "OK");
            return false;
        }
        
        var displayWarning = false;

        foreach (var item in RegistrySchedules) {
            if (item.DeleteThis) {
                displayWarning = true;
            }
        }
        
        if (displayWarning)
        {
            var confirm = ConfirmWindow.ShowDelete(
                "Confirm Save", "Delete action(s) present, Confirm changes", "Confirm");
            if (!confirm) { return false; }
        }

        await _api.Project.Registry.UpdateRegistrySchedulesAsync(RegistrySchedules.ToList());
        await GetSchedulesAsync();
        return true;
    }

    /// <summary>
    /// Checks the three collections without showing dialogs and returns true only when no errors
    /// were found. errorList is always assigned, even when empty, and null or empty collections are
    /// skipped.
    /// </summary>
    private bool PreSaveRegistryValidationCheck(out List<string> errorList) {
        errorList = new List<string>();

        // Email Template Error
        if (RegistryEmailTemplates != null && RegistryEmailTemplates.Any()) {
            foreach (var item in RegistryEmailTemplates.Where(x => x.HasErrors())) {
                var error = item.ValidationErrors();
                // Each entry names the kind of item, its label and its id, so the line can be
                // traced back to a record.
                errorList.Add($"Email Template: {item.Subject}. Id:{item.EmailId}. Error: {error}");
            }
        }

        // Script Errors
        if (RegistryScripts != null && RegistryScripts.Any()) {
            foreach (var item in RegistryScripts.Where(x => x.HasErrors())) {
                var error = item.ValidationErrors();
                errorList.Add($"PowerShell Script: {item.Name}. Id:{item.ScriptId}. Error: {error}");
            }
        }

        // Schedules Error
        if (RegistrySchedules != null && RegistrySchedules.Any()) {
            foreach (var item in RegistrySchedules.Where(x => x.HasErrors())) {
                var error = item.ValidationErrors();
                errorList.Add($"Schedules: {item.Name}. Id:{item.ScheduleId}. Error: {error}");
            }
        }

        return !errorList.Any();
    }

    /// <summary>
    /// Applies flag to every folder in fldrs: it is set when isSet is true and cleared through
    /// TryUnsetFolderFlag otherwise. Only folders whose value changed are sent.
    /// </summary>
    public async Task UpdateBlueprintFolderFlags(List<BlueprintTreeItem> fldrs, bool isSet, BlueprintFolderFlags flag)
    {
        var updates = new List<BlueprintTreeItem>();
        for (int i = 0; i < fldrs.Count; i++)
        {
            var fldr = fldrs[i];
            // Copies the folder's stored integer flags into the enum so bitwise operations can be
            // used. The folder itself is changed only further down.
            var updateFlag = (BlueprintFolderFlags)(int)fldr.Flags;
            if (isSet)
            {
                switch (flag)
                {
                    // Setting NotSet replaces all of the folder's flags with none.
                    case BlueprintFolderFlags.NotSet:
                        updateFlag = BlueprintFolderFlags.NotSet;
                        break;
                    // Block and Move for the same folder kind form a pair. The requested flag and
                    // its pair are passed to SetOneFlagInGroup.
                    case BlueprintFolderFlags.UniqueAppsFolderBlock:
                    case BlueprintFolderFlags.UniqueAppsFolderMove:
                        updateFlag = SetOneFlagInGroup(updateFlag, flag, BlueprintFolderFlags.UniqueAppsFolderBlock, BlueprintFolderFlags.UniqueAppsFolderMove);
                        break;
                    case BlueprintFolderFlags.UniqueUsersFolderBlock:
                    case BlueprintFolderFlags.UniqueUsersFolderMove:
                        updateFlag = SetOneFlagInGroup(updateFlag, flag, BlueprintFolderFlags.UniqueUsersFolderBlock, BlueprintFolderFlags.UniqueUsersFolderMove);
                        break;
                    case BlueprintFolderFlags.UniqueDevicesFolderBlock:
                    case BlueprintFolderFlags.UniqueDevicesFolderMove:
                        updateFlag = SetOneFlagInGroup(updateFlag, flag, BlueprintFolderFlags.UniqueDevicesFolderBlock, BlueprintFolderFlags.UniqueDevicesFolderMove);
                        break;
                    case BlueprintFolderFlags.UniqueMailFolderBlock:
                    case BlueprintFolderFlags.UniqueMailFolderMove:
                        updateFlag = SetOneFlagInGroup(updateFlag, flag, BlueprintFolderFlags.UniqueMailFolderBlock, BlueprintFolderFlags.UniqueMailFolderMove);
                        break;
                    case BlueprintFolderFlags.UniqueBespokeFolderBlock:
                    case BlueprintFolderFlags.UniqueBespokeFolderMove:
                        updateFlag = SetOneFlagInGroup(updateFlag, flag, BlueprintFolderFlags.UniqueBespokeFolderBlock, BlueprintFolderFlags.UniqueBespokeFolderMove);
                        break;
                    default:
                        // Turns the flag on only when none of its bits are set; in that case XOR
                        // has the same effect as OR. Example: current 0b0100 with flag 0b0001
                        // gives an AND of 0, so the result is 0b0101. If the flag is already set,
                        // the value is left unchanged.
                        if ((updateFlag & flag) == BlueprintFolderFlags.NotSet)
                        {
                            //Turn on Flag
                            updateFlag = updateFlag ^ flag;
                        }

                        break;
                }

                // Comparing the integer values keeps unchanged folders out of the update list, so
                // no API call is made for them. The folder's Flags is updated in place before it
                // is queued.
                if ((int)updateFlag != (int)fldr.Flags)
                {
                    fldr.Flags = (int)updateFlag;
                    updates.Add(fldr);
                }
            }

            // Clearing is handled by TryUnsetFolderFlag, and the folder is added to the updates
            // only when that call reports true.
            if (!isSet && TryUnsetFolderFlag(fldr, flag)) updates.Add(fldr);
        }

        // Each changed folder is sent in its own awaited call, one after another. If a call
        // throws, the remaining folders are not sent and the tree is not reloaded.
        foreach (var d in updates)
        {
            await _api.Project.Blueprints.SetFolderFlagsAsync(d.ItemId, (int)d.Flags);
        }

        // The tree is reloaded even when no folder changed, so the view reflects the server's
        // state.
        await GetBlueprintTreeAsync();
    }
}
