// Stand-in for the product's REST server: the registry (schedules, scripts, UI buttons and email
// templates), written from the client's calls in Projects/Registry.cs. Scripts run on the
// product's script host, which this server does not have: a run does nothing but is recorded in
// the history and logs. Map also maps the portal and the custom forms (PortalRoutes.cs,
// CustomFormRoutes.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Stubs.Server
{
    public static class RegistryRoutes
    {
        /// <summary>The MsMessage of a save or delete; InstanceId is the row's id.</summary>
        public static JsonObject Msg(string header, bool ok, int id = 0) => new() { ["Header"] = header, ["Status"] = ok ? 1 : 3, ["InstanceId"] = id };

        /// <summary>A zip file holding one text file.</summary>
        public static IResult Zip(string entry, string text)
        {
            var bytes = new MemoryStream();
            using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
            {
                writer.Write(text);
            }
            return Results.File(bytes.ToArray(), "application/zip", Path.ChangeExtension(entry, ".zip"));
        }

        /// <summary>
        /// The JSON object of an uploaded file: the file itself, or the first file in it when
        /// zipped; null when there is none or it is no such file.
        /// </summary>
        public static async Task<JsonObject> UploadAsync(HttpRequest request, bool zipped)
        {
            var file = (await request.ReadFormAsync()).Files.FirstOrDefault();
            try
            {
                using var stream = file?.OpenReadStream();
                using var zip = zipped && stream != null ? new ZipArchive(stream) : null;
                return file == null ? null : JsonNode.Parse(zip?.Entries[0].Open() ?? stream, Json.Options) as JsonObject;
            }
            catch (Exception e) when (e is InvalidDataException or JsonException or ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>
        /// A script run (ScriptsRanHistoryView), as this server records it: it ends at once and
        /// fails, as there is no script host to run it.
        /// </summary>
        public static void RecordRun(Store store, int projectId, int? scriptId, string name, string source, string user) => store.With(projectId, "ScriptRuns", runs =>
        {
            runs.Rows.Add(new JsonObject
            {
                ["Success"] = false, ["ScriptId"] = scriptId, ["ScriptName"] = name, ["StartTime"] = DateTime.Now, ["EndTime"] = DateTime.Now,
                ["Source"] = source, ["RanByUser"] = user, ["RanAsUser"] = user, ["ErrorMessage"] = "This server has no script host.",
            });
            return 0;
        });

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            // Schedules and scripts are lists; buttons and email templates are trees (Items).
            MapList("Schedules", "Schedules", "ScheduleId", "Schedule");
            MapList("Scripts", "Scripts", "ScriptId", "Script");
            MapList("Buttons", "UiButtons", "ButtonId", "Button");
            MapList("EmailTemplates", "EmailTemplates", "EmailId", "Email template");

            // GET Config/{path}[/{moduleId}] answers the rows as trees, of that module (-1: all);
            // POST Config/{path}/Update saves those sent and answers a message for each.
            void MapList(string path, string table, string idName, string what)
            {
                IResult List(int projectId, int moduleId) => store.With(projectId, table, t =>
                    Json.Send(Json.Array(Tree(t, idName, 0).Where(x => moduleId == -1 || Json.Int(x, "ModuleId") == moduleId))));
                api.MapGet($"/Config/{path}", (int projectId) => List(projectId, -1));
                api.MapGet($"/Config/{path}/{{moduleId:int}}", (int projectId, int moduleId) => List(projectId, moduleId));
                api.MapPost($"/Config/{path}/Update", async (int projectId, HttpRequest r) =>
                {
                    var rows = Json.Objects(await Json.BodyAsync(r));
                    // The template page also sends the changed children of the templates it sends:
                    // such a child is saved once, in its parent's Items.
                    var nested = rows.SelectMany(x => Json.Objects(x["Items"])).ToList();
                    rows = rows.Where(x => !nested.Any(n => JsonNode.DeepEquals(n, x))).ToList();
                    return store.With(projectId, table, t => Json.Send(SaveRows(t, idName, what, rows, null)));
                });
            }

            // The email builder: one template (with its Items), and one saved.
            api.MapGet("/Config/EmailTemplate/{id:int}", (int projectId, int id) => store.With(projectId, "EmailTemplates", t =>
                t.Find("EmailId", id) is { } row ? Json.Send(Node(t, "EmailId", row)) : Results.NotFound()));
            api.MapPost("/Config/EmailTemplate/Update", async (int projectId, HttpRequest r) =>
            {
                var row = Json.Obj(await Json.BodyAsync(r));
                return store.With(projectId, "EmailTemplates", t => Json.Send(SaveRows(t, "EmailId", "Email template", new[] { row }, null)[0]));
            });

            // The keywords a template may use: its own link, and each field of its module's custom
            // forms ([Module-CF-id]) under its form and section.
            api.MapGet("/Config/EmailTemplate/Keywords/{id:int}", (int projectId, int id) =>
            {
                var template = store.With(projectId, "EmailTemplates", t => t.Find("EmailId", id));
                if (template == null)
                {
                    return Results.NotFound();
                }
                var module = (ModuleType)Json.Int(template, "ModuleId");
                var keywords = new JsonArray(Keyword("This email's link", $"[{module.GetModuleRouteName()}-Url-Email-{id}]"));
                foreach (var form in CustomFormTypes.GetCustomFormsByModule(module))
                {
                    store.With(projectId, "CustomForms", t => t.Rows.Where(s => Json.Int(s, "CustomFormId") == form.Id).Select(s =>
                    {
                        var section = Keyword($"{form.Label} \\ {Json.Str(s, "SectionName")}", null);
                        section["Keywords"] = new JsonArray(CustomFormRoutes.FieldsOf(s).Select(f => Keyword(Json.Str(f, "FieldName"), $"[{module}-CF-{Json.Int(f, "FieldId")}]")).ToArray<JsonNode>());
                        return section;
                    }).ToList()).ForEach(keywords.Add);
                }
                return Json.Send(keywords);
            });

            // The wrappers a module's templates may use: the builder templates of that module or of
            // the project (module 0) with a wrapper content widget.
            api.MapGet("/Config/EmailTemplate/Wrappers/{moduleId:int}", (int projectId, int moduleId) => store.With(projectId, "EmailTemplates", t =>
                Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, "ModuleId") is 0 || Json.Int(x, "ModuleId") == moduleId)
                    .Where(x => Json.Flag(x, "IsBuilderEmail") && (Json.Str(x, "TemplateBodyText") ?? "").Contains("\"WrapperContent\"")).Select(x => Node(t, "EmailId", x))))));

            // Running a schedule is recorded as a failed run: its scripts would run on the script
            // host. An agent is given no scripts, as none is scheduled here.
            api.MapGet("/Config/Schedules/Run/{id:int}", (int projectId, int id, HttpContext c) => store.With(projectId, "Schedules", t =>
            {
                if (t.Find("ScheduleId", id) is not { } schedule)
                {
                    return Json.Message($"Schedule {id} not found", 3, null, 404);
                }
                RecordRun(store, projectId, null, Json.Str(schedule, "Name"), "Schedule", ModuleRoutes.UserName(c));
                return Json.Message($"'{Json.Str(schedule, "Name")}' not run: this server has no script host", 2);
            }));
            api.MapGet("/Config/Schedules/Agent", () => Json.Send(new JsonArray()));

            // A script's recorded runs, and the same as a log file in a zip.
            api.MapGet("/Config/Scripts/History/{id:int}", (int projectId, int id) => store.With(projectId, "ScriptRuns", t =>
                Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, "ScriptId") == id)))));
            api.MapGet("/Config/Scripts/LogsZipFile/{id:int}", (int projectId, int id) =>
            {
                var name = store.With(projectId, "Scripts", t => Json.Str(t.Find("ScriptId", id), "Name")) ?? $"Script {id}";
                var log = new StringBuilder();
                store.With(projectId, "ScriptRuns", t => t.Rows.Where(x => Json.Int(x, "ScriptId") == id).ToList())
                    .ForEach(x => log.AppendLine($"{x["StartTime"]}\t{Json.Str(x, "Source")}\t{Json.Str(x, "RanByUser")}\t{(Json.Flag(x, "Success") ? "OK" : Json.Str(x, "ErrorMessage"))}"));
                return Zip(name + ".log", log.ToString());
            });

            // The ESM plans are the extensions' service plans.
            api.MapGet("/Config/EsmPlans", (int projectId) => Json.Send(Json.Array(CustomFormRoutes.ServicePlans(store, projectId)
                .Select(x => new JsonObject { ["PlanId"] = Json.Int(x, "InstanceId"), ["ModuleId"] = Json.Int(x, "ModuleId"), ["PlanName"] = Json.Str(x, "SectionName") }))));

            PortalRoutes.Map(api, store);
            CustomFormRoutes.Map(api, store);
        }

        private static JsonObject Keyword(string name, string keyword) => new() { ["DisplayName"] = name, ["Keyword"] = keyword, ["Keywords"] = new JsonArray() };

        /// <summary>
        /// Saves registry rows as the admin pages send them: a row flagged DeleteThis is removed
        /// with the rows under it, else saved under its id (0: a new one). The rows in its Items
        /// are saved under it (ParentId); a child sent on its own keeps the parent it had.
        /// </summary>
        private static JsonArray SaveRows(Table t, string idName, string what, IEnumerable<JsonObject> rows, int? parentId)
        {
            var messages = new JsonArray();
            foreach (var row in rows)
            {
                var id = Json.Int(row, idName);
                var name = $"{what} '{Json.Str(row, "Name") ?? Json.Str(row, "ButtonLabel")}'";
                var items = Json.Objects(row["Items"]);
                row.Remove("Items");
                if (Json.Flag(row, "DeleteThis"))
                {
                    var dropped = Drop(t, idName, id);
                    messages.Add(Msg(dropped ? name + " deleted" : name + " not found", dropped, id));
                    continue;
                }
                row["ParentId"] = parentId ?? Json.Int(t.Find(idName, id), "ParentId");
                id = t.Save(idName, row);
                messages.Add(Msg(id > 0 ? name + " saved" : name + " not found", id > 0, id));
                if (id > 0)
                {
                    SaveRows(t, idName, what, items, id);
                }
            }
            return messages;
        }

        private static bool Drop(Table t, string idName, int id)
        {
            t.Rows.Where(x => Json.Int(x, "ParentId") == id && id > 0).ToList().ForEach(x => Drop(t, idName, Json.Int(x, idName)));
            return t.Remove(idName, id);
        }

        /// <summary>The rows under a parent (0: the top ones), each with the rows under it as Items.</summary>
        private static IEnumerable<JsonObject> Tree(Table t, string idName, int parentId) => t.Rows.Where(x => Json.Int(x, "ParentId") == parentId).Select(x => Node(t, idName, x));

        /// <summary>A row with the rows under it as Items, as the registry's trees answer it.</summary>
        public static JsonObject Node(Table t, string idName, JsonObject row)
        {
            var node = Json.Obj(row);
            node["Items"] = new JsonArray(Tree(t, idName, Json.Int(row, idName)).ToArray<JsonNode>());
            return node;
        }
    }
}
