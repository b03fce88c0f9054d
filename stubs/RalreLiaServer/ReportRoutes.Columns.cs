// Stand-in for the product's REST server: the data-mining run's columns beyond the tiers' plain
// fields (computed onto the items of the rows before the table is built) and its report-level
// steps on the table (expression and web button columns, removed columns, duplicate rows), and
// its sub-filter of the items.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json.Nodes;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using ColumnInfo = RalreLia.Shared.Project.Reporting.DataminingReportResult.ColumnInfo;

namespace RalreLia.Stubs.Server
{
    public static partial class ReportRoutes
    {
        /// <summary>A column of a module's items: {ModuleType}_{name}.</summary>
        private static ColumnInfo Column(int moduleId, string name, string displayName) => new() { ModuleId = moduleId, InternalName = name, DisplayName = displayName, PrefixedName = $"{(ModuleType)moduleId}_{name}" };

        /// <summary>A column the client names (as it names it), else {ModuleType}_{fallback}.</summary>
        private static ColumnInfo Named(int moduleId, string name, string fallback) => string.IsNullOrEmpty(name) ? Column(moduleId, fallback, fallback)
            : new ColumnInfo { ModuleId = moduleId, InternalName = name, DisplayName = name, PrefixedName = name };

        /// <summary>
        /// The data source's items narrowed by the report's SubFilterBy, where it names a filter: the
        /// module's items of its Ids (IsById), else named one of its Names (ModuleRoutes.Named),
        /// joined with the data source's by its SubFilterMode as the grid's filter joins them.
        /// </summary>
        private static List<JsonObject> SubFiltered(Store store, int projectId, DrmSubFilter filter, int moduleId, List<JsonObject> items)
        {
            if (string.IsNullOrEmpty(filter?.FilterName))
            {
                return items;
            }
            var all = items.Concat(Items(store, projectId, moduleId, null)).DistinctBy(Id).ToList();
            var names = filter.Names.ToHashSet(StringComparer.OrdinalIgnoreCase);
            var ids = ItemActionRoutes.Joined(items.Select(Id), all.Where(x => filter.IsById ? filter.Ids.Contains(Id(x)) : ModuleRoutes.Named(x, names)).Select(Id).ToHashSet(), filter.SubFilterMode);
            return all.Where(x => ids.Contains(Id(x))).ToList();
        }

        /// <summary>
        /// The columns that the report adds to its tiers' fields, each with its value put on the
        /// items of its tier in the rows (row[i]: the item of tier i, the top tier first): of each
        /// tier, its fields' and custom fields' columns (TierColumns); the blueprint columns, on the
        /// first tier of their module; the time in process, on the top tier.
        /// </summary>
        private static List<(int Tier, ColumnInfo Column)> Computed(Store store, int projectId, Accounts accounts, DataMiningReport dmr, IEnumerable<List<JsonObject>> rows)
        {
            var tiers = new[] { dmr.TopTier }.Concat(dmr.AdditionalTiers).ToList();
            var items = tiers.Select((_, i) => rows.Select(x => x[i]).Where(x => x != null).Distinct().ToList()).ToList();
            var columns = tiers.SelectMany((x, i) => TierColumns(store, projectId, accounts, x, items[i]).Select(c => (i, c))).ToList();
            foreach (var (column, n) in dmr.BlueprintColumns.Select((x, n) => (x, n)))
            {
                var i = tiers.FindIndex(x => x.ModuleId == (int)column.ModuleType);
                if (i >= 0)
                {
                    columns.Add((i, Blueprints(store, projectId, column, $"Blueprints_{n + 1}", items[i])));
                }
            }
            if (dmr.TimeInProcessTier != null)
            {
                columns.AddRange(TimeInProcess(store, projectId, dmr.TopTier.ModuleId, dmr.TimeInProcessTier, items[0]).Select(x => (0, x)));
            }
            return columns;
        }

        /// <summary>Recorded changes (history rows), one a line: when, by whom, the old and the new value.</summary>
        private static string Changes(IEnumerable<JsonObject> history) => string.Join("\n", history.Select(x =>
            $"{SpecificRoutes.Date(x, "ModifiedDate"):yyyy-MM-dd HH:mm} {Json.Str(x, "ModifiedBy")}: {Json.Str(x, "OldValue")} -> {Json.Str(x, "NewValue")}"));

