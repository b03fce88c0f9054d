// Stand-in for the product's REST server: project administration, written from the client's calls
// (Projects/Project.cs GetProjectConfig, ProjectAdmin.cs, Processes.cs, MenuItems.cs, and
// Modules/Shared/Attachments.cs under Config for the project's resource files). The project
// settings are kept as Config/Project/Get answers them and each Update saves its part; the
// server's own upkeep and self-update are plain answers that update nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Settings.ModuleParts;

namespace RalreLia.Stubs.Server
{
    public static class AdminRoutes
    {
        /// <summary>
        /// The module settings' lists that other routes keep in tables of their own, by ModuleId; a
        /// tree (the UI buttons, by TreeId) goes out as its top rows with those under them as Items.
        /// </summary>
        private static readonly (string Part, string Table, string TreeId)[] ModuleLists =
        {
            ("RawProcessList", "Processes", null), ("SurveyList", "Surveys", null), ("TestSignOffList", "TestTypes", null),
            ("RawUIButtonsList", "UiButtons", "ButtonId"), ("RawEmailTemplatesList", "EmailTemplates", null), ("DetailCustomFields", "DetailCustomFields", null),
        };

        /// <summary>A module's id from its name ("Applications", "Bespoke"...) or number; -1 if none.</summary>
        public static int ModuleId(string module) => int.TryParse(module, out var id) ? id : ModuleTypeHelper.GetModuleId(module ?? "");

        private static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Saves each row sent: DeleteThis removes it, id 0 adds it with the next id, else it
        /// replaces the stored row of its id (or, with create, is added when there is none). The
        /// answer is the rows saved, their HasUpdates cleared.
        /// </summary>
        public static List<JsonObject> SaveAll(Table t, string idName, IEnumerable<JsonObject> rows, bool create = false)
        {
            var saved = new List<JsonObject>();
            foreach (var row in rows)
            {
                row.Remove("HasUpdates");
                if (Json.Flag(row, "DeleteThis"))
                {
                    t.Remove(idName, Json.Int(row, idName));
                    continue;
                }
                if (t.Save(idName, row) == 0 && create)
                {
                    row[idName] = 0;
                    t.Save(idName, row);
                }
                if (t.Rows.Contains(row))
                {
                    // Id, where a DTO has it, stands for its own id (AdmRoleGroup.Id...).
                    if (row.ContainsKey("Id"))
                    {
                        row["Id"] = Json.Int(row, idName);
                    }
                    saved.Add(row);
                }
            }
            return saved;
        }

        /// <summary>A list route and its save route (SaveAll) on a table, answering the rows.</summary>
        public static void MapRows(RouteGroupBuilder api, Store store, string get, string update, string table, string idName)
        {
            api.MapGet(get, (int projectId) => store.With(projectId, table, t => Json.Send(Json.Array(t.Rows))));
            api.MapPost(update, async (int projectId, HttpRequest r) =>
            {
                var rows = Json.Objects(await Json.BodyAsync(r));
                return store.With(projectId, table, t => Json.Send(Json.Array(SaveAll(t, idName, rows))));
            });
        }

        /// <summary>
        /// The project's settings (table "ProjectSettings", one row), made from the seed on first
        /// use (--project's settings, unless the project was created here): its BlueprintTree goes
        /// into the table "Blueprints" and each module's DropdownMenus into "MenuItems", where
        /// their routes keep them. The project is listed in "Projects" of project 0.
        /// </summary>
        public static JsonObject Settings(Store store, int projectId, JsonObject seed) => store.With(projectId, "ProjectSettings", t =>
        {
            if (t.Rows.Count == 0)
            {
                var row = Json.Obj(seed);
                row["Project"] = Json.Obj(row["Project"]);
                row["Core"] = Json.Obj(row["Core"]);
                store.With(projectId, "Blueprints", b =>
                {
                    BlueprintRoutes.Add(b, row["BlueprintTree"] as JsonArray, 0);
                    return b;
                });
                row.Remove("BlueprintTree");
                foreach (var (id, module) in row["Core"].AsObject())
                {
                    var menus = Json.Obj(module["DropdownMenus"]).SelectMany(menu => Json.Objects(menu.Value).Select(item =>
                    {
                        item["Module"] = ((ModuleType)int.Parse(id)).GetModuleRouteName();
                        item["MenuName"] = menu.Key;
                        return item;
                    }));
                    store.With(projectId, "MenuItems", m => SaveAll(m, "MenuItemId", menus));
                    module.AsObject().Remove("DropdownMenus");
                }
                t.Rows.Add(row);
                store.With(0, "Projects", p =>
                {
                    p.Remove("ProjectId", projectId);
                    p.Rows.Add(new JsonObject { ["ProjectId"] = projectId, ["ProjectName"] = Json.Str(row["Project"], "ProjectName") });
                    return p;
                });
            }
            return t.Rows[0];
        });

