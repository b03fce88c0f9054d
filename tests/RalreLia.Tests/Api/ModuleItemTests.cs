using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Import;
using RalreLia.Shared.Project.Notes;
using RalreLia.Shared.Project.Processes;
using Xunit;
using static RalreLia.Tests.Api.ServerFixture;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The module item jobs, on applications: grids, details, bulk actions, notes, links, import
    /// and sharing by email, called as the grid and details view models call them.
    /// </summary>
    [Collection("Server")]
    public class ModuleItemTests
    {
        private readonly ServerFixture _server;

        public ModuleItemTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task Grid_AllShowsEveryUsersItems_MyOnlyTheCallers()
        {
            // Both sessions are on project 2 so that All sees both users' items. The unique tag
            // keeps the count at exactly 2.
            var alice = await _server.LoginAsync(projectId: 2);
            var bob = await _server.LoginAsync("bob", "pw", 2);
            var tag = Unique("Grid");
            var mine = await alice.Applications.Crud.CreateAsync(new NewApplication(tag + " mine"));
            await bob.Applications.Crud.CreateAsync(new NewApplication(tag + " bob's"));

            var all = await alice.Applications.Filters.AllAsync(null, tag);
            var my = await alice.Applications.Filters.MyAsync(null, tag);

            // Ordering by AppId puts the creators' names in creation order.
            Assert.Equal(2, all.Count);
            Assert.Equal(mine.AppId, Assert.Single(my).AppId);
            Assert.Equal(tag + " mine", my[0].AppName);
            // Each row names its creator's account and when it was made.
            Assert.Equal(new[] { "Alice", "bob" }, all.OrderBy(x => x.AppId).Select(x => x.CreatedByDisplayName));
            Assert.All(all, x => Assert.NotNull(x.CreatedOn));
        }

        [Fact]
        public async Task CreateOpenAndSave_AnApplication()
        {
            var api = await _server.LoginAsync();
            // The process gets one sub-process, "Queued". The item is created by process names and
            // is expected to come back with the matching ids.
            var process = await api.Project.Processes.CreateAsync("Applications", Unique("Intake"), 1, "Queued", 1);

            // NewItemWindow sends the process and sub-process picked by name.
            var created = await api.Applications.Crud.CreateAsync(new NewApplication { AppName = "Editor", AppVendor = "Acme", AppVersion = "2.0", Process = process.ProcessName, SubProcess = "Queued" });
            var details = await api.Applications.Crud.GetByIdAsync(created.AppId);
            details.AppVersion = "2.1";
            var saved = await api.Applications.Crud.UpdateAsync(details);

            Assert.True(created.AppId > 0);
            Assert.Equal(("Acme", "Editor"), (details.AppVendor, details.AppName));
            Assert.Equal((process.ProcessId, process.SubProcesses.Single().SubProcessId), (details.ProcessId, details.SubProcessId));
            Assert.Equal("2.1", saved.AppVersion);
            // A fresh read shows the change was stored, not only echoed by UpdateAsync.
            Assert.Equal("2.1", (await api.Applications.Crud.GetByIdAsync(created.AppId)).AppVersion);
        }

        [Fact]
        public async Task LockArchiveAndDelete_SetTheItemsFlags()
        {
            var api = await _server.LoginAsync();
            var name = Unique("Bulk");
            var ids = new List<int> { (await api.Applications.Crud.CreateAsync(new NewApplication(name))).AppId };
            var update = api.ServiceLocator.Base(ModuleType.Applications).Update;

            Assert.Equal(MsMessageStatus.Success, (await update.LockAsync(ids, true)).Status);
            Assert.Equal(MsMessageStatus.Success, (await update.ArchiveAsync(ids, true)).Status);
            var item = await api.Applications.Crud.GetByIdAsync(ids[0]);
            Assert.True(item.IsLocked && item.IsArchived && !item.IsDeleted);

            // The grid shows archived and (not really) deleted items only when asked for them.
            var shown = new GridViewExtensions();
            // A fresh GridViewExtensions hides archived and deleted rows. The same object is
            // changed step by step, so each assert depends on the flags set before it.
            Assert.Empty(await api.Applications.Filters.AllAsync(shown, name));
            shown.IncludeArchived = true;
            Assert.Single(await api.Applications.Filters.AllAsync(shown, name));
            // With false as the last argument the row stays and is shown only with IncludeDeleted.
            // With true it is gone even when both flags are set.
            await update.DeleteAsync(ids, true, false);
            Assert.Empty(await api.Applications.Filters.AllAsync(shown, name));
            shown.IncludeDeleted = true;
            Assert.Single(await api.Applications.Filters.AllAsync(shown, name));

            await update.DeleteAsync(ids, true, true);
            Assert.Empty(await api.Applications.Filters.AllAsync(shown, name));
        }

        [Fact]
        public async Task Notes_AddedToAnItem_AreListedWithTheirAuthor_AndEdited()
        {
            var api = await _server.LoginAsync();
            var id = (await api.Applications.Crud.CreateAsync(new NewApplication(Unique("Noted")))).AppId;

            // The alert list ends in a comma and a space, and it still alerts exactly one user, as
            // the single message below shows.
            var added = await api.Applications.Notes.AddAsync(new NewNote(id, "Needs a licence key", 0, null, null, null) { AlertUserNames = "alice, " });
            var notes = await api.Applications.Notes.GetNotesAsync(id);

            Assert.Equal(MsMessageStatus.Success, added.Status);
            // The user AddNoteWindow alerts gets a message about the note.
            Assert.Equal("Needs a licence key", Assert.Single(await api.Project.Accounts.CheckMessagesAsync(false, DateTime.Now.AddDays(-7)), x => x.InstanceId == id && x.ModuleId == 1).Content);
            // Only messages for this item in module 1 are taken, because the message list spans
            // seven days on the shared server.
            var note = Assert.Single(notes);
            Assert.Equal(("Needs a licence key", "alice", api.User.UserId), (note.Note, note.AddedBy, note.AddedByUserId));

            // AddNoteWindow's edit: the text, process and public flag picked.
            (note.Note, note.ProcessId, note.IsPublic) = ("Key found", 3, true);
            // The note object read from the list is sent back as the update, so it must keep its
            // id.
            await api.Applications.Notes.UpdateAsync(note);
            var edited = Assert.Single(await api.Applications.Notes.GetNotesAsync(id));
            Assert.Equal(("Key found", 3, true), (edited.Note, edited.ProcessId, edited.IsPublic));
        }

        [Fact]
        public async Task Links_AddedFromAnApplication_ShowOnBothItems()
        {
            var api = await _server.LoginAsync();
            var (appName, hostName) = (Unique("Linked"), Unique("PC"));
            // The device's process is made Ready so that the link row's DeviceProcessStatus reads
            // "Ready".
            var imaging = await api.Project.Processes.CreateAsync("Devices", Unique("Imaging"), 1);
            imaging.StatusId = (int)ProcessStatus.Ready;
            await api.Project.Processes.UpdateAsync((int)ModuleType.Devices, new List<ProcessItem> { imaging });
            var app = (await api.Applications.Crud.CreateAsync(new NewApplication(appName))).AppId;
            var device = (await api.Devices.Crud.CreateAsync(new NewDevice { HostName = hostName, Process = imaging.ProcessName })).DeviceId;

            var added = await api.Applications.Links.AddLinksAsync(new List<int> { app }, (int)ModuleType.Devices, new List<int> { device });
            // The ninth flag is includeArchiveDeleted and the last one asks for the links as
            // before rationalisation. All other flags stay the same in each call of this test.
            var fromApp = await api.Applications.Links.GetLinksAsync(app, true, true, true, true, true, true, true, true, false, false, false, false);
            var fromDevice = await api.Devices.Links.GetLinksAsync(device, true, true, true, true, true, true, true, true, false, false, false, false);

            Assert.Equal(MsMessageStatus.Success, added.Status);
            var link = Assert.Single(fromApp.Item1);
            Assert.Equal((app, device, false), (link.AppId, link.DeviceId, link.IsRejected));
            Assert.Equal(link.LinkId, Assert.Single(fromDevice.Item1).LinkId);
            // The links grid shows each linked item by its stored names and its process's status.
            Assert.Equal((appName, hostName, "Ready"), (link.AppName, link.HostName, link.DeviceProcessStatus));
            // Both sides see the same stored names, not names looked up per side.
            Assert.Equal(appName, fromDevice.Item1[0].AppName);
            // The grid's device count is the application's links to devices.
            var counted = new GridViewExtensions { LinkCounts = { DeviceCount = true } };
            Assert.Equal(1, Assert.Single(await api.Applications.Filters.AllAsync(counted, appName)).DeviceCount);

            // The tab's toggles: links to an archived item only with includeArchiveDeleted; a superseded
            // application's links show against its successor unless asked for as before rationalisation.
            await api.ServiceLocator.Base(ModuleType.Devices).Update.ArchiveAsync(new List<int> { device }, true);
            Assert.Empty((await api.Applications.Links.GetLinksAsync(app, true, true, true, true, true, true, true, true, false, false, false, false)).Item1);
            Assert.Single((await api.Applications.Links.GetLinksAsync(app, true, true, true, true, true, true, true, true, true, false, false, false)).Item1);
            var successor = (await api.Applications.Crud.CreateAsync(new NewApplication(Unique("Successor")))).AppId;
            // After the supersede, the device's default view shows the link against the successor.
            // Only the last flag set to true gives back the original application.
            await api.Applications.Crud.SupersedeAsync(new List<int> { app }, successor, false);
            Assert.Equal(successor, Assert.Single((await api.Devices.Links.GetLinksAsync(device, true, true, true, true, true, true, true, true, false, false, false, false)).Item1).AppId);
            Assert.Equal(app, Assert.Single((await api.Devices.Links.GetLinksAsync(device, true, true, true, true, true, true, true, true, false, false, false, true)).Item1).AppId);

            // A user linked to both in one link: taking his applications' part out of it keeps his link with the device.
            var user = (await api.UserMigrations.Crud.CreateAsync(new NewUserMigration { SamAccount = Unique("u") })).MigrationId;
            // A single link joins the device, the application and the user.
            await api.Devices.Links.AddLinksAsync(new List<int> { device }, (int)ModuleType.Applications, new List<int> { app }, (int)ModuleType.UserMigrations, new List<int> { user });
            // Deleting the user's links to applications clears only the application part, so the
            // kept row has a device and a null AppId.
            await api.UserMigrations.Links.DeleteFromIdsToAllModuleTypeAsync(new List<int> { user }, (int)ModuleType.Applications, false);
            var kept = Assert.Single((await api.UserMigrations.Links.GetLinksAsync(user, true, true, true, true, true, true, true, true, true, false, false, true)).Item1);
            Assert.Equal((device, null), (kept.DeviceId, kept.AppId));
        }

        [Fact]
        public async Task ImportFromCsv_CreatesThenUpdatesMatchedItems()
        {
            var api = await _server.LoginAsync();
            var name = Unique("Imported");
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            var process = await api.Project.Processes.CreateAsync("Applications", Unique("Intake"), 1, "Queued", 1);
            var blueprint = await api.Project.Blueprints.CreateBlueprintAsync(new NewBlueprintPath(0, Unique("Imports") + "\\Wave"));
            var owner = (await ItemTabTests.CustomFormFieldAsync(api, CustomFormTypes.ApplicationCustomTab1.Id, "Owner", false)).ToString();
            // The legacy id is random, from 1 to int.MaxValue - 1, so the dependency lookup by
            // legacy id is unlikely to hit an item left by another run on the shared server.
            var legacyId = Random.Shared.Next(1, int.MaxValue);
            var runtime = (await api.Applications.Crud.CreateAsync(new NewApplication(Unique("Runtime")) { LegacyId = legacyId })).AppId;
            // The unit's name is the text written into the Unit cell, and the imported item is
            // expected to report it back.
            var unit = (await api.DeploymentUnits.Crud.CreateAsync(new NewDeploymentUnit(Unique("Wave"), (int)ModuleType.Applications))).DeployUnit;
            var contract = new ImportDataContract
            {
                TargetModule = (int)ModuleType.Applications, FileType = ImportDataContract.FileTypes.Csv, StartDataRowIndex = 1,
                CreateIfNotFound = true, UpdateIfFound = true,
                // ImportDataViewModel's match keys for applications, as checked at first.
                MatchOnKey = new List<string> { "matchOnAppId", "matchOnCustomerId", "matchOnCurrentName" },
                ImportDetailFields = new List<ImportContractField> { new(0, "AppName"), new(1, "AppVendor"), new(2, "CustomerId") },
                // The page's other choices: a custom-form column (also matched on), special fields (a
                // note, a dependency on an item by its legacy id, a deployment unit), a process and a blueprint.
                MatchOnCustom = new List<ImportContractField> { new(3, owner) }, ImportCustomFields = new List<ImportContractField> { new(3, owner) },
                ImportSpecialFields = new List<ImportContractField> { new(4, "IsArchived"), new(5, "NoteText"), new(6, "DependencyChildLegacyId"), new(7, "DeployUnitName") },
                MoveToProcessId = process.ProcessId, MoveToSubProcessId = process.SubProcesses.Single().SubProcessId, AddToBlueprint1Id = blueprint.BlueprintId,
            };
            var update = api.ServiceLocator.Base(ModuleType.Applications).Update;
            try
            {
                // The vendor cell is quoted because it holds a comma, so the parser must keep it
                // as one field; "Acme, Inc." comes back whole from the import.
                File.WriteAllText(file, $"Name,Vendor,Customer,Owner,Archived,Note,Needs,Unit\n\"{name}\",\"Acme, Inc.\",C1,Team A,false,Hi,{legacyId},{unit}\n");
                var first = await update.ImportDataFromFileAsync(file, contract);
                // Renamed: found by its Owner value.
                File.WriteAllText(file, $"Name,Vendor,Customer,Owner,Archived,Note,Needs,Unit\n\"{name} 2\",\"Acme, Inc.\",C2,Team A,true,,,\n");
                var second = await update.ImportDataFromFileAsync(file, contract);

                Assert.True(first.IsSuccess, first.ErrorMessage);
                Assert.Equal((1, 1, 1, 1, 1), (first.RowsCount, first.CreatedCount, first.CustomFieldsUpdatesMadeCount, first.ProcessMovedCount, first.BlueprintsAddedCount));
                Assert.Equal((1, 1, 1), (first.NotesAddedCount, first.DependenciesAddedCount, first.DeployUnitsAddedCount));
                Assert.Empty(first.InvalidDataLog);
                // Worked: one matched item, no new item, two detail changes (the name and the
                // customer id, while the vendor is unchanged) and one archive from the Archived
                // cell.
                Assert.Equal((1, 0, 2, 1), (second.UpdatableItemsMadeCount, second.CreatedCount, second.DetailsUpdatesMadeCount, second.ArchivedCount));
                Assert.Contains("Created: 1", first.GetReport(true, "Applications"));
                // IncludeArchived is needed because the second file archived the item. The search
                // text is the first name, which the new name still contains.
                var app = Assert.Single(await api.Applications.Filters.AllAsync(new GridViewExtensions { IncludeArchived = true }, name));
                Assert.Equal((name + " 2", "Acme, Inc.", "C2", process.ProcessName, unit), (app.AppName, app.AppVendor, app.CustomerId, app.Process, app.DeployUnit));
                Assert.Equal("Hi", Assert.Single(await api.Applications.Notes.GetNotesAsync(app.AppId)).Note);
                // The dependency was resolved from the legacy id in the Needs cell, so it points
                // at the runtime application.
                Assert.Equal(runtime, Assert.Single((await api.ServiceLocator.Base(ModuleType.Applications).Dependencies.GetDependenciesAsync(app.AppId, false, false, false, 1)).Items).InstanceId);
                Assert.Equal(blueprint.BlueprintPath, (await api.ServiceLocator.Base(ModuleType.Applications).Blueprints.GetBlueprintPathsAsync(app.AppId))[blueprint.BlueprintId]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task ShareByEmail_QueuesAnEmail_WhichCanBeRemoved()
        {
            var api = await _server.LoginAsync();
            var id = (await api.Applications.Crud.CreateAsync(new NewApplication(Unique("Shared")))).AppId;

            await api.Emails.ShareItemsViaEmailAsync(ModuleType.Applications, new List<string> { "alice" }, "Please check", new List<int> { id });
            // The queue is read over a window from 8 hours back to 14 days ahead, and the email is
            // picked out by item id because the queue is shared.
            var queue = await api.Common.GetEmailQueueAsync(DateTime.Now.AddHours(-8), DateTime.Now.AddDays(14));

            var email = Assert.Single(queue, x => x.InstanceId == id);
            // IsSent is false: sharing only queues the email.
            Assert.Equal(("alice@example.test", "Please check", false), (email.EmailTo, email.Body, email.IsSent));
            // Queued emails are removed by their EmailCentreId, not by the item id.
            await api.Common.RemoveEmailsFromQueueAsync(new List<int> { email.EmailCentreId });
            Assert.DoesNotContain(await api.Common.GetEmailQueueAsync(DateTime.Now.AddHours(-8), DateTime.Now.AddDays(14)), x => x.InstanceId == id);
        }
    }
}
