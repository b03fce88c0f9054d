// Stand-in for the product's REST server: how a data-mining run (ReportRoutes' Datamining/Run)
// builds its rows: the items each tier joins, the rows of the tiers that have no module table and
// the fields, columns and rows that the tiers' options add.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;

namespace RalreLia.Stubs.Server
{
    public static partial class ReportRoutes
    {
        /// <summary>
        /// A tier's column name, {ModuleType}_{field}, numbered ({ModuleType}2_{field}...) where an
        /// earlier tier's column has that name (a Surveys or Email tier added twice); the name is
        /// then used.
        /// </summary>
        private static string Prefixed(ISet<string> used, int moduleId, string field) =>
            Enumerable.Range(1, int.MaxValue).Select(n => $"{(ModuleType)moduleId}{(n == 1 ? "" : n)}_{field}").First(used.Add);

        /// <summary>
        /// The fields a tier's options stand for, added to those it names: All_Detail_Fields, the
        /// visible detail fields of its module (the project's settings); All_Custom_Fields_{Tab},
        /// the visible fields of its module's custom form of that tab (to its CustomFieldIdsList).
        /// </summary>
        private static void AddOptionFields(Store store, int projectId, JsonObject settings, DataMiningTier tier)
        {
            if (tier.OptionsList.Contains("All_Detail_Fields"))
            {
                tier.FieldList.AddRange(Json.Objects(AdminRoutes.Settings(store, projectId, settings)["Core"]?[tier.ModuleId.ToString()]?["DetailFields"])
                    .Where(x => Json.Flag(x, "MsIsVisible") && Json.Flag(x, "IsVisible")).Select(x => Json.Str(x, "MsInternalName")).Except(tier.FieldList).ToList());
            }
            var forms = tier.OptionsList.Where(x => x.StartsWith("All_Custom_Fields_")).Select(x => CustomFormTypes.GetCustomFormId((ModuleType)tier.ModuleId, x["All_Custom_Fields_".Length..])).ToList();
            if (forms.Count > 0)
            {
                tier.CustomFieldIdsList.AddRange(ItemTabRoutes.FormFields(store, projectId, tier.ModuleId).Where(x => forms.Contains(x.Form?.Id) && Json.Flag(x.Field, "IsVisible") && Json.Str(x.Field, "ControlType") != "SPACER")
                    .Select(x => Json.Int(x.Field, "FieldId")).Except(tier.CustomFieldIdsList).ToList());
            }
        }

        /// <summary>
        /// A tier's options: its own, and on a further tier of a module that links join (a core-five
        /// one) the top tier's link options (Link_...), which are the top tier's only for that.
        /// </summary>
        private static List<string> Options(DataMiningReport dmr, DataMiningTier tier) => tier == dmr.TopTier ? tier.OptionsList.Where(x => !x.StartsWith("Link_")).Distinct().ToList()
            : tier.OptionsList.Concat(tier.ModuleId.IsCoreFiveModule() ? dmr.TopTier.OptionsList.Where(x => x.StartsWith("Link_")) : Enumerable.Empty<string>()).Distinct().ToList();

        /// <summary>
        /// The columns of the top tier's link options, on a further tier that links join: of the
        /// links that join its item to the top item, as the Links tab shows them
        /// (ItemRoutes.WithLinkedItems), the LinkId, the status of the application (Link_AppInfo),
        /// whether rejected (Link_StatusInfo, which joins rejected links too), the device's names
        /// (Link_DeviceInfo), LastUsedDate, the last change "History/Links" records
        /// (Link_LastModifiedInfo) and the tags; Link_ArchivedInfo (which joins archived and deleted
        /// items too) the item's IsArchived and IsDeleted.
        /// </summary>
        private static readonly Dictionary<string, string[]> LinkColumns = new()
        {
            ["Link_LinkId"] = new[] { "Link_LinkId" }, ["Link_AppInfo"] = new[] { "Link_AppStatus" }, ["Link_StatusInfo"] = new[] { "Link_IsRejected" },
            ["Link_DeviceInfo"] = new[] { "Link_HostName", "Link_DeviceDomain", "Link_OperatingSystem" }, ["Link_LastUsedInfo"] = new[] { "Link_LastUsedDate" },
            ["Link_LastModifiedInfo"] = new[] { "Link_ModifiedDate", "Link_ModifiedBy" }, ["Link_ArchivedInfo"] = new[] { "IsArchived", "IsDeleted" }, ["Link_LinkTags"] = new[] { "Link_LinkTags" },
        };