        /// <summary>
        /// A tier's fields computed onto its items: Title (CommonRoutes.TitleOf) and each
        /// {user field}DisplayName the item does not hold (the account's display name); and its
        /// added columns: CustomField_{id}, the item's value of each custom field of
        /// CustomFieldIdsList or of a CustomFieldPathsList path (Code\[Section]\[Field]) in the
        /// custom forms; {field}_History and CustomField_{id}_History, the item's recorded changes
        /// (History/{Table}, History/{Table}/CustomForm) of each field of FieldHistoryList and
        /// custom field of CustomFieldIdsHistoryList or CustomFieldPathsHistoryList.
        /// </summary>
        private static List<ColumnInfo> TierColumns(Store store, int projectId, Accounts accounts, DataMiningTier tier, List<JsonObject> items)
        {
            foreach (var item in items)
            {
                if (tier.FieldList.Contains("Title"))
                {
                    item["Title"] = CommonRoutes.TitleOf(item);
                }
                foreach (var field in tier.FieldList.Where(x => x.EndsWith("DisplayName") && !item.ContainsKey(x)))
                {
                    item[field] = accounts.DisplayNameOf(Json.Str(item, field[..^"DisplayName".Length]));
                }
            }
            var columns = new List<ColumnInfo>();
            var table = ModuleOf(tier.ModuleId).Table;
            if (table == null)
            {
                return columns;
            }
            void Add(string name, string displayName, Func<JsonObject, JsonNode> value)
            {
                items.ForEach(x => x[name] = value(x));
                columns.Add(Column(tier.ModuleId, name, displayName));
            }
            var fields = store.With(projectId, "CustomForms", t => t.Rows.SelectMany(s => CustomFormRoutes.FieldsOf(s).Select(f => (Path: CustomFormRoutes.FieldPath(s, f), Field: f))).ToList());
            List<(int Id, string Name)> Resolved(List<int> ids, List<string> paths) => fields.Where(x => ids.Contains(Json.Int(x.Field, "FieldId")) || paths.Contains(x.Path, StringComparer.OrdinalIgnoreCase))
                .Select(x => (Json.Int(x.Field, "FieldId"), Json.Str(x.Field, "FieldName"))).Distinct().ToList();
            foreach (var (id, name) in Resolved(tier.CustomFieldIdsList, tier.CustomFieldPathsList))
            {
                Add($"CustomField_{id}", name, x => ItemTabRoutes.Values(store, projectId, table, Id(x)).GetValueOrDefault(id)?["FieldValue"]?.DeepClone());
            }
            var details = store.With(projectId, "History/" + table, t => t.Rows.ToLookup(x => (Json.Int(x, "InstanceId"), Json.Str(x, "PropertyName"))));
            foreach (var field in tier.FieldHistoryList)
            {
                Add($"{field}_History", $"{field} History", x => Changes(details[(Id(x), field)]));
            }
            var custom = store.With(projectId, $"History/{table}/CustomForm", t => t.Rows.ToLookup(x => (Json.Int(x, "InstanceId"), Json.Int(x, "FieldId"))));
            foreach (var (id, name) in Resolved(tier.CustomFieldIdsHistoryList, tier.CustomFieldPathsHistoryList))
            {
                Add($"CustomField_{id}_History", $"{name} History", x => Changes(custom[(Id(x), id)]));
            }
            return columns;
        }

        /// <summary>
        /// A blueprint column's values put on the items of its module: the paths of the item's
        /// blueprints among BlueprintIds or below BlueprintFolderIds, with TrimToFolderBlueprint cut
        /// to their first TrimToFolderDepth levels, each once, on one line (AllOnOneLine) or one a
        /// line; named by the fallback where ColumnName is empty.
        /// </summary>
        private static ColumnInfo Blueprints(Store store, int projectId, BlueprintColumn column, string fallback, List<JsonObject> items)
        {
            var tree = store.With(projectId, "Blueprints", t => t.Rows.Select(Json.Obj).ToList());
            var chosen = BlueprintRoutes.Below(tree, column.BlueprintFolderIds, true).Where(x => Json.Flag(x, "IsBlueprint")).Select(x => Json.Int(x, "ItemId")).Concat(column.BlueprintIds).ToHashSet();
            var paths = ItemActionRoutes.BlueprintPaths(store, projectId, chosen);
            var placed = store.With(projectId, "ItemBlueprints/" + ModuleOf((int)column.ModuleType).Table, t => t.Rows.Where(x => paths.ContainsKey(Json.Int(x, "BlueprintId")))
                .ToLookup(x => Json.Int(x, "InstanceId"), x => paths[Json.Int(x, "BlueprintId")]));
            var info = Named((int)column.ModuleType, column.ColumnName, fallback);
            foreach (var item in items)
            {
                item[info.InternalName] = string.Join(column.AllOnOneLine ? ", " : "\n", placed[Id(item)]
                    .Select(x => column.TrimToFolderBlueprint && column.TrimToFolderDepth > 0 ? string.Join("\\", x.Split('\\').Take(column.TrimToFolderDepth)) : x).Distinct());
            }
            return info;
        }

