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
    public static class ReportRoutes
    {
        /// <summary>A module's table (its route name) and its items' key, by ModuleType number; nulls for other modules.</summary>
        public static (string Table, string Key) ModuleOf(int moduleId)
        {
            return ModuleRoutes.Modules.Where(x => x.Value.Type == moduleId).Select(x => (x.Key, x.Value.Key)).FirstOrDefault();
        }

        public static int Id(JsonNode item) => Json.Int(item, "Id");

        /// <summary>
        /// The items of a module that a report's data source picks: all of them (AllIds), else those
        /// of its explicit ids, processes, sub-processes, blueprints and the blueprints below its
        /// blueprint folders; archived and deleted ones only when it includes them.
        /// </summary>
        public static List<JsonObject> Items(Store store, int projectId, int moduleId, ReportDataSource source)
        {
            var table = ModuleOf(moduleId).Table;
            if (table == null)
            {
                return new List<JsonObject>();
            }
            source ??= new ReportDataSource();
            source.Tidy();
            var tree = store.With(projectId, "Blueprints", t => t.Rows.Select(Json.Obj).ToList());
            var placed = Placed(store, projectId, table, BlueprintRoutes.Below(tree, source.BlueprintFolderIds, true).Select(x => Json.Int(x, "ItemId")).Concat(source.BlueprintIds));
            return store.With(projectId, table, t => t.Rows.Where(x => (source.AllIds || source.ExplicitIds.Contains(Id(x)) || placed.Contains(Id(x))
                    || source.ProcessIds.Contains(Json.Int(x, "ProcessId")) || source.SubProcessIds.Contains(Json.Int(x, "SubProcessId")))
                && (source.IncludeArchived || !Json.Flag(x, "IsArchived")) && (source.IncludeDeleted || !Json.Flag(x, "IsDeleted"))).Select(Json.Obj).ToList());
        }

        /// <summary>The ids of a module's items placed in any of the blueprints ("ItemBlueprints/{Module}").</summary>
        private static HashSet<int> Placed(Store store, int projectId, string table, IEnumerable<int> blueprintIds)
        {
            var ids = blueprintIds.ToHashSet();
            return store.With(projectId, "ItemBlueprints/" + table, t => t.Rows.Where(x => ids.Contains(Json.Int(x, "BlueprintId"))).Select(x => Json.Int(x, "InstanceId")).ToHashSet());
        }

        /// <summary>The (not archived or deleted) items of one module linked to each item of another, by the other's id.</summary>
        private static ILookup<int, JsonObject> Linked(Store store, int projectId, int fromModuleId, int toModuleId)
        {
            var (from, to) = (ModuleOf(fromModuleId).Key ?? "", ModuleOf(toModuleId).Key ?? "");
            var items = Items(store, projectId, toModuleId, null).ToDictionary(Id);
            return store.With(projectId, "Links", t => t.Rows.Where(x => x[from] != null && items.ContainsKey(Json.Int(x, to)))
                .ToLookup(x => Json.Int(x, from), x => items[Json.Int(x, to)]));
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
                table.Rows.Add(row.Select((x, i) => x == null ? DBNull.Value : Convert.ChangeType(x is JsonValue ? x.ToString() : x.ToJsonString(), table.Columns[i].DataType, CultureInfo.InvariantCulture)).ToArray());
            }
            return table;
        }

        /// <summary>The client reads these bodies with Newtonsoft: they are sent (and read back) as the Shared classes.</summary>
        private static async Task<T> BodyAsync<T>(HttpRequest request) => JsonConvert.DeserializeObject<T>((await Json.BodyAsync(request))?.ToJsonString() ?? "null");

        private static IResult Send(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

        private static JsonObject Description(JsonNode report) => report?["ReportDescription"] as JsonObject;

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            static string UserId(HttpContext c) => Json.Str((JsonObject)c.Items["user"], "UserId");
            static bool Mine(JsonObject report, HttpContext c) => string.Equals(Json.Str(Description(report), "CreatedById"), UserId(c), StringComparison.OrdinalIgnoreCase);
            T Reports<T>(int projectId, Func<Table, T> work) => store.With(projectId, "Reports", work);
            JsonObject Find(Table t, int id) => t.Rows.FirstOrDefault(x => Json.Int(Description(x), "ReportId") == id);
            IEnumerable<JsonObject> Visible(Table t, HttpContext c) => t.Rows.Where(x => Json.Flag(Description(x), "IsPublic") || Mine(x, c));

            // Saved reports: "Reports" rows are the DataMiningReport JSON as saved, "Reports/History"
            // rows each replaced version (DataminingHistoryReportsView) and "Reports/Favorites" rows
            // each user's favourites { ReportId, UserName }. A report goes out with IsMyReport (the
            // caller created it) and IsFavorite (the caller's favourite) in its ReportDescription.
            JsonObject ForCaller(int projectId, JsonObject report, HttpContext c)
            {
                var copy = Json.Obj(report);
                var description = Description(copy);
                description["IsMyReport"] = Mine(copy, c);
                description["IsFavorite"] = store.With(projectId, "Reports/Favorites", f => f.Rows.Any(x =>
                    Json.Int(x, "ReportId") == Json.Int(description, "ReportId") && Json.Str(x, "UserName") == ModuleRoutes.UserName(c)));
                return copy;
            }
            IResult One(int projectId, HttpContext c, Func<JsonObject, bool> pick) => Reports(projectId, t => t.Rows.FirstOrDefault(pick) is { } found ? Json.Send(ForCaller(projectId, found, c)) : Results.NotFound());

            var r = api.MapGroup("/Reporting");

            // List/{moduleId}: the module's reports that are public or the caller's; List/Favorite
            // and AdminList: the descriptions of the caller's favourites and of every report.
            r.MapGet("/Datamining/List/{moduleId:int}", (int projectId, int moduleId, HttpContext c) => Reports(projectId, t =>
                Json.Send(Json.Array(Visible(t, c).Where(x => Json.Int(Description(x), "ModuleId") == moduleId).Select(x => ForCaller(projectId, x, c))))));
            r.MapGet("/Datamining/List/Favorite", (int projectId, HttpContext c) => Reports(projectId, t =>
                Json.Send(Json.Array(Visible(t, c).Select(x => Description(ForCaller(projectId, x, c))).Where(x => Json.Flag(x, "IsFavorite"))))));
            r.MapGet("/Datamining/AdminList", (int projectId, HttpContext c) => Reports(projectId, t => Json.Send(Json.Array(t.Rows.Select(x => Description(ForCaller(projectId, x, c)))))));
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
                return Json.Send(ForCaller(projectId, found, c));
            }));

            // The rows of the top tier's items that the data source picks, each joined to the items
            // of every additional tier linked to it (a row per combination, empty cells where there
            // are none), with each tier's FieldList as columns named {ModuleType}_{field}; then the
            // data source's FilterExpression and SortExpression as a DataView row filter and sort (an
            // expression it cannot run fails the report). Data starts with the row of sample values
            // (AddJsonDataTypesRow) that the client takes off again; Columns are keyed by ordinal.
            r.MapPost("/Datamining/Run", async (int projectId, HttpRequest q) =>
            {
                var dmr = await BodyAsync<DataMiningReport>(q);
                var tiers = new[] { dmr.TopTier }.Concat(dmr.AdditionalTiers).ToList();
                var fields = tiers.SelectMany((t, i) => t.FieldList.Select(f => (Tier: i, Column: new DataminingReportResult.ColumnInfo
                    { ModuleId = t.ModuleId, InternalName = f, DisplayName = f, PrefixedName = $"{(ModuleType)t.ModuleId}_{f}" }))).DistinctBy(x => x.Column.PrefixedName).ToList();
                var rows = Items(store, projectId, dmr.TopTier.ModuleId, dmr.DataSource).Select(x => new List<JsonObject> { x });
                foreach (var tier in dmr.AdditionalTiers)
                {
                    var linked = Linked(store, projectId, dmr.TopTier.ModuleId, tier.ModuleId);
                    rows = rows.SelectMany(row => linked[Id(row[0])].DefaultIfEmpty().Select(x => row.Append(x).ToList())).ToList();
                }
                var table = ToTable(fields.Select(x => x.Column.PrefixedName).ToList(), rows.Select(row => fields.Select(x => row[x.Tier]?[x.Column.InternalName]).ToList()).ToList());
                var result = new DataminingReportResult { ColumnLayouts = dmr.ColumnLayouts, Columns = fields.Select((x, i) => (x.Column, i)).ToDictionary(x => x.i, x => x.Column) };
                try
                {
                    result.Data = new DataView(table, dmr.DataSource?.FilterExpression, dmr.DataSource?.SortExpression, DataViewRowState.CurrentRows).ToTable();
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
            // to them, counted by Readiness under DefaultReadiness, with the What-If counts under
            // ReadinessTier beside them (CalcWhatIfSideBySide), else under ReadinessTier alone.
            r.MapPost("/BlueprintReadiness/Run", async (int projectId, HttpRequest q) =>
            {
                var report = await BodyAsync<BlueprintReadinessReportRequest>(q);
                var tree = store.With(projectId, "Blueprints", t => t.Rows.Select(Json.Obj).ToList());
                var exact = report.ReportType == BlueprintReadinessReportType.Exact;
                var rows = tree.Where(x => report.BlueprintIds.Contains(Json.Int(x, "ItemId")) || exact && report.FolderIds.Contains(Json.Int(x, "ItemId")))
                    .Concat(exact ? new List<JsonObject>() : BlueprintRoutes.Below(tree, report.FolderIds, report.ReportType == BlueprintReadinessReportType.SubAllLevels));
                var (main, whatIf) = report.CalcWhatIfSideBySide ? (report.DefaultReadiness ?? new ReadinessTier(), report.ReadinessTier) : (report.ReadinessTier, null);
                var parents = Items(store, projectId, report.ModuleId, null);
                var children = Linked(store, projectId, report.ModuleId, report.ReadinessTier.ModuleId);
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
                        (item.WhatIfModuleTotal, item.WhatIfModuleReady, item.WhatIfSubModuleTotal, item.WhatIfSubModuleReady) = Readiness(items, children, whatIf);
                    }
                    result.Results.Add(item);
                }
                return Send(result);
            });

            // Carries PreviousResult forward by LookAheadWeeks steps ("Week n"): the items that the
            // data source picks and no earlier step holds become ready ItemsPerWeek a step, those with
            // the fewest outstanding sub-items first; a parent's ChildIdsByParent are its linked items
            // of the readiness tier's module that are in scope, not ready and in no earlier step.
            r.MapPost("/Projection/Run", async (int projectId, HttpRequest q) =>
            {
                var report = await BodyAsync<ProjectionReport>(q);
                var result = report.PreviousResult ?? new ProjectionReportResult();
                var (doneParents, doneChildren) = (result.AllParentIds, result.AllChildIds);
                var children = Linked(store, projectId, report.ModuleId, report.ReadinessTier.ModuleId);
                var outstanding = Items(store, projectId, report.ModuleId, report.DataSource).Where(x => !doneParents.Contains(Id(x))).ToDictionary(Id, x => children[Id(x)]
                    .Where(c => InScope(report.ReadinessTier, c) && !Ready(report.ReadinessTier, c) && !doneChildren.Contains(Id(c))).Select(Id).Distinct().ToList());
                var order = outstanding.OrderBy(x => x.Value.Count).ThenBy(x => x.Key).Select(x => x.Key).ToList();
                var start = result.DataPoints.Select(x => x.Index + 1).DefaultIfEmpty().Max();
                for (var week = 0; week < report.LookAheadWeeks; week++)
                {
                    var step = order.Skip(week * report.ItemsPerWeek).Take(report.ItemsPerWeek).ToList();
                    result.DataPoints.Add(new ProjectionReportDataPoint(start + week) { CategoryPoint = $"Week {start + week + 1}", ParentIdsThisStep = step });
                    step.ForEach(x => result.ChildIdsByParent[x] = outstanding[x]);
                }
                return Send(result);
            });

            // The recorded changes (History/{Module}: one DetailsHistoryView row per changed field)
            // of the items that the data source picks; only details history is recorded here, so the
            // other kinds have no rows.
            r.MapPost("/History/Run", async (int projectId, HttpRequest q) =>
            {
                var report = await BodyAsync<HistoryReportRequest>(q);
                var ids = Items(store, projectId, report.ModuleId, report.DataSource).Select(Id).ToHashSet();
                return store.With(projectId, "History/" + ModuleOf(report.ModuleId).Table, t => Json.Send(new JsonObject
                {
                    ["Data"] = Json.Array(t.Rows.Where(x => report.ReportType == HistoryReportType.Details && ids.Contains(Json.Int(x, "InstanceId")))),
                }));
            });

            // The product's server runs a PowerShell script for this; there is no script host here.
            r.MapPost("/Excel/Create", () => Json.Send(new JsonObject { ["IsSuccess"] = false, ["ErrorMessage"] = "There is no PowerShell host on this server." }));
        }
    }
}
