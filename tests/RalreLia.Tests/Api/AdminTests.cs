/*
 * Exercises the administration API against one running server: each test logs in, changes
 * something as an administration page would, then reloads the project configuration, opens a
 * second session or reads the value back to show that the change was stored. The server fixture is
 * shared across the "Server" collection, so data written by one test stays on the server for the
 * rest. That is why new names come from Unique, and why the tests avoid counting rows another test
 * could also have made. Most tests take the default session, and some also open sessions on
 * project 2, on a newly made project or as a newly made user.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Processes;
using Xunit;
using Session = RalreLia.Api.Api;
using AccountAction = RalreLia.Shared.Project.Account.UserAccountUpdateHelper.AccountActions;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The administration jobs: project, global and cross-project settings, module settings and
    /// menus, processes, accounts and role groups, the blueprint tree and maintenance, called as
    /// AdministrationViewModel's pages (SaveChangesTask and their commands) call them.
    /// </summary>
    [Collection("Server")]
    public class AdminTests
    {
        /// <summary>
        /// The collection fixture that xUnit passes in through the constructor; every test in the
        /// "Server" collection gets the same instance and so the same running server.
        /// </summary>
        private readonly ServerFixture _server;

        public AdminTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Appends the first eight hex digits of a fresh GUID in "N" form (32 digits, no hyphens),
        /// so "portal" becomes "portal" plus eight digits, a name that no earlier run or other test
        /// has used.
        /// </summary>
        private static string Unique(string name) => name + Guid.NewGuid().ToString("N")[..8];

        [Fact]
        public async Task ProjectGlobalAndCrossProjectSettings_SavedShowAfterTheReload()
        {
            var api = await _server.LoginAsync();
            var config = await api.Project.GetProjectConfigAsync();
            // A fresh URL on each run means the reload assertion passes only if this run's save
            // landed, not a value left by an earlier run.
            var url = "https://" + Unique("portal") + ".test";

            // ProjectSettings: the core record, then the general settings and emails.
            config.Project.PublicUrl = url;
            // The whole core project record is sent back with only PublicUrl changed; the general
            // settings and emails go through their own calls with just the keys being set.
            await api.Project.Admin.UpdateCoreAsync(config.Project);
            await api.Project.Admin.UpdateGeneralAsync(new() { ["PublicUrlLabel"] = "Portal" });
            Assert.True(await api.Project.Admin.UpdateProjectEmailsAsync(new() { ["Support"] = "help@example.test" }));
            // GlobalSettings, for every project.
            await api.Project.Admin.UpdateGlobalAsync(new() { ["DMR_Link_Cache_Enabled"] = "true" });
            // CrossProjectSettings: a new share to the first other project, then the reload.
            var cross = await api.Project.Admin.GetCrossProjectAsync();
            // The share goes from project 1 to the first project the cross-project page lists; the
            // assertions below expect that project to be project 2, the one the second session
            // opens.
            await api.Project.Admin.UpdateCrossProjectAsync([new ProjectCrossProjectDto { FromProjectId = 1, ToProjectId = cross.Projects.First().Key, ShareModuleId = 1, ShareType = 1 }]);

            var reloaded = await api.Project.GetProjectConfigAsync();
            Assert.Equal(url, reloaded.Project.PublicUrl);
            Assert.Equal("Portal", reloaded.Project.GeneralSettings["PublicUrlLabel"]);
            Assert.Equal("help@example.test", reloaded.ProjectEmails["Support"]);
            // A positive CrossProjectId shows the server gave the new share an id instead of only
            // echoing the sent record back.
            Assert.Contains(reloaded.Project.CrossProjectSettings, x => x.CrossProjectId > 0 && x.ToProjectId == 2);
            // Reloaded, the page's shares are unchanged, so Sync Now runs without a save first.
            Assert.DoesNotContain((await api.Project.Admin.GetCrossProjectAsync()).CrossProjectSettings, x => x.HasUpdates);
            // A session on project 2 sees the global setting written from project 1, and it lists
            // module 1 as a cross-project child because of the share made above.
            var other = await (await _server.LoginAsync(projectId: 2)).Project.GetProjectConfigAsync();
            Assert.Equal("true", other.Project.GlobalSettings["DMR_Link_Cache_Enabled"]);
            Assert.Contains(1, other.Project.IsCrossProjectModuleChild);
        }

        [Fact]
        public async Task ModuleTabsGridColumnsDetailFieldsAndMenus_SavedShowAfterTheReload()
        {
            var api = await _server.LoginAsync();
            var config = await api.Project.GetProjectConfigAsync();
            // The Core entry at key 1; module id 1 is also set on the new detail custom field
            // below, and the assertions read the same entry back after the reload.
            var apps = config.Core[1];

            apps.Tabs.First(x => x.MsInternalName == "History").DisplayName = "Audit";
            await api.Project.Admin.UpdateTabsAsync(apps.Tabs);
            apps.GridColumns.First(x => x.MsInternalName == "AppVersion").IsVisibleGrid = false;
            await api.Project.Admin.UpdateGridAsync(apps.GridColumns);
            apps.DetailFields.First(x => x.MsInternalName == "LegacyId").IsReadOnly = true;
            await api.Project.Admin.UpdateDetailAsync(apps.DetailFields);
            // The added field has no SettingId yet; after the reload the single field with FieldId
            // 7 must carry a positive one, which shows that the server stored it as a new row.
            apps.DetailCustomFields.Add(new DetailViewCustomFieldConfig { ModuleId = 1, FieldId = 7, Width = 6 });
            await api.Project.Admin.UpdateDetailCustomFieldsAsync(apps.DetailCustomFields);
            // MenuItems sends the items flagged with updates; a hidden item leaves the visible menu.
            var categories = config.Core[14].DropdownMenus["Category"];
            categories[0].ItemValue = "Backlog";
            categories[1].IsVisible = false;
            // Both items are flagged, so the rename and the hide are each sent in the one call.
            categories.ForEach(x => x.HasUpdates = true);
            Assert.True(await api.Project.MenuItems.UpdateAsync(categories, true));

            var reloaded = await api.Project.GetProjectConfigAsync();
            Assert.Equal("Audit", reloaded.Core[1].TabDictionary["History"].DisplayName);
            Assert.False(reloaded.Core[1].GridColumns.First(x => x.MsInternalName == "AppVersion").IsVisibleGrid);
            Assert.True((await api.Project.Admin.GetDetailsFieldInfoAsync("Applications", "LegacyId")).IsReadOnly);
            Assert.True(Assert.Single(reloaded.Core[1].DetailCustomFields, x => x.FieldId == 7).SettingId > 0);
            // The hidden item stays in the full menu, so the count is still 2, while the visible
            // menu holds only the renamed item.
            Assert.Equal(2, reloaded.Core[14].DropdownMenus["Category"].Count);
            Assert.Equal("Backlog", Assert.Single(reloaded.Core[14].VisibleDropdownMenus["Category"]).ItemValue);
        }

        [Fact]
        public async Task ProcessWorkflow_NewProcessesGetIdsAndAreFoundByPath()
        {
            var api = await _server.LoginAsync();
            var processes = (await api.Project.GetProjectConfigAsync()).Core[1].RawProcessList;
            var name = Unique("Packaging");
            // The new process and its subprocess carry no ids; the whole list for module 1 is
            // sent, and the ids are read back after the reload.
            processes.Add(new ProcessItem { ProcessName = name, SubProcesses = [new SubProcessItem { SubProcessName = "Testing" }] });

            Assert.True(await api.Project.Processes.UpdateAsync(1, processes));

            var apps = (await api.Project.GetProjectConfigAsync()).Core[1];
            var process = Assert.Single(apps.RawProcessList, x => x.ProcessName == name);
            Assert.Contains(apps.VisibleProcessList, x => x.ProcessId == process.ProcessId);
            // With both ids 0 the lookup uses the path, the process name and subprocess name
            // joined by a backslash; the tuple checks that both ids found match the reloaded ones
            // and that the path comes back unchanged.
            var found = await api.Project.Processes.GetProcessByIdOrPathAsync(0, 0, name + "\\Testing", "Applications");
            Assert.Equal((process.ProcessId, process.SubProcesses[0].SubProcessId, name + "\\Testing"), (found.ProcessId, found.SubProcessId.Value, found.ProcessPath));
        }

        /// <summary>A new account with a welcome email, as the new user window makes it; the password is in the email.</summary>
        private static async Task<(NewOrEditUserAccount Account, string Password)> NewUserAsync(Session api)
        {
            var name = Unique("carol");
            var created = await api.Project.Accounts.CreateAsync(new NewOrEditUserAccount { UserName = name, Email = name + "@example.test", FirstName = "Carol" }, true);
            Assert.True(created.IsSuccess, created.StatusMsg);
            // Only queue entries from an hour before to an hour after now are read, and the unique
            // address leaves exactly one email for Assert.Single to find.
            var email = Assert.Single(await api.Common.GetEmailQueueAsync(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)), x => x.EmailTo == name + "@example.test");
            // The password is the text after the first "Password: " up to any second one, so the
            // test depends on the password closing the email body.
            return (created, email.Body.Split("Password: ")[1]);
        }

        [Fact]
        public async Task AccountsRoleGroupsAndBlueprintRules_ANewUserSignsInWithHisGroupsRoles()
        {
            var api = await _server.LoginAsync();
            // Roles are named by their text; HasUpdates marks the new group to be sent, and the
            // call returns the saved groups, with their new ids, of which exactly one is expected.
            var group = Assert.Single(await api.Project.Accounts.UpdateRoleGroupsAsync([new AdmRoleGroup { RoleGroupName = Unique("Packagers"), Roles = ["Application-Edit"], HasUpdates = true }]));
            var ruleName = Unique("Wave 1 only");
            await api.Project.Blueprints.CreateUpdateBlueprintRulesAsync([new AdmBlueprintRule { RuleName = ruleName, FolderIds = [1], HasUpdates = true }]);
            // The rule's id is read back by its unique name, since the create call's result is not
            // used.
            var rule = Assert.Single(await api.Project.Blueprints.GetBlueprintRulesAsync(), x => x.RuleName == ruleName);
            var (carol, password) = await NewUserAsync(api);

            // The accounts grid's menu: Roles-Add and BlueprintRules-Add on the selected account.
            await api.Project.Accounts.UpdateActionAsync(new UserAccountUpdateHelper([carol.UserId]) { ActionType = AccountAction.RoleGroupAdd, RoleIds = [group.RoleGroupId] });
            await api.Project.Accounts.UpdateActionAsync(new UserAccountUpdateHelper([carol.UserId]) { ActionType = AccountAction.BluePrintRuleAdd, BlueprintRuleIds = [rule.BlueprintRuleId] });

            // Filtering accounts by the new group's name must give only the new account, with the
            // one blueprint rule just added.
            var account = Assert.Single(await api.Project.Accounts.GetAccountsAsync(group.RoleGroupName, null));
            Assert.Equal((carol.UserName, rule.BlueprintRuleId), (account.UserName, Assert.Single(account.BlueprintRules).BlueprintRuleId));
            // Signing in with the emailed password and finding the group's role on the session
            // shows that the group assignment took effect for that user.
            var session = await _server.LoginAsync(carol.UserName, password);
            Assert.True(session.User.IsInRole("Application-Edit"));
            // SendUserMessage: only the chosen account gets the message.
            var text = Unique("Welcome aboard");
            await api.Project.Accounts.UpdateActionAsync(new UserAccountUpdateHelper([carol.UserId]) { ActionType = AccountAction.SendUserMessage, StringValue = text });
            // The recipient's own session must hold the message exactly once, while the
            // administrator's check, called with true, must not show it.
            Assert.Single(await session.Project.Accounts.CheckMessagesAsync(false, DateTime.Now.AddDays(-7)), x => x.Content == text);
            Assert.DoesNotContain(await api.Project.Accounts.CheckMessagesAsync(true, DateTime.Now.AddDays(-7)), x => x.Content == text);
            // A login token made for the new user opens a session of his own.
            var token = new Session();
            // The token is made from the new user's name and password and then used on a fresh
            // Session, so the session that opens belongs to that user and not to the
            // administrator.
            Assert.True((await token.LoginViaTokenAsync(_server.Url, 1, await api.Project.Accounts.CreateLoginTokenAsync(carol.UserName, password, null))).Succeeded);
            Assert.Equal(carol.UserName, token.User.UserName);
            // A wrong password gets no token, which the window reads as the failure.
            await Assert.ThrowsAsync<NullReferenceException>(() => api.Project.Accounts.CreateLoginTokenAsync(carol.UserName, "wrong", null));
        }

        [Fact]
        public async Task Accounts_ADisabledOrRemovedAccountCannotSignIn_AndADeletedGroupsRolesGo()
        {
            var api = await _server.LoginAsync();
            var (carol, password) = await NewUserAsync(api);
            var group = Assert.Single(await api.Project.Accounts.UpdateRoleGroupsAsync([new AdmRoleGroup { RoleGroupName = Unique("Testers"), Roles = ["Device-Edit"] }]));
            Assert.True(await api.Project.Accounts.AddAccountToRoleGroupAsync(carol.UserName, group.RoleGroupName));
            var session = await _server.LoginAsync(carol.UserName, password);
            // Checked from the new user's already open session for project 1, so the later false
            // answer shows that deleting the group revokes the role without a new login.
            Assert.True(await session.Project.Accounts.IsInRoleAsync("Device-Edit", 1));

            // Setting DeleteThis and sending the group again is how a role group is deleted.
            group.DeleteThis = true;
            await api.Project.Accounts.UpdateRoleGroupsAsync([group]);
            Assert.False(await session.Project.Accounts.IsInRoleAsync("Device-Edit", 1));

            await api.Project.Accounts.UpdateActionAsync(new UserAccountUpdateHelper([carol.UserId]) { ActionType = AccountAction.DisableAccount });
            Assert.Contains("disabled", (await new Session().LoginAsync(_server.Url, 1, carol.UserName, password)).Message);
            // Enabling again before removing means the next failed login is caused by the removal,
            // not by the earlier disable.
            await api.Project.Accounts.UpdateActionAsync(new UserAccountUpdateHelper([carol.UserId]) { ActionType = AccountAction.EnableAccount });
            await api.Project.Accounts.UpdateActionAsync(new UserAccountUpdateHelper([carol.UserId]) { ActionType = AccountAction.RemoveUserFromProject });
            Assert.False((await new Session().LoginAsync(_server.Url, 1, carol.UserName, password)).Succeeded);
            Assert.DoesNotContain(await api.Project.Accounts.GetAccountsAsync(null, null), x => x.UserName == carol.UserName);
        }

        [Fact]
        public async Task BlueprintTree_FoldersAndBlueprintsAreMadeFlaggedRenamedMovedAndRemoved()
        {
            var api = await _server.LoginAsync();
            var blueprints = api.Project.Blueprints;
            var root = await blueprints.GetBlueprintTreeAsync(null);
            var folderName = Unique("Wave");

            // The folder goes under the tree's root item, whose name the test expects to be
            // "Main".
            var folderId = await blueprints.CreateFolderAsync(new NewBlueprintPath(root.ItemId, folderName));
            // A path with a backslash makes a "Desktops" folder under the new folder and "Finance"
            // in it; the path is stored relative to the root, as the assertion on
            // created[0].BlueprintPath shows.
            var created = await blueprints.CreateBlueprintsAsync([new NewBlueprintPath(folderId, "Desktops\\Finance"), new NewBlueprintPath(folderId, "Laptop")]);
            await blueprints.SetBlueprintsFlagAsync(created.Select(x => x.BlueprintId).ToList(), 4);
            await blueprints.RenameBlueprintAsync(created[1].BlueprintId, "Laptops");
            // Moves "Laptops" into the folder of "Finance", so both blueprints end up under
            // "Desktops", as the tuple assertion below expects.
            await blueprints.MoveBlueprintAsync(created[1].BlueprintId, created[0].FolderId);
            await blueprints.SetFolderFlagsAsync(folderId, (int)BlueprintFolderFlags.HideAppsFolder);

            Assert.Equal("Main", root.ItemName);
            Assert.Equal(folderName + "\\Desktops\\Finance", created[0].BlueprintPath);
            var folder = Assert.Single((await blueprints.GetBlueprintTreeAsync(null)).SubItems, x => x.ItemName == folderName);
            // The HideAppsFolder flag makes the folder invisible at key 1 of IsVisible.
            Assert.False(folder.IsVisible[1]);
            Assert.Equal(BlueprintFolderFlags.HideAppsFolder, (await blueprints.GetBlueprintFolderByIdAsync(folderId)).FolderFlags);
            var desktops = Assert.Single(folder.SubItems);
            // Flags is a long, hence 4L; the order given expects "Finance" before "Laptops".
            Assert.Equal(new[] { ("Finance", 4L), ("Laptops", 4L) }, desktops.SubItems.Select(x => (x.ItemName, x.Flags)));
            Assert.Equal(created[1].BlueprintId, (await blueprints.GetBlueprintByPathAsync(folderName + "\\Desktops\\Laptops")).BlueprintId);
            Assert.True((await api.Project.GetProjectConfigAsync()).TryFindBlueprint(created[1].BlueprintId, out _));

            // Removing the folder also takes the blueprints inside it out of the project
            // configuration, as the next line checks.
            Assert.True(await blueprints.RemoveFolderAsync(folderId));
            Assert.False((await api.Project.GetProjectConfigAsync()).TryFindBlueprint(created[1].BlueprintId, out _));
        }

        [Fact]
        public async Task BlueprintFolders_AFolderIsNotMovedIntoItself_NorIntoABlueprint()
        {
            var blueprints = (await _server.LoginAsync()).Project.Blueprints;
            var folderId = await blueprints.CreateFolderAsync(new NewBlueprintPath(0, Unique("Wave")));
            var subFolderId = await blueprints.CreateFolderAsync(new NewBlueprintPath(folderId, "Sub"));
            var blueprint = await blueprints.CreateBlueprintAsync(new NewBlueprintPath(subFolderId, "Build"));

            // Moving a folder into its own subfolder, into itself or onto a blueprint id is
            // refused with false and no exception.
            Assert.False(await blueprints.MoveFolderAsync(folderId, subFolderId));
            Assert.False(await blueprints.MoveFolderAsync(folderId, folderId));
            Assert.False(await blueprints.MoveFolderAsync(subFolderId, blueprint.BlueprintId));
            Assert.True(await blueprints.MoveFolderAsync(subFolderId, 0));
            // With "Sub" moved to the top level (parent 0), the blueprint's path loses the old
            // parent folder's name.
            Assert.Equal("Sub\\Build", (await blueprints.GetBlueprintByIdAsync(blueprint.BlueprintId)).BlueprintPath);
        }

        [Fact]
        public async Task Maintenance_NewProjectUpkeepLogsAndSettingsExportImport_WhileTheLicenceStillRefuses()
        {
            var api = await _server.LoginAsync();
            var name = Unique("Project ");
            // "Copy this Project's configuration" ticks its processes and its surveys.
            var process = await api.Project.Processes.CreateAsync("Applications", Unique("Packaging"), 1);
            var survey = await api.Project.Surveys.CreateNewSurveyAsync(Unique("Readiness"), 1);

            var created = await api.Project.Admin.CreateProjectAsync(name, new NewProjectOptions(NewProjectOptions.ConfigType.Internal));
            // The new project's id comes back in Tag, which ExistsAsync must report for the same
            // name.
            var projectId = Convert.ToInt32(created.Tag);
            Assert.Equal(projectId, (await api.Project.Admin.ExistsAsync(name)).ProjectId);
            var other = await _server.LoginAsync(projectId: projectId);
            var copied = await other.Project.GetProjectConfigAsync();
            Assert.Equal(name, copied.Project.ProjectName);
            // The copied process keeps both the id and the name it had in the source project.
            Assert.Contains(copied.Core[1].RawProcessList, x => (x.ProcessId, x.ProcessName) == (process.ProcessId, process.ProcessName));
            Assert.Contains(copied.Core[1].SurveyList, x => x.SurveyName == survey.SurveyName);

            // Upkeep and self-update: plain answers, each in the server's log; nothing is run.
            Assert.Equal(MsMessageStatus.Warning, (await other.Project.Admin.RunHouseKeepingJobAsync("Purge_Old_Logs")).Status);
            Assert.Equal(MsMessageStatus.Warning, (await other.Project.Admin.StartMicroUpdateServiceAsync()).Status);
            await other.Project.Admin.UpdateMicroUpdateSettingsAsync(new MicroUpdateConfig { IsEnabled = true, FldrPath1 = "\\\\share\\in" });
            Assert.Equal("\\\\share\\in", (await other.Project.Admin.GetMicroUpdateSettingsAsync()).FldrPath1);
            // The file only has to exist and carry a unique name, which the last update log's
            // header must then contain; its content is not a real archive.
            var update = Path.Combine(Path.GetTempPath(), Unique("update") + ".zip");
            File.WriteAllText(update, "update");
            Assert.Equal(MsMessageStatus.Warning, (await other.Project.Admin.AutoUpdateAsync(update)).Status);
            Assert.Contains(Path.GetFileName(update), (await other.Project.Admin.GetLastUpdateLogAsync()).Header);
            // The log files come back as a zip archive held in memory, and its core.log must
            // record the housekeeping job asked for above.
            using var logs = new ZipArchive(new MemoryStream(await other.Project.Admin.GetCoreLogFilesAsync()));
            Assert.Contains("Purge_Old_Logs", new StreamReader(logs.GetEntry("core.log")!.Open()).ReadToEnd());

            // Settings export, a change, then the import puts the exported settings back.
            var export = Path.ChangeExtension(update, ".xlsx");
            // The export is taken before "Theme" is set, so the import puts back settings that
            // lack that key.
            File.WriteAllBytes(export, await other.Project.Admin.ExportSettingsAsync());
            await other.Project.Admin.UpdateGeneralAsync(new() { ["Theme"] = "Dark" });
            Assert.True(await other.Project.Admin.ImportSettingsAsync(export));
            Assert.DoesNotContain("Theme", (await other.Project.GetProjectConfigAsync()).Project.GeneralSettings.Keys);
            // The temporary files are deleted only at the end, since the import reads the export
            // file from disk.
            File.Delete(update);
            File.Delete(export);

            // Tag is true only for a valid licence; anything else, null included, passes.
            Assert.False((await other.Project.Admin.CheckLicenseAsync()).Tag is true);
        }

        [Fact]
        public async Task ProjectResourceFiles_UploadCommentReplaceDownloadAndRemove()
        {
            var api = await _server.LoginAsync();
            var file = Path.Combine(Path.GetTempPath(), Unique("guide") + ".txt");
            File.WriteAllText(file, "v1");
            var files = api.Project.ResourceFiles;

            // The resource goes to the session's own project; the attachment is then found by its
            // original file name, which is unique per run.
            Assert.True(await files.AddAsync(file, api.ProjectId, 0));
            var resource = Assert.Single(await files.GetAttachmentsAsync(api.ProjectId), x => x.FileNameOrig == Path.GetFileName(file));
            // The comment is set with an empty second argument and the comment text as the third,
            // for the one attachment id given.
            await files.UpdateAttachmentCommentAsync(new UpdateSingleProperty([resource.AttachmentId], "", "[Guides]"));
            File.WriteAllText(file, "v2");
            // The same path is uploaded again with new content, so the attachment keeps its id and
            // comment while its bytes change.
            Assert.True(await files.ReplaceAsync(resource.AttachmentId, file));

            Assert.Equal("[Guides]", (await files.GetAttachmentAsync(resource.AttachmentId)).Comment);
            // File.WriteAllText writes UTF-8 without a byte order mark, so decoding the downloaded
            // bytes as UTF-8 gives back exactly "v2".
            Assert.Equal("v2", Encoding.UTF8.GetString(await files.DownloadAttachmentAsync(resource.AttachmentId)));
            Assert.True(await files.RemoveAsync(api.ProjectId, resource.AttachmentId));
            Assert.DoesNotContain(await files.GetAttachmentsAsync(api.ProjectId), x => x.AttachmentId == resource.AttachmentId);
            File.Delete(file);
        }
    }
}
