/*
 * Handles the administration screen's account, role, blueprint-rule and registry editing. Commands
 * confirm with the user where needed, then start API work through TaskUtilities.FireAndForgetAsync
 * with IsBusy and a status label. Results are written back into shared lists such as Accounts,
 * RoleGroups, BlueprintRules and the Registry* collections. WireCommandsRegistry creates
 * RegistryTree, and its SelectedItemChanged event refills the filtered registry grids and
 * dropdowns. Collection-change handlers are detached during each refill and reattached afterwards,
 * so only rows added later through the grids get a module id and defaults and are copied into the
 * master lists.
 */
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Helpers;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.State;
using RalreLia.Wpf.ViewModel.Moda;
using RalreLia.Shared;
using RalreLia.Shared.Audit;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Entities;
using RalreLia.Shared.Exceptions;
using RalreLia.Shared.Moda;
using RalreLia.Shared.Moda.Estimate;
using RalreLia.Shared.Moda.Payroll;
using RalreLia.Shared.Moda.Scheduling;
using RalreLia.Shared.Moda.Sow;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Property;
using RalreLia.Shared.System;
using RalreLia.Shared.Valuation;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.View.Modal.Admin;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Data;
using Telerik.Windows.Documents.Spreadsheet.Model.Printing;
using Telerik.Windows.Documents.Spreadsheet.Model.Shapes;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;
using Telerik.Windows.Documents.Spreadsheet.Utilities;
using Telerik.Windows.Documents.Spreadsheet.Workbooks;
using Telerik.Windows.Documents.Spreadsheet.Expressions.Functions;
using Telerik.Windows.Controls.TimeBar;
using Telerik.Pivot.Core;
using Telerik.Pivot.Core.Aggregate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.RightsManagement;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using static RalreLia.Wpf.Assets.Controls.RegistryTreeView;

namespace RalreLia.Wpf.ViewModel.Administration
{
    public partial class AdministrationViewModel : ObservableObject, IAlertUI
    {
        #region "... Account Commands"



        public RelayCommand AddUserAccountFromAltProjectCommand { get; private set; }
        /// <summary>
        /// The command handler stays synchronous: it starts the task through
        /// TaskUtilities.FireAndForgetAsync with IsBusy and a status label instead of awaiting it.
        /// </summary>
        void AddUserAccountFromAltProject() => TaskUtilities.FireAndForgetAsync(AddUserAccountFromAltProjectTask(), IsBusy, "Adding Accounts");
        async Task AddUserAccountFromAltProjectTask()
        {
            // The result is declared nullable and is passed to the selector dialog unchanged.
            List<AdmUserAccount>? accounts = await _api.Project.Accounts.GetAccountsFromOtherProjectsAsync();

            var selectWindow = new Assets.Controls.ItemSelectorWindow();
            selectWindow.SetupDialog("Select Project Members", "Select Users from other Projects to add to this one", accounts, nameof(AdmUserAccount.DisplayName), true, "Add Users", true);
            // Accounts are added only when ShowDialog returns true; a false or null result leaves
            // the project untouched.
            if (selectWindow.ShowDialog() == true)
            {
                // Distinct on UserName sends each user once, even if several selected entries
                // share it; two selected entries with UserName "a" produce one name.
                List<string> userNames = selectWindow.SelectedItems<AdmUserAccount>().Select(x => x.UserName).Distinct().ToList();
                await _api.Project.Accounts.AddAccountsToProjectsAsync(userNames);
                // The account list is reloaded after the add, so the view reflects what the API
                // now holds rather than the local selection.
                await GetAccountsAsync();
            }
        }




