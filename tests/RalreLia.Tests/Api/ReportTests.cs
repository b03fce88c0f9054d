using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Links;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using Xunit;
using static RalreLia.Tests.Api.ServerFixture;
using Session = RalreLia.Api.Api;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The report and dashboard jobs: data-mining reports, split and projection reports, viewing
    /// and designing dashboards, called as their view models call them.
    /// </summary>
    [Collection("Server")]
    public class ReportTests
    {
        private readonly ServerFixture _server;

        public ReportTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Creates one device per process name given, sets its Process property, and returns the
        /// ids in that order; no names give no devices.
        /// </summary>
        private static async Task<List<int>> DevicesAsync(Session api, params string[] processes)
        {
            var ids = new List<int>();
            foreach (var process in processes)
            {
                var id = (await api.Devices.Crud.CreateAsync(new NewDevice { HostName = Unique("PC") })).DeviceId;
                await api.Devices.Update.UpdatePropertyAsync(new UpdateSingleProperty(new List<int> { id }, "Process", process));
                ids.Add(id);
            }
            return ids;
        }

        /// <summary>A report over the given items, as DataMiningReportViewModel builds it from its UI.</summary>
        private static DataMiningReport Report(ModuleType module, List<int> ids, params string[] fields)
        {
            // The data source limits the report to these ids; fields are given bare and come back
            // prefixed with the module name, so AppId becomes Applications_AppId.
            var dmr = new DataMiningReport((int)module) { DataSource = new ReportDataSource(ids) };
            dmr.ReportDescription.ReportName = Unique("Report");
            dmr.TopTier.FieldList.AddRange(fields);
            return dmr;
        }

        [Fact]
        public async Task DataMiningReport_RunSaveFavouriteAndDelete()
        {
            var api = await _server.LoginAsync();
            var ids = await NewApplicationsAsync(api, Unique("Zed"), Unique("Abc"));
            var dmr = Report(ModuleType.Applications, ids, "AppId", "AppName");
            // Sort and filter expressions use the prefixed names. Sorting by name puts Abc
            // (ids[1]) before Zed (ids[0]).
            dmr.DataSource.SortExpression = "Applications_AppName ASC";

            var result = await api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName", CancellationToken.None);
            Assert.True(result.IsSuccess, result.ErrorMsg);
            Assert.Equal(new[] { ids[1], ids[0] }, result.Data.Rows.Cast<DataRow>().Select(x => (int)x["Applications_AppId"]));
            Assert.Equal("Applications_AppId", result.Columns[0].PrefixedName);

            // The data source's status filters: here, the applications not rejected; then those
            // not in a process on hold.
            await api.Applications.Crud.RejectAsync(new List<int> { ids[0] });
            // Excluding the Rejected flag drops ids[0], rejected just above.
            dmr.DataSource.AppStatusFlags = AppStatusFlags.Rejected;
            dmr.DataSource.ExcludeAppStatus = true;
            Assert.Equal(new[] { ids[1] }, (await api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName")).Data.Rows.Cast<DataRow>().Select(x => (int)x["Applications_AppId"]));
            var held = await api.Project.Processes.CreateAsync("Applications", Unique("Held"), 1);
            held.StatusId = (int)ProcessStatus.OnHold;
            await api.Project.Processes.UpdateAsync((int)ModuleType.Applications, new List<ProcessItem> { held });
            // Taken before the move, so ids[0]'s time in Held can be no more than the minutes
            // since.
            var moved = DateTime.Now;
            await api.Applications.Update.MoveToProcessAsync(new MoveToProcess(ids.Take(1).ToList(), held.ProcessId));
            // The id list is empty, yet one of the two comes back, so an empty list does not mean
            // no rows; the filter expression narrows the rows to the two applications.
            dmr.DataSource = new ReportDataSource(new List<int>()) { ProcessStatusFlags = ProcessStatusFlags.OnHold, ExcludeProcessStatus = true, FilterExpression = $"Applications_AppId IN ({ids[0]}, {ids[1]})" };
            Assert.Equal(new[] { ids[1] }, (await api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName")).Data.Rows.Cast<DataRow>().Select(x => (int)x["Applications_AppId"]));

            // A custom field, the minutes in each process (ids[0] in Held since its move, ids[1]
            // never moved) and an expression column over them.
            var fieldId = await ItemTabTests.CustomFormFieldAsync(api, CustomFormTypes.ApplicationCustomTab1.Id, "Owner", false);
            await api.ServiceLocator.Base(ModuleType.Applications).CustomForms.UpdateManyAsync(new List<CustomFieldUpdater> { new(ids[0], fieldId, "Team A") });
            // The custom field column is Applications_CustomField_ plus the field id: field 9
            // gives Applications_CustomField_9.
            var timed = Report(ModuleType.Applications, ids, "AppId");
            timed.DataSource.SortExpression = "Applications_AppId ASC";
            timed.TopTier.CustomFieldIdsList.Add(fieldId);
            timed.TimeInProcessTier = new TimeInProcessTier { DisplayMode = TimeInProcessTier.DisplayModes.Process, UnitMode = TimeInProcessTier.UnitModes.Minutes };
            // The expression reads the time column by its prefixed name: process 17 gives
            // Applications_TimeInProcess_17 > 0, true only for ids[0].
            timed.ExpressionColumns.Add(new ExpressionColumn { ColumnName = "Held", Expression = $"Applications_TimeInProcess_{held.ProcessId} > 0" });
            var timedResult = await api.Reporting.RunDataminingReportAsync(timed, "PrefixedName");
            var minutes = (DateTime.Now - moved).TotalMinutes;
            var rows = timedResult.Data.Rows.Cast<DataRow>().ToList();
            Assert.Equal("Owner", timedResult.Data.Columns[$"Applications_CustomField_{fieldId}"].Caption);
            // ids[1] has no value for the field, so its cell is DBNull, not an empty string.
            Assert.Equal(new object[] { "Team A", DBNull.Value }, rows.Select(x => x[$"Applications_CustomField_{fieldId}"]));
            // Strictly above zero (double.Epsilon) and at most the minutes measured from just
            // before the move.
            Assert.InRange((double)rows[0][$"Applications_TimeInProcess_{held.ProcessId}"], double.Epsilon, minutes);
            Assert.Equal(0d, rows[1][$"Applications_TimeInProcess_{held.ProcessId}"]);
            Assert.Equal(new object[] { true, false }, rows.Select(x => x["Held"]));

            // dmr is the report saved here, not timed; the listing then marks it as the caller's
            // own.
            var saved = await api.Reporting.SaveDataminingReportSchemaAsync(dmr, dmr.ReportDescription.IsPublic);
            Assert.True(saved.IsSuccess());
            var listed = Assert.Single(await api.Reporting.ListDataminingReportsAsync((int)ModuleType.Applications), x => x.ReportDescription.ReportId == saved.InstanceId);
            Assert.True(listed.ReportDescription.IsMyReport);
            Assert.Equal(dmr.ReportDescription.ReportName, listed.ReportDescription.ReportName);

            // The flag sent is the negation of the listed one; the report was not a favourite, so
            // it becomes one.
            await api.Reporting.FavoriteDataminingReportSchemaAsync((int)ModuleType.Applications, saved.InstanceId, !listed.ReportDescription.IsFavorite);
            Assert.Contains(await api.Reporting.ListFavoriteDataminingReportsAsync(), x => x.ReportId == saved.InstanceId);
            Assert.True((await api.Reporting.GetDataminingReportAsync(saved.InstanceId)).ReportDescription.IsFavorite);

            Assert.True(await api.Reporting.DeleteDataminingReportSchemaAsync((int)ModuleType.Applications, saved.InstanceId));
            Assert.DoesNotContain(await api.Reporting.ListDataminingReportsAsync((int)ModuleType.Applications), x => x.ReportDescription.ReportId == saved.InstanceId);
        }

        [Fact]
        public async Task DataMiningRun_AddsARowPerLinkedItemOfAnAdditionalTier_FiltersOnAnyColumn_AndFailsOnABadFilter()
        {
            var api = await _server.LoginAsync();
            // Two devices; only devices[0] gets links, to both applications.
            var devices = await DevicesAsync(api, "Build", "Build");
            var apps = await NewApplicationsAsync(api, Unique("Word"), Unique("Excel"));
            await api.Devices.Links.AddLinksAsync(new List<int> { devices[0] }, (int)ModuleType.Applications, apps);
            var dmr = Report(ModuleType.Devices, devices, "DeviceId");
            // An additional tier adds one row per linked application.
            dmr.AdditionalTiers.Add(new DataMiningTier { ModuleId = (int)ModuleType.Applications, FieldList = { "AppId" } });

            var all = await api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName");
            dmr.DataSource.FilterExpression = $"Applications_AppId = {apps[1]}";
            var filtered = await api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName");
            // A filter on a missing column does not throw: the result has IsSuccess false, no
            // Data, and a message naming the column.
            dmr.DataSource.FilterExpression = "NoSuchColumn = 1";
            var failed = await api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName");

            // The unlinked device keeps one row, with an empty application cell.
            Assert.Equal(new object[] { devices[0], devices[0], devices[1] }, all.Data.Rows.Cast<DataRow>().Select(x => x["Devices_DeviceId"]));
            // Rows[2] is devices[1]'s row.
            Assert.Equal(DBNull.Value, all.Data.Rows[2]["Applications_AppId"]);
            Assert.Equal(devices[0], (int)Assert.Single(filtered.Data.Rows.Cast<DataRow>())["Devices_DeviceId"]);
            Assert.False(failed.IsSuccess);
            Assert.Null(failed.Data);
            Assert.Contains("NoSuchColumn", failed.ErrorMsg);

            // A rejected link joins nothing; the data source's link tags pick the devices with a link so tagged.
            await api.Devices.Links.RejectByModuleItemIdsAsync(devices[0], (int)ModuleType.Applications, new List<int> { apps[1] });
            var link = Assert.Single(await api.Links.SearchLinksIdsOnlyAsync(new LinkSearcher { LimitToDeviceIds = { devices[0] }, LimitToAppIds = { apps[0] } }));
            await api.Links.AddLinkTagsAsync(new UpdateLinkTagsDto(link, "Pilot"));
            dmr.DataSource = new ReportDataSource(devices) { MustIncludeLinkTags = "Pilot" };
            var tagged = Assert.Single((await api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName")).Data.Rows.Cast<DataRow>());
            Assert.Equal((devices[0], apps[0]), ((int)tagged["Devices_DeviceId"], (int)tagged["Applications_AppId"]));
            // App status cross applied: the devices with a rejected application linked.
            await api.Applications.Crud.RejectAsync(new List<int> { apps[0] });
            // apps[0], now rejected, is linked only to devices[0], so only that device is
            // returned.
            dmr.DataSource = new ReportDataSource(devices) { AppStatusFlags = AppStatusFlags.Rejected, CrossApplyAppStatus = true };
            Assert.Equal(devices[0], (int)Assert.Single((await api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName")).Data.Rows.Cast<DataRow>())["Devices_DeviceId"]);

            // Tiers that links do not join: device 0's defect (with its last note, an option), the
            // task made for device 1 (a readiness tier) and the devices' dependency (a Dependencies
            // tier, from each side).
            var defect = await api.Devices.Defects.AddAsync(new NewDefect { InstanceId = devices[0], ShortDescription = "Blue screen" });
            await api.Defects.Notes.AddAsync(defect.DefectId, "Driver updated", 0, null);
            await api.Tasks.Crud.CreateAsync(new NewTask { Subject = "Image", LinkedModuleId = (int)ModuleType.Devices, LinkedInstanceIds = { devices[1] } });
            // devices[0] is made to depend on devices[1]; the Dependencies tier shows it from both
            // rows, with IsDependency true only on devices[0]'s.
            await api.Devices.Dependencies.AddAsync(devices[0], null, null, devices.Skip(1).ToList());
            var joins = Report(ModuleType.Devices, devices, "DeviceId");
            // Notes_Add_1 adds the column Defects_Note_1 holding the defect's note.
            joins.AdditionalTiers.Add(new DataMiningTier { ModuleId = (int)ModuleType.Defects, FieldList = { "ShortDescription" }, OptionsList = { "Notes_Add_1" } });
            joins.AdditionalTiers.Add(new DataMiningTier { ModuleId = (int)ModuleType.Dependencies, FieldList = { "InstanceId", "IsDependency" } });
            // devices[0] has no task and counts as ready; devices[1] has one and does not.
            joins.ReadinessTiers.Add(new ReadinessTier { ModuleId = (int)ModuleType.Tasks, FieldList = { "Links", "IsReady" } });
            var joined = (await api.Reporting.RunDataminingReportAsync(joins, "PrefixedName")).Data.Rows.Cast<DataRow>().Select(x => ((int)x["Devices_DeviceId"], x["Defects_ShortDescription"],
                x["Defects_Note_1"], (int)x["Dependencies_InstanceId"], (bool)x["Dependencies_IsDependency"], (int)x["Tasks_Links"], (bool)x["Tasks_IsReady"]));
            // Each device gets one row, having at most one defect, one dependency and one task;
            // devices[1]'s defect cells are DBNull.
            Assert.Equal(new[] { (devices[0], (object)"Blue screen", (object)"Driver updated", devices[1], true, 0, true), (devices[1], DBNull.Value, DBNull.Value, devices[0], false, 1, false) }, joined);
        }

        [Fact]
        public async Task SavedReports_APrivateOneIsOnlyItsCreators_AndSavingAgainKeepsThePreviousVersion()
        {
            // Both users log into project 2; LoginAsync with no user gives alice.
            var alice = await _server.LoginAsync(projectId: 2);
            var bob = await _server.LoginAsync("bob", "pw", 2);
            var dmr = Report(ModuleType.Devices, new List<int>(), "DeviceId");
            var name = dmr.ReportDescription.ReportName;
            // Saved private (false) by bob, so alice's list leaves it out.
            var id = (await bob.Reporting.SaveDataminingReportSchemaAsync(dmr, false)).InstanceId;

            Assert.DoesNotContain(await alice.Reporting.ListDataminingReportsAsync((int)ModuleType.Devices), x => x.ReportDescription.ReportId == id);
            // With the saved ReportId set, the second save replaces this report, now public, and
            // keeps the first as a previous version.
            dmr.ReportDescription.ReportId = id;
            dmr.ReportDescription.ReportName = name + " v2";
            Assert.True((await bob.Reporting.SaveDataminingReportSchemaAsync(dmr, true)).IsSuccess());

            var shared = Assert.Single(await alice.Reporting.ListDataminingReportsAsync((int)ModuleType.Devices), x => x.ReportDescription.ReportId == id);
            Assert.False(shared.ReportDescription.IsMyReport);
            Assert.Equal(name + " v2", shared.ReportDescription.ReportName);
            // One previous version, with the first name and bob as its modifier.
            var previous = Assert.Single(await bob.Reporting.ListPreviousDataminingReportVersionsAsync(id));
            Assert.Equal(name, previous.ReportName);
            Assert.Equal("bob", previous.ModifiedBy);
        }

        [Fact]
        public async Task SplitAndProjectionReports_RunOverTheItemsPicked()
        {
            var api = await _server.LoginAsync();
            // Links: devices[0] to apps[0]; devices[1] to apps[1] and apps[2]; devices[2] to
            // apps[0] and apps[1]. That is five in all, the count the links history checks.
            var devices = await DevicesAsync(api, "Build", "Build", "Build");
            var apps = await NewApplicationsAsync(api, Unique("One"), Unique("Two"), Unique("Three"));
            await api.Devices.Links.AddLinksAsync(new List<int> { devices[0] }, (int)ModuleType.Applications, apps.Take(1).ToList());
            await api.Devices.Links.AddLinksAsync(new List<int> { devices[1] }, (int)ModuleType.Applications, apps.Skip(1).ToList());
            await api.Devices.Links.AddLinksAsync(new List<int> { devices[2] }, (int)ModuleType.Applications, apps.Take(2).ToList());

            // Split: the summary report chosen from the module's list runs over the grid's ids.
            var summary = Report(ModuleType.Devices, new List<int>(), "DeviceId", "Process");
            summary.ReportDescription.IsPublic = true;
            // Saved with no ids; the listed copy gets the grid's ids as its data source before
            // running.
            var id = (await api.Reporting.SaveDataminingReportSchemaAsync(summary, true)).InstanceId;
            var chosen = Assert.Single(await api.Reporting.ListDataminingReportsAsync((int)ModuleType.Devices), x => x.ReportDescription.ReportId == id);
            chosen.DataSource = new ReportDataSource(devices);
            var rows = (await api.Reporting.RunDataminingReportAsync(chosen, "PrefixedName")).Data.Rows.Cast<DataRow>();
            Assert.Equal(new[] { "Build", "Build", "Build" }, rows.Select(x => x["Devices_Process"]));

            // Projection: a device a week, the one with the fewest applications outstanding (not
            // in an earlier week) first; the next page carries the first forward, as one run of
            // two weeks does.
            var projection = new ProjectionReport
            {
                ModuleId = (int)ModuleType.Devices, ItemsPerWeek = 1, LookAheadWeeks = 1, DataSource = new ReportDataSource(devices),
                ReadinessTier = new ReadinessTier { ModuleId = (int)ModuleType.Applications },
            };
            // Outstanding applications are 1, 2 and 2, so week 1 takes devices[0]. In week 2
            // apps[0] is covered, leaving devices[1] with 2 and devices[2] with 1 (apps[1]), so
            // devices[2] follows. Passing first continues into week 2.
            var first = await api.Reporting.RunProjectionReportAsync(projection, null);
            var next = await api.Reporting.RunProjectionReportAsync(projection, first);
            projection.LookAheadWeeks = 2;
            var whole = await api.Reporting.RunProjectionReportAsync(projection, null);

            Assert.Equal(new[] { devices[0] }, Assert.Single(first.DataPoints).ParentIdsThisStep);
            Assert.Equal(new[] { "Week 1", "Week 2" }, next.DataPoints.Select(x => x.CategoryPoint));
            Assert.Equal(new[] { devices[2] }, next.DataPoints[1].ParentIdsThisStep);
            // Accumulated through week 2 (index 1): apps[0] and apps[1].
            Assert.Equal(apps.Take(2), next.GetAccumulatedChildIds(1));
            Assert.Equal(next.DataPoints.Select(x => x.ParentIdsThisStep), whole.DataPoints.Select(x => x.ParentIdsThisStep));

            // The child detail report of week 2: its readiness tier, with IsReady, counts the
            // applications projected by then ready.
            var detail = Report(ModuleType.Applications, apps, "AppId");
            // ReadyItemIds is that accumulated list, so apps[2] is the one not ready.
            detail.ReadinessTiers.Add(new ReadinessTier { ModuleId = (int)ModuleType.Applications, FieldList = { "IsReady" }, ReadyItemIds = next.GetAccumulatedChildIds(1) });
            var ready = (await api.Reporting.RunDataminingReportAsync(detail, "PrefixedName")).Data.Rows.Cast<DataRow>();
            Assert.Equal(new[] { true, true, false }, ready.Select(x => (bool)x["Applications_IsReady"]));

            // History: a change saved from the details shows as a row of the device's history.
            var details = await api.Devices.Crud.GetByIdAsync(devices[0]);
            details.AssetTag = "AT-1";
            await api.Devices.Crud.UpdateAsync(details);
            var history = (await api.Reporting.RunHistoryReportAsync(new HistoryReportRequest((int)ModuleType.Devices) { DataSource = new ReportDataSource(devices) })).Data.Rows.Cast<DataRow>();
            // The change is a single row labelled AssetTag, carrying the device id and the new
            // value.
            var change = Assert.Single(history, x => (string)x["PropertyLabel"] == "AssetTag");
            Assert.Equal((devices[0], "AT-1"), (Convert.ToInt32(change["InstanceId"]), change["NewValue"]));
            // Links history: the devices' links added.
            var links = (await api.Reporting.RunHistoryReportAsync(new HistoryReportRequest((int)ModuleType.Devices) { ReportType = HistoryReportType.Links, DataSource = new ReportDataSource(devices) })).Data.Rows.Cast<DataRow>();
            Assert.Equal(5, links.Count(x => (string)x["Action"] == "Add"));
        }

        [Fact]
        public async Task BlueprintReadiness_CountsTheReadyDevicesOfTheTickedFolder_OrOfEachItemOneLevelBelow()
        {
            var api = await _server.LoginAsync();
            var blueprints = api.Project.Blueprints;
            // The folder is made under the tree's root, read with null.
            var folderId = await blueprints.CreateFolderAsync(new NewBlueprintPath((await blueprints.GetBlueprintTreeAsync(null)).ItemId, Unique("Wave")));
            // The backslash path makes Desktops a folder holding the Finance blueprint; Laptop is
            // a blueprint directly in the folder.
            var created = await blueprints.CreateBlueprintsAsync([new NewBlueprintPath(folderId, "Desktops\\Finance"), new NewBlueprintPath(folderId, "Laptop")]);
            var devices = await DevicesAsync(api, "Build", "Build");
            await api.Devices.Blueprints.AddToBlueprintIdAsync(new[] { devices[0] }, created[0].BlueprintId);
            await api.Devices.Blueprints.AddToBlueprintIdAsync(new[] { devices[1] }, created[1].BlueprintId);
            var apps = await NewApplicationsAsync(api, Unique("Ready"), Unique("Outstanding"));
            await api.Devices.Links.AddLinksAsync(new List<int> { devices[0] }, (int)ModuleType.Applications, apps.Take(1).ToList());
            await api.Devices.Links.AddLinksAsync(new List<int> { devices[1] }, (int)ModuleType.Applications, apps.Skip(1).ToList());

            // As BlueprintReadinessReportViewModel runs it: the ticked folder, the child module's tier.
            BlueprintReadinessReportRequest Request(BlueprintReadinessReportType type) => new((int)ModuleType.Devices, type)
                { FolderIds = { folderId }, ReadinessTier = new ReadinessTier { ModuleId = (int)ModuleType.Applications, ReadyItemIds = { apps[0] } } };
            var exact = await api.Reporting.RunBlueprintReadinessReportAsync(Request(BlueprintReadinessReportType.Exact));
            var below = await api.Reporting.RunBlueprintReadinessReportAsync(Request(BlueprintReadinessReportType.Sub1Level));

            var folder = Assert.Single(exact.Results);
            // Exact gives 2 devices with 1 ready (devices[0], whose only application is ready) and
            // 2 applications with 1 ready.
            Assert.Equal((folderId, 2, 1, 2, 1), (folder.Id, folder.ModuleTotal, folder.ModuleReady, folder.SubModuleTotal, folder.SubModuleReady));
            // Sub1Level gives one result per item just below the folder, with Finance counted in
            // Desktops.
            Assert.Equal(new[] { ("Desktops", false, 1, 1), ("Laptop", true, 1, 0) }, below.Results.Select(x => (x.Name, x.IsBlueprint, x.ModuleTotal, x.ModuleReady)).OrderBy(x => x.Name));

            // The tier's options: the links it follows by tag, the applications' dependencies (and
            // the devices', cross module), readiness by process status, and which applications count.
            async Task<(int, int, int, int)> Folder(Action<ReadinessTier> options)
            {
                var request = Request(BlueprintReadinessReportType.Exact);
                options(request.ReadinessTier);
                var result = Assert.Single((await api.Reporting.RunBlueprintReadinessReportAsync(request)).Results);
                return (result.ModuleTotal, result.ModuleReady, result.SubModuleTotal, result.SubModuleReady);
            }
            // Tag 7 goes on devices[0]'s only link, the one to apps[0].
            await api.Links.AddLinkTagsAsync(new UpdateLinkTagsDto(Assert.Single(await api.Links.SearchLinksIdsOnlyAsync(new LinkSearcher { LimitToDeviceIds = { devices[0] } })), 7));
            // Following only tag-7 links leaves apps[0]: both devices ready (devices[1] has no
            // followed link), 1 of 1 application. Excluding tag 7 leaves devices[1] to apps[1]: 1
            // device ready, 0 of 1.
            Assert.Equal((2, 2, 1, 1), await Folder(x => x.IncludeLinkTagIds.Add(7)));
            Assert.Equal((2, 1, 1, 0), await Folder(x => x.ExcludeLinkTagIds.Add(7)));
            // apps[0] now depends on apps[1], and devices[1] depends on apps[0] across modules.
            await api.Applications.Dependencies.AddAsync(apps[0], null, null, apps.Skip(1).ToList());
            await api.Devices.Dependencies.AddAsync(devices[1], (int)ModuleType.Applications, null, apps.Take(1).ToList());
            Assert.Equal((2, 0, 2, 1), await Folder(x => x.IncludeDependencies = true));
            Assert.Equal((2, 0, 2, 1), await Folder(x => (x.IncludeDependencies, x.CrossModuleDependencies, x.ReadyItemIds) = (true, true, apps.Skip(1).ToList())));
            // apps[1] is moved into this Ready-status process; with status readiness every device
            // and application counts as ready.
            var done = await api.Project.Processes.CreateAsync("Applications", Unique("Done"), 1);
            done.StatusId = (int)ProcessStatus.Ready;
            await api.Project.Processes.UpdateAsync((int)ModuleType.Applications, new List<ProcessItem> { done });
            await api.Applications.Update.MoveToProcessAsync(new MoveToProcess(apps.Skip(1).ToList(), done.ProcessId));
            Assert.Equal((2, 2, 2, 2), await Folder(x => x.UseStatusForReadiness = true));
            // A pending, a core and an archived application more on the laptop: the core one counts unless excluded, the others only when included.
            var more = await NewApplicationsAsync(api, Unique("Pending"), Unique("Core"), Unique("Archived"));
            await api.Devices.Links.AddLinksAsync(new List<int> { devices[1] }, (int)ModuleType.Applications, more);
            await api.Applications.Crud.PendingAsync(more.Take(1).ToList());
            var core = await api.Applications.Crud.GetByIdAsync(more[1]);
            core.IsCoreApp = true;
            await api.Applications.Crud.UpdateAsync(core);
            await api.Applications.Update.ArchiveAsync(more.Skip(2).ToList(), true);
            // By default pending and archived are left out: 3 applications (apps[0], apps[1], the
            // core one). With both included and core excluded: 4.
            Assert.Equal((2, 1, 3, 1), await Folder(x => { }));
            Assert.Equal((2, 1, 4, 1), await Folder(x => (x.IncludePendingApplications, x.ExcludeCoreApplications, x.IncludeArchivedOrDeleted) = (true, true, true)));
        }

        [Fact]
        public async Task Dashboard_PanelCountsItemsByProcess_AndAWidgetDrillsDownToThem()
        {
            var api = await _server.LoginAsync();
            var devices = await DevicesAsync(api, "Build", "Test", "Build");
            // A custom data source over the three devices; the pie counts them by process.
            var widget = new DashboardPanelItem
            {
                ModuleId = (int)ModuleType.Devices, Title = "Devices by process", ChartTypeFlag = (int)ChartTypeFlags.PieChartPie,
                DataSourceType = "Custom", DataSourceJson = new ReportDataSource(devices).ToJson(),
            };
            var saved = await api.Dashboards.UpdateDashboardConfigAsync(new ClientDashboard
                { Title = Unique("Board"), Panels = { new DashboardPanel { TabHeader = "Devices", PanelItems = { widget } } } });

            // DashboardView: the dashboard's panels, then each panel's content.
            var panel = Assert.Single((await api.Dashboards.GetDashboardConfigAsync(int.Parse(saved.Tag.ToString()))).Panels);
            var data = await api.Dashboards.GetPanelDataAsync(panel.PanelId, true);
            var build = data.WidgetData.Single(x => x.Category == "Build");

            Assert.Equal(panel.PanelItems[0].ItemId, build.ItemId);
            // Build 2 (devices[0] and devices[2]), Test 1.
            Assert.Equal(new[] { ("Build", 2.0), ("Test", 1.0) }, data.WidgetData.Select(x => (x.Category, x.Total)).OrderBy(x => x.Category));
            // The drill-down takes the Build point's item and category ids and returns Build's
            // devices.
            var drill = await api.Dashboards.GetWidgetDataminingIdsAsync(build.ItemId, build.CategoryId, build.ChildCategoryId);
            Assert.True(drill.IsSuccess);
            Assert.Equal((int)ModuleType.Devices, drill.ModuleId);
            Assert.Equal(new[] { devices[0], devices[2] }, drill.Ids);
        }

        [Fact]
        public async Task DashboardDesigner_OpensTheDefault_SavesLoadsListsAndDeletes()
        {
            // bob in project 2, with no default dashboard of his.
            var api = await _server.LoginAsync("bob", "pw", 2);

            // With no default of the caller's, the designer opens an empty dashboard.
            var opened = await api.Dashboards.GetDashboardConfigAsync(0);
            Assert.Equal((0, 0), (opened.DashboardId, opened.Panels.Count));

            // The widgets offered for the module picked are the project's (ProjectConfig.Dashboard).
            var widget = Assert.Single((await api.Project.GetProjectConfigAsync()).Dashboard.DashboardMiniWidgets, x => ((ModuleTypeFlags)x.ModuleIdFlags).HasFlag(ModuleTypeFlags.Devices));
            opened.Title = Unique("Mine");
            // IsDefault makes this the dashboard returned for id 0 until it is deleted.
            opened.IsDefault = true;
            opened.Panels.Add(new DashboardPanel { TabHeader = "One", PanelItems = { new DashboardPanelItem { ModuleId = (int)ModuleType.Devices, WidgetId = widget.WidgetId } } });
            var saved = await api.Dashboards.UpdateDashboardConfigAsync(opened);
            Assert.Equal(MsMessageStatus.Success, saved.Status);
            var id = int.Parse(saved.Tag.ToString());
            // The menu lists the caller's dashboards from the project config.
            Assert.Contains((await api.Project.GetProjectConfigAsync()).Dashboard.Dashboards, x => x.DashboardId == id && x.Title == opened.Title);

            var loaded = await api.Dashboards.GetDashboardConfigAsync(id);
            Assert.Equal(id, (await api.Dashboards.GetDashboardConfigAsync(0)).DashboardId);
            // Panels and their widgets get ids on save.
            Assert.NotEqual(0, loaded.Panels[0].PanelId);
            Assert.NotEqual(0, loaded.Panels[0].PanelItems[0].ItemId);
            Assert.Contains(await api.Dashboards.GetMyDashboardListAsync(), x => x.DashboardId == id);

            Assert.Equal(MsMessageStatus.Success, (await api.Dashboards.DeleteDashboardConfigAsync(id)).Status);
            // After the delete, id 0 gives the empty dashboard again.
            Assert.Equal(0, (await api.Dashboards.GetDashboardConfigAsync(0)).DashboardId);
        }
    }
}