        /// <summary>
        /// Time in a span, from and to clipped to the tier's FromDate and ToDate, on the days not
        /// excluded (ExcludeDayOfWeek, ExcludeDates, ExcludeDateRanges): in 24-hour days, work
        /// days (the hours from StartTimeOfDay to EndTimeOfDay of each day, counted in those), hours
        /// or minutes.
        /// </summary>
        private static double TimeIn(TimeInProcessTier tier, DateTime from, DateTime to)
        {
            from = tier.FromDate > from ? tier.FromDate.Value : from;
            to = tier.ToDate < to ? tier.ToDate.Value : to;
            var work = tier.UnitMode == TimeInProcessTier.UnitModes.WorkDay;
            var (start, end) = work ? (tier.StartTimeOfDay?.TimeOfDay ?? TimeSpan.Zero, tier.EndTimeOfDay?.TimeOfDay ?? TimeSpan.FromDays(1)) : (TimeSpan.Zero, TimeSpan.FromDays(1));
            var time = TimeSpan.Zero;
            for (var day = from.Date; day < to; day = day.AddDays(1))
            {
                var (a, b) = (from > day + start ? from : day + start, to < day + end ? to : day + end);
                if (b > a && !tier.ExcludeDayOfWeek.Contains(day.DayOfWeek) && !tier.ExcludeDates.Any(x => x.Date == day) && !tier.ExcludeDateRanges.Any(x => x.FromDate.Date <= day && day <= x.ToDate.Date))
                {
                    time += b - a;
                }
            }
            return tier.UnitMode switch
            {
                TimeInProcessTier.UnitModes.Day24Hours => time.TotalDays,
                TimeInProcessTier.UnitModes.WorkDay => time / (end - start),
                TimeInProcessTier.UnitModes.Hours => time.TotalHours,
                _ => time.TotalMinutes,
            };
        }

        /// <summary>
        /// The time in process put on the items: from each item's recorded moves (History/{Table},
        /// ProcessId), each process held until the next move (the last one until now), counted by
        /// TimeIn, less the time in processes of an excluded status; a column per process of the
        /// module (TimeInProcess_{ProcessId}) or per status (TimeInStatus_{status}), or one list,
        /// TimeInProcess, of "process: time" lines, by the tier's DisplayMode.
        /// </summary>
        private static IEnumerable<ColumnInfo> TimeInProcess(Store store, int projectId, int moduleId, TimeInProcessTier tier, List<JsonObject> items)
        {
            var processes = store.With(projectId, "Processes", t => t.Rows.Where(x => Json.Int(x, "ModuleId") == moduleId).Select(Json.Obj).ToList());
            ProcessStatus StatusOf(int id) => (ProcessStatus)Json.Int(processes.FirstOrDefault(x => Json.Int(x, "ProcessId") == id), "StatusId");
            var moves = store.With(projectId, "History/" + ModuleOf(moduleId).Table, t => t.Rows.Where(x => Json.Str(x, "PropertyName") == "ProcessId")
                .Select(x => (Id: Json.Int(x, "InstanceId"), Process: int.TryParse(Json.Str(x, "NewValue"), out var id) ? id : 0, At: SpecificRoutes.Date(x, "ModifiedDate") ?? default)).ToList())
                .OrderBy(x => x.At).ToLookup(x => x.Id);
            var columns = tier.DisplayMode == TimeInProcessTier.DisplayModes.Status
                ? Enum.GetValues<ProcessStatus>().Except(tier.ExcludeStatus).Select(s => (Column: Column(moduleId, $"TimeInStatus_{s}", s.ToString()), Of: (Func<int, bool>)(x => StatusOf(x) == s))).ToList()
                : processes.Where(p => !tier.ExcludeStatus.Contains(StatusOf(Json.Int(p, "ProcessId"))))
                    .Select(p => (Column: Column(moduleId, $"TimeInProcess_{Json.Int(p, "ProcessId")}", Json.Str(p, "ProcessName")), Of: (Func<int, bool>)(x => x == Json.Int(p, "ProcessId")))).ToList();
            var now = DateTime.Now;
            foreach (var item in items)
            {
                var held = moves[Id(item)].ToList();
                var spans = held.Select((x, i) => (x.Process, Time: TimeIn(tier, x.At, i + 1 < held.Count ? held[i + 1].At : now))).ToList();
                var times = columns.Select(c => (c.Column, Time: spans.Where(x => c.Of(x.Process)).Sum(x => x.Time))).ToList();
                if (tier.DisplayMode == TimeInProcessTier.DisplayModes.List)
                {
                    item["TimeInProcess"] = string.Join("\n", times.Where(x => x.Time > 0).Select(x => $"{x.Column.DisplayName}: {x.Time:0.##}"));
                }
                else
                {
                    times.ForEach(x => item[x.Column.InternalName] = x.Time);
                }
            }
            return tier.DisplayMode == TimeInProcessTier.DisplayModes.List ? new[] { Column(moduleId, "TimeInProcess", "Time In Process") } : columns.Select(x => x.Column);
        }