        public RelayCommand<System.Collections.IList> FilterAccountsOnRoleCommand { get; private set; }
        void FilterAccountsOnRole(System.Collections.IList selectedRoles)
        {
            // Without a loaded FullAccounts list the filter does nothing, and Accounts keeps its
            // current value.
            if (FullAccounts == null)
            {
                return;
            }

            if (selectedRoles == null || selectedRoles.Count == 0)
            {
                // An empty or null selection removes the filter by copying FullAccounts into a new
                // list.
                Accounts = [.. FullAccounts];
            }
            else
            {
                // Every selected item must be an AdmRoleGroup; otherwise Cast throws when the list
                // is enumerated.
                List<int> roleIds = [.. selectedRoles.Cast<AdmRoleGroup>().Select(role => role.Id)];
                // An account is kept only if it has every selected role. With selected ids {2,5},
                // an account holding {1,2,5} intersects to {2,5}, count 2 equals 2, so it is kept;
                // an account holding only {2} gives 1 and is dropped.
                Accounts = FullAccounts.Where(x => x.RoleGroups.Select(y => y.Id).Intersect(roleIds).Count() == roleIds.Count).ToList();
            }
        }



        public RelayCommand<System.Collections.IList> FilterAccountsOnBlueprintRuleCommand { get; private set; }
        void FilterAccountsOnBlueprintRule(System.Collections.IList selectedRules)
        {
            if (FullAccounts == null)
            {
                return;
            }

            if (selectedRules == null || selectedRules.Count == 0)
            {
                Accounts = [.. FullAccounts];
            }
            else
            {
                // Uses the same all-must-match rule as the role filter, applied to each account's
                // BlueprintRules ids.
                List<int> ruleIds = [.. selectedRules.Cast<AdmBlueprintRule>().Select(rule => rule.Id)];
                Accounts = FullAccounts.Where(x => x.BlueprintRules.Select(y => y.Id).Intersect(ruleIds).Count() == ruleIds.Count).ToList();
            }
        }




        public RelayCommand SaveRoleGroupChangesCommand { get; private set; }
        void SaveRoleGroupChanges()
        {
            // If any row is flagged DeleteThis the user sees a delete confirmation, otherwise a
            // plain save confirmation; declining either returns before any API call.
            if (RoleGroups.Count(x => x.DeleteThis) > 0)
            {
                if (!ConfirmWindow.ShowDelete("Delete Roles", "Delete the flagged role(s)?", "Delete"))
                {
                    return;
                }
            }
            else
            {
                if (!ConfirmWindow.ShowConfirm("Confirm Save", "Save changes", "Save"))
                {
                    return;
                }
            }

            // The whole RoleGroups list is sent, not just the changed rows.
            TaskUtilities.FireAndForgetAsync(UpdateRoleGroups(RoleGroups), IsBusy, "Updating Roles");
        }
        async Task UpdateRoleGroups(List<AdmRoleGroup> roleGroups)
        {
            // RoleGroups is replaced by the list the update call returns, so the grid shows the
            // server's view after the save.
            RoleGroups = await _api.Project.Accounts.UpdateRoleGroupsAsync(roleGroups);
        }



        public RelayCommand CancelRoleGroupChangesCommand { get; private set; }
        /// <summary>
        /// Cancelling throws away local edits by reloading the role groups from the API.
        /// </summary>
        void CancelRoleGroupChanges() => TaskUtilities.FireAndForgetAsync(GetRoleGroups(), IsBusy, "Reloading Roles");
        async Task GetRoleGroups()
        {
            RoleGroups = await _api.Project.Accounts.GetRoleGroupsAsync();
        }



        public RelayCommand SaveBlueprintRuleChangesCommand { get; private set; }
        void SaveBlueprintRuleChanges()
        {
            if (BlueprintRules.Count(x => x.DeleteThis) > 0)
            {
                if (!ConfirmWindow.ShowDelete("Delete Blueprint Rules", "Delete the flagged Blueprint Rule(s)?", "Delete"))
                {
                    return;
                }
            }
            else
            {
                if (!ConfirmWindow.ShowConfirm("Confirm Save", "Save changes", "Save"))
                {
                    return;
                }
            }

            TaskUtilities.FireAndForgetAsync(CreateUpdateBlueprintRules(BlueprintRules), IsBusy, "Updating Blueprint Rules");
        }
        async Task CreateUpdateBlueprintRules(List<AdmBlueprintRule> rules)
        {
            // Only rows with HasUpdates are sent. The full rule list is then fetched again, rather
            // than taking a return value as the role-group save does.
            List<AdmBlueprintRule> updatedRules = [.. rules.Where(x => x.HasUpdates)];
            await _api.Project.Blueprints.CreateUpdateBlueprintRulesAsync(updatedRules);
            BlueprintRules = await _api.Project.Blueprints.GetBlueprintRulesAsync();
        }



