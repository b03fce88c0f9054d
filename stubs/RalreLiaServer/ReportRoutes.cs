// Stand-in for the product's REST server: saved data-mining reports and the data-mining, split,
// blueprint-readiness, projection and history reports, written from the client's calls
// (Modules/Shared/Reporting.cs). Reports are computed from the stored items, their links and
// blueprints and the history the server records of its own updates, in their plainest form.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;

namespace RalreLia.Stubs.Server
{
    public static partial class ReportRoutes
    {
        /// <summary>A module's table (its route name) and its items' key, by ModuleType number; nulls for other modules.</summary>
        public static (string Table, string Key) ModuleOf(int moduleId)
        {
            return ModuleRoutes.Modules.Where(x => x.Value.Type == moduleId).Select(x => (x.Key, x.Value.Key)).FirstOrDefault();
        }

        public static int Id(JsonNode item) => Json.Int(item, "Id");

        /// <summary>
        /// The items of a module that a report's data source picks: all of them (AllIds), else those
        /// of its explicit ids, processes and sub-processes, blueprints and the blueprints below its
        /// blueprint folders, deployment units, and processes or sub-processes of its
        /// ProcessStatusFlags (or, for each of these it excludes, those not in it); then those of
        /// its AppStatusFlags (or not, with ExcludeAppStatus; with CrossApplyAppStatus, those with
        /// a linked application of them), with a link tagged with one of its MustIncludeLinkTags and
        /// none of its MustExcludeLinkTags, archived and deleted ones only when it includes them.
        /// </summary>
        public static List<JsonObject> Items(Store store, int projectId, int moduleId, ReportDataSource source)
        {
            var (table, key) = ModuleOf(moduleId);
            if (table == null)
            {
                return new List<JsonObject>();
            }
            source ??= new ReportDataSource();
            source.Tidy();
            var tree = store.With(projectId, "Blueprints", t => t.Rows.Select(Json.Obj).ToList());
            var placed = Placed(store, projectId, table, BlueprintRoutes.Below(tree, source.BlueprintFolderIds, true).Select(x => Json.Int(x, "ItemId")).Concat(source.BlueprintIds));
            var (tagged, untagged) = (Tagged(store, projectId, key, source.MustIncludeLinkTags), Tagged(store, projectId, key, source.MustExcludeLinkTags));
            var (statusProcesses, statusSubProcesses) = OfStatus(store, projectId, source.ProcessStatusFlags);
            var apps = source.CrossApplyAppStatus ? Linked(store, projectId, moduleId, (int)ModuleType.Applications) : null;
            return store.With(projectId, table, t => t.Rows.Where(x => (source.AllIds || source.ExplicitIds.Contains(Id(x)) || placed.Contains(Id(x)) != source.ExcludeBlueprints
                    || (source.ProcessIds.Contains(Json.Int(x, "ProcessId")) || source.SubProcessIds.Contains(Json.Int(x, "SubProcessId"))) != source.ExcludeProcesses
                    || source.DeployUnitIds.Contains(Json.Int(x, "DeployUnitId")) != source.ExcludeDeployUnits
                    || (statusProcesses.Contains(Json.Int(x, "ProcessId")) || statusSubProcesses.Contains(Json.Int(x, "SubProcessId"))) != source.ExcludeProcessStatus)
                && (source.AppStatusFlags == 0 || (apps?[Id(x)] ?? new[] { x }).Any(a => source.AppStatusFlags.HasFlag((AppStatusFlags)(1 << Json.Int(a, "AppStatusId")))) != source.ExcludeAppStatus)
                && (tagged == null || tagged.Contains(Id(x))) && untagged?.Contains(Id(x)) != true
                && (source.IncludeArchived || !Json.Flag(x, "IsArchived")) && (source.IncludeDeleted || !Json.Flag(x, "IsDeleted"))).Select(Json.Obj).ToList());
        }