        /// <summary>
        /// The ProjectSettings the client reads: the stored settings with the server-wide global
        /// settings, the cross-project shares, the blueprint tree, the data-mining reports the user
        /// sees (ReportRoutes.Visible), the dashboards the user can open (his own and the shared or
        /// public ones, without their panels), the self-schedule
        /// settings last saved (table "SelfSchedule") over the seed's, and each module's settings
        /// completed from the project's own module settings (ModuleSettings), its Tabs
        /// (TabDictionary), its dropdown menus, the lists other routes keep (ModuleLists; its test
        /// types as test sign-off forms), its side-panel lists (SettingsCollection's builders: of
        /// its processes, those of the deployment-unit, defect and task modules, its surveys and
        /// its test sign-off forms), its custom forms (the designer's sections by form id) and its team lists (RawOwnerMenuLists:
        /// for each ownership role "{Module}-Owner{Field}" the project's users hold, the field's
        /// users by user name, with their names); its tabs, grid columns and detail fields carry
        /// its ModuleId.
        /// </summary>
        public static JsonObject Config(Store store, Accounts accounts, int projectId, JsonObject settings, JsonObject user)
        {
            var config = Json.Obj(Settings(store, projectId, settings));
            var dashboard = Json.Obj(config["Dashboard"]);
            dashboard["Dashboards"] = store.With(projectId, "Dashboards", t => Json.Array(t.Rows.Where(x => Json.Int(x, "Type") >= (int)ClientDashboard.DashboardType.Shared
                || string.Equals(Json.Str(x, "OwnedById"), Json.Str(user, "UserId"), StringComparison.OrdinalIgnoreCase)).Select(x =>
            {
                var listed = Json.Obj(x);
                listed.Remove("Panels");
                return listed;
            })));
            config["Dashboard"] = dashboard;
            config["DataminingReports"] = Json.Array(ReportRoutes.Visible(store, projectId, user));
            var selfSchedule = Json.Obj(config["DeployUnitModuleConfigs"]);
            store.With(projectId, "SelfSchedule", t => t.Rows.ToList()).ForEach(x => selfSchedule[Json.Int(x, "ModuleId").ToString()] = Json.Obj(x));
            config["DeployUnitModuleConfigs"] = selfSchedule;
            var users = accounts.Users.Where(x => Accounts.IsMember(x, projectId) && Accounts.Enabled(x)).ToList();
            var project = config["Project"].AsObject();
            project["ProjectId"] = projectId;
            project["GlobalSettings"] = Json.Obj(store.With(0, "GlobalSettings", t => t.Rows.FirstOrDefault()) ?? project["GlobalSettings"]);
            project["CombinedLinkTagsVisible"] = Json.Array(project["LinkTagsVisible"] as JsonArray ?? new JsonArray());
            var shares = store.With(0, "CrossProject", t => t.Rows.ToList());
            project["CrossProjectSettings"] = Json.Array(shares.Where(x => Json.Int(x, "FromProjectId") == projectId));
            project["IsCrossProjectModuleChild"] = new JsonArray(shares.Where(x => Json.Int(x, "ToProjectId") == projectId).Select(x => (JsonNode)Json.Int(x, "ShareModuleId")).ToArray());
            var mainModules = project.Select(x => x.Value).OfType<JsonObject>().Where(x => x["ModuleId"] != null).ToList();
            var processes = store.With(projectId, "Processes", t => t.Rows.Select(x => x.Deserialize<ProcessItem>(SpecificRoutes.Dto)).ToList());
            foreach (var (key, node) in config["Core"].AsObject())
            {
                var (module, id) = (node.AsObject(), int.Parse(key));
                module["ModuleType"] = id;
                module["ModuleSettings"] = Json.Obj(mainModules.FirstOrDefault(x => Json.Int(x, "ModuleId") == id) ?? module["ModuleSettings"]);
                foreach (var setting in new[] { "Tabs", "GridColumns", "DetailFields" }.SelectMany(x => module[x] as JsonArray ?? new JsonArray()))
                {
                    setting!["ModuleId"] = id;
                }
                var tabs = new JsonObject();
                Json.Objects(module["Tabs"]).ForEach(x => tabs[Json.Str(x, "MsInternalName") ?? ""] = x);
                module["TabDictionary"] = tabs;
                foreach (var (part, table, treeId) in ModuleLists)
                {
                    module[part] = store.With(projectId, table, t => Json.Array(t.Rows.Where(x => Json.Int(x, "ModuleId") == id && (treeId == null || Json.Int(x, "ParentId") == 0))
                        .Select(x => treeId == null ? x : RegistryRoutes.Node(t, treeId, x))));
                }
                // The test types are the module's test sign-off forms.
                module["TestSignOffList"].AsArray().ToList().ForEach(x => x["IsTestingExtSurvey"] = true);
                JsonNode Processes(ModuleType type, string target) => JsonSerializer.SerializeToNode(SettingsCollection.ConvertToSidePanelProcessList(processes.Where(x => x.ModuleId == (int)type).ToList(), target));
                JsonNode Surveys(string list, string target) => JsonSerializer.SerializeToNode(SettingsCollection.ConvertToSidePanelSurveyList(module[list].Deserialize<List<SurveySharedConfig>>(SpecificRoutes.Dto), target));
                module["ProcessSidePanelList"] = Processes((ModuleType)id, "Process");
                module["DeploymentUnitSidePanelList"] = Processes(ModuleType.DeploymentUnits, "DeploymentUnit");
                module["DefectsSidePanelList"] = Processes(ModuleType.Defects, "Defects");
                module["TasksSidePanelList"] = Processes(ModuleType.Tasks, "Tasks");
                module["SurveysSidePanelList"] = Surveys("SurveyList", "Survey");
                module["TestSignOffsSidePanelList"] = Surveys("TestSignOffList", "TestSignOff");
                var menus = store.With(projectId, "MenuItems", t => t.Rows.Where(x => ModuleId(Json.Str(x, "Module")) == id && Json.Str(x, "MenuName") != null).OrderBy(x => Json.Int(x, "DisplayOrder")).ToList());
                JsonObject Group(IEnumerable<JsonObject> items, string key) => new(items.GroupBy(x => Json.Str(x, key)).Select(g => KeyValuePair.Create(g.Key, (JsonNode)Json.Array(g))));
                module["DropdownMenus"] = Group(menus, "MenuName");
                module["VisibleDropdownMenus"] = Group(menus.Where(x => Json.Str(x, "IsVisible") != "false"), "MenuName");
                module["CustomFormDictionary"] = Group(store.With(projectId, "CustomForms", t => t.Rows.Where(x => (int)CustomFormTypes.GetModuleType(Json.Int(x, "CustomFormId")) == id).OrderBy(x => Json.Int(x, "DisplayOrder")).ToList()), "CustomFormId");
                var owner = SecurityRoles.GetModuleConfigRoleName((ModuleType)id).Replace("-Configuration", "-Owner");
                module["RawOwnerMenuLists"] = new JsonObject(users.SelectMany(u => accounts.Roles(u, projectId).Where(r => r.StartsWith(owner)).Select(r => (Field: r[owner.Length..], User: u))).GroupBy(x => x.Field)
                    .Select(g => KeyValuePair.Create(g.Key, (JsonNode)new JsonObject(g.Select(x => KeyValuePair.Create(Json.Str(x.User, "UserName"), (JsonNode)Accounts.DisplayName(x.User)))))));
            }
            config["BlueprintTree"] = store.With(projectId, "Blueprints", t => BlueprintRoutes.SubItems(t, 0));
            return config;
        }

