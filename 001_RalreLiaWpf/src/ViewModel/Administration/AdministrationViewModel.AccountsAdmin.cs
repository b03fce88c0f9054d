/*
 * Administers user accounts for the current project and deletes test type configurations. Each
 * command is gated on a role check, and account actions run in one order: selected accounts feed a
 * single UserAccountUpdateHelper, a dialog fills in its action type and values, the API runs the
 * update, and the account lists are reloaded. The loaders refresh state shared across this partial
 * class: RoleGroups, BlueprintRules, FullAccounts/Accounts and the Blueprints tree. The tree
 * reload records which folders are expanded first so it can restore them. The dialog windows are
 * created on first use and kept for later calls.
 */
using CommunityToolkit.Mvvm.Input;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Project.Testing;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Administration.Controls;
using RalreLia.Wpf.View.Administration.Resources;
using System.Collections;

namespace RalreLia.Wpf.ViewModel.Administration
{
    public partial class AdministrationViewModel : IAlertUI
    {
        #region Delete Test Type
        /// <summary>
        /// Returns early with a warning when no config is selected. Otherwise it asks for
        /// confirmation, then deletes, reloads the list and alerts, in that order. If the delete
        /// call throws, neither the reload nor the success alert runs.
        /// </summary>
        private async Task DeleteTestTypeTask()
        {
            if (TestTypeConfig == null)
            {
                this.AlertUI("No Test Type selected to delete", MsMessageStatus.Warning);
                return;
            }
            // The name is read before the delete and reload, so the final alert does not read
            // TestTypeConfig after the list has been refreshed.
            string testTypeName = TestTypeConfig.SurveyName;
            if (!ConfirmWindow.ShowDelete("Delete Test Type", $"This will delete all Test Type data including:\n\t1. Config\n\t2. All Results\n\t3. Email Templates\nDelete Test Type: {testTypeName}?", "Delete"))
                return;

            await _api.Project.Surveys.DeleteTestTypeConfigAsync(InFocusTab.ModuleId, TestTypeConfig.SurveyId);
            // The tab's numeric ModuleId is cast to ModuleType for the reload, while the delete
            // call above takes the raw id.
            await GetListTestTypeConfigTask((ModuleType)InFocusTab.ModuleId, null);
            this.AlertUI($"Test Type '{testTypeName}' has been deleted");
        }
        #endregion

        #region User Accounts

        #region User Accounts Commands

        /// <summary>
        /// The command properties declared in this file have no initializer, so they stay null
        /// until this runs. The predicates are checked each time a command's CanExecute is queried,
        /// not once here.
        /// </summary>
        private void WireCommandsUserAccounts()
        {
            // Account-level commands all need the "Manage-UserAccounts" role. Role group and
            // blueprint rule editing are gated separately below, so a user can hold one role
            // without the others.
            CancelAccountChangesCommand = new RelayCommand(CancelAccountChanges, () => _api.User.IsInRole("Manage-UserAccounts"));
            UserAccountAdminCtxMenuCommand = new RelayCommand<string>(UserAccountAdminCtxMenu, _ => _api.User.IsInRole("Manage-UserAccounts"));
            CreateLoginTokenCommand = new RelayCommand(CreateLoginToken, () => _api.User.IsInRole("Manage-UserAccounts"));
            SyncAdGroupsToRolesCommand = new RelayCommand(SyncAdGroupsToRoles, () => _api.User.IsInRole("Manage-UserAccounts"));
            NewUserAccountCommand = new RelayCommand(NewUserAccount, () => _api.User.IsInRole("Manage-UserAccounts"));
            AddUserAccountFromAltProjectCommand = new RelayCommand(AddUserAccountFromAltProject, () => _api.User.IsInRole("Manage-UserAccounts"));
            FilterAccountsOnRoleCommand = new RelayCommand<IList>(FilterAccountsOnRole, _ => _api.User.IsInRole("Manage-UserAccounts"));
            FilterAccountsOnBlueprintRuleCommand = new RelayCommand<IList>(FilterAccountsOnBlueprintRule, _ => _api.User.IsInRole("Manage-UserAccounts"));

            SaveRoleGroupChangesCommand = new RelayCommand(SaveRoleGroupChanges, () => _api.User.IsInRole("Manage-UserAccounts-RoleGroups"));
            CancelRoleGroupChangesCommand = new RelayCommand(CancelRoleGroupChanges, () => _api.User.IsInRole("Manage-UserAccounts-RoleGroups"));

            SaveBlueprintRuleChangesCommand = new RelayCommand(SaveBlueprintRuleChanges, () => _api.User.IsInRole("Manage-UserAccounts-BlueprintRules"));
            CancelBlueprintRuleChangesCommand = new RelayCommand(CancelBlueprintRuleChanges, () => _api.User.IsInRole("Manage-UserAccounts-BlueprintRules"));
        }