        public RelayCommand CancelBlueprintRuleChangesCommand { get; private set; }
        /// <summary>
        /// Cancelling reloads the blueprint rules from the API, discarding local edits.
        /// </summary>
        void CancelBlueprintRuleChanges() => TaskUtilities.FireAndForgetAsync(GetBlueprintRules(), IsBusy, "Reloading Blueprint Rules");
        async Task GetBlueprintRules()
        {
            BlueprintRules = await _api.Project.Blueprints.GetBlueprintRulesAsync();
        }


        /// <summary>
        /// Holds a snapshot of the grid's selected accounts; it is null until
        /// SelectedUserAccountsChanged first runs.
        /// </summary>
        List<AdmUserAccount> SelectedUserAccounts { get; set; }
        public void SelectedUserAccountsChanged(System.Collections.IList selectedItems)
        {
            // A new empty list is assigned on every call, so clearing the selection leaves an
            // empty list rather than stale entries.
            SelectedUserAccounts = [];

            if (selectedItems == null || selectedItems.Count == 0)
            {
                return;
            }

            // The typed foreach variable casts each item, so any non-AdmUserAccount entry throws
            // InvalidCastException.
            foreach (AdmUserAccount x in selectedItems)
            {
                SelectedUserAccounts.Add(x);
            }
        }
        /// <summary>
        /// Returns a new list, so callers can change it without altering the stored selection; it
        /// is empty when nothing is selected or no selection has been recorded yet.
        /// </summary>
        protected List<AdmUserAccount> GetSelectedUserAccounts()
        {
            if (SelectedUserAccounts == null || SelectedUserAccounts.Count == 0)
            {
                return [];
            }

            var accounts = new List<AdmUserAccount>();
            foreach (var item in SelectedUserAccounts)
            {
                accounts.Add(item);
            }

            return accounts;
        }

        #endregion
        #region "... Registry"


        public RegistryTreeView RegistryTree
        {
            get => _registryTree;
            // SetProperty raises the change notification only when the new value differs from the
            // stored one.
            set => SetProperty(ref _registryTree, value);
        }