        /// <summary>
        /// The ids of the items (by their module's key) that a link, not rejected, joins with one of
        /// the comma separated tag names among its Tags (the names beside its TagIds); null for none.
        /// </summary>
        private static HashSet<int> Tagged(Store store, int projectId, string key, string names)
        {
            var tags = (names ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToHashSet(StringComparer.OrdinalIgnoreCase);
            return tags.Count == 0 ? null : store.With(projectId, "Links", t => t.Rows.Where(x => x[key] != null && !Json.Flag(x, "IsRejected") && x["Tags"] is JsonArray on && on.Any(y => tags.Contains(y?.ToString())))
                .Select(x => Json.Int(x, key)).ToHashSet());
        }

        /// <summary>The ids of a module's items placed in any of the blueprints ("ItemBlueprints/{Module}").</summary>
        private static HashSet<int> Placed(Store store, int projectId, string table, IEnumerable<int> blueprintIds)
        {
            var ids = blueprintIds.ToHashSet();
            return store.With(projectId, "ItemBlueprints/" + table, t => t.Rows.Where(x => ids.Contains(Json.Int(x, "BlueprintId"))).Select(x => Json.Int(x, "InstanceId")).ToHashSet());
        }

        /// <summary>The ids of the processes and of the sub-processes (table "Processes") whose StatusId, a ProcessStatus, is among the flags.</summary>
        internal static (List<int>, List<int>) OfStatus(Store store, int projectId, ProcessStatusFlags flags) => store.With(projectId, "Processes", t =>
            (t.Rows.Where(x => flags.HasFlag((ProcessStatusFlags)(1 << Json.Int(x, "StatusId")))).Select(x => Json.Int(x, "ProcessId")).ToList(),
             t.Rows.SelectMany(x => Json.Objects(x["SubProcesses"])).Where(x => flags.HasFlag((ProcessStatusFlags)(1 << Json.Int(x, "StatusId")))).Select(x => Json.Int(x, "SubProcessId")).ToList()));

        /// <summary>
        /// The (not archived or deleted) items of one module joined (Joined) to each item of another,
        /// by the other's id, each once.
        /// </summary>
        private static ILookup<int, JsonObject> Linked(Store store, int projectId, int fromModuleId, int toModuleId, ReadinessTier tier = null) =>
            Joined(store, projectId, fromModuleId, toModuleId, tier).DistinctBy(x => (x.Parent, Id(x.Item))).ToLookup(x => x.Parent, x => x.Item);

        /// <summary>
        /// The (not archived or deleted) items of one module joined to each item of another, by the
        /// other's id, each with the row that joins them (a link, or a row of Related's; none for a
        /// dependency): by links not rejected, or as Related joins them; of the same module, each
        /// item itself; of Dependencies, the items each depends on. Under a readiness tier: by links
        /// with one of its IncludeLinkTagIds (if any) and none of its ExcludeLinkTagIds; archived and
        /// deleted items with IncludeArchivedOrDeleted, pending applications only with
        /// IncludePendingApplications, core ones not with ExcludeCoreApplications; with
        /// IncludeDependencies also the items of the module that these depend on ("Dependencies" of
        /// this project), with CrossModuleDependencies also those that the other's item depends on.
        /// With UseStatusForReadiness, the tier's ready and out of scope processes and sub-processes
        /// are those of the Ready and Out of Scope status. With a data-mining tier's options:
        /// rejected links too with Link_StatusInfo; a link to a superseded application joins the one
        /// that superseded it unless Link_PreRationalisation; dependencies of every level unless
        /// Dependencies_FirstLevel.
        /// </summary>
        private static List<(int Parent, JsonObject Item, JsonObject Link)> Joined(Store store, int projectId, int fromModuleId, int toModuleId, ReadinessTier tier = null, ICollection<string> options = null)
        {
            if (tier?.UseStatusForReadiness == true)
            {
                (tier.ReadyProcessIds, tier.ReadySubProcessIds) = OfStatus(store, projectId, ProcessStatusFlags.Ready);
                (tier.OutOfScopeProcessIds, tier.OutOfScopeSubProcessIds) = OfStatus(store, projectId, ProcessStatusFlags.OutOfScope);
            }
            if (toModuleId == (int)ModuleType.Dependencies)
            {
                return store.With(projectId, "Dependencies", t => t.Rows.Where(x => Json.Int(x, "ModuleId") == fromModuleId).ToList()).Select(x => (Json.Int(x, "InstanceId"),
                    ItemTabRoutes.Item(store, Json.Int(x, "DependProjectId"), ModuleRoutes.ModuleOf(Json.Int(x, "DependModuleId")), Json.Int(x, "DependInstanceId")), (JsonObject)null)).Where(x => x.Item2 != null).ToList();
            }
            var (from, to) = (ModuleOf(fromModuleId).Key ?? "", ModuleOf(toModuleId).Key ?? "");
            var items = Items(store, projectId, toModuleId, new ReportDataSource
            {
                IncludeArchived = tier?.IncludeArchivedOrDeleted == true, IncludeDeleted = tier?.IncludeArchivedOrDeleted == true,
                AppStatusFlags = tier?.IncludePendingApplications == false ? AppStatusFlags.Pending : 0, ExcludeAppStatus = true,
            }).Where(x => tier?.ExcludeCoreApplications != true || !Json.Flag(x, "IsCoreApp")).ToDictionary(Id);
            var by = options?.Contains("Link_PreRationalisation") == false ? SupersededBy(store, projectId) : new Dictionary<int, int>();
            int Side(int moduleId, int id) => moduleId == (int)ModuleType.Applications ? Supersedence(by, id).DefaultIfEmpty(id).Last() : id;
            var pairs = fromModuleId == toModuleId ? items.Keys.Select(x => (Parent: x, Child: x, Link: (JsonObject)null)).ToList() : store.With(projectId, "Links", t => t.Rows.Where(x => x[from] != null
                && (options?.Contains("Link_StatusInfo") == true || !Json.Flag(x, "IsRejected"))
                && (tier == null || (tier.IncludeLinkTagIds.Count == 0 || Json.Ids(x["TagIds"]).Intersect(tier.IncludeLinkTagIds).Any()) && !Json.Ids(x["TagIds"]).Intersect(tier.ExcludeLinkTagIds).Any()))
                .Select(x => (Parent: Side(fromModuleId, Json.Int(x, from)), Child: Side(toModuleId, Json.Int(x, to)), Link: x)).ToList()).Concat(Related(store, projectId, fromModuleId, toModuleId)).ToList();
            var depends = store.With(projectId, "Dependencies", t => t.Rows.Where(x => tier?.IncludeDependencies == true && Json.Int(x, "DependModuleId") == toModuleId && Json.Int(x, "DependProjectId") == projectId)
                .ToLookup(x => (Json.Int(x, "ModuleId"), Json.Int(x, "InstanceId")), x => Json.Int(x, "DependInstanceId")));
            IEnumerable<int> DependsOn(int id) => tier?.IncludeDependencies != true ? Enumerable.Empty<int>()
                : Json.Objects(ItemTabRoutes.DependencyItems(store, projectId, toModuleId, new List<int> { id }, options?.Contains("Dependencies_FirstLevel") == false ? 0 : 1, false, false, false))
                    .Where(x => Json.Int(x, "ModuleId") == toModuleId && Json.Int(x, "ProjectId") == projectId).Select(x => Json.Int(x, "InstanceId"));
            return pairs.SelectMany(x => DependsOn(x.Child).Select(c => (x.Parent, Child: c, Link: (JsonObject)null)).Prepend(x))
                .Concat(depends.Where(x => tier?.CrossModuleDependencies == true && x.Key.Item1 == fromModuleId).SelectMany(x => x.Select(c => (Parent: x.Key.Item2, Child: c, Link: (JsonObject)null))))
                .Where(x => items.ContainsKey(x.Child)).Select(x => (x.Parent, items[x.Child], x.Link)).ToList();
        }

        private static bool InScope(ReadinessTier tier, JsonObject item)
        {
            return !tier.OutOfScopeItemIds.Contains(Id(item)) && !tier.OutOfScopeProcessIds.Contains(Json.Int(item, "ProcessId"))
                   && !tier.OutOfScopeSubProcessIds.Contains(Json.Int(item, "SubProcessId"));
        }

        private static bool Ready(ReadinessTier tier, JsonObject item)
        {
            return tier.ReadyItemIds.Contains(Id(item)) || tier.ReadyProcessIds.Contains(Json.Int(item, "ProcessId"))
                   || tier.ReadySubProcessIds.Contains(Json.Int(item, "SubProcessId"));
        }

        /// <summary>
        /// Parents and ready parents, children and ready children: the children are the parents'
        /// linked items that the tier keeps in scope, and a parent is ready when all of its are.
        /// </summary>
        private static (int, int, int, int) Readiness(List<JsonObject> parents, ILookup<int, JsonObject> children, ReadinessTier tier)
        {
            var inScope = parents.Select(x => children[Id(x)].Where(c => InScope(tier, c)).ToList()).ToList();
            var all = inScope.SelectMany(x => x).DistinctBy(Id).ToList();
            return (parents.Count, inScope.Count(x => x.All(c => Ready(tier, c))), all.Count, all.Count(c => Ready(tier, c)));
        }

        /// <summary>
        /// A DataTable of JSON cells, a column per name: int, double or bool where every value of the
        /// column is one, else text.
        /// </summary>
        private static DataTable ToTable(List<string> names, List<List<JsonNode>> rows)
        {
            var table = new DataTable();
            for (var i = 0; i < names.Count; i++)
            {
                var values = rows.Select(x => x[i]).Where(x => x != null).ToList();
                var kinds = values.Select(x => x.GetValueKind() is JsonValueKind.False ? JsonValueKind.True : x.GetValueKind()).Distinct().ToList();
                table.Columns.Add(names[i], kinds is [JsonValueKind.Number] ? values.All(x => x.AsValue().TryGetValue(out int _)) ? typeof(int) : typeof(double)
                    : kinds is [JsonValueKind.True] ? typeof(bool) : typeof(string));
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row.Select((x, i) => x == null ? DBNull.Value : Convert.ChangeType(x.GetValueKind() == JsonValueKind.String ? x.Deserialize<string>() : x is JsonValue ? x.ToString() : x.ToJsonString(), table.Columns[i].DataType, CultureInfo.InvariantCulture)).ToArray());
            }
            return table;
        }