        public RelayCommand<string> UserAccountAdminCtxMenuCommand { get; set; }
        /// <summary>
        /// Dispatches a context-menu command string against every selected account. Each case shows
        /// its own confirmation or input dialog and returns on cancel, so nothing is sent.
        /// </summary>
        private void UserAccountAdminCtxMenu(string cmd)
        {
            List<AdmUserAccount> selectedAccounts = GetSelectedUserAccounts();
            // A null or empty selection ends the method before any dialog opens.
            if (selectedAccounts == null || selectedAccounts.Count == 0)
                return;

            // The helper carries only user ids, so one server call covers the whole selection:
            // five selected accounts give one request with five ids.
            var actionCall = new UserAccountUpdateHelper(selectedAccounts.Select(x => x.UserId).ToList());
            switch (cmd)
            {
                case "Notification-Send":
                    {
                        // The second out value reports which confirm button was used, and picks
                        // between the alert-only action and the email-and-alert action.
                        if (!GetInputWindow.TryGetInput(new("Send Message To Selected Users")
                        {
                            ConfirmButton = "Send UI Alert",
                            AltConfirmButton = "Send Email & UI Alert",
                            IsMultiline = true,
                            WaterMark = "Message Text:",
                            Question = "Message Text:"
                        }, out string message, out bool emailUser))
                            return;
                        actionCall.ActionType = emailUser
                           ? UserAccountUpdateHelper.AccountActions.SendUserMessageAndEmail
                           : UserAccountUpdateHelper.AccountActions.SendUserMessage;
                        actionCall.StringValue = message;
                    }
                    break;
                case "EmailUser-PasswordReset":
                    {
                        // A single disabled account blocks the whole batch. With 5 selected and 1
                        // disabled, the warning shows and no reset is sent.
                        if (selectedAccounts.Count(x => !x.IsEnabled) > 0)
                        {
                            ConfirmWindow.ShowWarning("Disabled Accounts", "Selected Account(s) contains disabled accounts. Please enable these accounts first before continuing");
                            return;
                        }
                        if (!ConfirmWindow.ShowConfirm($"Reset {selectedAccounts.Count} Users password", "Users will be emailed a reset password link and asked to generate a new password", "Reset Passwords"))
                            return;
                        actionCall.ActionType = UserAccountUpdateHelper.AccountActions.ResetPasswordAndEmail;
                    }
                    break;
                case "EmailUser-WelcomeEmail":
                    {
                        // Same disabled-account guard as the password reset: welcome emails are
                        // only sent when every selected account is enabled.
                        if (selectedAccounts.Count(x => !x.IsEnabled) > 0)
                        {
                            ConfirmWindow.ShowWarning("Disabled Accounts", "Selected Account(s) contains disabled accounts. Please enable these accounts first before continuing");
                            return;
                        }
                        if (!ConfirmWindow.ShowConfirm($"Resend {selectedAccounts.Count} Users their welcome email", "This will resend the Users welcome email. NOTE - The set password link in this email may have expired. Use the Reset Password option to change users passwords.", "Resend Welcome Email"))
                            return;
                        actionCall.ActionType = UserAccountUpdateHelper.AccountActions.ResendWelcomeEmail;
                    }
                    break;

                case "ADGroup-On":
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.ADGroupOn;
                    break;
                case "ADGroup-Off":
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.ADGroupOff;
                    break;


                case "Roles-Add":
                    {
                        var selectItem = new ItemSelectorWindow();
                        // The dialog lists RoleGroups and displays RoleGroupName. The server
                        // receives only the chosen RoleGroupIds.
                        selectItem.SetupDialog("Select Roles", $"Select Roles to add to {selectedAccounts.Count} Users. NOTE - this will not remove current roles", RoleGroups, "RoleGroupName", true, "Add Roles", true);
                        // ShowDialog returns a nullable bool, and a null result is treated the
                        // same as cancel.
                        if (!(selectItem.ShowDialog() ?? false))
                            return;
                        var selectedRoleGroups = selectItem.SelectedItems<AdmRoleGroup>();
                        // Confirming with nothing ticked returns without calling the server.
                        if (selectedRoleGroups.Count == 0)
                            return;

                        actionCall.ActionType = UserAccountUpdateHelper.AccountActions.RoleGroupAdd;
                        actionCall.RoleIds = selectedRoleGroups.Select(x => x.RoleGroupId).ToList();
                    }
                    break;
                case "Roles-Remove":
                    {
                        var selectItem = new ItemSelectorWindow();
                        selectItem.SetupDialog("Select Roles", $"Select Roles to remove {selectedAccounts.Count} Users from.", RoleGroups, "RoleGroupName", true, "Remove Roles", true);
                        if (!(selectItem.ShowDialog() ?? false))
                            return;
                        var selectedRoleGroups = selectItem.SelectedItems<AdmRoleGroup>();
                        if (selectedRoleGroups.Count == 0)
                            return;

                        actionCall.ActionType = UserAccountUpdateHelper.AccountActions.RoleGroupRemove;
                        actionCall.RoleIds = selectedRoleGroups.Select(x => x.RoleGroupId).ToList();
                    }
                    break;

                case "BlueprintRules-Add":
                    {
                        // Blueprint rule cases check for an empty rule list before opening the
                        // selector and warn instead.
                        if (BlueprintRules.Count == 0)
                        {
                            this.AlertUI("No Blueprint Rules have been created for this Project", MsMessageStatus.Warning);
                            return;
                        }
                        var selectItem = new ItemSelectorWindow();
                        selectItem.SetupDialog("Select Blueprint Rules", $"Select Blueprint Rules to add to {selectedAccounts.Count} Users. NOTE - this will not remove current Blueprints", BlueprintRules, "RuleName", true, "Add Blueprints", true);
                        if (!(selectItem.ShowDialog() ?? false))
                            return;
                        var selectedRules = selectItem.SelectedItems<AdmBlueprintRule>();
                        if (selectedRules.Count == 0)
                            return;

                        actionCall.ActionType = UserAccountUpdateHelper.AccountActions.BluePrintRuleAdd;
                        // Only the BlueprintRuleId values are sent; the rule objects stay in the
                        // view model.
                        actionCall.BlueprintRuleIds = selectedRules.Select(x => x.BlueprintRuleId).ToList();
                    }
                    break;
                case "BlueprintRules-Remove":
                    {
                        if (BlueprintRules.Count == 0)
                        {
                            this.AlertUI("No Blueprint Rules have been created for this Project", MsMessageStatus.Warning);
                            return;
                        }
                        var selectItem = new ItemSelectorWindow();
                        selectItem.SetupDialog("Select Blueprint Rules", $"Select Blueprint Rules to remove {selectedAccounts.Count} Users from.", BlueprintRules, "RuleName", true, "Remove Blueprints", true);
                        if (!(selectItem.ShowDialog() ?? false))
                            return;
                        var selectedBlueprints = selectItem.SelectedItems<AdmBlueprintRule>();
                        if (selectedBlueprints.Count == 0)
                            return;
                        actionCall.ActionType = UserAccountUpdateHelper.AccountActions.BluePrintRuleRemove;
                        actionCall.BlueprintRuleIds = selectedBlueprints.Select(x => x.BlueprintRuleId).ToList();
                    }
                    break;


                case "Project-RemoveUser":
                    // Removal from the project uses the delete-style confirmation. The message
                    // separates it from disabling, which affects every project.
                    if (!ConfirmWindow.ShowDelete($"Remove {selectedAccounts.Count} Users from this Project", "WARNING - This will prevent a user from logging into THIS project, not ALL Projects", "Remove User(s)"))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.RemoveUserFromProject;
                    break;
                case "Account-Enable":
                    // Enabling uses the warning dialog with extra arguments, and its bool result
                    // gates the action like the other confirmations.
                    if (!ConfirmWindow.ShowWarning($"Enable {selectedAccounts.Count} Users Accounts", "WARNING - GLOBAL SETTING. This will allow a user to log into ALL projects they are a member of, not just this Project", "Enable Accounts", "", false))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.EnableAccount;
                    break;
                case "Account-Disable":
                    if (!ConfirmWindow.ShowDelete($"Disable {selectedAccounts.Count} Users Accounts", "WARNING - GLOBAL SETTING. This will prevent a user from logging into ALL projects, not just this Project", "Disable Accounts"))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.DisableAccount;
                    break;

                case "Account-SetNote":
                    // This positional TryGetInput overload returns false on cancel and puts the
                    // entered text in note.
                    if (!GetInputWindow.TryGetInput("Set Account Note", "Set Account Note:", false, "", "", false, out string note))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.NoteSet;
                    actionCall.StringValue = note;
                    break;
                case "Account-SetDomain":
                    if (!GetInputWindow.TryGetInput("Set Account Domain", "Set Account Domain (use - for blank):", false, "", "", false, out string domain))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.SetDomain;
                    // A lone "-" becomes an empty string so the domain can be cleared. For
                    // example, "-" sends "", while "corp" sends "corp" unchanged.
                    actionCall.StringValue = domain == "-" ? "" : domain;
                    break;
                case "Account-Group1":
                    if (!GetInputWindow.TryGetInput("Set Group 1 Text", "Set Group 1 Text:", false, "", "", false, out string group1))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.SetGroup1;
                    actionCall.StringValue = group1;
                    break;
                case "Account-Group2":
                    if (!GetInputWindow.TryGetInput("Set Group 2 Text", "Set Group 2 Text:", false, "", "", false, out string group2))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.SetGroup2;
                    actionCall.StringValue = group2;
                    break;
                case "Account-Group3":
                    if (!GetInputWindow.TryGetInput("Set Group 3 Text", "Set Group 3 Text:", false, "", "", false, out string group3))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.SetGroup3;
                    actionCall.StringValue = group3;
                    break;

                case "Account-Update":
                    // Editing, email change and name change act on one account only. With 2 or
                    // more selected they warn and stop.
                    if (selectedAccounts.Count > 1)
                    {
                        this.AlertUI("Only one User Account can be updated at a time", MsMessageStatus.Warning);
                        return;
                    }
                    // The edit window is created once and reused, and the same instance also
                    // serves NewUserAccount.
                    _newUserAccountWindow ??= new AccountAdminNewUserWindow(_api);
                    _newUserAccountWindow.Edit(selectedAccounts[0]);
                    _newUserAccountWindow.ShowDialog();
                    // This case sets no ActionType. It reloads accounts only when the dialog
                    // closed with a true result, and skips the update call at the end.
                    if (_newUserAccountWindow.DialogResult == true)
                        GetAccountsAsync().FireAndForgetAsync(IsBusy, "Reloading User Accounts");
                    break;
                case "Account-ChangeEmail":
                    if (selectedAccounts.Count > 1)
                    {
                        this.AlertUI("Only one User Account Email can be updated at a time", MsMessageStatus.Warning);
                        return;
                    }
                    // The dialog opens pre-filled with the current email. The discarded second out
                    // value is the alternate-button flag used by the message case.
                    if (!GetInputWindow.TryGetInput(new("New User Account Email")
                    {
                        ConfirmButton = "Update Account Email",
                        IsMultiline = false,
                        Question = "New Email Address:",
                        InitialText = selectedAccounts[0].Email
                    }, out string newEmail, out _))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.SetEmail;
                    actionCall.StringValue = newEmail;
                    break;
                case "Account-ChangeName":
                    if (selectedAccounts.Count > 1)
                    {
                        this.AlertUI("Only one User Account Name can be updated at a time", MsMessageStatus.Warning);
                        return;
                    }
                    if (!GetInputWindow.TryGetInput(new("New User Account Name")
                    {
                        ConfirmButton = "Update Account Name",
                        IsMultiline = false,
                        Question = "New User Account Name:",
                        InitialText = selectedAccounts[0].UserName
                    }, out string newName, out _))
                        return;
                    actionCall.ActionType = UserAccountUpdateHelper.AccountActions.SetUserAccountName;
                    actionCall.StringValue = newName;
                    break;

                // An unmatched command string sets no action type, so the check below sends
                // nothing.
                default:
                    break;
            }


            // Every case that reaches here without returning has either set an action type, or
            // (Account-Update and default) left it unset, which skips the call.
            if (actionCall.ActionType != UserAccountUpdateHelper.AccountActions.None)
            {
                // Started without being awaited, so the context-menu handler returns straight
                // away.
                UserAccountUpdateActionTask(actionCall).FireAndForgetAsync(IsBusy, "Running Action...");
            }
        }
        private async Task UserAccountUpdateActionTask(UserAccountUpdateHelper accountAction)
        {
            // The server's reply text is shown as the alert. The full reload then picks up the
            // changed accounts, roles and rules.
            var retMessage = await _api.Project.Accounts.UpdateActionAsync(accountAction);
            this.AlertUI(retMessage);

            await GetAccountsAsync();
        }
        #endregion