        void WireCommandsRegistry()
        {
            // These CanExecute predicates check the role each time CanExecute is queried.
            // ExportScriptToJson and PreviewEmailTemplate have no predicate, so they are always
            // enabled.
            GetScriptRunHistoryCommand = new RelayCommand<MsScript>(GetScriptRunHistory, x => _api.User.IsInRole("Manage-Project-Scripts"));
            GetScriptLogFilesZipCommand = new RelayCommand<MsScript>(GetScriptLogFilesZip, x => _api.User.IsInRole("Manage-Project-Scripts"));
            ExportScriptToJsonCommand = new RelayCommand<MsScript>(ExportScriptToJson);
            PreviewEmailTemplateCommand = new RelayCommand<MsEmailTemplate>(PreviewEmailTemplate);
            RunScriptCommand = new RelayCommand<MsScript>(RunScript, x => _api.User.IsInRole("Manage-Project-Scripts"));
            RunScheduledTaskCommand = new RelayCommand<MsSchedule>(RunScheduledTask, x => _api.User.IsInRole("Manage-Project-ScheduledTasks"));

            // These role flags are read once and handed to the tree constructor; unlike the
            // command predicates, they are not checked again later.
            bool canManageScripts = _api.User.IsInRole("Manage-Project-Scripts");
            bool canManageEmailTemplates = _api.User.IsInRole("Manage-Module-EmailTemplates");
            bool canManageButtons = _api.User.IsInRole("Manage-Module-UIButtons");
            RegistryTree = new RegistryTreeView(canManageScripts, canManageEmailTemplates, canManageButtons);
            RegistryTree.SelectedItemChanged += RegistryTree_SelectedItemChanged;
        }
        void RegistryTree_SelectedItemChanged(object? sender, RegistryTreeItem? e)
        {
            // Clearing happens before the handlers are detached. The resulting Reset events are
            // harmless because each handler acts only on Add.
            RegistryScriptsFiltered.Clear();
            RegistryEmailTemplatesFiltered.Clear();
            RegistryButtonsFiltered.Clear();

            // With no selection the grids stay empty and the handlers remain attached, since they
            // have not been removed yet.
            if (e == null)
            {
                return;
            }

            // pause tracking changes while we do this
            RegistryScriptsFiltered.CollectionChanged -= RegistryScriptsFiltered_CollectionChanged;
            RegistryEmailTemplatesFiltered.CollectionChanged -= RegistryEmailTemplatesFiltered_CollectionChanged;
            RegistryButtonsFiltered.CollectionChanged -= RegistryButtonsFiltered_CollectionChanged;

            // Selecting the top node leaves all grids empty and does not refresh the dropdowns;
            // only the handlers are reattached.
            if (e is not RegistryTreeTop)
            {
                // Fill in the filtered grid data
                RegistryTreeModule? module = e as RegistryTreeModule;
                if (module != null)
                {
                    // The dropdowns are rebuilt for the module before the grid is filled, so
                    // editors in the grid offer module-specific choices.
                    ReApplyDropdownModuleFilters((int)module.ModuleType);
                    switch (module.ParentModule.BranchType)
                    {
                        case BranchType.PowerShell:
                            RegistryScriptsFiltered.AddRange(RegistryScripts.Where(x => x.ModuleId == (int)module.ModuleType));
                            break;
                        case BranchType.Email:
                            RegistryEmailTemplatesFiltered.AddRange(RegistryEmailTemplates.Where(x => x.ModuleId == (int)module.ModuleType));
                            break;
                        case BranchType.Button:
                            RegistryButtonsFiltered.AddRange(RegistryButtons.Where(x => x.ModuleId == (int)module.ModuleType));
                            break;
                    }
                }
                else
                {
                    // A node that is neither top nor module is treated as a category under a
                    // module, so e.Parent must be set. With module value 3 and category "Reports",
                    // only scripts with ModuleId 3 and Category "Reports" are shown.
                    ReApplyDropdownModuleFilters((int)e.Parent.ModuleType);
                    switch (e.Parent.ParentModule.BranchType)
                    {
                        case BranchType.PowerShell:
                            RegistryScriptsFiltered.AddRange(RegistryScripts.Where(x => x.ModuleId == (int)e.Parent.ModuleType && x.Category == e.Category));
                            break;
                        case BranchType.Email:
                            RegistryEmailTemplatesFiltered.AddRange(RegistryEmailTemplates.Where(x => x.ModuleId == (int)e.Parent.ModuleType && x.Category == e.Category));
                            break;
                        case BranchType.Button:
                            RegistryButtonsFiltered.AddRange(RegistryButtons.Where(x => x.ModuleId == (int)e.Parent.ModuleType && x.Category == e.Category));
                            break;
                    }
                }
            }


            // resume tracking changes etc
            RegistryScriptsFiltered.CollectionChanged += RegistryScriptsFiltered_CollectionChanged;
            RegistryEmailTemplatesFiltered.CollectionChanged += RegistryEmailTemplatesFiltered_CollectionChanged;
            RegistryButtonsFiltered.CollectionChanged += RegistryButtonsFiltered_CollectionChanged;
        }
        void ReApplyDropdownModuleFilters(int moduleId)
        {
            // Each dropdown is cleared and refilled; if its source list is null, it stays empty.
            RegistryEsmPlansDropdownItems.Clear();
            if (RegistryModuleEsmPlans != null)
            {
                foreach (MsEsmPlan item in RegistryModuleEsmPlans.Where(x => x.ModuleId == moduleId))
                {
                    RegistryEsmPlansDropdownItems.Add(item);
                }
            }

            RegistryScriptsDropdownItems.Clear();
            // The [Global] match ignores case. With moduleId 4, a script from module 7 in category
            // "[global] tools" still appears.
            if (RegistryScripts != null)
            {
                // show all scripts in this module AND any [Global] folder scripts as we may want to use them to run other scripts
                foreach (MsScript item in RegistryScripts.Where(x => x.ModuleId == moduleId || x.Category.Contains("[Global]", StringComparison.OrdinalIgnoreCase)))
                {
                    RegistryScriptsDropdownItems.Add(item);
                }
            }

            RegistryEmailDropdownItems.Clear();
            if (RegistryEmailTemplates != null)
            {
                foreach (MsEmailTemplate item in RegistryEmailTemplates.Where(x => x.ModuleId == moduleId))
                {
                    RegistryEmailDropdownItems.Add(item);
                }
            }
        }
        void RegistryScriptsFiltered_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled. Removing, replacing or moving a row in the filtered grid
            // does not change RegistryScripts.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (var item in e.NewItems)
            {
                if (item is MsScript newRecord)
                {
                    // This is bad, we really need to know the ModuleId when adding something new, otherwise it won't be available via the API
                    // and User Permissions for it will end up undefined, preventing any future permission updates via the GUI.
                    if (RegistryTree.SelectedViewItem is RegistryTreeItem registryItem)
                    {
                        newRecord.ModuleId = registryItem.GetModuleId();
                    }

                    // set some default selections
                    newRecord.RunAsUserId = RegistryScriptRunAsAccounts.FirstOrDefault(x => x.UserName == "ApiAccount")?.UserId;
                    newRecord.GrantRoleGroup1Id = RegistryButtonAccessRoles.FirstOrDefault(x => x.RoleGroupName == "Api Connectors")?.RoleGroupId;

                    // The new row is also added to the master list, since the filtered grid is
                    // rebuilt from RegistryScripts on the next tree selection.
                    RegistryScripts.Add(newRecord);
                }
            }
        }
        void RegistryEmailTemplatesFiltered_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (var item in e.NewItems)
            {
                if (item is MsEmailTemplate newRecord)
                {
                    // This is bad, we really need to know the ModuleId when adding something new, otherwise it won't be available via the API
                    // and User Permissions for it will end up undefined, preventing any future permission updates via the GUI.
                    if (RegistryTree.SelectedViewItem is RegistryTreeItem registryItem)
                    {
                        newRecord.ModuleId = registryItem.GetModuleId();
                    }

                    // Email templates get only the module id; no default run-as account or role is
                    // assigned.
                    RegistryEmailTemplates.Add(newRecord);
                }
            }
        }
        void RegistryButtonsFiltered_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (var item in e.NewItems)
            {
                if (item is MsButton newRecord)
                {
                    // This is bad, we really need to know the ModuleId when adding something new, otherwise it won't be available via the API
                    // and User Permissions for it will end up undefined, preventing any future permission updates via the GUI.
                    if (RegistryTree.SelectedViewItem is RegistryTreeItem registryItem)
                    {
                        newRecord.ModuleId = registryItem.GetModuleId();
                    }

                    // set some default selections
                    newRecord.GrantRoleGroup1Id = RegistryButtonAccessRoles.FirstOrDefault(x => x.RoleGroupName == "Power User")?.RoleGroupId;

                    // Added to RegistryButtons so the row survives the next refill of the filtered
                    // grid.
                    RegistryButtons.Add(newRecord);
                }
            }
        }
        void OnNavToRegistry()
        {
            // Navigation handlers return at once; loading runs in the background under the
            // "Getting Data" label.
            TaskUtilities.FireAndForgetAsync(GetRegistryAsync(), IsBusy, "Getting Data");
        }
        void OnNavToSchedules()
        {
            TaskUtilities.FireAndForgetAsync(GetSchedulesAsync(), IsBusy, "Getting Data");
        }
        void OnNavToRegistryTree(string view, ModuleType module)
        {
            // Branch visibility is set synchronously before the tree data reload begins.
            RegistryTree.SetBranchVisibility(view, module);
            TaskUtilities.FireAndForgetAsync(GetRegistryTreeAsync(), IsBusy, "Getting Data");
        }
        #endregion
        #region "... Schedules"
        async Task GetSchedulesAsync()
        {
            // Delegates to GetRegistrySchedulesTask, which performs the schedule load.
            await GetRegistrySchedulesTask();
        }
        #endregion
    }
}