        /// <summary>A line of the server's log (table "Log" of project 0), which Logs/CoreZipFile gives.</summary>
        private static string Log(Store store, HttpContext c, string kind, string text) => store.With(0, "Log", t =>
        {
            t.Rows.Add(new JsonObject { ["Time"] = DateTime.Now, ["User"] = ModuleRoutes.UserName(c), ["Kind"] = kind, ["Text"] = text });
            return text;
        });

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            JsonObject Stored(int projectId) => Settings(store, projectId, settings);
            T WithSettings<T>(int projectId, Func<JsonObject, T> work) => store.With(projectId, "ProjectSettings", _ => work(Stored(projectId)));

            // A table of one row (GlobalSettings of project 0, MicroUpdate, AesKey): read (empty
            // at first) or replaced.
            JsonObject Single(int projectId, string table) => store.With(projectId, table, t => t.Rows.FirstOrDefault() ?? Replace(projectId, table, new JsonObject()));
            JsonObject Replace(int projectId, string table, JsonObject row) => store.With(projectId, table, t =>
            {
                t.Rows.Clear();
                t.Rows.Add(row);
                return row;
            });

            api.MapGet("/Config/Project/Get", (int projectId, HttpContext c) => Json.Send(Config(store, accounts, projectId, settings, (JsonObject)c.Items["user"])));