        #region Sync AD Groups To Roles
        public RelayCommand SyncAdGroupsToRolesCommand { get; private set; }
        private void SyncAdGroupsToRoles()
        {
            SyncAdGroupsToRolesTask().FireAndForgetAsync(IsBusy, "Reloading Accounts");
        }
        private async Task SyncAdGroupsToRolesTask()
        {
            // Sync refuses to run while any role group has unsaved edits. The reload afterwards
            // reassigns RoleGroups, which would drop those edits.
            if (RoleGroups.Any(x => x.HasUpdates))
            {
                this.AlertUI("Save the changes to the Roles Grid before running the AD/Az Sync.", MsMessageStatus.Warning);
                return;
            }

            var syncUpdateReport = await _api.Project.Accounts.SyncAdGroupsToRolesAsync();

            // The report text is passed as the input window's initial text, with option strings
            // for its layout. The entered result is discarded.
            GetInputWindow.TryGetInput("AD Sync Report", "", syncUpdateReport.GetReport(), true, "", ["LargeWindow", "HideCancel", "MonoSpaced"], out _);
            // Reloads after the report window closes, so the lists reflect the sync.
            await GetAccountsAsync();
        }
        #endregion

        #region Lists of Items
        public List<AdmRoleGroup> RoleGroups
        {
            get => _roleGroups;
            set => SetProperty(ref _roleGroups, value);
        }
        public List<AdmBlueprintRule> BlueprintRules
        {
            get => _blueprintRules;
            set => SetProperty(ref _blueprintRules, value);
        }
        public List<AdmUserAccount> FullAccounts
        {
            get => _fullAccounts;
            // Each assignment also points Accounts at the same list, so every reload replaces
            // whatever list Accounts held with the full one.
            set
            {
                SetProperty(ref _fullAccounts, value);
                Accounts = FullAccounts;
            }
        }
        public List<AdmUserAccount> Accounts
        {
            get => _accounts;
            set => SetProperty(ref _accounts, value);
        }

