using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Applications.AppConfidenceEngine;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Import;
using RalreLia.Shared.Project.Links;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Settings.Modules.CoreSettings;
using Xunit;
using static RalreLia.Tests.Api.ServerFixture;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The module-specific jobs: application rationalisation, deployment-unit scheduling, the task
    /// board, contacts and the link import, called as their view models call them.
    /// </summary>
    [Collection("Server")]
    public class SpecificTests
    {
        private readonly ServerFixture _server;

        public SpecificTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task Rationalisation_SupersedeAcceptReject_ThenApprovedRecommendations()
        {
            var api = await _server.LoginAsync();
            var name = Unique("Editor");
            // Every app shares one name, so the vendor and version fields are all that set the
            // three apart.
            async Task<int> App(string vendor, string version) => (await api.Applications.Crud.CreateAsync(new NewApplication { AppName = name, AppVendor = vendor, AppVersion = version })).AppId;
            // The middle app's lower-case vendor is the one delta the recommendation report finds
            // further down.
            var (old, other, newest) = (await App("Acme", "1.9"), await App("acme", "1.10"), await App("Acme", "2.0"));
            var crud = api.Applications.Crud;

            // ApplicationGridViewModel: supersede to an existing app, accept, reject.
            Assert.Equal(MsMessageStatus.Success, (await crud.SupersedeAsync(new List<int> { old }, newest, moveFromIdsToRationalised: true)).Status);
            await crud.AcceptAsync(new List<int> { newest });
            await crud.RejectAsync(new List<int> { other });
            var superseded = await crud.GetByIdAsync(old);
            // With moveFromIdsToRationalised set, the superseded app's status becomes
            // "Rationalised". SupersededTo reads vendor, name and version joined by spaces, e.g.
            // "Acme Editor… 2.0".
            Assert.Equal((newest, "Rationalised", $"Acme {name} 2.0"), (superseded.SupersededBy, superseded.AppStatus, superseded.SupersededTo));
            Assert.Equal((int)AppStatus.Rejected, (await crud.GetByIdAsync(other)).AppStatusId);
            // The supersede picker's grid: accepted and pending applications only.
            var picker = new GridViewExtensions { AppPendingQueue = { ShowAccepted = true, ShowPending = true } };
            // The old app is now rationalised and the other rejected, so the accepted app is the
            // only row left in the picker.
            Assert.Equal(newest, Assert.Single(await api.Applications.Filters.AllAsync(picker, name)).AppId);
            // The history tab shows what the supersede changed.
            var history = await api.ServiceLocator.Base(ModuleType.Applications).History.GetDetailsHistoryAsync(old, null, null, false);
            // History keeps the new SupersededBy as the target's id in string form.
            Assert.Equal(newest.ToString(), Assert.Single(history, x => x.PropertyLabel == "SupersededBy").NewValue);

            // AppAceApproveWindow: load the recommendations, approve every delta ("Approve-All-All"), save.
            var ids = new List<int> { old, other, newest };
            var report = await api.Applications.Rationalisation.GetAppRatRecommendationsAsync(ids);
            Assert.True(report.IsSuccess);
            // Only rows with a delta go to the approve call; the other two apps produce none.
            var changes = report.Items.Where(x => x.AnyDelta).ToList();
            var item = Assert.Single(changes);
            Assert.Equal((other, "Acme", AppStatusToEnum.Superseded), (item.AppId, item.AppVendorTo, item.AppStatusToEnum));
            // An approval field set to its delta approves just the fields that differ, as the
            // window's approve-all does.
            changes.ForEach(x => (x.ApproveAppVendor, x.ApproveStatus) = (x.AppVendorDelta, x.AppStatusDelta));
            await api.Applications.Rationalisation.ApproveAppRatRecommendationsAsync(changes);
            var approved = await crud.GetByIdAsync(other);
            Assert.Equal(("Acme", newest), (approved.AppVendor, approved.SupersededBy));
            // A second report shows no delta, so the approval was saved and not just echoed back.
            Assert.DoesNotContain((await api.Applications.Rationalisation.GetAppRatRecommendationsAsync(ids)).Items, x => x.AnyDelta);

            // Clear the rationalisation: no target, not moved to Rationalised.
            await crud.SupersedeAsync(new List<int> { old }, null, moveFromIdsToRationalised: false);
            Assert.Null((await crud.GetByIdAsync(old)).SupersededBy);
        }

        [Fact]
        public async Task DeploymentUnitScheduling_SlotsBlocksAutoScheduleAndItems()
        {
            var api = await _server.LoginAsync();
            var du = api.DeploymentUnits;
            // The unit starts and ends on the same day, so each rule gives a single slot row.
            var day = DateTime.Today.AddDays(7);
            var unit = (await du.Crud.CreateAsync(new NewDeploymentUnit(Unique("Wave"), (int)ModuleType.Devices) { StartDate = day, EndDate = day })).DeployUnitId;
            var devices = new List<int>();
            for (var i = 0; i < 3; i++)
            {
                devices.Add((await api.Devices.Crud.CreateAsync(new NewDevice { HostName = Unique("PC") })).DeviceId);
            }

            // A rule of slots from the hour for an hour, every day.
            static SlotScheduleGlobalConfig Rule(int hour, int slots) => new()
            {
                StartTime = TimeSpan.FromHours(hour), EndTime = TimeSpan.FromHours(hour + 1), NumOfSlots = slots,
                Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true,
            };

            // The schedule config tab: the unit's own rule of two slots a day from 9 to 10, saved.
            var config = await du.GetScheduleConfigAsync(unit, "slot");
            // A 9:00 to 10:00 window with two slots, on every day of the week, so the chosen day
            // is always covered whatever weekday it falls on.
            config.SlotConfig.Add(Rule(9, 2));
            Assert.Equal(MsMessageStatus.Success, (await du.UpdateSlotScheduleAsync(unit, config)).Status);
            await du.AddItemsAsync(unit, devices, (int)ModuleType.Devices);
            // The unit's schedule grid: the items of its target module in it.
            Assert.Equal(devices, (await api.Devices.Filters.ByDeployUnitIdAsync(unit, new GridViewExtensions())).Select(x => x.DeviceId));
            var slot = Assert.Single((await du.GetScheduleConfigAsync(unit, "slot")).SlotUtilisation);
            // The slot row starts at 9:00 on the unit's day with both of its places free.
            Assert.Equal((day.AddHours(9), 2), (slot.SlotsStartTime, slot.FreeSlots));

            // One slot blocked leaves room for one device of the three.
            await du.BlockDeploymentUnitSlotsAsync(unit, new List<DateTime> { slot.SlotsStartTime });
            var auto = await du.AutoScheduleMigrationSlotsByInstanceIdsAsync((int)ModuleType.Devices, devices, null, null, 0, false);
            // One device fits in the remaining place and the other two get none, so the result is
            // a Warning and not Success.
            Assert.Equal((1, 2), (auto.GetUpdatedIds().Count, auto.GetNoSlotsIds().Count));
            Assert.Equal(MsMessageStatus.Warning, auto.GetApiClientResult().Status);
            // Unblocking restores the second place for the manual picks below.
            await du.UnblockDeploymentUnitSlotsAsync(unit, new List<DateTime> { slot.SlotsStartTime });

            // Picking the slot for another device fills it; a third is refused unless overbooked.
            var rest = devices.Except(auto.GetUpdatedIds()).ToList();
            // This fills the second place; the auto-scheduled device already holds the first.
            Assert.Equal(MsMessageStatus.Success, (await du.UpdateSpecificMigrationSlotsAsync(unit, rest.Take(1).ToList(), slot.SlotsStartTime, true, false)).Status);
            // The slot is full and overbooking is left off, so the third device is refused with a
            // Warning.
            Assert.Equal(MsMessageStatus.Warning, (await du.UpdateSpecificMigrationSlotsAsync(unit, rest.Skip(1).ToList(), slot.SlotsStartTime, true, false)).Status);
            Assert.Equal(0, Assert.Single(await du.GetMigrationSlotsAsync(unit)).FreeSlots);
            // The slot end is its start plus the rule's one hour: 9:00 + 1h = 10:00.
            Assert.Equal(day.AddHours(10), (await api.Devices.Crud.GetByIdAsync(rest[0])).DeployUnitSlotEnd);
            // The unit's schedule grid: each item's self-schedule link (by its key) and slot status.
            var schedule = await api.Devices.Filters.ByDeployUnitIdAsync(unit, new GridViewExtensions { SelfSchedule = { IncSelfScheduleLink = true, IncSlotStatus = true } });
            var picked = schedule.Single(x => x.DeviceId == rest[0]);
            // The self-schedule link ends in the item's RandomKey.
            Assert.EndsWith("/" + picked.RandomKey, picked.ExtSelfScheduleLink);
            Assert.Equal(("Booked", "Not booked"), (picked.ExtSelfScheduleStatus, schedule.Single(x => x.DeviceId == rest[1]).ExtSelfScheduleStatus));

            // Clearing a slot and removing a device from the unit.
            Assert.Single((await du.ClearMigrationSlotsByInstanceIdsAsync((int)ModuleType.Devices, rest.Take(1).ToList())).GetUpdatedIds());
            await du.RemoveItemsAsync(rest.Skip(1).ToList(), (int)ModuleType.Devices);
            Assert.Null((await api.Devices.Crud.GetByIdAsync(rest[1])).DeployUnitId);
            // Only the auto-scheduled device still holds a place: one used slot.
            Assert.Equal(1, Assert.Single(await du.GetMigrationSlotsAsync(unit)).UsedSlots);

            // The portal's self-schedule settings for devices: a global rule of one slot from 14:00
            // and applications on the first related tab; the unit then takes the global schedule.
            var portal = await api.Project.Portal.GetSelfScheduleConfigAsync((int)ModuleType.Devices);
            // Related tab 1 is the one GetRelatedItemsAsync reads at the end, with tab number 1.
            portal.RelatedModule1Id = (int)ModuleType.Applications;
            portal.GlobalSlotConfig = new() { Rule(14, 1) };
            // [HostName] is a keyword the request email fills from each device.
            portal.RequestEmailContent = "Pick a slot for [HostName]";
            await api.Project.Portal.UpdateSelfScheduleConfigAsync(portal);
            // The schedule tab's Request email: the saved content, its keywords filled from the device.
            await api.Emails.SendSelfScheduleEmailsByModuleAsync(ModuleType.Devices, rest.Take(1).ToList(), "Request", new EmailOptions(null, 0, false, 0));
            var hostName = (await api.Devices.Crud.GetByIdAsync(rest[0])).HostName;
            // A window of one hour either side of now catches the email that was just queued.
            Assert.Contains(await api.Common.GetEmailQueueAsync(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)), x => x.Body == "Pick a slot for " + hostName);
            var details = await du.Crud.GetByIdAsync(unit);
            // The unit now follows the portal's global rules, so its own 9:00 rule no longer
            // applies.
            details.UseGlobalSchedule = true;
            await du.Crud.UpdateAsync(details);
            // The single slot moves to 14:00, the start of the global rule.
            Assert.Equal(day.AddHours(14), Assert.Single(await du.GetMigrationSlotsAsync(unit)).SlotsStartTime);
            // The schedule config grouped by day: the day's slots of a second global rule and the
            // first make one, from the first start to the last end, their slots summed.
            portal.GlobalSlotConfig.Add(Rule(16, 2));
            await api.Project.Portal.UpdateSelfScheduleConfigAsync(portal);
            var grouped = Assert.Single((await du.GetScheduleConfigAsync(unit, "day")).SlotUtilisation);
            Assert.Equal((day.AddHours(14), day.AddHours(17), 3), (grouped.SlotsStartTime, grouped.SlotsEndTime, grouped.TotalSlots));
            var app = (await api.Applications.Crud.CreateAsync(new NewApplication(Unique("Related")))).AppId;
            // The device whose slot was cleared is still in the unit, so its linked application
            // shows on related tab 1.
            await api.Devices.Links.AddLinksAsync(new List<int> { rest[0] }, (int)ModuleType.Applications, new List<int> { app });
            Assert.Equal(app, ((ApplicationsList)Assert.Single(await du.GetRelatedItemsAsync(unit, 1, (int)ModuleType.Applications))).AppId);
        }

        [Fact]
        public async Task TaskBoard_CreateThenTagAndUntagTasks()
        {
            // Project 2, where another user adds a task further down.
            var api = await _server.LoginAsync(projectId: 2);
            var subject = Unique("Board");
            var board = new GridViewExtensions();

            // TaskManagerViewModel: a new task, then the board's tag menu on the selected cards.
            var first = (await api.Tasks.Crud.CreateAsync(new NewTask(subject + " one"))).TaskId;
            var second = (await api.Tasks.Crud.CreateAsync(new NewTask(subject + " two"))).TaskId;
            // Tags go on by id, with the name passed alongside; 7 goes on both cards and 9 only on
            // the first.
            await api.Tasks.Crud.AddTagAsync(new List<int> { first, second }, 7, false, "Urgent");
            await api.Tasks.Crud.AddTagAsync(new List<int> { first }, 9, false, "Later");
            await api.Tasks.Crud.RemoveTagAsync(new List<int> { second }, 7, false, "Urgent");

            var cards = (await api.Tasks.Filters.AllAsync(board, subject)).OrderBy(x => x.Subject).ToList();
            // Ordering by subject puts "one" before "two". The ids keep the order they were added.
            // A card with no tags left can carry null, hence the fallback to "".
            Assert.Equal(new[] { "7,9", "" }, cards.Select(x => x.TagIdList ?? ""));
            // The tag names follow the same order as the ids.
            Assert.Equal("Urgent,Later", cards[0].TagList);
            Assert.Equal(new[] { 7, 9 }, (await api.Tasks.Crud.GetByIdAsync(first)).TagIds);

            // The board's update-field menu sets a list field to an option of its menu, by id; the
            // grid's dropdown filter then finds the task by the option's text.
            var blocked = new MenuItemViewDto("Tasks", "Category", Unique("Blocked")) { HasUpdates = true };
            await api.Project.MenuItems.UpdateAsync(new List<MenuItemViewDto> { blocked }, true);
            // The new option's MenuItemId is looked up by its text in the project's Tasks
            // "Category" dropdown.
            var option = (await api.Project.GetProjectConfigAsync()).Core[(int)ModuleType.Tasks].DropdownMenus["Category"].Single(x => x.ItemValue == blocked.ItemValue).MenuItemId;
            // A list field is set by the option's id in string form, not by its text.
            await api.Tasks.Update.UpdatePropertyAsync(new UpdateSingleProperty(new List<int> { first }, "Category", option.ToString()));
            var categorised = await api.Tasks.Crud.GetByIdAsync(first);
            // The task then carries both the option's text and its id.
            Assert.Equal((blocked.ItemValue, option), (categorised.Category, categorised.CategoryId));
            Assert.Equal(first, Assert.Single(await api.Tasks.Filters.FilterAsync("Category", blocked.ItemValue, board)).TaskId);
            // The team menu assigns a user; its Clear (-1) takes him off again.
            await api.Tasks.Update.UpdatePropertyAsync(new UpdateSingleProperty(new List<int> { first }, "AssignedTo", "alice"));
            Assert.Equal("alice", (await api.Tasks.Crud.GetByIdAsync(first)).AssignedTo);
            // "-1" is the menu's Clear; afterwards the field may come back null or empty.
            await api.Tasks.Update.UpdatePropertyAsync(new UpdateSingleProperty(new List<int> { first }, "AssignedTo", "-1"));
            Assert.True(string.IsNullOrEmpty((await api.Tasks.Crud.GetByIdAsync(first)).AssignedTo));

            // "My tasks only": another user's task is left off the board.
            await (await _server.LoginAsync("bob", "pw", 2)).Tasks.Crud.CreateAsync(new NewTask(subject + " bob's"));
            // Without the filter the board shows the other user's task too: 2 + 1 = 3.
            Assert.Equal(3, (await api.Tasks.Filters.AllAsync(board, subject)).Count);
            board.MyItemsOnly = true;
            Assert.Equal(2, (await api.Tasks.Filters.AllAsync(board, subject)).Count);

            // The task's related items: the one it was made for and one it was added to from a grid.
            var (app, device) = ((await api.Applications.Crud.CreateAsync(new NewApplication(Unique("For")))).AppId, (await api.Devices.Crud.CreateAsync(new NewDevice { HostName = Unique("PC") })).DeviceId);
            var task = (await api.Tasks.Crud.CreateAsync(new NewTask(subject + " linked") { LinkedModuleId = (int)ModuleType.Applications, LinkedInstanceIds = { app } })).TaskId;
            await api.ServiceLocator.Base(ModuleType.Devices).Tasks.AddExistingTaskAsync(new AddExistingTasks(new List<int> { task }, new List<int> { device }));
            // Sorting the pairs by module id keeps the assert independent of the order they come
            // back in.
            Assert.Equal(new[] { (1, app), (3, device) }, (await api.Tasks.Crud.GetLinkedItemsAsync(task)).Select(x => (x.ModuleId, x.InstanceId)).OrderBy(x => x));
        }

        [Fact]
        public async Task Contacts_GridDetailsAndSearch()
        {
            var api = await _server.LoginAsync();
            // The last name, with any spaces removed, is also the search text further down.
            var last = Unique("Smith").Replace(" ", "");

            // ContactGridViewModel: create, then the grid with related counts.
            var contact = await api.Contacts.Crud.CreateAsync("Ann", last, "ann@example.test", "0100");
            // GetAllAsync(true) fills RelatedCount; a new contact has 0.
            var row = Assert.Single(await api.Contacts.Crud.GetAllAsync(true), x => x.ContactId == contact.ContactId);
            Assert.Equal((last, 0), (row.LastName, row.RelatedCount));

            // ContactDetailsViewModel: open, save, the related items tab.
            var details = await api.Contacts.Crud.GetByIdAsync(contact.ContactId);
            details.PhoneWork = "0200";
            await api.Contacts.Crud.UpdateAsync(details, false);
            Assert.Equal("0200", (await api.Contacts.Crud.GetByIdAsync(contact.ContactId)).PhoneWork);
            Assert.Empty(await api.Contacts.Crud.GetRelatedInstancesAsync(contact.ContactId));

            // An item's contacts tab searches contacts and user migrations, and adds the contact.
            var user = (await api.UserMigrations.Crud.CreateAsync(new NewUserMigration("Bob", last, "bsmith", "CORP"))).MigrationId;
            var found = await api.Contacts.Crud.SearchAsync(last, true);
            // Each hit has 0 in whichever id it does not carry: the contact row has no migration
            // and the migration row has no contact.
            Assert.Equal(new[] { (12, contact.ContactId, 0), (2, 0, user) }, found.Select(x => (x.ModuleId, x.ContactId, x.MigrationId)));
            // With false only the contact is found and the user migration is left out.
            Assert.Single(await api.Contacts.Crud.SearchAsync(last, false));
            Assert.True(await api.ServiceLocator.Base(ModuleType.UserMigrations).Contacts.AddAsync(user, contact.ContactId, 0));

            // The contact's related items, its related count and the user migration's contacts.
            var related = Assert.Single(await api.Contacts.Crud.GetRelatedInstancesAsync(contact.ContactId));
            // The contact's related item is the user migration it was added to.
            Assert.Equal((2, user), (related.ModuleId, related.InstanceId));
            Assert.Equal(1, Assert.Single(await api.Contacts.Crud.GetAllAsync(true), x => x.ContactId == contact.ContactId).RelatedCount);
            Assert.Equal(contact.ContactId, Assert.Single(await api.Contacts.Crud.GetContactsByMigrationIdAsync(user)).ContactId);
        }

        [Fact]
        public async Task ImportLinksFromExcel_PreviewsThenLinksTheNamedItems()
        {
            var api = await _server.LoginAsync();
            var (appName, hostName) = (Unique("Viewer"), Unique("PC"));
            var app = (await api.Applications.Crud.CreateAsync(new NewApplication(appName))).AppId;
            var device = (await api.Devices.Crud.CreateAsync(new NewDevice { HostName = hostName })).DeviceId;
            // A Guid file name in the temp folder keeps runs apart; finally deletes the file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // ImportLinksViewModel.BuildImportDataContract: header row skipped, one column per module.
            var contract = new ImportLinksContract
            {
                FileType = ImportLinksContract.FileTypes.Excel, StartDataRowIndex = 1, LinkTag = "Imported",
                AppLinkFields = { new ImportContractField(0, "AppName") }, DeviceLinkFields = { new ImportContractField(1, "HostName") },
            };
            try
            {
                using (var workbook = new XLWorkbook())
                {
                    var sheet = workbook.AddWorksheet("Links");
                    sheet.Cell(1, 1).Value = "Application";
                    sheet.Cell(1, 2).Value = "Device";
                    sheet.Cell(2, 1).Value = appName;
                    sheet.Cell(2, 2).Value = hostName;
                    sheet.Cell(3, 1).Value = appName;
                    // A host with no device is counted as invalid, so its row makes no link.
                    sheet.Cell(3, 2).Value = "unknown-host";
                    workbook.SaveAs(file);
                }

                // true previews the import: the counts come back but nothing is linked.
                var preview = await api.Links.ImportFromFileAsync(file, contract, true);
                Assert.Equal((1, 1), (preview.LinksCreated, preview.InvalidDevicesCount));
                Assert.Empty((await api.Applications.Links.GetLinksAsync(app, true, true, true, true, true, true, true, true, false, false, false, false)).Item1);

                var imported = await api.Links.ImportFromFileAsync(file, contract, false);
                // Importing again finds the link already there: 0 created, 1 existing.
                var again = await api.Links.ImportFromFileAsync(file, contract, false);
                Assert.Contains("Created: 1", imported.GetOneLineReport());
                Assert.Equal((0, 1), (again.LinksCreated, again.ExistingLinks));
                // The application's links tab shows the link and its tag.
                var link = Assert.Single((await api.Applications.Links.GetLinksAsync(app, true, true, true, true, true, true, true, true, false, false, false, false)).Item1);
                Assert.Equal((device, hostName, "Imported"), (link.DeviceId, link.HostName, link.LinkTags));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task ImportLinkRows_CreateMissingItems_ThenRejectAndDeleteTheirLinks()
        {
            var api = await _server.LoginAsync();
            var (user, app, host) = (Unique("u"), Unique("App"), Unique("PC"));
            var rows = new ImportUserAppDeviceLinkContract
            {
                UserMatchField = "SamAccount", AppMatchField = "AppName", DeviceMatchField = "HostName", CreateMissingItems = true,
                Rows = { new ImportUserAppDeviceLinkContract.Row { User = user, App = app, Device = host } },
            };

            // With CreateMissingItems on, the user, the app and the device are all created, one of
            // each.
            var log = await api.Links.ImportUserAppDeviceLinksAsync(rows);
            var appId = Assert.Single(await api.Applications.Filters.AllAsync(null, app)).AppId;
            var linkId = Assert.Single(await api.Links.SearchLinksIdsOnlyAsync(new LinkSearcher { LimitToAppIds = { appId } }));
            Assert.Equal((1, 1, 1, 1), (log.LinksCreated, log.CreatedUsersCount, log.CreatedAppsCount, log.CreatedDevicesCount));
            // One link of three items: three pairs in the short form.
            Assert.Equal(3, (await api.Links.SearchLiteLinksAsync(new LinkSearcher { LimitToLinkIds = { linkId } })).Count);

            // The same rows from a sheet: the contract checked against header rows, then rejected and deleted.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            // No StartDataRowIndex is set, so the file's only line is read as data: app in column
            // 0, user in column 1.
            var contract = new ImportLinksContract { FileType = ImportLinksContract.FileTypes.Csv, AppLinkFields = { new ImportContractField(0, "AppName") }, UserLinkFields = { new ImportContractField(1, "SamAccount") } };
            try
            {
                File.WriteAllText(file, $"{app},{user}\n");
                // The header must supply every mapped column: two names cover indices 0 and 1, but
                // one name leaves index 1 without a column.
                Assert.Equal(MsMessageStatus.Success, (await api.Links.ValidateLinksImportContractAsync(contract, "Application,User")).Status);
                Assert.Equal(MsMessageStatus.Error, (await api.Links.ValidateLinksImportContractAsync(contract, "Application")).Status);
                contract.ImportLinkAction = ImportLinkActions.Reject;
                // A rejected link drops out of the default search and is found again only with
                // IncludeRejectedLinks.
                Assert.Equal(1, (await api.Links.ImportFromFileAsync(file, contract, false)).LinksRejected);
                Assert.Empty(await api.Links.SearchLinksIdsOnlyAsync(new LinkSearcher { LimitToAppIds = { appId } }));
                Assert.True(Assert.Single(await api.Links.SearchFullLinksAsync(new LinkSearcher { LimitToAppIds = { appId }, IncludeRejectedLinks = true })).IsRejected);
                contract.ImportLinkAction = ImportLinkActions.DeleteWhole;
                // DeleteWhole also removes a link that has already been rejected.
                Assert.Equal(1, (await api.Links.ImportFromFileAsync(file, contract, false)).LinksDeleted);
                Assert.Empty(await api.Links.SearchLinksIdsOnlyAsync(new LinkSearcher { LimitToAppIds = { appId }, IncludeRejectedLinks = true }));
                // Made again, DeletePartial takes only the user out: the application keeps its link with the device.
                await api.Links.ImportUserAppDeviceLinksAsync(rows);
                contract.ImportLinkAction = ImportLinkActions.DeletePartial;
                Assert.Equal(1, (await api.Links.ImportFromFileAsync(file, contract, false)).LinksDeleted);
                var kept = Assert.Single(await api.Links.SearchFullLinksAsync(new LinkSearcher { LimitToAppIds = { appId } }));
                // The row named the app and the user, so only the user leaves the link; the device
                // stays with the app.
                Assert.Equal((null, host), (kept.MigrationId, kept.HostName));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task LinkTags_AddedByIdShowByName_AndNarrowTheSearch()
        {
            // Project 2's link tags, as the administration saves them.
            var api = await _server.LoginAsync(projectId: 2);
            // Tag id 4 is named "Pilot" in this project's core settings.
            await api.Project.Admin.UpdateCoreAsync(new CoreSettings { LinkTagsVisible = { new MenuItemViewDto { MenuItemId = 4, ItemValue = "Pilot" } } });
            var app = (await api.Applications.Crud.CreateAsync(new NewApplication(Unique("Tagged")))).AppId;
            var devices = new List<int> { (await api.Devices.Crud.CreateAsync(new NewDevice { HostName = Unique("PC") })).DeviceId, (await api.Devices.Crud.CreateAsync(new NewDevice { HostName = Unique("PC") })).DeviceId };
            await api.Applications.Links.AddLinksAsync(new List<int> { app }, (int)ModuleType.Devices, devices);
            var links = await api.Links.SearchFullLinksAsync(new LinkSearcher { LimitToAppIds = { app } });

            // DetailsViewModelBase.AddRemoveLinkTagsByLinkIds: the tag's MenuItemId.
            await api.Links.AddLinkTagsAsync(new UpdateLinkTagsDto(links.Select(x => x.LinkId).ToList(), 4));
            await api.Links.RemoveLinkTagsAsync(new UpdateLinkTagsDto(links[1].LinkId, 4));

            // Reading the tags back gives the name, not the id.
            Assert.Equal(new[] { "Pilot" }, Assert.Single(await api.Links.GetLinkTagsAsync(new List<int> { links[0].LinkId })).Tags);
            // Searching by tag goes by name; the second link, which had the tag removed, is left
            // out.
            Assert.Equal(links[0].LinkId, Assert.Single(await api.Links.SearchLinksIdsOnlyAsync(new LinkSearcher { LimitToAppIds = { app }, LimitToLinkTags = { "Pilot" } })));
            Assert.Equal(links[1].LinkId, Assert.Single(await api.Links.SearchLinksIdsOnlyAsync(new LinkSearcher { LimitToAppIds = { app }, LimitToLinksWithoutTags = true })));
            // The devices grid's "linktags" filter: the device whose link carries the tag.
            Assert.Equal(links[0].DeviceId, Assert.Single(await api.Devices.Filters.FilterByObjectAsync(new PrimaryGridFilter(ModuleType.Devices, "linktags", 0) { FilterIds = { 4 } }, null)).DeviceId);
        }
    }
}