            // Update/Core replaces the CoreSettings; General and ProjectEmails replace their
            // dictionary, Global that of every project; each answers what it saved.
            api.MapPost("/Config/Project/Update/Core", async (int projectId, HttpRequest r) =>
            {
                var core = Json.Obj(await Json.BodyAsync(r));
                return WithSettings(projectId, stored =>
                {
                    stored["Project"] = core;
                    return Json.Send(1);
                });
            });
            api.MapPost("/Config/Project/Update/General", async (int projectId, HttpRequest r) =>
            {
                var values = Json.Obj(await Json.BodyAsync(r));
                return WithSettings(projectId, stored => Json.Send(stored["Project"]!["GeneralSettings"] = values));
            });
            api.MapPost("/Config/Project/Update/ProjectEmails", async (int projectId, HttpRequest r) =>
            {
                var values = Json.Obj(await Json.BodyAsync(r));
                return WithSettings(projectId, stored => Json.Send(stored["ProjectEmails"] = values));
            });
            api.MapPost("/Config/Project/Update/Global", async (HttpRequest r) => Json.Send(Replace(0, "GlobalSettings", Json.Obj(await Json.BodyAsync(r)))));

            // Each grid column, detail field or tab replaces the module's one of its MsInternalName
            // (or is added); the answer is how many were saved.
            foreach (var (route, part) in new[] { ("Grid", "GridColumns"), ("Detail", "DetailFields"), ("Tabs", "Tabs") })
            {
                api.MapPost("/Config/Project/Update/" + route, async (int projectId, HttpRequest r) =>
                {
                    var items = Json.Objects(await Json.BodyAsync(r));
                    return WithSettings(projectId, stored =>
                    {
                        foreach (var item in items)
                        {
                            item.Remove("HasUpdates");
                            var module = stored["Core"]![Json.Int(item, "ModuleId").ToString()] ??= new JsonObject();
                            var list = (module[part] ??= new JsonArray()).AsArray();
                            var at = list.ToList().FindIndex(x => Json.Str(x, "MsInternalName") == Json.Str(item, "MsInternalName"));
                            if (at < 0)
                            {
                                list.Add(item);
                            }
                            else
                            {
                                list[at] = item;
                            }
                        }
                        return Json.Send(items.Count);
                    });
                });
            }
            api.MapPost("/Config/Project/Update/DetailCustomFields", async (int projectId, HttpRequest r) =>
            {
                var fields = Json.Objects(await Json.BodyAsync(r));
                return store.With(projectId, "DetailCustomFields", t => Json.Send(SaveAll(t, "SettingId", fields).Count));
            });

            // A module's detail fields (by module name or id), or one of them by MsInternalName.
            JsonObject[] Fields(int projectId, string module) => Json.Objects(Stored(projectId)["Core"]![ModuleId(module).ToString()]?["DetailFields"]).ToArray();
            api.MapGet("/Config/Details/Fields/{module}", (int projectId, string module) => WithSettings(projectId, _ => Json.Send(Json.Array(Fields(projectId, module)))));
            api.MapGet("/Config/Details/Fields/{module}/{field}", (int projectId, string module, string field) => WithSettings(projectId, _ =>
                Fields(projectId, module).FirstOrDefault(x => Same(Json.Str(x, "MsInternalName"), field)) is { } found ? Json.Send(found) : Results.NotFound()));