        /// <summary>The client reads these bodies with Newtonsoft: they are sent (and read back) as the Shared classes.</summary>
        private static async Task<T> BodyAsync<T>(HttpRequest request) => JsonConvert.DeserializeObject<T>((await Json.BodyAsync(request))?.ToJsonString() ?? "null");

        private static IResult Send(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

        private static JsonObject Description(JsonNode report) => report?["ReportDescription"] as JsonObject;

        private static bool Mine(JsonObject report, JsonObject user) => string.Equals(Json.Str(Description(report), "CreatedById"), Json.Str(user, "UserId"), StringComparison.OrdinalIgnoreCase);

        // Saved reports: "Reports" rows are the DataMiningReport JSON as saved, "Reports/History"
        // rows each replaced version (DataminingHistoryReportsView) and "Reports/Favorites" rows
        // each user's favourites { ReportId, UserName }. A report goes out with IsMyReport (the
        // caller created it) and IsFavorite (the caller's favourite) in its ReportDescription.
        private static JsonObject ForCaller(Store store, int projectId, JsonObject report, JsonObject user)
        {
            var copy = Json.Obj(report);
            var description = Description(copy);
            description["IsMyReport"] = Mine(copy, user);
            description["IsFavorite"] = store.With(projectId, "Reports/Favorites", f => f.Rows.Any(x =>
                Json.Int(x, "ReportId") == Json.Int(description, "ReportId") && Json.Str(x, "UserName") == Json.Str(user, "UserName")));
            return copy;
        }

        /// <summary>The reports the user sees (the public ones and his own), as they go out to him.</summary>
        public static List<JsonObject> Visible(Store store, int projectId, JsonObject user) => store.With(projectId, "Reports", t =>
            t.Rows.Where(x => Json.Flag(Description(x), "IsPublic") || Mine(x, user)).Select(x => ForCaller(store, projectId, x, user)).ToList());

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            static JsonObject User(HttpContext c) => (JsonObject)c.Items["user"];
            static string UserId(HttpContext c) => Json.Str(User(c), "UserId");
            T Reports<T>(int projectId, Func<Table, T> work) => store.With(projectId, "Reports", work);
            JsonObject Find(Table t, int id) => t.Rows.FirstOrDefault(x => Json.Int(Description(x), "ReportId") == id);
            IResult One(int projectId, HttpContext c, Func<JsonObject, bool> pick) => Reports(projectId, t => t.Rows.FirstOrDefault(pick) is { } found ? Json.Send(ForCaller(store, projectId, found, User(c))) : Results.NotFound());

            var r = api.MapGroup("/Reporting");

            // List/{moduleId}: the module's reports that are public or the caller's; List/Favorite
            // and AdminList: the descriptions of the caller's favourites and of every report.
            r.MapGet("/Datamining/List/{moduleId:int}", (int projectId, int moduleId, HttpContext c) =>
                Json.Send(Json.Array(Visible(store, projectId, User(c)).Where(x => Json.Int(Description(x), "ModuleId") == moduleId))));
            r.MapGet("/Datamining/List/Favorite", (int projectId, HttpContext c) =>
                Json.Send(Json.Array(Visible(store, projectId, User(c)).Select(Description).Where(x => Json.Flag(x, "IsFavorite")))));
            r.MapGet("/Datamining/AdminList", (int projectId, HttpContext c) => Reports(projectId, t => Json.Send(Json.Array(t.Rows.Select(x => Description(ForCaller(store, projectId, x, User(c))))))));
            r.MapGet("/Datamining/List/History/{reportId:int}", (int projectId, int reportId) => store.With(projectId, "Reports/History", t =>
                Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, "ReportId") == reportId)))));
            r.MapGet("/Datamining/Get/{reportId:int}", (int projectId, int reportId, HttpContext c) => One(projectId, c, x => Json.Int(Description(x), "ReportId") == reportId));
            r.MapGet("/Datamining/Search/InternalName", (int projectId, HttpContext c) => One(projectId, c, x =>
                string.Equals(Json.Str(Description(x), "ReportName"), c.Request.Headers["reportName"], StringComparison.OrdinalIgnoreCase)));

            // A ReportId of 0 saves a new report, created by the caller; otherwise it replaces the
            // stored one, whose version goes to the history. The module is the top tier's, IsPublic
            // the header's. The reply's InstanceId is the report's id.
            r.MapPost("/Datamining/Save", async (int projectId, HttpContext c) =>
            {
                var report = Json.Obj(await Json.BodyAsync(c.Request));
                var description = Description(report);
                return Reports(projectId, t =>
                {
                    var id = Json.Int(description, "ReportId");
                    var stored = Find(t, id);
                    if (id != 0 && stored == null)
                    {
                        return Json.Message($"Report {id} not found", 3, null, 400);
                    }
                    if (stored != null)
                    {
                        var old = Description(stored);
                        t.Rows.Remove(stored);
                        store.With(projectId, "Reports/History", h =>
                        {
                            h.Rows.Add(new JsonObject
                            {
                                ["ReportId"] = id, ["HistoryId"] = h.NextId(), ["ProjectId"] = projectId, ["ModuleId"] = Json.Int(old, "ModuleId"),
                                ["IsPublic"] = Json.Flag(old, "IsPublic"), ["ReportName"] = Json.Str(old, "ReportName"), ["Description"] = Json.Str(old, "Description"),
                                ["ModifiedBy"] = Json.Str(old, "LastModifiedBy"), ["ModifiedDate"] = old["LastModifiedDate"]?.DeepClone(), ["ReportJson"] = stored.ToJsonString(),
                            });
                            return 0;
                        });
                    }
                    description["ReportId"] = id = id == 0 ? t.NextId() : id;
                    description["ModuleId"] = Json.Int(report["TopTier"], "ModuleId");
                    description["IsPublic"] = Json.Header(c.Request, "isPublic");
                    description["CreatedById"] = stored == null ? UserId(c) : Description(stored)["CreatedById"]?.DeepClone();
                    description["OwnedBy"] = stored == null ? ModuleRoutes.UserName(c) : Json.Str(Description(stored), "OwnedBy");
                    description["LastModifiedBy"] = ModuleRoutes.UserName(c);
                    description["LastModifiedDate"] = DateTime.Now;
                    t.Rows.Add(report);
                    return Json.Send(new JsonObject { ["Header"] = $"{Json.Str(description, "ReportName")} saved", ["Status"] = 1, ["InstanceId"] = id, ["Tag"] = id });
                });
            });
            r.MapDelete("/Datamining/Delete/{moduleId:int}/{reportId:int}", (int projectId, int reportId) => Reports(projectId, t => Json.Send(t.Rows.Remove(Find(t, reportId)))));

            // Favorite or Unfavorite: the report is (no longer) among the caller's favourites; the
            // answer is its id.
            r.MapPost("/Datamining/{action}/{moduleId:int}/{reportId:int}", (int projectId, string action, int reportId, HttpContext c) => store.With(projectId, "Reports/Favorites", f =>
            {
                f.Rows.RemoveAll(x => Json.Int(x, "ReportId") == reportId && Json.Str(x, "UserName") == ModuleRoutes.UserName(c));
                if (action.Equals("Favorite", StringComparison.OrdinalIgnoreCase))
                {
                    f.Rows.Add(new JsonObject { ["ReportId"] = reportId, ["UserName"] = ModuleRoutes.UserName(c) });
                }
                return Json.Send(reportId);
            }));

            // Headers reportId and ownerId: the report's CreatedById becomes the owner's; the answer
            // is the report.
            r.MapPost("/Datamining/NewOwner", (int projectId, HttpContext c) => Reports(projectId, t =>
            {
                var found = int.TryParse(c.Request.Headers["reportId"], out var id) ? Find(t, id) : null;
                if (found == null || !Guid.TryParse(c.Request.Headers["ownerId"], out var owner))
                {
                    return Results.NotFound();
                }
                Description(found)["CreatedById"] = owner.ToString();
                return Json.Send(ForCaller(store, projectId, found, User(c)));
            }));

            // The rows of the top tier's items that the data source picks (TopItems), each joined to
            // the rows of every additional tier (TierRows; a row per combination, empty cells where
            // there are none) and to its readiness under each readiness tier: Links and ReadyCount, its
            // linked items of the tier's module in scope and those ready, and IsReady, all of them
            // ready, counted by Readiness (for a tier of its own module, the item itself). Each tier's
            // FieldList, with the fields and columns its options add (AddOptionFields, OptionColumns),
            // are columns named {ModuleType}_{field} (Prefixed), with the columns Computed adds; then
            // the report-level steps (Shaped), the data source's FilterExpression and SortExpression
            // as a DataView row filter and sort among them (an expression it cannot run fails the
            // report). The report's SubFilterBy narrows the items (SubFiltered). Data starts with the
            // row of sample values (AddJsonDataTypesRow) that the client takes off again; Columns
            // are keyed by ordinal.
            r.MapPost("/Datamining/Run", async (int projectId, HttpRequest q) =>
            {
                var dmr = await BodyAsync<DataMiningReport>(q);
                dmr.AdditionalTiers.Prepend(dmr.TopTier).ToList().ForEach(t => AddOptionFields(store, projectId, settings, t));
                var tiers = new[] { dmr.TopTier }.Concat(dmr.AdditionalTiers).Select(t => (t.ModuleId, FieldList: t.FieldList.Concat(OptionColumns(dmr, t)).ToList())).Concat(dmr.ReadinessTiers.Select(t => (t.ModuleId, t.FieldList))).ToList();
                var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var fields = tiers.SelectMany((t, i) => t.FieldList.Distinct().Select(f => (Tier: i, Column: new DataminingReportResult.ColumnInfo
                    { ModuleId = t.ModuleId, InternalName = f, DisplayName = f, PrefixedName = Prefixed(used, t.ModuleId, f) }))).ToList();
                var items = TopItems(store, projectId, dmr, SubFiltered(store, projectId, dmr.SubFilterBy, dmr.TopTier.ModuleId, Items(store, projectId, dmr.TopTier.ModuleId, dmr.DataSource)));
                var rows = items.Select(x => new List<JsonObject> { x });
                foreach (var tier in dmr.AdditionalTiers)
                {
                    var joined = TierRows(store, projectId, dmr, tier, items);
                    rows = rows.SelectMany(row => joined(row).DefaultIfEmpty().Select(x => row.Append(x).ToList())).ToList();
                }
                foreach (var tier in dmr.ReadinessTiers)
                {
                    var children = Linked(store, projectId, dmr.TopTier.ModuleId, tier.ModuleId, tier);
                    rows = rows.Select(row =>
                    {
                        var (_, ready, links, readyCount) = Readiness(new List<JsonObject> { row[0] }, children, tier);
                        return row.Append(new JsonObject { ["Links"] = links, ["ReadyCount"] = readyCount, ["IsReady"] = ready == 1 }).ToList();
                    }).ToList();
                }
                var computed = Computed(store, projectId, accounts, dmr, rows);
                computed.ForEach(x => x.Column.PrefixedName = used.Add(x.Column.PrefixedName) ? x.Column.PrefixedName : Prefixed(used, x.Column.ModuleId, x.Column.InternalName));
                fields = fields.Concat(computed).ToList();
                var table = ToTable(fields.Select(x => x.Column.PrefixedName).ToList(), rows.Select(row => fields.Select(x => row[x.Tier]?[x.Column.InternalName]).ToList()).ToList());
                var result = new DataminingReportResult { ColumnLayouts = dmr.ColumnLayouts, Columns = fields.Select((x, i) => (x.Column, i)).ToDictionary(x => x.i, x => x.Column) };
                try
                {
                    result.Data = Shaped(dmr, table, result.Columns);
                    result.Data.AddJsonDataTypesRow();
                }
                catch (Exception e) when (e is DataException or IndexOutOfRangeException)
                {
                    result.SetErrorMsg(e.Message);
                }
                return Send(result);
            });

            // One row per blueprint or folder: the ticked ones (Exact), or the ticked blueprints and
            // the folders and blueprints one level (Sub1Level) or every level (SubAllLevels) below the
            // ticked folders. Its items are the module's items placed in it (in a folder: in any
            // blueprint below it) and their sub-items the items of the readiness tier's module linked
            // to them as each tier follows them, counted by Readiness under DefaultReadiness, with the
            // What-If counts under ReadinessTier beside them (CalcWhatIfSideBySide), else under
            // ReadinessTier alone.
            r.MapPost("/BlueprintReadiness/Run", async (int projectId, HttpRequest q) =>
            {
                var report = await BodyAsync<BlueprintReadinessReportRequest>(q);
                var tree = store.With(projectId, "Blueprints", t => t.Rows.Select(Json.Obj).ToList());
                var exact = report.ReportType == BlueprintReadinessReportType.Exact;
                var rows = tree.Where(x => report.BlueprintIds.Contains(Json.Int(x, "ItemId")) || exact && report.FolderIds.Contains(Json.Int(x, "ItemId")))
                    .Concat(exact ? new List<JsonObject>() : BlueprintRoutes.Below(tree, report.FolderIds, report.ReportType == BlueprintReadinessReportType.SubAllLevels));
                var (main, whatIf) = report.CalcWhatIfSideBySide ? (report.DefaultReadiness ?? new ReadinessTier(), report.ReadinessTier) : (report.ReadinessTier, null);
                var parents = Items(store, projectId, report.ModuleId, null);
                var (children, whatIfChildren) = (Linked(store, projectId, report.ModuleId, report.ReadinessTier.ModuleId, main), whatIf == null ? null : Linked(store, projectId, report.ModuleId, whatIf.ModuleId, whatIf));
                var result = new BlueprintReadinessReportResult();
                foreach (var row in rows)
                {
                    var (id, isBlueprint) = (Json.Int(row, "ItemId"), Json.Flag(row, "IsBlueprint"));
                    var blueprints = isBlueprint ? new[] { id } : BlueprintRoutes.Below(tree, new[] { id }, true).Where(x => Json.Flag(x, "IsBlueprint")).Select(x => Json.Int(x, "ItemId"));
                    var placed = Placed(store, projectId, ModuleOf(report.ModuleId).Table, blueprints);
                    var items = parents.Where(x => placed.Contains(Id(x))).ToList();
                    var (total, ready, subTotal, subReady) = Readiness(items, children, main);
                    var item = new BlueprintReadinessReportItem(id, Json.Str(row, "ItemName"), isBlueprint, total, ready, subTotal, subReady);
                    if (whatIf != null)
                    {
                        (item.WhatIfModuleTotal, item.WhatIfModuleReady, item.WhatIfSubModuleTotal, item.WhatIfSubModuleReady) = Readiness(items, whatIfChildren, whatIf);
                    }
                    result.Results.Add(item);
                }
                return Send(result);
            });

            // Carries PreviousResult forward by LookAheadWeeks steps ("Week n"): at each step, of the
            // items that the data source picks and no earlier step holds, ItemsPerWeek become ready,
            // those with the fewest outstanding sub-items first; a parent's ChildIdsByParent are its
            // linked items of the readiness tier's module that are in scope, not ready and in no
            // earlier step.
            r.MapPost("/Projection/Run", async (int projectId, HttpRequest q) =>
            {
                var report = await BodyAsync<ProjectionReport>(q);
                var result = report.PreviousResult ?? new ProjectionReportResult();
                var children = Linked(store, projectId, report.ModuleId, report.ReadinessTier.ModuleId, report.ReadinessTier);
                var parents = Items(store, projectId, report.ModuleId, report.DataSource);
                var start = result.DataPoints.Select(x => x.Index + 1).DefaultIfEmpty().Max();
                for (var week = 0; week < report.LookAheadWeeks; week++)
                {
                    var (doneParents, doneChildren) = (result.AllParentIds, result.AllChildIds);
                    var outstanding = parents.Where(x => !doneParents.Contains(Id(x))).ToDictionary(Id, x => children[Id(x)]
                        .Where(c => InScope(report.ReadinessTier, c) && !Ready(report.ReadinessTier, c) && !doneChildren.Contains(Id(c))).Select(Id).Distinct().ToList());
                    var step = outstanding.OrderBy(x => x.Value.Count).ThenBy(x => x.Key).Select(x => x.Key).Take(report.ItemsPerWeek).ToList();
                    result.DataPoints.Add(new ProjectionReportDataPoint(start + week) { CategoryPoint = $"Week {start + week + 1}", ParentIdsThisStep = step });
                    step.ForEach(x => result.ChildIdsByParent[x] = outstanding[x]);
                }
                return Send(result);
            });

            // The recorded changes of the ReportType's kind of the items that the data source picks:
            // Details (History/{Module}: one DetailsHistoryView row per changed field), CustomForm,
            // TestSignOff and Survey (History/{Module}/{kind}, by InstanceId) or Links (History/Links,
            // by the module's key).
            r.MapPost("/History/Run", async (int projectId, HttpRequest q) =>
            {
                var report = await BodyAsync<HistoryReportRequest>(q);
                var ids = Items(store, projectId, report.ModuleId, report.DataSource).Select(Id).ToHashSet();
                var (table, key) = ModuleOf(report.ModuleId);
                var (history, idName) = report.ReportType switch
                {
                    HistoryReportType.Details => ("History/" + table, "InstanceId"),
                    HistoryReportType.Links => ("History/Links", key),
                    _ => ($"History/{table}/{report.ReportType}", "InstanceId"),
                };
                return store.With(projectId, history, t => Json.Send(new JsonObject { ["Data"] = Json.Array(t.Rows.Where(x => ids.Contains(Json.Int(x, idName)))) }));
            });

            // The product's server runs a PowerShell script for this; there is no script host here.
            r.MapPost("/Excel/Create", () => Json.Send(new JsonObject { ["IsSuccess"] = false, ["ErrorMessage"] = "There is no PowerShell host on this server." }));
        }
    }
}
