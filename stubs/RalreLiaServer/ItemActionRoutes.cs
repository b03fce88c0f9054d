// Stand-in for the product's REST server: what is done to module items as a whole, written from
// the client's calls (Modules/Shared/Blueprints.cs, Actions.cs, Misc.cs, Filters.cs, Update.cs and
// Emails.cs): blueprints, UI buttons and scripts, text keywords, the grid filters on other tables,
// moves, clones, cross-project sharing, survey imports and emails. No script host runs here: a
// button or script answers that it was not run; an email is queued in "EmailQueue".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Stubs.Server
{
    public static class ItemActionRoutes
    {
        /// <summary>The ids of the blueprints inside a folder, at any depth.</summary>
        private static HashSet<int> Under(Store store, int projectId, int folderId) => store.With(projectId, "Blueprints", t =>
            BlueprintRoutes.Below(t.Rows, new[] { folderId }, true).Where(x => Json.Flag(x, "IsBlueprint")).Select(x => Json.Int(x, "ItemId")).ToHashSet());

        /// <summary>Each blueprint's or folder's path: the names from the root down, joined by "\".</summary>
        public static Dictionary<int, string> BlueprintPaths(Store store, int projectId, IEnumerable<int> ids) => store.With(projectId, "Blueprints", t => ids.Distinct()
            .Select(id => t.Find("ItemId", id)).Where(x => x != null).ToDictionary(x => Json.Int(x, "ItemId"), x => BlueprintRoutes.PathOf(t, x)));

        /// <summary>
        /// The ids of a module's items that a grid filter picks, by name: blueprintId,
        /// blueprintfolderId, blueprint and blueprintfolder (by path), TargetModule, surveyid and
        /// testsignoffid (items with a result of it; of its outcome where str is pass, fail or
        /// untested), customformfield (items whose value of the field is str, any value where str
        /// is blank), defect and task (items linked to it; to one in the process or sub-process of
        /// that id where str is process or subprocess). Where str is any or none, surveyid,
        /// testsignoffid, defect and task pick the items with some or with none of those. Null for
        /// a filter it does not know.
        /// </summary>
        public static HashSet<int> Pick(Store store, int projectId, string module, string name, string value, string str)
        {
            var id = int.TryParse(value, out var i) ? i : 0;
            var part = (str ?? "").ToLowerInvariant();
            HashSet<int> From(string table, string field, Func<JsonObject, bool> pick) => store.With(projectId, table, t => t.Rows.Where(pick).Select(x => Json.Int(x, field)).ToHashSet());
            HashSet<int> With(string table, Func<JsonObject, bool> pick) => Unless(From(table, "InstanceId", x => part is "any" or "none" || pick(x)));
            HashSet<int> Unless(HashSet<int> ids) => part == "none" ? From(module, "Id", x => !ids.Contains(Json.Int(x, "Id"))) : ids;
            // A result's outcome is its CompleteResult answer: 1 or pass, 0 or fail, else untested.
            bool Of(JsonObject result) => part is not ("pass" or "fail" or "untested") || part == Json.Str(result["DataValues"], "CompleteResult")?.ToLowerInvariant() switch
            {
                "1" or "pass" or "true" => "pass",
                "0" or "fail" or "false" => "fail",
                _ => "untested",
            };
            bool Linked(string other, int otherId) => part is "process" or "subprocess"
                ? Json.Int(ItemTabRoutes.Item(store, projectId, other, otherId), part == "process" ? "ProcessId" : "SubProcessId") == id : otherId == id;
            HashSet<int> InBlueprints(HashSet<int> ids) => From("ItemBlueprints/" + module, "InstanceId", x => ids.Contains(Json.Int(x, "BlueprintId")));
            int AtPath(bool isBlueprint) => Json.Int(store.With(projectId, "Blueprints", t => BlueprintRoutes.AtPath(t, value, isBlueprint, false)), "ItemId");
            return name.ToLowerInvariant() switch
            {
                "blueprintid" => InBlueprints(new HashSet<int> { id }),
                "blueprintfolderid" => InBlueprints(Under(store, projectId, id)),
                "blueprint" => InBlueprints(new HashSet<int> { AtPath(true) }),
                "blueprintfolder" => InBlueprints(Under(store, projectId, AtPath(false))),
                "targetmodule" => From(module, "Id", x => Json.Int(x, "TargetModuleId") == id),
                "surveyid" => With("SurveyResults/" + module, x => Json.Int(x, "SurveyId") == id && Of(x)),
                "testsignoffid" => With("TestSignOffs/" + module, x => Json.Int(x, "TestTypeId") == id && Of(x)),
                "customformfield" => From("CustomFormValues/" + module, "InstanceId", x => Json.Int(x, "FieldId") == id && (string.IsNullOrEmpty(str) ? !string.IsNullOrEmpty(Json.Str(x, "FieldValue")) : Json.Str(x, "FieldValue") == str)),
                "defect" => With("ItemDefects/" + module, x => Linked("Defects", Json.Int(x, "DefectId"))),
                // An item's tasks are those linked to it and those made for it, as its Tasks tab lists them.
                "task" => Unless(From(module, "Id", x => ItemTabRoutes.LinkedTo(store, projectId, module, "Tasks", Json.Int(x, "Id")).Any(t => part is "any" or "none" || Linked("Tasks", Json.Int(t, "Id"))))),
                _ => null,
            };
        }

        /// <summary>
        /// Whether a custom-form value passes a CustomFormAdvFilter: list controls by any of
        /// FilterItems ("|"-separated values), numbers and dates within the limits given, text by
        /// FilterStringMode (Exact, Contains, NotLike, IsBlank) against FilterString.
        /// </summary>
        private static bool Passes(JsonObject filter, string value)
        {
            var text = Json.Str(filter, "FilterString") ?? "";
            double? Number(string name) => filter[name] is JsonValue v && v.TryGetValue(out double d) ? d : null;
            DateTime? Date(string name) => filter[name] is JsonValue v && v.TryGetValue(out DateTime d) ? d : null;
            return Json.Str(filter, "ControlType")?.ToUpperInvariant() switch
            {
                "LISTBOX" or "CHECKBOXLIST" or "RADIOBUTTON" or "COMBOBOX" or "CHECKBOX" => (value ?? "").Split('|').Select(x => x.Trim()).Intersect(Json.Array(filter["FilterItems"] as JsonArray ?? new JsonArray()).Select(x => x.ToString())).Any(),
                "NUMBERPICKERINT" or "NUMBERPICKERDEC" or "STARRATING" => double.TryParse(value, CultureInfo.InvariantCulture, out var n)
                    && n >= (Number("LowerIntLimit") ?? Number("LowerDoubleLimit") ?? double.MinValue) && n <= (Number("UpperIntLimit") ?? Number("UpperDoubleLimit") ?? double.MaxValue),
                "DATEPICKER" or "TIMEPICKER" or "DATETIMEPICKER" => DateTime.TryParse(value, CultureInfo.InvariantCulture, out var d) && d >= (Date("LowerDateLimit") ?? DateTime.MinValue) && d <= (Date("UpperDateLimit") ?? DateTime.MaxValue),
                _ => Json.Str(filter, "FilterStringMode") switch
                {
                    "Exact" => string.Equals(value, text, StringComparison.OrdinalIgnoreCase),
                    "NotLike" => !(value ?? "").Contains(text, StringComparison.OrdinalIgnoreCase),
                    "IsBlank" => string.IsNullOrWhiteSpace(value),
                    _ => (value ?? "").Contains(text, StringComparison.OrdinalIgnoreCase),
                },
            };
        }

        /// <summary>Text with each [Field] keyword that one of the sources has replaced by its value; other brackets stay.</summary>
        public static string Parse(string text, params JsonObject[] sources) => Regex.Replace(text ?? "", @"\[([^\[\]]+)\]", m =>
            sources.Select(s => s?[m.Groups[1].Value]).FirstOrDefault(v => v != null) is { } value ? ItemTabRoutes.Text(value) : m.Value);

        /// <summary>
        /// Queues emails about items of a module (InstanceId, recipient, and a row whose fields the
        /// keywords may also name), subject and body with their [Field] keywords filled in: due at the
        /// EmailOptions' ScheduleSendAt (now if none), spread evenly over its SpreadOverHours, each
        /// noting the TemplateId it came from. An item not stored gets none. Answers the queued rows.
        /// </summary>
        public static List<JsonObject> Queue(Store store, int projectId, string module, IEnumerable<(int InstanceId, string To, JsonObject Row)> emails, string subject, string body, JsonObject options, int templateId)
        {
            var items = emails.Select(e => (Email: e, Item: ItemTabRoutes.Item(store, projectId, module, e.InstanceId))).Where(x => x.Item != null).ToList();
            var at = options?["ScheduleSendAt"] is JsonValue v && v.TryGetValue(out DateTime d) ? d : DateTime.Now;
            return store.With(projectId, "EmailQueue", t => items.Select((x, i) => CommonRoutes.Enqueue(t, ModuleRoutes.Modules[module].Type, x.Email.InstanceId, x.Email.To,
                Parse(subject, x.Item, x.Email.Row), Parse(body, x.Item, x.Email.Row), at.AddHours((double)Json.Int(options, "SpreadOverHours") * i / items.Count), templateId)).ToList());
        }

        /// <summary>The caller's email address, else the user name.</summary>
        private static string Caller(HttpContext c) => Json.Str((JsonObject)c.Items["user"], "Email") ?? ModuleRoutes.UserName(c);

        /// <summary>
        /// Emails of a type (Request, Reminder, Complete, Update, Cancel...) about test sign-offs,
        /// each to its tester (else the caller), with the test type's {Type}EmailContent as body;
        /// the sign-off keeps when it was sent ({Type}EmailSent, {Type}EmailCentreId). Answers how
        /// many were queued.
        /// </summary>
        public static int SendSignOffEmails(Store store, int projectId, string module, HttpContext c, List<int> ids, string emailType, JsonObject options)
        {
            var kind = emailType.Length == 0 ? emailType : char.ToUpperInvariant(emailType[0]) + emailType[1..].ToLowerInvariant();
            var signOffs = store.With(projectId, "TestSignOffs/" + module, t => ids.Select(id => t.Find("TestResultId", id)).Where(x => x != null).ToList());
            var queued = 0;
            foreach (var signOff in signOffs)
            {
                var testType = ItemTabRoutes.TestType(store, projectId, ModuleRoutes.Modules[module].Type, Json.Int(signOff, "TestTypeId"));
                var to = Json.Str(ItemTabRoutes.Item(store, projectId, "Contacts", Json.Int(signOff, "ContactId")), "Email") ?? Caller(c);
                var email = Queue(store, projectId, module, new[] { (Json.Int(signOff, "InstanceId"), to, ItemTabRoutes.SignOff(store, projectId, module, signOff)) },
                    $"{Json.Str(testType, "SurveyName")}: {kind}", Json.Str(testType, kind + "EmailContent"), options, 0).FirstOrDefault();
                if (email != null)
                {
                    signOff[kind + "EmailSent"] = DateTime.Now;
                    signOff[kind + "EmailCentreId"] = Json.Int(email, "EmailCentreId");
                    queued++;
                }
            }
            return queued;
        }

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            foreach (var (module, (key, type)) in ModuleRoutes.Modules)
            {
                var g = api.MapGroup("/" + module);
                MapBlueprints(g, store, module);
                MapActions(g, store, module, settings);
                MapFilters(g, store, accounts, settings, module, key);
                MapUpdates(g, store, module, key, type);
                MapEmails(g, store, module, type, accounts);
            }

            // The project's own scripts (module 0) run through the Dashboards route (Api.Actions).
            MapScripts(api.MapGroup("/Dashboards"), store, "Dashboards");
        }

        /// <summary>
        /// Adds the items of a module to a blueprint (by id, else by path; with create, a path not in
        /// the tree is added to it); with an ExclusivePath folder, first takes them out of the other
        /// blueprints under it.
        /// </summary>
        public static IResult AddToBlueprint(Store store, int projectId, string module, IEnumerable<int> instanceIds, int? blueprintId, string path, string exclusivePath, bool create)
        {
            var blueprint = store.With(projectId, "Blueprints", t => blueprintId is { } id ? t.Find("ItemId", id) : BlueprintRoutes.AtPath(t, path, true, create));
            if (blueprint == null || !Json.Flag(blueprint, "IsBlueprint"))
            {
                return Json.Message($"Blueprint {blueprintId?.ToString() ?? path} not found", 3, null, 400);
            }
            var exclusive = exclusivePath is { Length: > 0 } ? Under(store, projectId, Json.Int(store.With(projectId, "Blueprints", t => BlueprintRoutes.AtPath(t, exclusivePath, false, false)), "ItemId")) : new HashSet<int>();
            var ids = instanceIds.Where(id => ItemTabRoutes.Item(store, projectId, module, id) != null).ToList();
            return store.With(projectId, "ItemBlueprints/" + module, t =>
            {
                t.Rows.RemoveAll(x => ids.Contains(Json.Int(x, "InstanceId")) && exclusive.Contains(Json.Int(x, "BlueprintId")) || ids.Contains(Json.Int(x, "InstanceId")) && Json.Int(x, "BlueprintId") == Json.Int(blueprint, "ItemId"));
                t.Rows.AddRange(ids.Select(id => new JsonObject { ["InstanceId"] = id, ["BlueprintId"] = Json.Int(blueprint, "ItemId") }));
                return Json.Message($"{ids.Count} item(s) added to {Json.Str(blueprint, "ItemName")}", ids.Count > 0 ? 1 : 2);
            });
        }

        /// <summary>
        /// Items in blueprints (table "ItemBlueprints/{module}": rows { InstanceId, BlueprintId }),
        /// blueprints of the tree (table "Blueprints") by id or by path. With the header
        /// createBlueprint a blueprint path not in the tree is added to it.
        /// </summary>
        private static void MapBlueprints(RouteGroupBuilder g, Store store, string module)
        {
            var name = "ItemBlueprints/" + module;

            // The item's blueprints: id to path.
            g.MapGet("/Blueprints/{instanceId:int}", (int projectId, int instanceId) => Json.Send(new JsonObject(BlueprintPaths(store, projectId,
                store.With(projectId, name, t => t.Rows.Where(x => Json.Int(x, "InstanceId") == instanceId).Select(x => Json.Int(x, "BlueprintId")).ToList()))
                .Select(x => KeyValuePair.Create(x.Key.ToString(), (JsonNode)x.Value)))));

            // Body BlueprintHelperDto: InstanceIds and BlueprintId or BlueprintPath (ExclusivePath).
            g.MapPost("/Blueprints/Add", async (int projectId, HttpRequest r) =>
            {
                var dto = Json.Obj(await Json.BodyAsync(r));
                return AddToBlueprint(store, projectId, module, Json.Ids(dto["InstanceIds"]), Json.Int(dto, "BlueprintId") is var id and > 0 ? id : null, Json.Str(dto, "BlueprintPath"), Json.Str(dto, "ExclusivePath"), Json.Header(r, "createBlueprint"));
            });

            // Body BlueprintsAddToMany rows: each path's items; the answer is the first refusal, if any.
            g.MapPost("/Blueprints/AddMany", async (int projectId, HttpRequest r) =>
            {
                var results = Json.Objects(await Json.BodyAsync(r)).Select(x => AddToBlueprint(store, projectId, module, Json.Ids(x["InstanceIds"]), null, Json.Str(x, "BlueprintPath"), null, Json.Header(r, "createBlueprint"))).ToList();
                return results.FirstOrDefault(x => x is IStatusCodeHttpResult { StatusCode: 400 }) ?? Json.Message($"{results.Count} blueprint(s) updated");
            });

            // Body BlueprintHelperDto: the items taken out of the blueprint (BlueprintId or
            // BlueprintPath) or of every blueprint in the folder (FolderId or FolderPath).
            g.MapDelete("/Blueprints/Remove", async (int projectId, HttpRequest r) =>
            {
                var dto = Json.Obj(await Json.BodyAsync(r));
                var ids = Json.Ids(dto["InstanceIds"]);
                var blueprints = store.With(projectId, "Blueprints", t =>
                {
                    var folder = Json.Int(dto, "FolderId") is var f and > 0 ? f : Json.Int(BlueprintRoutes.AtPath(t, Json.Str(dto, "FolderPath"), false, false), "ItemId");
                    return folder > 0 ? Under(store, projectId, folder) : new HashSet<int> { Json.Int(dto, "BlueprintId") is var b and > 0 ? b : Json.Int(BlueprintRoutes.AtPath(t, Json.Str(dto, "BlueprintPath"), true, false), "ItemId") };
                });
                return store.With(projectId, name, t => Json.Message($"{t.Rows.RemoveAll(x => ids.Contains(Json.Int(x, "InstanceId")) && blueprints.Contains(Json.Int(x, "BlueprintId")))} blueprint place(s) removed"));
            });
        }

        /// <summary>A script (table "Scripts": MsScript rows) by id, else by name, else by internal name.</summary>
        private static JsonObject Script(Store store, int projectId, int id, string scriptName, string internalName) => store.With(projectId, "Scripts", t => t.Rows.FirstOrDefault(x => id > 0 ? Json.Int(x, "ScriptId") == id
            : scriptName is { Length: > 0 } ? Json.Str(x, "Name") == scriptName : Json.Str(x, "InternalName") == internalName));

        /// <summary>
        /// Scripts: Script/Get, and Script/Execute (body ExecuteScriptCmd: the script by ScriptId).
        /// With no script host here, a run answers, as a schedule's does, that it was not run, and
        /// is recorded as a failed run in the registry's script runs (RegistryRoutes.RecordRun).
        /// </summary>
        private static void MapScripts(RouteGroupBuilder g, Store store, string module)
        {
            g.MapPost("/Script/Get", (int projectId, HttpRequest r) => Script(store, projectId, int.TryParse(r.Headers["scriptId"], out var id) ? id : 0, r.Headers["scriptName"], r.Headers["internalName"]) is { } script
                ? Json.Send(script) : Results.NotFound());
            g.MapPost("/Script/Execute", async (int projectId, HttpContext c) =>
            {
                var cmd = Json.Obj(await Json.BodyAsync(c.Request));
                if (Script(store, projectId, Json.Int(cmd, "ScriptId"), null, null) is not { } script)
                {
                    return Json.Message("Script not found", 3, null, 400);
                }
                RegistryRoutes.RecordRun(store, projectId, Json.Int(script, "ScriptId"), Json.Str(script, "Name"), module, ModuleRoutes.UserName(c));
                return Json.Send(new JsonArray(new JsonObject { ["Header"] = $"'{Json.Str(script, "Name")}' not run: this server has no script host", ["Status"] = 2 }));
            });
        }

        /// <summary>
        /// UI buttons (table "UiButtons": MsButton rows, answered with the buttons under them as
        /// Items) and scripts. With no script host here, running a button answers that it was not
        /// run; the run of its script (RunScriptId) is recorded as MapScripts records one.
        /// </summary>
        private static void MapActions(RouteGroupBuilder g, Store store, string module, JsonObject settings)
        {
            JsonObject Button(int projectId, HttpRequest r) => store.With(projectId, "UiButtons", t => t.Find("ButtonId", int.TryParse(r.Headers["buttonId"], out var id) ? id : 0) is { } row ? RegistryRoutes.Node(t, "ButtonId", row) : null);
            g.MapPost("/Button/Get", (int projectId, HttpRequest r) => Button(projectId, r) is { } button ? Json.Send(button) : Results.NotFound());
            MapScripts(g, store, module);

            // Body: item ids. An enabled button runs on at most LimitNumItems items.
            g.MapPost("/Button/Execute", async (int projectId, HttpContext c) =>
            {
                var ids = await Json.IdsAsync(c.Request);
                var button = Button(projectId, c.Request);
                var limit = Json.Int(button, "LimitNumItems");
                if (button == null || !Json.Flag(button, "IsEnabled") || limit > 0 && ids.Count > limit)
                {
                    return Json.Message(button == null ? "Button not found" : $"{Json.Str(button, "ButtonLabel")} is disabled or takes at most {limit} item(s)", 3, null, 400);
                }
                if (Json.Int(button, "RunScriptId") is var scriptId and > 0 && Script(store, projectId, scriptId, null, null) is { } script)
                {
                    RegistryRoutes.RecordRun(store, projectId, Json.Int(script, "ScriptId"), Json.Str(script, "Name"), $"{module} button '{Json.Str(button, "ButtonLabel")}'", ModuleRoutes.UserName(c));
                }
                return Json.Send(new JsonArray(new JsonObject { ["Header"] = $"'{Json.Str(button, "ButtonLabel")}' not run: this server has no script host", ["Status"] = 2 }));
            });

            // Body: the text (a JSON string). Its [Field] keywords filled in from the item, and from
            // the test sign-off of header TestSignOff-Id; an email's link keyword
            // ([{Module}-Url-Email-{id}], RegistryRoutes) becomes the email's web link for the item
            // (and the sign-off): {PublicUrl}/{projectId}/p/email/{id}/{instanceId}[/{sign-off id}].
            g.MapPost("/ParseText/{useMarkdown:bool}/{instanceId:int}", async (int projectId, int instanceId, HttpRequest r) =>
            {
                var text = JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync())?.ToString();
                var signOff = int.TryParse(r.Headers["TestSignOff-Id"], out var id) ? store.With(projectId, "TestSignOffs/" + module, t => t.Find("TestResultId", id)) : null;
                var url = ItemTabRoutes.PublicLink(store, projectId, settings, "p/email/");
                text = Regex.Replace(text ?? "", @"\[\w+-Url-Email-(\d+)\]", m => $"{url}{m.Groups[1].Value}/{instanceId}{(signOff != null ? $"/{id}" : "")}");
                return Json.Send(ItemTabRoutes.Item(store, projectId, module, instanceId) is { } item ? Parse(text, item, signOff) : $"Error: {module} item {instanceId} not found");
            });

            // Body: ParseTextBulkItem rows; the answer maps each InstanceId to its parsed Text.
            g.MapPost("/ParseTextBulk", async (int projectId, HttpRequest r) => Json.Send(new JsonObject(Json.Objects(await Json.BodyAsync(r)).Select(x => KeyValuePair.Create(Json.Int(x, "InstanceId").ToString(),
                (JsonNode)(ItemTabRoutes.Item(store, projectId, module, Json.Int(x, "InstanceId")) is { } item ? Parse(Json.Str(x, "Text"), item) : $"Error: {module} item {Json.Int(x, "InstanceId")} not found"))))));
        }

        /// <summary>
        /// The fields each module's name search matches, as the grid's ribbon labels it
        /// (GridViewRibbonSegments): custom id; SAM account, UPN / email, employee id; host name,
        /// email; mailbox, bespoke and deployment unit name.
        /// </summary>
        private static readonly Dictionary<string, string[]> NameSearches = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Applications/searchdbbyname"] = new[] { "CustomerId" }, ["UserMigrations/searchdbbyname"] = new[] { "SamAccount" },
            ["UserMigrations/searchdbbyname2"] = new[] { "UserPrincipalName", "Email" }, ["UserMigrations/searchdbbyname3"] = new[] { "EmployeeId" },
            ["Devices/searchdbbyname"] = new[] { "HostName" }, ["Devices/searchdbbyname2"] = new[] { "Email" }, ["Mailboxes/searchdbbyname"] = new[] { "MailName1" },
            ["Bespoke/searchdbbyname"] = new[] { "BespokeName1" }, ["DeploymentUnits/searchdbbyname"] = new[] { "DeployUnit" },
        };

        /// <summary>
        /// The grid filters that read other tables: Filter/{name}/{id}/{str} and Filter/Object
        /// (PrimaryGridFilter) by Pick, AdvBlueprints and AdvCustomForm, of the items the grid shows
        /// (ModuleRoutes.Shown); paged as Filter/{name}/{value}.
        /// </summary>
        private static void MapFilters(RouteGroupBuilder g, Store store, Accounts accounts, JsonObject settings, string module, string key)
        {
            IResult Picked(int projectId, Func<JsonObject, bool> pick, HttpRequest r) => store.With(projectId, module, t => ModuleRoutes.Page(ModuleRoutes.GridRows(store, accounts, settings, projectId, module, r), t.Rows.Where(ModuleRoutes.Shown(r)).Where(pick).ToList(), r.Query));
            IResult PickedIds(int projectId, HashSet<int> ids, HttpRequest r) => ids == null ? Results.NotFound() : Picked(projectId, x => ids.Contains(Json.Int(x, "Id")), r);

            g.MapGet("/Filter/{name}/{id:int}/{str}", (int projectId, string name, int id, string str, HttpRequest r) => PickedIds(projectId, Pick(store, projectId, module, name, id.ToString(), Uri.UnescapeDataString(str)), r));

            // searchdbbyid takes FilterIds, searchdbbyname* the items whose field of that search
            // (NameSearches) is one of FilterNames, linktags the items with a link tagged (TagIds)
            // with one of FilterIds, any other name what Pick takes for FilterStr (else
            // FilterId). SubFilterMode then joins them with the SubFilterIds: Common keeps those in
            // both, Exclude the SubFilterIds not picked, AddTo all.
            g.MapPost("/Filter/Object", async (int projectId, HttpRequest r) =>
            {
                var filter = Json.Obj(await Json.BodyAsync(r));
                var name = Json.Str(filter, "FilterName")?.ToLowerInvariant() ?? "";
                var ids = Json.Ids(filter["FilterIds"]).ToHashSet();
                var names = Json.Array(filter["FilterNames"] as JsonArray ?? new JsonArray()).Select(x => x.ToString()).ToHashSet(StringComparer.OrdinalIgnoreCase);
                var picked = name switch
                {
                    "searchdbbyid" => ids,
                    "linktags" => store.With(projectId, "Links", t => t.Rows.Where(x => x[key] != null && Json.Ids(x["TagIds"]).Any(ids.Contains)).Select(x => Json.Int(x, key)).ToHashSet()),
                    _ when NameSearches.TryGetValue($"{module}/{name}", out var fields) => store.With(projectId, module, t => t.Rows.Where(x => fields.Any(f => names.Contains(Json.Str(x, f) ?? ""))).Select(x => Json.Int(x, "Id")).ToHashSet()),
                    _ => Pick(store, projectId, module, name, Json.Str(filter, "FilterStr") is { Length: > 0 } s ? s : Json.Int(filter, "FilterId").ToString(), ""),
                };
                var sub = Json.Ids(filter["SubFilterIds"]);
                return PickedIds(projectId, picked == null ? null : Joined(sub, picked, Enum.TryParse<SearchByMode>(Json.Str(filter, "SubFilterMode"), true, out var mode) ? mode : SearchByMode.Basic), r);
            });

            // Body BlueprintAdvFilter: items in every MustBeInBlueprintIds blueprint and in some
            // blueprint of every MustBeInFolderIds folder, and in none of the MustNot ones.
            g.MapPost("/Filter/AdvBlueprints", async (int projectId, HttpRequest r) =>
            {
                var filter = Json.Obj(await Json.BodyAsync(r));
                var places = store.With(projectId, "ItemBlueprints/" + module, t => t.Rows.ToLookup(x => Json.Int(x, "InstanceId"), x => Json.Int(x, "BlueprintId")));
                var mustFolders = Json.Ids(filter["MustBeInFolderIds"]).Select(f => Under(store, projectId, f)).ToList();
                var mustNot = Json.Ids(filter["MustNotBeInBlueprintIds"]).Concat(Json.Ids(filter["MustNotBeInFolderIds"]).SelectMany(f => Under(store, projectId, f))).ToHashSet();
                return Picked(projectId, x => places[Json.Int(x, "Id")].ToHashSet() is var mine && Json.Ids(filter["MustBeInBlueprintIds"]).All(mine.Contains)
                    && mustFolders.All(f => f.Overlaps(mine)) && !mustNot.Overlaps(mine), r);
            });

            // Body CustomFormAdvFilter: items whose value of FieldId passes it (no value: blank).
            g.MapPost("/Filter/AdvCustomForm", async (int projectId, HttpRequest r) =>
            {
                var filter = Json.Obj(await Json.BodyAsync(r));
                var values = store.With(projectId, "CustomFormValues/" + module, t => t.Rows.Where(x => Json.Int(x, "FieldId") == Json.Int(filter, "FieldId")).ToDictionary(x => Json.Int(x, "InstanceId"), x => Json.Str(x, "FieldValue")));
                return Picked(projectId, x => Passes(filter, values.GetValueOrDefault(Json.Int(x, "Id"))), r);
            });
        }

        /// <summary>The picked ids joined with the sub ids by a SubFilterMode: Common keeps those in both, Exclude the sub ids not picked, AddTo all, Basic the picked.</summary>
        public static HashSet<int> Joined(IEnumerable<int> sub, HashSet<int> picked, SearchByMode mode) => mode switch
        {
            SearchByMode.Common => sub.Where(picked.Contains).ToHashSet(),
            SearchByMode.Exclude => sub.Where(x => !picked.Contains(x)).ToHashSet(),
            SearchByMode.AddTo => sub.Concat(picked).ToHashSet(),
            _ => picked,
        };

        /// <summary>
        /// The module's process (table "Processes") of the move's ProcessId (else Process) and its
        /// subprocess of SubProcessId (else SubProcess; none if neither is given); a null process if
        /// there is no such process or subprocess.
        /// </summary>
        public static (JsonObject Process, JsonObject Sub) Process(Store store, int projectId, string module, JsonObject move)
        {
            bool Named(JsonObject x, string id, string name) => Json.Int(move, id) is var i and > 0 ? Json.Int(x, id) == i : string.Equals(Json.Str(x, name), Json.Str(move, name.Replace("Name", "")), StringComparison.OrdinalIgnoreCase);
            var process = store.With(projectId, "Processes", t => t.Rows.FirstOrDefault(x => Json.Int(x, "ModuleId") == ModuleRoutes.Modules[module].Type && Named(x, "ProcessId", "ProcessName")));
            var sub = Json.Objects(process?["SubProcesses"]).FirstOrDefault(x => Named(x, "SubProcessId", "SubProcessName"));
            return process == null || sub == null && (Json.Int(move, "SubProcessId") > 0 || Json.Str(move, "SubProcess") is { Length: > 0 }) ? (null, null) : (process, sub);
        }

        /// <summary>
        /// Moves items of a module: their ProcessId, Process, SubProcessId and SubProcess set to the
        /// move's process and subprocess (Process). The answer is the process; null, with nothing
        /// moved, if there is no such process or subprocess.
        /// </summary>
        public static JsonObject Move(Store store, int projectId, string module, JsonObject move, IEnumerable<JsonObject> items, string user)
        {
            var (process, sub) = Process(store, projectId, module, move);
            if (process == null)
            {
                return null;
            }
            foreach (var item in items)
            {
                foreach (var (field, value) in new[] { ("ProcessId", process["ProcessId"]), ("Process", process["ProcessName"]), ("SubProcessId", sub?["SubProcessId"]), ("SubProcess", sub?["SubProcessName"]) })
                {
                    ModuleRoutes.Set(store, projectId, module, item, field, value, user);
                }
            }
            return process;
        }

        /// <summary>
        /// Changes to items as a whole: moves to a process, clones, sharing with another project,
        /// the import contract check and the import of survey or test sign-off answers.
        /// </summary>
        private static void MapUpdates(RouteGroupBuilder g, Store store, string module, string key, int type)
        {
            // Body MoveToProcess: its Ids moved (Move).
            g.MapPost("/Move/Process", async (int projectId, HttpContext c) =>
            {
                var move = Json.Obj(await Json.BodyAsync(c.Request));
                var items = Json.Ids(move["Ids"]).Select(id => ItemTabRoutes.Item(store, projectId, module, id)).Where(x => x != null).ToList();
                return Move(store, projectId, module, move, items, ModuleRoutes.UserName(c)) is { } process
                    ? Json.Message($"{items.Count} item(s) moved to {Json.Str(process, "ProcessName")}", items.Count > 0 ? 1 : 2) : Json.Message("Process not found", 3, null, 400);
            });

            // Body CloneNewItem: a new item with the details of InstanceId and, for each option
            // (CloneData), its rows of that tab: notes, blueprints, links, dependencies (on, of),
            // contacts, tasks and defects (those not in a Ready or Out of Scope process or
            // sub-process), attachments, a custom form's values (by tab name), a defect's parent
            // items, a deployment unit's schedule config, a contact's related items. The answer's
            // Tag is the new id.
            g.MapPost("/Clone", async (int projectId, HttpContext c) =>
            {
                var clone = Json.Obj(await Json.BodyAsync(c.Request));
                var from = Json.Int(clone, "InstanceId");
                var copy = store.With(projectId, module, t => t.Find("Id", from) is { } source ? ModuleRoutes.Create(t, module, Json.Obj(source), ModuleRoutes.UserName(c)) : null);
                if (copy == null)
                {
                    return Json.Message($"{module} item {from} not found", 3, null, 400);
                }
                var to = Json.Int(copy, "Id");
                var (closed, closedSubs) = ReportRoutes.OfStatus(store, projectId, ProcessStatusFlags.Ready | ProcessStatusFlags.OutOfScope);
                bool Open(string other, int id) => ItemTabRoutes.Item(store, projectId, other, id) is { } x && !closed.Contains(Json.Int(x, "ProcessId")) && !closedSubs.Contains(Json.Int(x, "SubProcessId"));
                static (string Table, string Field, string IdName, Func<JsonObject, bool> Pick)[] Rows(string table, string field, string idName = null, Func<JsonObject, bool> pick = null) => new[] { (table, field, idName, pick) };
                var tabs = new Dictionary<string, (string Table, string Field, string IdName, Func<JsonObject, bool> Pick)[]>(StringComparer.OrdinalIgnoreCase)
                {
                    ["Details_Notes"] = Rows("Notes/" + module, "InstanceId", "NoteId"),
                    ["Details_Blueprints"] = Rows("ItemBlueprints/" + module, "InstanceId"),
                    ["Details_Links"] = Rows("Links", key, "LinkId"),
                    ["Dependency_On"] = Rows("Dependencies", "InstanceId", null, x => Json.Int(x, "ModuleId") == type),
                    ["Dependency_Of"] = Rows("Dependencies", "DependInstanceId", null, x => Json.Int(x, "DependModuleId") == type && Json.Int(x, "DependProjectId") == projectId),
                    ["Contacts"] = Rows("ItemContacts/" + module, "InstanceId", "Id"),
                    ["Defects"] = Rows("ItemDefects/" + module, "InstanceId", null, x => Open("Defects", Json.Int(x, "DefectId"))),
                    ["Attachments"] = Rows("Attachments/" + module, "InstanceId", "AttachmentId"),
                    ["Defect_Parent"] = ModuleRoutes.Modules.Keys.SelectMany(m => Rows("ItemDefects/" + m, "DefectId")).ToArray(),
                    ["ScheduleConfig"] = Rows("DeployUnitSchedules", "DeployUnitId"),
                    ["Related"] = ModuleRoutes.Modules.Keys.SelectMany(m => Rows("ItemContacts/" + m, "ContactId", "Id")).ToArray(),
                };
                foreach (var form in CustomFormTypes.GetCustomFormsByModule((ModuleType)type))
                {
                    var fields = store.With(projectId, "CustomForms", t => t.Rows.Where(s => Json.Int(s, "CustomFormId") == form.Id).SelectMany(s => Json.Objects(s["CustomFormFields"])).Select(f => Json.Int(f, "FieldId")).ToHashSet());
                    tabs.TryAdd(form.TabName, Rows("CustomFormValues/" + module, "InstanceId", null, x => fields.Contains(Json.Int(x, "FieldId"))));
                }
                foreach (var (table, field, idName, pick) in Json.Objects(clone["Options"]).Where(x => Json.Flag(x, "IsChecked")).SelectMany(x => tabs.GetValueOrDefault(Json.Str(x, "CloneData") ?? "") ?? []))
                {
                    store.With(projectId, table, t =>
                    {
                        foreach (var row in t.Rows.Where(x => Json.Int(x, field) == from && (pick?.Invoke(x) ?? true)).Select(Json.Obj).ToList())
                        {
                            row[field] = to;
                            if (idName == null)
                            {
                                t.Rows.Add(row);
                                continue;
                            }
                            row[idName] = 0;
                            var id = t.Save(idName, row);
                            if (row.ContainsKey("Id"))
                            {
                                row["Id"] = id;
                            }
                        }
                        return 0;
                    });
                }
                if (Json.Objects(clone["Options"]).Any(x => Json.Flag(x, "IsChecked") && string.Equals(Json.Str(x, "CloneData"), "Tasks", StringComparison.OrdinalIgnoreCase)))
                {
                    // The source's open tasks, linked or made for it as its Tasks tab lists them, are linked to the copy.
                    ItemTabRoutes.LinkItems(store, projectId, "Tasks", "TaskId", ItemTabRoutes.LinkedTo(store, projectId, module, "Tasks", from).Where(x => Open("Tasks", Json.Int(x, "Id"))).Select(x => (Json.Int(x, "Id"), to)), true, module);
                }
                return Json.Message($"{module} item {from} cloned as {to}", 1, to);
            });

            // Body CrossProjectSharing: Add puts a copy of each item into TargetProjectId (one of
            // the caller's projects), noting SharedFromProjectId and SharedFromId, once; Remove
            // takes those copies out again.
            foreach (var route in new[] { "Add", "Remove" })
            {
                g.MapPost("/CrossProject/" + route, async (int projectId, HttpContext c) =>
                {
                    var share = Json.Obj(await Json.BodyAsync(c.Request));
                    var target = Json.Int(share, "TargetProjectId");
                    if (target == projectId || Accounts.ResolveProject((JsonObject)c.Items["user"], target) != target)
                    {
                        return Json.Message($"Project {target} is not another project of yours", 3, null, 400);
                    }
                    var items = Json.Ids(share["Ids"]).Select(id => ItemTabRoutes.Item(store, projectId, module, id)).Where(x => x != null).ToList();
                    return store.With(target, module, t =>
                    {
                        bool Shared(JsonObject x, JsonObject item) => Json.Int(x, "SharedFromProjectId") == projectId && Json.Int(x, "SharedFromId") == Json.Int(item, "Id");
                        var changed = route == "Remove" ? t.Rows.RemoveAll(x => items.Any(item => Shared(x, item))) : 0;
                        foreach (var item in items.Where(item => route == "Add" && !t.Rows.Any(x => Shared(x, item))))
                        {
                            var copy = Json.Obj(item);
                            copy["SharedFromProjectId"] = projectId;
                            copy["SharedFromId"] = Json.Int(item, "Id");
                            ModuleRoutes.Create(t, module, copy, ModuleRoutes.UserName(c));
                            changed++;
                        }
                        return Json.Message($"{changed} item(s) {(route == "Add" ? "shared with" : "taken from")} project {target}");
                    });
                });
            }

            // Form field ImportContract (ImportDataContract), header HeaderRow (the file's first row,
            // comma or tab separated): valid when every column it reads is in the row and every
            // MatchOnKey field is one it imports.
            g.MapPost("/ImportData/ValidateContract", async (int projectId, HttpRequest r) =>
            {
                var contract = Json.Obj(JsonNode.Parse((await r.ReadFormAsync())["ImportContract"].ToString(), Json.Options));
                var columns = r.Headers["HeaderRow"].ToString().Split(',', '\t').Length;
                var fields = new[] { "MatchOnCustom", "ImportDetailFields", "ImportCustomFields", "ImportSpecialFields" }.SelectMany(x => Json.Objects(contract[x])).ToList();
                var problems = fields.Where(x => Json.Int(x, "ColumnIndex") >= columns).Select(x => $"Column {Json.Int(x, "ColumnIndex")} ({Json.Str(x, "TargetField")}) is not in the header row")
                    .Concat(Json.Array(contract["MatchOnKey"] as JsonArray ?? new JsonArray()).Select(x => x.ToString()).Where(k => !Json.Objects(contract["ImportDetailFields"]).Any(x => Json.Str(x, "TargetField") == k)).Select(k => $"Match key {k} is not imported")).ToList();
                return problems.Count == 0 ? Json.Message("Import contract is valid") : Json.Message(string.Join("; ", problems), 3, null, 400);
            });

            // Multipart: the Excel or CSV file and the ImportContract (ImportSurveysContract). Each
            // row from StartDataRowIndex on is the answers of the item of its InstanceId (else
            // LegacyInstanceId) to the SurveyId survey, or, for a test sign-off survey, a new sign-off
            // of that test type by the tester of its ContactId (else LegacyContactId). IsLocked and
            // IsArchived are set as given; the other fields and the SurveyCustomFormFields (by field
            // id) become DataValues. With header previewImport nothing is stored. The answer is the
            // ImportSurveysReport.
            g.MapPost("/ImportSurvey/File", async (int projectId, HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                var contract = Json.Obj(JsonNode.Parse(form["ImportContract"].ToString(), Json.Options));
                var file = form.Files.FirstOrDefault();
                var report = new JsonObject { ["FileName"] = file?.FileName, ["StartTime"] = DateTime.Now, ["InvalidDataLog"] = new JsonArray() };
                var (signOffs, surveyId, preview) = (Json.Flag(contract, "IsTestSignOffSurvey"), Json.Int(contract, "SurveyId"), Json.Header(c.Request, "previewImport"));
                var survey = signOffs ? ItemTabRoutes.TestType(store, projectId, type, surveyId) : ItemTabRoutes.Surveys(store, projectId, type, x => Json.Int(x, "SurveyId") == surveyId).FirstOrDefault();
                if (file == null || survey == null)
                {
                    report["ErrorMessage"] = file == null ? "No file was sent." : $"Survey {surveyId} not found";
                    report["IsSuccess"] = false;
                    return Json.Send(report);
                }
                void Add(string name) => report[name] = Json.Int(report, name) + 1;
                var ids = new[] { "InstanceId", "LegacyInstanceId", "ContactId", "LegacyContactId" };
                foreach (var (row, cells) in Json.DataRows(file, Json.Int(contract, "FileType"), Json.Str(contract, "WorkSheetName"), Json.Int(contract, "StartDataRowIndex")))
                {
                    Add("RowsCount");
                    JsonObject Cells(string fields) => new(Json.Objects(contract[fields]).Select(x => KeyValuePair.Create(Json.Str(x, "TargetField"), (JsonNode)(cells.ElementAtOrDefault(Json.Int(x, "ColumnIndex")) ?? ""))), Json.Options);
                    var values = Cells("SurveyFields");
                    JsonObject Find(string module, string id) => int.TryParse(Json.Str(values, id), out var i) ? ItemTabRoutes.Item(store, projectId, module, i)
                        : int.TryParse(Json.Str(values, "Legacy" + id), out i) ? store.With(projectId, module, t => t.Rows.FirstOrDefault(x => Json.Int(x, "LegacyId") == i)) : null;
                    var (item, contact) = (Find(module, "InstanceId"), Find("Contacts", "ContactId"));
                    if (item == null)
                    {
                        Add("NotFoundCount");
                        report["InvalidDataLog"]!.AsArray().Add($"Row {row + 1}: no {module} item of that id");
                        continue;
                    }
                    var answers = new JsonObject(values.Where(x => !ids.Contains(x.Key, StringComparer.OrdinalIgnoreCase) && x.Key is not ("IsLocked" or "IsArchived")).Concat(Cells("SurveyCustomFormFields")).Select(x => KeyValuePair.Create(x.Key, x.Value?.DeepClone())));
                    var flags = new[] { "IsLocked", "IsArchived" }.Where(f => bool.TryParse(Json.Str(values, f), out _)).ToDictionary(f => f, f => (JsonNode)bool.Parse(Json.Str(values, f)));
                    var done = signOffs && (preview || store.With(projectId, "TestSignOffs/" + module, t => ItemTabRoutes.AddSignOff(t, projectId, type, new JsonObject(flags)
                    {
                        ["TestTypeId"] = surveyId, ["InstanceId"] = Json.Int(item, "Id"), ["ContactId"] = Json.Int(contact, "Id"), ["BlueprintIds"] = new JsonArray(), ["DataValues"] = answers,
                    }, c)) > 0);
                    done |= !signOffs && store.With(projectId, "SurveyResults/" + module, t =>
                    {
                        // A locked result takes no answers; a preview only tells whether it would.
                        var result = ItemTabRoutes.SurveyResult(t, survey, Json.Int(item, "Id"), type, !preview);
                        if (preview || !ItemTabRoutes.Answer(store, projectId, module, result, answers, ModuleRoutes.UserName(c)))
                        {
                            return preview && !Json.Flag(result, "IsLocked");
                        }
                        result["IsLocked"] = flags.GetValueOrDefault("IsLocked", Json.Flag(result, "IsLocked"));
                        return true;
                    });
                    Add(done ? "NewTestSignOffCreatedCount" : "NewTestSignOffFailedCount");
                }
                report["IsSuccess"] = true;
                report["EndTime"] = DateTime.Now;
                return Json.Send(report);
            });
        }

        /// <summary>
        /// Emails about items: each is queued to the caller (the product mails the signed-in user
        /// where no one else is named) with the EmailOptions (the body: Ids, ScheduleSendAt,
        /// SpreadOverHours). Templates are the registry's (table "EmailTemplates": MsEmailTemplate
        /// rows, answered with the templates under them as Items); a missing or disabled one sends
        /// nothing.
        /// </summary>
        private static void MapEmails(RouteGroupBuilder g, Store store, string module, int type, Accounts accounts)
        {
            JsonObject Template(int projectId, Func<JsonObject, bool> pick) => store.With(projectId, "EmailTemplates", t => t.Rows.FirstOrDefault(pick) is { } row ? RegistryRoutes.Node(t, "EmailId", row) : null);
            IResult Sent(int count, int ids) => Json.Message($"{count} email(s) queued", count > 0 && count == ids ? 1 : 2);
            async Task<IResult> SendTemplate(int projectId, HttpContext c, Func<JsonObject, bool> pick)
            {
                var options = Json.Obj(await Json.BodyAsync(c.Request));
                var ids = Json.Ids(options["Ids"]);
                var template = Template(projectId, pick);
                if (template == null || !Json.Flag(template, "IsEnabled"))
                {
                    return Json.Message("Email template not found or disabled", 3, null, 400);
                }
                return Sent(Queue(store, projectId, module, ids.Select(id => (id, Caller(c), (JsonObject)null)), Json.Str(template, "Subject"), Json.Str(template, "TemplateBodyText"), options, Json.Int(template, "EmailId")).Count, ids.Count);
            }
            int Header(HttpRequest r, string name) => int.TryParse(r.Headers[name], out var i) ? i : 0;
            g.MapPost("/Send/Email/ByTemplateId", (int projectId, HttpContext c) => SendTemplate(projectId, c, x => Json.Int(x, "EmailId") == Header(c.Request, "templateId")));
            g.MapPost("/Send/Email/ByTemplateName", (int projectId, HttpContext c) => SendTemplate(projectId, c, x => Json.Str(x, "Name") == c.Request.Headers["templateName"].ToString()));
            g.MapPost("/Send/Email/ByButton", (int projectId, HttpContext c) =>
            {
                var button = store.With(projectId, "UiButtons", t => t.Find("ButtonId", Header(c.Request, "buttonId")));
                return SendTemplate(projectId, c, x => button?["SendEmailId"] != null && Json.Int(x, "EmailId") == Json.Int(button, "SendEmailId"));
            });

            // A survey's email of a type (Request, Reminder, Complete...): the template of its
            // {Type}EmailId, else its {Type}EmailContent; each result notes {Type}EmailSent.
            g.MapPost("/Send/Email/Survey/{surveyId:int}/{emailType}", async (int projectId, int surveyId, string emailType, HttpContext c) =>
            {
                var options = Json.Obj(await Json.BodyAsync(c.Request));
                var ids = Json.Ids(options["Ids"]);
                var survey = ItemTabRoutes.Surveys(store, projectId, type, x => Json.Int(x, "SurveyId") == surveyId).FirstOrDefault();
                if (survey == null)
                {
                    return Json.Message($"Survey {surveyId} not found", 3, null, 400);
                }
                var template = Template(projectId, x => Json.Int(x, "EmailId") == Json.Int(survey, emailType + "EmailId"));
                var emails = store.With(projectId, "SurveyResults/" + module, t => ids.Select(id => (id, Caller(c), ItemTabRoutes.SurveyResult(t, survey, id, type, true))).ToList());
                var queued = Queue(store, projectId, module, emails, Json.Str(template, "Subject") ?? $"{Json.Str(survey, "SurveyName")}: {emailType}", Json.Str(template, "TemplateBodyText") ?? Json.Str(survey, emailType + "EmailContent"), options, Json.Int(template, "EmailId"));
                emails.Where(x => queued.Any(q => Json.Int(q, "InstanceId") == x.id)).ToList().ForEach(x => x.Item3[emailType + "EmailSent"] = DateTime.Now);
                return Sent(queued.Count, ids.Count);
            });
            g.MapPost("/Send/Email/TestSignOff/{emailType}", async (int projectId, string emailType, HttpContext c) =>
            {
                var options = Json.Obj(await Json.BodyAsync(c.Request));
                return Sent(SendSignOffEmails(store, projectId, module, c, Json.Ids(options["Ids"]), emailType, options), Json.Ids(options["Ids"]).Count);
            });

            // A self-scheduling email of a type about each item: the {Type}EmailSubject and
            // {Type}EmailContent of the module's saved self-schedule settings (table "SelfSchedule").
            g.MapPost("/Send/Email/SelfSchedule/{emailType}", async (int projectId, string emailType, HttpContext c) =>
            {
                var options = Json.Obj(await Json.BodyAsync(c.Request));
                var ids = Json.Ids(options["Ids"]);
                var config = store.With(projectId, "SelfSchedule", t => t.Find("ModuleId", type));
                return Sent(Queue(store, projectId, module, ids.Select(id => (id, Caller(c), (JsonObject)null)), Json.Str(config, emailType + "EmailSubject") ?? $"Self-schedule: {emailType}",
                    Json.Str(config, emailType + "EmailContent"), options, 0).Count, ids.Count);
            });

            // Body: item ids; header templateId. Their unsent emails of that template are dropped.
            g.MapDelete("/Cancel/Email/ByTemplateId", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                return store.With(projectId, "EmailQueue", t => Json.Message($"{t.Rows.RemoveAll(x => Json.Int(x, "ModuleId") == type && ids.Contains(Json.Int(x, "InstanceId"))
                    && Json.Int(x, "TemplateId") == Header(r, "templateId") && !Json.Flag(x, "IsSent"))} email(s) cancelled"));
            });

            // Headers emailId, else emailName, else internalName.
            g.MapPost("/Email/Template/Get", (int projectId, HttpRequest r) => Template(projectId, x => Header(r, "emailId") is var id and > 0 ? Json.Int(x, "EmailId") == id
                : r.Headers["emailName"].ToString() is { Length: > 0 } name ? Json.Str(x, "Name") == name : Json.Str(x, "InternalName") == r.Headers["internalName"].ToString()) is { } template
                ? Json.Send(template) : Results.NotFound());

            // Body ShareViaEmail with a ShortcutFile: one email per user, to the user's Email (else
            // the name given), holding the message and the shortcut.
            g.MapPost("/Email/Share/Shortcut", async (int projectId, HttpContext c) =>
            {
                var share = Json.Obj(await Json.BodyAsync(c.Request));
                var users = Json.Array(share["SendToUsers"] as JsonArray ?? new JsonArray()).Select(x => x.ToString()).ToList();
                return store.With(projectId, "EmailQueue", t =>
                {
                    foreach (var user in users)
                    {
                        CommonRoutes.Enqueue(t, Json.Int(share["ShortcutFile"], "ModuleId"), Json.Int(share["ShortcutFile"], "InstanceId"), Json.Str(accounts.Find(user), "Email") ?? user,
                            $"{ModuleRoutes.UserName(c)} shared a shortcut", $"{Json.Str(share, "MessageToUsers")}\n{share["ShortcutFile"]?.ToJsonString()}");
                    }
                    return Json.Message($"{users.Count} email(s) queued", users.Count > 0 ? 1 : 2);
                });
            });
        }
    }
}