            // Cross-project shares (table "CrossProject" of project 0): the caller's other
            // projects, the shares from this project and the modules shared into it. A share is
            // stored as the client's DTO serializes it, its HasUpdates (last) false.
            api.MapGet("/Config/Project/Get/CrossProject", (int projectId, HttpContext c) =>
            {
                var projects = Json.Objects(((JsonObject)c.Items["user"])["ProjectMembership"]).Where(x => Json.Int(x, "ProjectId") != projectId)
                    .Select(x => (JsonNode)new JsonObject { ["Key"] = Json.Int(x, "ProjectId"), ["Value"] = Json.Str(x, "ProjectName") });
                var project = Config(store, accounts, projectId, settings, (JsonObject)c.Items["user"])["Project"];
                return Json.Send(new JsonObject
                {
                    ["Projects"] = new JsonArray(projects.ToArray()), ["CrossProjectSettings"] = project["CrossProjectSettings"]?.DeepClone(),
                    ["IsCrossProjectModuleChild"] = project["IsCrossProjectModuleChild"]?.DeepClone(),
                });
            });
            api.MapPost("/Config/Project/Update/CrossProject", async (HttpRequest r) =>
            {
                var shares = Json.Objects(await Json.BodyAsync(r));
                return store.With(0, "CrossProject", t =>
                {
                    var saved = SaveAll(t, "CrossProjectId", shares);
                    saved.ForEach(x => x["HasUpdates"] = false);
                    return Json.Send(new JsonObject(saved.Select(x => KeyValuePair.Create(Json.Int(x, "CrossProjectId").ToString(), (JsonNode)"Saved"))));
                });
            });

            // The projects known here: those whose settings were made (table "Projects" of
            // project 0) and those of the users' memberships.
            List<(int Id, string Name)> Projects() => store.With(0, "Projects", t => t.Rows.Select(x => (Json.Int(x, "ProjectId"), Json.Str(x, "ProjectName"))).ToList())
                .Concat(accounts.Users.SelectMany(u => Json.Objects(u["ProjectMembership"])).Select(x => (Json.Int(x, "ProjectId"), Json.Str(x, "ProjectName")))).ToList();
            api.MapGet("/Config/Project/Exists/{name}", (string name) =>
            {
                var (id, found) = Projects().FirstOrDefault(x => Same(x.Name, name));
                return Json.Send(new JsonObject
                {
                    ["ProjectId"] = id, ["ProjectName"] = found ?? name, ["Success"] = found != null,
                    ["Message"] = found != null ? $"Project {found} exists." : $"There is no project named {name}.",
                });
            });

            // A new project (header projectName) gets the next id, a copy of each part of this
            // project's configuration that the NewProjectOptions tick (BasicConfig: its settings;
            // Processes, MenuItems, CustomForms, Surveys (and test types), Roles: role groups),
            // and the caller as a member; the reply's Tag is its id.
            api.MapPost("/Config/Project/Create", async (int projectId, HttpRequest r) =>
            {
                var name = r.Headers["projectName"].ToString().Trim();
                var options = Json.Obj(await Json.BodyAsync(r));
                return store.With(0, "Projects", _ =>
                {
                    if (name.Length == 0 || Projects().Any(x => Same(x.Name, name)))
                    {
                        return Json.Message(name.Length == 0 ? "A project needs a name." : $"A project named {name} already exists.", 3, null, 400);
                    }
                    var id = Projects().Max(x => x.Id) + 1;
                    var seed = Json.Flag(options, "BasicConfig") ? Json.Obj(Stored(projectId)) : new JsonObject();
                    var project = Json.Obj(seed["Project"]);
                    project["ProjectName"] = name;
                    seed["Project"] = project;
                    Settings(store, id, seed);
                    foreach (var (_, table) in new[] { ("Processes", "Processes"), ("MenuItems", "MenuItems"), ("CustomForms", "CustomForms"), ("Surveys", "Surveys"), ("Surveys", "TestTypes"), ("Roles", "RoleGroups") }.Where(x => Json.Flag(options, x.Item1)))
                    {
                        store.With(projectId, table, from => store.With(id, table, t =>
                        {
                            t.CopyFrom(from);
                            return t;
                        }));
                    }
                    Accounts.Join((JsonObject)r.HttpContext.Items["user"], id, name);
                    return Json.Message($"Project {name} created", 1, id);
                });
            });