        /// <summary>
        /// The report-level steps on the table of its rows, whose columns are keyed by ordinal: its
        /// ExpressionColumns (DataColumn expressions over the prefixed column names, typed by their
        /// values; one the table cannot run throws) and WebButtonColumns (the Url with its [Field]
        /// masks filled from the row's columns) added; then the rows that the data source's
        /// FilterExpression keeps, in the order of its SortExpression, without the columns of
        /// RemoveColumnsList (the others renumbered) and, with the top tier's Opt_DeduplicateRows,
        /// without rows identical in every column left.
        /// </summary>
        private static DataTable Shaped(DataMiningReport dmr, DataTable table, Dictionary<int, ColumnInfo> columns)
        {
            string Added(string name, string fallback) => (columns[columns.Count] = Named(dmr.TopTier.ModuleId, name, fallback)).PrefixedName;
            foreach (var (column, n) in dmr.ExpressionColumns.Select((x, n) => (x, n)))
            {
                var name = Added(column.ColumnName, $"Expression_{n + 1}");
                table.Columns.Add(name, typeof(object), column.Expression);
                var types = table.Rows.Cast<DataRow>().Select(x => x[name]).Where(x => x != DBNull.Value).Select(x => x.GetType()).Distinct().ToList();
                table.Columns.Remove(name);
                table.Columns.Add(name, types.Count == 1 ? types[0] : typeof(string), column.Expression);
            }
            foreach (var (column, n) in dmr.WebButtonColumns.Select((x, n) => (x, n)))
            {
                var urls = table.Rows.Cast<DataRow>().Select(x => ItemActionRoutes.Parse(column.Url, new JsonObject(table.Columns.Cast<DataColumn>()
                    .Select(c => KeyValuePair.Create(c.ColumnName, x[c] == DBNull.Value ? null : (JsonNode)x[c].ToString())), Json.Options))).ToList();
                var name = table.Columns.Add(Added(column.ColumnName, $"WebButton_{n + 1}")).ColumnName;
                for (var i = 0; i < urls.Count; i++)
                {
                    table.Rows[i][name] = urls[i];
                }
            }
            var removed = dmr.RemoveColumnsList.SplitAndTrim(',').ToHashSet();
            var kept = columns.OrderBy(x => x.Key).Select(x => x.Value).Where(x => !removed.Contains(x.PrefixedName)).ToList();
            columns.Clear();
            kept.ForEach(x => columns[columns.Count] = x);
            return new DataView(table, dmr.DataSource?.FilterExpression, dmr.DataSource?.SortExpression, DataViewRowState.CurrentRows)
                .ToTable(dmr.TopTier.OptionsList.Contains("Opt_DeduplicateRows"), kept.Select(x => x.PrefixedName).ToArray());
        }
    }
}