        /// <summary>
        /// Get Accounts, Roles and Blueprint groups 
        /// </summary>
        private async Task GetAccountsAsync()
        {
            await GetRoleGroupsAsync();
            await GetBlueprintRulesAsync();

            var getAccounts = await _api.Project.Accounts.GetAccountsAsync(null, null);
            // Accounts whose email contains "api+" are dropped, ignoring case, so an email
            // containing "API+" is removed too. Only the remaining accounts reach FullAccounts.
            getAccounts.RemoveAll(x => x.Email.Contains("api+", StringComparison.OrdinalIgnoreCase));
            FullAccounts = getAccounts;
        }
        private async Task GetRoleGroupsAsync()
        {
            RoleGroups = await _api.Project.Accounts.GetRoleGroupsAsync();
        }
        private async Task GetBlueprintRulesAsync()
        {
            BlueprintRules = await _api.Project.Blueprints.GetBlueprintRulesAsync();
        }


        private async Task GetBlueprintTreeAsync()
        {
            // The expanded-folder ids are cleared, then captured from the current tree before it
            // is replaced. The new tree items are matched by ItemId afterwards.
            _lastExpandedFolders = [];
            if (Blueprints != null && Blueprints.Any())
            {
                GetExpandedFolders(Blueprints);
            }
            var blueprintTree = await _api.Project.Blueprints.GetBlueprintTreeAsync(null);
            // The API returns one root item, wrapped in a single-element list for the tree
            // binding.
            Blueprints = [blueprintTree];

            if (Blueprints != null && Blueprints.Any())
            {
                // expand first time!
                if (!_lastExpandedFolders.Any())
                {
                    // expand project and client!
                    foreach (var blueprint in Blueprints)
                    {
                        blueprint.IsExpanded = true;
                        foreach (var blueprintInner in blueprint.SubItems)
                        {
                            blueprintInner.IsExpanded = true;
                        }
                    }
                }
                else
                {
                    // On later loads only previously expanded folder ids are reopened. A new
                    // folder, or one whose ItemId changed, stays as delivered.
                    SetExpandedFolders(Blueprints);
                }
            }
        }
        /// <summary>
        /// Walks the tree depth-first and records ids of expanded non-blueprint items. Blueprint
        /// items are neither recorded nor descended into.
        /// </summary>
        private void GetExpandedFolders(List<BlueprintTreeItem> blueprintItems)
        {
            foreach (var folder in blueprintItems)
            {
                if (!folder.IsBlueprint && folder.IsExpanded)
                {
                    _lastExpandedFolders.Add(folder.ItemId);
                }
                if (!folder.IsBlueprint && folder.SubItems.Any())
                {
                    GetExpandedFolders(folder.SubItems);
                }
            }
        }
        /// <summary>
        /// Mirrors GetExpandedFolders: it visits the same non-blueprint items and sets IsExpanded
        /// only for ids found in the captured list. It never collapses a folder.
        /// </summary>
        private void SetExpandedFolders(List<BlueprintTreeItem> blueprintItems)
        {
            foreach (var folder in blueprintItems)
            {
                if (!folder.IsBlueprint && _lastExpandedFolders.Contains(folder.ItemId))
                {
                    folder.IsExpanded = true;
                }
                if (!folder.IsBlueprint && folder.SubItems.Any())
                {
                    SetExpandedFolders(folder.SubItems);
                }
            }
        }