            // The project's AES key: made once, at random.
            api.MapGet("/Config/Project/AesKey/Get", (int projectId) => store.With(projectId, "AesKey", _ =>
            {
                var aes = Single(projectId, "AesKey");
                aes["Key"] ??= Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
                return Json.Send(aes["Key"].DeepClone());
            }));

            // The micro update service's settings are kept; the service itself is not run here.
            api.MapGet("/Config/MicroUpdate/Get", (int projectId) => Json.Send(Single(projectId, "MicroUpdate")));
            api.MapPost("/Config/MicroUpdate/Update", async (int projectId, HttpRequest r) => Json.Send(Replace(projectId, "MicroUpdate", Json.Obj(await Json.BodyAsync(r)))));
            api.MapGet("/Config/MicroUpdate/Start", (HttpContext c) => Json.Message(Log(store, c, "MicroUpdate", "This server runs no micro update service; nothing was started."), 2));

            // The server's own upkeep: each request is logged and answered; nothing is run,
            // installed or updated. LastUpdateLog gives the last update asked for.
            api.MapPost("/Config/Project/HouseKeeping/Run", (HttpContext c) =>
                Json.Message(Log(store, c, "HouseKeeping", $"Housekeeping job {c.Request.Headers["jobName"]}: this server keeps no housekeeping jobs; nothing was run."), 2));
            api.MapPost("/Config/Project/AutoUpdate", async (HttpRequest r) =>
                Json.Message(Log(store, r.HttpContext, "Update", $"Update {(await r.ReadFormAsync()).Files.FirstOrDefault()?.FileName} received: this server does not update itself."), 2));
            api.MapGet("/Config/Project/LastUpdateLog", () => store.With(0, "Log", t =>
                Json.Message(Json.Str(t.Rows.LastOrDefault(x => Json.Str(x, "Kind") == "Update"), "Text") ?? "No update has been asked for on this server.")));
            api.MapPost("/Config/Project/Import/Plugin", async (HttpRequest r) =>
                Json.Message(Log(store, r.HttpContext, "Plugin", $"Plug-in {(await r.ReadFormAsync()).Files.FirstOrDefault()?.FileName} received: this server installs no plug-ins."), 2));
            api.MapPost("/Config/Project/Export/Plugin", () => Json.Message("This server has no plug-ins to export.", 2));
            api.MapGet("/Config/Project/Logs/CoreZipFile", () => store.With(0, "Log", t =>
            {
                using var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
                using (var log = new StreamWriter(archive.CreateEntry("core.log").Open()))
                {
                    t.Rows.ForEach(x => log.WriteLine($"{x["Time"]} {Json.Str(x, "User")} {Json.Str(x, "Kind")}: {Json.Str(x, "Text")}"));
                }
                return Results.File(zip.ToArray(), "application/zip", "MS_Core_Logs.zip");
            }));

            // Settings export: a sheet of the stored settings, one part a row (name, JSON), each
            // module's settings a row "Core/{id}"; the import puts the rows of such a sheet back.
            api.MapGet("/Config/Project/Export/Settings", (int projectId) => WithSettings(projectId, stored =>
            {
                using var workbook = new XLWorkbook();
                var sheet = workbook.AddWorksheet("Settings");
                var parts = stored.SelectMany(p => p.Key == "Core" ? p.Value!.AsObject().Select(m => ($"Core/{m.Key}", m.Value)) : new[] { (p.Key, p.Value) }).ToList();
                for (var i = 0; i < parts.Count; i++)
                {
                    sheet.Cell(i + 1, 1).Value = parts[i].Item1;
                    sheet.Cell(i + 1, 2).Value = parts[i].Item2?.ToJsonString();
                }
                using var file = new MemoryStream();
                workbook.SaveAs(file);
                return Results.File(file.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "Project Config Export.xlsx");
            }));
            api.MapPost("/Config/Project/Import/Settings", async (int projectId, HttpContext c) =>
            {
                var file = (await c.Request.ReadFormAsync()).Files.FirstOrDefault();
                var rows = (file == null ? new() : Json.Cells(file, 1)).Where(x => x.Count > 1 && x[0].Length > 0).ToList();
                return rows.Count == 0 ? Json.Message("The file holds no settings.", 3, null, 400) : WithSettings(projectId, stored =>
                {
                    foreach (var row in rows)
                    {
                        (row[0].StartsWith("Core/") ? stored["Core"]!.AsObject() : stored)[row[0].StartsWith("Core/") ? row[0][5..] : row[0]] = JsonNode.Parse(row[1], Json.Options);
                    }
                    return Json.Message(Log(store, c, "Settings", $"{rows.Count} setting(s) imported into project {projectId}."));
                });
            });