        private static readonly string[] AppNameFields = { "AppVendor", "AppName", "AppVersion" };

        /// <summary>
        /// The columns a tier's options (Options) add, by their names in its rows (WithOptions sets
        /// them): Original_AppInfo (top tier), the application's vendor, name and version before any
        /// change; Device_OS_EoL_Days, the days left of the OS's active and of its security support;
        /// Contacts_ContactType, the contact's types on the top item; Notes_Add_{n}, the item's last
        /// n notes, the last first; Count_Of_{Module} (top tier), how many items of that module it is
        /// linked to; Dependencies_ExpandFields:{Prefix_Field,...}, those fields of a dependency item
        /// of the prefix's module; the link options' (LinkColumns); and on a Test Sign-Offs tier, its
        /// custom fields (CustomField_{id}).
        /// </summary>
        private static List<string> OptionColumns(DataMiningReport dmr, DataMiningTier tier)
        {
            var top = tier == dmr.TopTier;
            return Options(dmr, tier).SelectMany(option => option switch
            {
                "Original_AppInfo" when top => AppNameFields.Select(x => "Original" + x),
                "Device_OS_EoL_Days" => new[] { "OsEoLActiveSupportDays", "OsEoLSecuritySupportDays" },
                "Contacts_ContactType" when !top => new[] { "ContactType" },
                _ when option.StartsWith("Notes_Add_") && int.TryParse(option["Notes_Add_".Length..], out var n) => Enumerable.Range(1, n).Select(x => $"Note_{x}"),
                _ when option.StartsWith("Count_Of_") && top => new[] { option },
                _ when option.StartsWith("Dependencies_ExpandFields:") => option.Split(':', 2)[1].Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries),
                _ => LinkColumns.GetValueOrDefault(option) ?? Enumerable.Empty<string>(),
            }).Concat(tier.ModuleId == (int)ModuleType.TestSignOffs ? tier.CustomFieldIdsList.Select(x => $"CustomField_{x}") : Enumerable.Empty<string>()).Distinct().ToList();
        }

        /// <summary>The value the rows that join an item give a column: the one value, else the values listed; null for none.</summary>
        private static JsonNode Joint(List<JsonObject> links, Func<JsonObject, JsonNode> value)
        {
            var values = (links ?? new List<JsonObject>()).Where(x => x != null).Select(value).Where(x => x != null).DistinctBy(ItemTabRoutes.Text).ToList();
            return values.Count == 1 ? values[0].DeepClone() : values.Count == 0 ? null : string.Join(", ", values.Select(ItemTabRoutes.Text));
        }