        /// <summary>
        /// Get Accounts, Roles and Blueprint groups 
        /// </summary>
        private async Task GetRolesAndAccountsAsync()
        {
            // These calls run one after another, and IsBusy is cleared whether they succeed or
            // throw.
            IsBusy.IsBusy = true;
            try
            {
                // The blueprint tree loads before accounts. GetAccountsAsync fetches role groups
                // and rules again, so those two lists end up holding the second response.
                await GetRoleGroupsAsync();
                await GetBlueprintRulesAsync();
                await GetBlueprintTreeAsync();
                await GetAccountsAsync();
            }
            finally
            {
                IsBusy.IsBusy = false;
            }
        }
        #endregion

        #region Account Buttons

        #region Cancel Changes
        public RelayCommand CancelAccountChangesCommand { get; private set; }
        private void CancelAccountChanges()
        {
            // Cancelling just refetches from the server. The new lists replace RoleGroups,
            // BlueprintRules and FullAccounts, discarding local edits.
            GetAccountsAsync().FireAndForgetAsync(IsBusy, "Reloading Accounts");
        }
        #endregion

        #region Custom Login Token
        public RelayCommand CreateLoginTokenCommand { get; private set; }
        private void CreateLoginToken()
        {
            // The token window is created once and kept. Reset runs before every show, so a reused
            // window starts from its initial state.
            if (_newLoginTokenWindow == null)
                _newLoginTokenWindow = new AccountAdminCreateLoginToken(_api);
            //for when window has been confirmed on first load - recall constructor
            _newLoginTokenWindow.Reset();
            _newLoginTokenWindow.ShowDialog();
        }
        #endregion

        #region New User Account
        public RelayCommand NewUserAccountCommand { get; private set; }

        private void NewUserAccount()
        {
            // Shares the cached window with the Account-Update case, so Reset clears any account
            // loaded there for editing before a new account is entered.
            if (_newUserAccountWindow == null)
                _newUserAccountWindow = new AccountAdminNewUserWindow(_api);
            //for when window has been confirmed on first load - recall constructor
            _newUserAccountWindow.Reset();
            _newUserAccountWindow.ShowDialog();
            // Accounts reload once the dialog closes, whatever its result, unlike the
            // Account-Update case, which checks DialogResult.
            GetAccountsAsync().FireAndForgetAsync(IsBusy, "Reloading Accounts");
        }
        #endregion

        #endregion

        #endregion
    }
}