            MapProcesses(api, store);
            MapMenuItems(api, store, Stored);
            ItemTabRoutes.MapAttachments(api.MapGroup("/Config"), store, "Config", 0, settings);
            BlueprintRoutes.Map(api, store, settings);
            AccountRoutes.Map(api, store, accounts, settings);
        }

        /// <summary>The processes of each module (table "Processes": ProcessItem rows with ModuleId).</summary>
        private static void MapProcesses(RouteGroupBuilder api, Store store)
        {
            T With<T>(int projectId, Func<Table, T> work) => store.With(projectId, "Processes", work);
            List<JsonObject> Of(Table t, int moduleId) => t.Rows.Where(x => moduleId < 0 || Json.Int(x, "ModuleId") == moduleId).ToList();

            // A sub-process gets the next id of the table and its process's id.
            JsonObject Sub(Table t, JsonObject process, JsonObject sub)
            {
                sub.Remove("HasUpdates");
                sub["SubProcessId"] = Json.Int(sub, "SubProcessId") is var id and > 0 ? id : t.NextId();
                sub["ParentProcessId"] = Json.Int(process, "ProcessId");
                return sub;
            }

            api.MapGet("/Config/{module}/Processes", (int projectId, string module) => With(projectId, t => Json.Send(Json.Array(Of(t, ModuleId(module))))));

            // The module's processes as sent: new ones (and new sub-processes) get the next ids.
            api.MapPost("/Config/Processes/Update/{moduleId:int}", async (int projectId, int moduleId, HttpRequest r) =>
            {
                var processes = Json.Objects(await Json.BodyAsync(r));
                return With(projectId, t =>
                {
                    foreach (var process in processes)
                    {
                        process["ModuleId"] = moduleId;
                        process["Module"] = ((ModuleType)moduleId).GetModuleRouteName();
                    }
                    var saved = SaveAll(t, "ProcessId", processes, true);
                    foreach (var process in saved)
                    {
                        process["SubProcesses"] = Json.Array(Json.Objects(process["SubProcesses"]).Select(x => Sub(t, process, x)));
                    }
                    return Json.Send(saved.Count);
                });
            });

            // The module's process of that name, made if there is none, with the sub-process of
            // that name (if one is given) likewise.
            api.MapPost("/Config/Processes/Create", async (int projectId, HttpRequest r) =>
            {
                var create = Json.Obj(await Json.BodyAsync(r));
                var moduleId = ModuleId(Json.Str(create, "Module"));
                return With(projectId, t =>
                {
                    var process = Of(t, moduleId).FirstOrDefault(x => Same(Json.Str(x, "ProcessName"), Json.Str(create, "ProcessName")));
                    if (process == null)
                    {
                        t.Rows.Add(process = new JsonObject
                        {
                            ["ProcessId"] = t.NextId(), ["ModuleId"] = moduleId, ["Module"] = ((ModuleType)moduleId).GetModuleRouteName(), ["ProcessName"] = Json.Str(create, "ProcessName"),
                            ["DisplayOrder"] = Json.Int(create, "ProcessDisplayOrder"), ["IsVisible"] = Json.Flag(create, "ProcessIsVisible"), ["StatusId"] = 2, ["SubProcesses"] = new JsonArray(),
                        });
                    }
                    var subs = (process["SubProcesses"] ??= new JsonArray()).AsArray();
                    if (Json.Str(create, "SubProcessName") is { Length: > 0 } name && !subs.Any(x => Same(Json.Str(x, "SubProcessName"), name)))
                    {
                        subs.Add(Sub(t, process, new JsonObject
                        {
                            ["SubProcessName"] = name, ["DisplayOrder"] = Json.Int(create, "SubProcessDisplayOrder"), ["IsVisible"] = Json.Flag(create, "SubProcessIsVisible"), ["StatusId"] = 2,
                        }));
                    }
                    return Json.Send(process);
                });
            });

            // MsProcess of a process and sub-process found by id (headers processId,
            // subProcessId) or by processPath "Process\SubProcess", in the module if one is named.
            api.MapPost("/Config/Processes/Get", (int projectId, HttpRequest r) => With(projectId, t =>
            {
                var path = r.Headers["processPath"].ToString().Split('\\');
                int.TryParse(r.Headers["processId"], out var processId);
                int.TryParse(r.Headers["subProcessId"], out var subProcessId);
                var process = Of(t, ModuleId(r.Headers["module"])).FirstOrDefault(x => processId > 0 ? Json.Int(x, "ProcessId") == processId : Same(Json.Str(x, "ProcessName"), path[0]));
                if (process == null)
                {
                    return Results.NotFound();
                }
                var sub = Json.Objects(process["SubProcesses"]).FirstOrDefault(x => subProcessId > 0 ? Json.Int(x, "SubProcessId") == subProcessId : path.Length > 1 && Same(Json.Str(x, "SubProcessName"), path[1]));
                return Json.Send(new JsonObject
                {
                    ["Module"] = ((ModuleType)Json.Int(process, "ModuleId")).GetModuleRouteName(), ["ProcessId"] = Json.Int(process, "ProcessId"), ["ProcessName"] = Json.Str(process, "ProcessName"),
                    ["SubProcessId"] = sub?["SubProcessId"]?.DeepClone(), ["SubProcessName"] = Json.Str(sub, "SubProcessName"),
                    ["ProcessPath"] = string.Join("\\", new[] { Json.Str(process, "ProcessName"), Json.Str(sub, "SubProcessName") }.Where(x => x != null)),
                });
            }));
        }