        /// <summary>Whether a prefix names a module: by its name or code (ModuleTypeHelper.GetModuleType: "UM", "Device") or as the start of its route name ("App").</summary>
        private static bool Names(string prefix, int moduleId) =>
            ModuleTypeHelper.GetModuleType(prefix) == (ModuleType)moduleId || ModuleOf(moduleId).Table?.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) == true;

        /// <summary>
        /// A copy of a tier's row (an item, or a child row of a tier without a module table) with the
        /// values of the columns its options add (OptionColumns); links are the rows that join it to
        /// the top item.
        /// </summary>
        private static JsonObject WithOptions(Store store, int projectId, DataMiningReport dmr, DataMiningTier tier, JsonObject item, List<JsonObject> links = null)
        {
            var row = Json.Obj(item);
            foreach (var column in OptionColumns(dmr, tier))
            {
                row[column] = column switch
                {
                    _ when tier.ModuleId == (int)ModuleType.Dependencies => column.Split('_', 2) is [var prefix, var field] && Names(prefix, Json.Int(item, "ModuleId"))
                        ? ItemTabRoutes.Item(store, Json.Int(item, "ProjectId"), Json.Str(item, "Module"), Json.Int(item, "InstanceId"))?[field]?.DeepClone() : null,
                    _ when column.StartsWith("CustomField_") => item["DataValues"]?[Json.Str(ItemTabRoutes.FormFields(store, projectId, 0).FirstOrDefault(x => $"CustomField_{Json.Int(x.Field, "FieldId")}" == column).Field, "InternalName") ?? ""]?.DeepClone(),
                    "OriginalAppVendor" or "OriginalAppName" or "OriginalAppVersion" => (store.With(projectId, "History/Applications", t =>
                        t.Rows.FirstOrDefault(x => Json.Int(x, "InstanceId") == Id(item) && Json.Str(x, "PropertyName") == column[8..])) is { } first ? first["OldValue"] : item[column[8..]])?.DeepClone(),
                    "OsEoLActiveSupportDays" or "OsEoLSecuritySupportDays" => (SpecificRoutes.Date(item, column[..^4] + "Date")?.Date - DateTime.Today)?.Days,
                    "ContactType" => Joint(links, x => x["ContactType"]),
                    _ when column.StartsWith("Note_") => store.With(projectId, "Notes/" + ModuleOf(tier.ModuleId).Table, t => t.Rows.Where(x => Json.Int(x, "InstanceId") == Id(item))
                        .OrderByDescending(x => SpecificRoutes.Date(x, "LastModifiedDate")).ThenByDescending(x => Json.Int(x, "NoteId")).ElementAtOrDefault(int.Parse(column[5..]) - 1))?["Note"]?.DeepClone(),
                    _ when column.StartsWith("Count_Of_") => Enum.TryParse<ModuleType>(column[9..], out var module) ? Linked(store, projectId, tier.ModuleId, (int)module)[Id(item)].Count() : null,
                    "IsArchived" or "IsDeleted" => Json.Flag(item, column),
                    "Link_AppStatus" => Joint(links, x => ItemTabRoutes.Item(store, projectId, "Applications", Json.Int(x, "AppId"))?["AppStatus"]),
                    "Link_ModifiedDate" or "Link_ModifiedBy" => Joint(links, x => store.With(projectId, "History/Links", t => t.Rows.LastOrDefault(h => Json.Int(h, "LinkId") == Json.Int(x, "LinkId")))?[column[5..]]),
                    _ => Joint(links, x => ItemRoutes.WithLinkedItems(store, projectId, x)[column[5..]]),
                };
            }
            return row;
        }

        /// <summary>Each superseded application's id and the id of the one it was superseded to (SupersededBy).</summary>
        internal static Dictionary<int, int> SupersededBy(Store store, int projectId) =>
            store.With(projectId, "Applications", t => t.Rows.Where(x => Json.Int(x, "SupersededBy") > 0).ToDictionary(Id, x => Json.Int(x, "SupersededBy")));

        /// <summary>The applications an application was superseded to, one after the other (round a loop once at most).</summary>
        internal static IEnumerable<int> Supersedence(Dictionary<int, int> by, int id)
        {
            for (var i = 0; i < by.Count && by.TryGetValue(id, out id); i++)
            {
                yield return id;
            }
        }

        /// <summary>
        /// The top tier's items (those the data source picks), with Expand_AppSupersededFrom also the
        /// applications superseded (at any remove) to one of them, each with the columns its options
        /// add.
        /// </summary>
        private static List<JsonObject> TopItems(Store store, int projectId, DataMiningReport dmr, List<JsonObject> items)
        {
            if (dmr.TopTier.ModuleId == (int)ModuleType.Applications && dmr.TopTier.OptionsList.Contains("Expand_AppSupersededFrom"))
            {
                var (ids, by) = (items.Select(Id).ToHashSet(), SupersededBy(store, projectId));
                items = items.Concat(Items(store, projectId, dmr.TopTier.ModuleId, new ReportDataSource()).Where(x => !ids.Contains(Id(x)) && Supersedence(by, Id(x)).Any(ids.Contains))).ToList();
            }
            return items.Select(x => WithOptions(store, projectId, dmr, dmr.TopTier, x)).ToList();
        }

        /// <summary>
        /// The pairs of items of two modules that a contact, defect or task is joined to an item by
        /// (tables "ItemContacts/{module}", "ItemDefects/{module}" and "ItemTasks/{module}", and the
        /// items a task was made for: its LinkedModuleId and LinkedInstanceIds), or an item and its
        /// deployment unit (DeployUnitId), either way round, each with the row that joins them.
        /// </summary>
        private static IEnumerable<(int Parent, int Child, JsonObject Link)> Related(Store store, int projectId, int fromModuleId, int toModuleId)
        {
            List<(int, int, JsonObject)> Of(int moduleId, int otherId)
            {
                var (table, (other, key)) = (ModuleOf(moduleId).Table, ModuleOf(otherId));
                var rows = new List<(int, int, JsonObject)>();
                if (table != null && other is "Contacts" or "Defects" or "Tasks")
                {
                    rows.AddRange(store.With(projectId, $"Item{other}/{table}", t => t.Rows.Select(x => (Json.Int(x, "InstanceId"), Json.Int(x, key), x)).ToList()));
                }
                if (other == "Tasks")
                {
                    rows.AddRange(store.With(projectId, other, t => t.Rows.Where(x => Json.Int(x, "LinkedModuleId") == moduleId).SelectMany(x => Json.Ids(x["LinkedInstanceIds"]).Select(i => (i, Id(x), (JsonObject)null))).ToList()));
                }
                if (table != null && other == "DeploymentUnits")
                {
                    rows.AddRange(store.With(projectId, table, t => t.Rows.Where(x => Json.Int(x, key) > 0).Select(x => (Id(x), Json.Int(x, key), (JsonObject)null)).ToList()));
                }
                return rows;
            }
            return Of(fromModuleId, toModuleId).Concat(Of(toModuleId, fromModuleId).Select(x => (x.Item2, x.Item1, x.Item3)));
        }

        /// <summary>
        /// The rows of a tier that has no module table, each with the id of its top item (null for a
        /// module's tier): Dependencies, what the item depends on and what depends on it, every level,
        /// each once (DependencyItems); Surveys, its result of each survey of its module (of option
        /// SurveyId-{id}'s alone), a blank one where none is stored; Test Sign-Offs, its sign-offs
        /// not archived; Attachments, its files (not their content); Email Report, the emails queued
        /// for it (of option EmailTemplateId-{id}'s template alone) as EmailSendReportItems, with
        /// their template's name; Self Schedule, its own fields; Slot Schedule, a deployment unit's
        /// slots grouped by option GroupSlotBy-{Slot|Day|Week|All}, their counts summed.
        /// </summary>
        private static List<(int Parent, JsonObject Row)> Special(Store store, int projectId, int topModuleId, DataMiningTier tier, List<JsonObject> items)
        {
            var module = ModuleOf(topModuleId).Table;
            string Option(string name) => tier.OptionsList.Where(x => x.StartsWith(name + "-")).Select(x => x[(name.Length + 1)..]).FirstOrDefault();
            bool Picks(JsonObject row, string idName, string option) => !int.TryParse(Option(option), out var id) || Json.Int(row, idName) == id;
            List<(int Parent, JsonObject Row)> Rows(string table, Func<JsonObject, bool> pick) => store.With(projectId, table, t => t.Rows.Where(pick).Select(x => (Json.Int(x, "InstanceId"), Json.Obj(x))).ToList());
            switch ((ModuleType)tier.ModuleId)
            {
                case ModuleType.Dependencies:
                    return items.SelectMany(i => Json.Objects(ItemTabRoutes.DependencyItems(store, projectId, topModuleId, new List<int> { Id(i) }, 0, true, false, false)).Select(x => (Id(i), x))).ToList();
                case ModuleType.Surveys:
                    var surveys = ItemTabRoutes.Surveys(store, projectId, topModuleId, x => Picks(x, "SurveyId", "SurveyId"));
                    return store.With(projectId, "SurveyResults/" + module, t => items.SelectMany(i => surveys.Select(s => (Id(i), Json.Obj(ItemTabRoutes.SurveyResult(t, s, Id(i), topModuleId, false))))).ToList());
                case ModuleType.TestSignOffs:
                    return Rows("TestSignOffs/" + module, x => !Json.Flag(x, "IsArchived")).Select(x => (x.Parent, ItemTabRoutes.SignOff(store, projectId, module, x.Row))).ToList();
                case ModuleType.Attachments:
                    var attachments = Rows("Attachments/" + module, _ => true);
                    attachments.ForEach(x => x.Row.Remove("Content"));
                    return attachments;
                case ModuleType.EmailReport:
                    var emails = Rows("EmailQueue", x => Json.Int(x, "ModuleId") == topModuleId && Picks(x, "TemplateId", "EmailTemplateId"));
                    var templates = store.With(projectId, "EmailTemplates", t => t.Rows.ToDictionary(x => Json.Int(x, "EmailId"), x => Json.Str(x, "Name")));
                    foreach (var (_, email) in emails)
                    {
                        email["Id"] = Json.Int(email, "EmailCentreId");
                        email["EmailId"] = Json.Int(email, "TemplateId");
                        email["TemplateName"] = templates.GetValueOrDefault(Json.Int(email, "TemplateId"));
                    }
                    return emails;
                case ModuleType.SelfSchedule:
                    var own = items.Select(i => (Id(i), Json.Obj(i))).ToList();
                    own.ForEach(x => x.Item2["InstanceId"] = x.Item1);
                    return own;
                case ModuleType.SlotSchedule:
                    return items.Where(_ => topModuleId == (int)ModuleType.DeploymentUnits).SelectMany(u => DeployUnitSlotRoutes.Grouped(store, projectId, u, Option("GroupSlotBy"))
                        .Select(slot => (Id(u), JsonSerializer.SerializeToNode(slot)!.AsObject()))).ToList();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The rows a further tier gives each row of the report (its top item first): a tier without
        /// a module table, its rows of the top item (Special); with UserMigration_Expand_Contact after
        /// a Contacts tier, the user migration of the row's contact (its MigrationId); else its
        /// items that Joined joins to the top item and, with Link_IncludeFrom_{Module}, to the items
        /// of that module linked to it, under the options (Options): pending applications with
        /// Link_AppPending, archived and deleted items with Link_ArchivedInfo, the items they depend
        /// on with Dependencies_Add. Each once, with the columns its options add.
        /// </summary>
        private static Func<List<JsonObject>, IEnumerable<JsonObject>> TierRows(Store store, int projectId, DataMiningReport dmr, DataMiningTier tier, List<JsonObject> items)
        {
            var top = dmr.TopTier.ModuleId;
            var contact = dmr.AdditionalTiers.Take(dmr.AdditionalTiers.IndexOf(tier)).Prepend(dmr.TopTier).ToList().FindIndex(x => x.ModuleId == (int)ModuleType.Contacts);
            if (tier.OptionsList.Contains("UserMigration_Expand_Contact") && contact >= 0)
            {
                var users = Items(store, projectId, tier.ModuleId, new ReportDataSource()).ToLookup(Id);
                return row => users[Json.Int(row[contact], "MigrationId")].Select(x => WithOptions(store, projectId, dmr, tier, x));
            }
            if (Special(store, projectId, top, tier, items) is { } special)
            {
                var children = special.ToLookup(x => x.Parent, x => WithOptions(store, projectId, dmr, tier, x.Row));
                return row => children[Id(row[0])];
            }
            var options = Options(dmr, tier);
            var readiness = new ReadinessTier { IncludePendingApplications = options.Contains("Link_AppPending"), IncludeArchivedOrDeleted = options.Contains("Link_ArchivedInfo"), IncludeDependencies = options.Contains("Dependencies_Add") };
            var joined = Joined(store, projectId, top, tier.ModuleId, readiness, options).Concat(options.Where(x => x.StartsWith("Link_IncludeFrom_")).SelectMany(x =>
            {
                var via = Enum.TryParse<ModuleType>(x["Link_IncludeFrom_".Length..], out var module) ? (int)module : 0;
                var next = Joined(store, projectId, via, tier.ModuleId, readiness, options).ToLookup(y => y.Parent);
                return Linked(store, projectId, top, via).SelectMany(y => y.SelectMany(i => next[Id(i)].Select(z => (Parent: y.Key, z.Item, z.Link))));
            }));
            var rows = joined.GroupBy(x => (x.Parent, Id(x.Item))).ToLookup(x => x.Key.Parent, x => WithOptions(store, projectId, dmr, tier, x.First().Item, x.Select(y => y.Link).ToList()));
            return row => rows[Id(row[0])];
        }
    }
}