        /// <summary>
        /// The modules' dropdown menus (table "MenuItems": MenuItemViewDto rows, Module the
        /// module's name, MenuName the menu) and the connector link tags (the project's
        /// LinkTagsVisible).
        /// </summary>
        private static void MapMenuItems(RouteGroupBuilder api, Store store, Func<int, JsonObject> stored)
        {
            T With<T>(int projectId, Func<Table, T> work) => store.With(projectId, "MenuItems", work);
            api.MapGet("/Config/MenuItems", (int projectId) => With(projectId, t => Json.Send(Json.Array(t.Rows))));
            api.MapGet("/Config/MenuItems/{id:int}", (int projectId, int id) => With(projectId, t => t.Find("MenuItemId", id) is { } item ? Json.Send(item) : Results.NotFound()));
            api.MapGet("/Config/MenuItems/{menu}", (int projectId, string menu) => With(projectId, t => Json.Send(Json.Array(t.Rows.Where(x => Same(Json.Str(x, "MenuName"), menu))))));

            // Items of a stored id replace it; with createIfNotFound the others are added.
            api.MapPost("/Config/MenuItems/Update", async (int projectId, HttpRequest r) =>
            {
                var items = Json.Objects(await Json.BodyAsync(r));
                return With(projectId, t => Json.Send(SaveAll(t, "MenuItemId", items, Json.Header(r, "createIfNotFound")).Count));
            });

            // The link tag of that name (headers tagName, tagId), added if there is none with
            // tagId (or the next id); the answer is its id.
            api.MapPost("/Config/LinkTags/Connector/Create", (int projectId, HttpRequest r) => store.With(projectId, "ProjectSettings", _ =>
            {
                var tags = (stored(projectId)["Project"]!["LinkTagsVisible"] ??= new JsonArray()).AsArray();
                var name = r.Headers["tagName"].ToString();
                var tag = tags.FirstOrDefault(x => Same(Json.Str(x, "ItemValue"), name));
                if (tag == null)
                {
                    var id = int.TryParse(r.Headers["tagId"], out var given) && given > 0 ? given : tags.Select(x => Json.Int(x, "MenuItemId")).DefaultIfEmpty().Max() + 1;
                    tags.Add(tag = new JsonObject { ["MenuItemId"] = id, ["MenuName"] = "LinkTags", ["DisplayName"] = "Link Tags", ["ItemValue"] = name, ["IsVisible"] = true });
                }
                return Json.Send(Json.Int(tag, "MenuItemId"));
            }));
        }
    }
}
