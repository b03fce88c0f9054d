// Stand-in for the product's REST server: the tabs of an item's details, written from the
// client's calls (Modules/Shared/Attachments.cs, Contacts.cs, Tasks.cs, Defects.cs, CustomForms.cs,
// Surveys.cs, History.cs, Dependencies.cs and TestSignOffs.cs). Each tab keeps what the client
// saved for an item and answers it joined to the stored items, forms, surveys and test types it
// names; changes are kept in the history tables the History routes read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Stubs.Server
{
    public static class ItemTabRoutes
    {
        /// <summary>A value as text: a plain value as it is, an object or list as its JSON.</summary>
        public static string Text(JsonNode node) => node is JsonValue v ? v.ToString() : node?.ToJsonString();

        /// <summary>A row added to a history table, with the next HistoryId, the project, now and the user.</summary>
        public static void History(Store store, int projectId, string table, string user, JsonObject row)
        {
            store.With(projectId, table, t =>
            {
                row["HistoryId"] = t.NextId();
                row["ProjectId"] = projectId;
                row["ModifiedDate"] = DateTime.Now;
                row["ModifiedBy"] = user;
                t.Rows.Add(row);
                return 0;
            });
        }

        /// <summary>A module's stored item, null if there is none of that id.</summary>
        public static JsonObject Item(Store store, int projectId, string module, int id) => store.With(projectId, module, t => t.Find("Id", id));

        /// <summary>The name of the ProcessStatus of a module's item: its sub-process's, else its process's (ItemActionRoutes.Process); null if it is in none.</summary>
        public static string ProcessStatusOf(Store store, int projectId, string module, JsonObject item) =>
            ItemActionRoutes.Process(store, projectId, module, item) is ({ } process, var sub) ? ((ProcessStatus)Json.Int(sub ?? process, "StatusId")).ToString() : null;

        /// <summary>A page of the project's public site: its PublicUrl (CoreSettings), the project and the path.</summary>
        public static string PublicLink(Store store, int projectId, JsonObject settings, string path) => $"{Json.Str(AdminRoutes.Settings(store, projectId, settings)["Project"], "PublicUrl")}/{projectId}/{path}";

        /// <summary>
        /// The rows of other (Tasks or Defects) linked to an item of a module (table
        /// "Item{other}/{module}") or, for tasks, made for it (LinkedModuleId, LinkedInstanceIds).
        /// </summary>
        public static List<JsonObject> LinkedTo(Store store, int projectId, string module, string other, int instanceId)
        {
            var ids = store.With(projectId, $"Item{other}/{module}", t => t.Rows.Where(x => Json.Int(x, "InstanceId") == instanceId).Select(x => Json.Int(x, ModuleRoutes.Modules[other].Key)).ToHashSet());
            return store.With(projectId, other, t => t.Rows.Where(x => ids.Contains(Json.Int(x, "Id"))
                || Json.Int(x, "LinkedModuleId") == ModuleRoutes.Modules[module].Type && Json.Ids(x["LinkedInstanceIds"]).Contains(instanceId)).ToList());
        }

        /// <summary>A module's stored item's title (CommonRoutes.TitleOf), null if there is no such item.</summary>
        public static string TitleOf(Store store, int projectId, string module, int id) => Item(store, projectId, module, id) is { } item ? CommonRoutes.TitleOf(item) : null;

        /// <summary>
        /// An entry of a module's dropdown menu (the project's menu items, MenuItemViewDto rows of
        /// table "MenuItems" that AdminRoutes keeps) by its id, else by its name: (MenuItemId,
        /// ItemValue), the one given where there is no such entry.
        /// </summary>
        public static (int Id, string Name) Menu(Store store, int projectId, JsonObject settings, int type, string menu, int id, string name)
        {
            AdminRoutes.Settings(store, projectId, settings);
            var entry = store.With(projectId, "MenuItems", t => t.Rows.FirstOrDefault(x => AdminRoutes.ModuleId(Json.Str(x, "Module")) == type && string.Equals(Json.Str(x, "MenuName"), menu, StringComparison.OrdinalIgnoreCase)
                && (id > 0 ? Json.Int(x, "MenuItemId") == id : string.Equals(Json.Str(x, "ItemValue"), name, StringComparison.OrdinalIgnoreCase))));
            return entry == null ? (id, name) : (Json.Int(entry, "MenuItemId"), Json.Str(entry, "ItemValue"));
        }

        /// <summary>An item's contacts (ContactInstance rows) with each contact's names, email and phone as stored now.</summary>
        public static List<JsonObject> ContactsOf(Store store, int projectId, string module, int instanceId)
        {
            return store.With(projectId, "ItemContacts/" + module, t => t.Rows.Where(x => Json.Int(x, "InstanceId") == instanceId).Select(Json.Obj).ToList()).Select(row =>
            {
                var contact = Item(store, projectId, "Contacts", Json.Int(row, "ContactId"));
                foreach (var field in new[] { "FirstName", "LastName", "Email", "PhoneWork" })
                {
                    row[field] = contact?[field]?.DeepClone();
                }
                return row;
            }).ToList();
        }

        /// <summary>
        /// The fields of a module's custom forms (type 0: of every form): the fields of the
        /// designer's sections (table "CustomForms", CustomClientSection rows) whose form type is of
        /// the module.
        /// </summary>
        internal static List<(CustomFormType Form, JsonObject Section, JsonObject Field)> FormFields(Store store, int projectId, int type)
        {
            return store.With(projectId, "CustomForms", t => t.Rows.Where(s => type == 0 || (int)CustomFormTypes.GetModuleType(Json.Int(s, "CustomFormId")) == type).ToList())
                .SelectMany(s => Json.Objects(s["CustomFormFields"]).Select(f => (CustomFormTypes.TryGetCustomFormType(Json.Int(s, "CustomFormId"), out var form) ? form : null, s, f))).ToList();
        }

        /// <summary>A field's path: "FormName\SectionName\FieldName".</summary>
        private static string FieldPath((CustomFormType Form, JsonObject Section, JsonObject Field) f) => $"{f.Form.Name}\\{Json.Str(f.Section, "SectionName")}\\{Json.Str(f.Field, "FieldName")}";

        /// <summary>A test type (TestTypeConfig row of table "TestTypes") of a module.</summary>
        public static JsonObject TestType(Store store, int projectId, int type, int id) => store.With(projectId, "TestTypes", t => t.Rows.FirstOrDefault(x => Json.Int(x, "SurveyId") == id && Json.Int(x, "ModuleId") == type));

        /// <summary>
        /// The survey configs (SurveySharedConfig rows of table "Surveys") of a module, other than
        /// the test sign-off ones, that the pick takes.
        /// </summary>
        public static List<JsonObject> Surveys(Store store, int projectId, int type, Func<JsonObject, bool> pick) =>
            store.With(projectId, "Surveys", t => t.Rows.Where(x => Json.Int(x, "ModuleId") == type && !Json.Flag(x, "IsTestingExtSurvey") && pick(x)).ToList());

        /// <summary>
        /// An item's result of a survey: the stored one, else a blank one (added to the table when
        /// keep is set).
        /// </summary>
        public static JsonObject SurveyResult(Table t, JsonObject survey, int instanceId, int type, bool keep)
        {
            var row = t.Rows.FirstOrDefault(x => Json.Int(x, "SurveyId") == Json.Int(survey, "SurveyId") && Json.Int(x, "InstanceId") == instanceId);
            if (row == null)
            {
                row = new JsonObject
                {
                    ["Id"] = 0, ["ModuleId"] = type, ["InstanceId"] = instanceId, ["SurveyId"] = Json.Int(survey, "SurveyId"), ["SurveyName"] = Json.Str(survey, "SurveyName"),
                    ["IsNewItemSurvey"] = Json.Flag(survey, "IsNewItemSurvey"), ["IsLocked"] = false, ["DataValues"] = new JsonObject(),
                };
                if (keep)
                {
                    t.Save("Id", row);
                }
            }
            return row;
        }

        /// <summary>
        /// Sets an item's survey answers (DataValues) unless its result is locked; each changed
        /// answer goes into "History/{module}/Survey". Answers whether the result took them.
        /// </summary>
        public static bool Answer(Store store, int projectId, string module, JsonObject result, JsonObject answers, string user)
        {
            if (Json.Flag(result, "IsLocked"))
            {
                return false;
            }
            var values = result["DataValues"] as JsonObject ?? (JsonObject)(result["DataValues"] = new JsonObject());
            foreach (var (name, value) in answers.Where(p => Text(values[p.Key]) != Text(p.Value)).ToList())
            {
                History(store, projectId, $"History/{module}/Survey", user, new JsonObject
                {
                    ["ModuleId"] = ModuleRoutes.Modules[module].Type, ["Module"] = module, ["SurveyId"] = Json.Int(result, "SurveyId"), ["SurveyName"] = Json.Str(result, "SurveyName"),
                    ["InstanceId"] = Json.Int(result, "InstanceId"), ["Title"] = TitleOf(store, projectId, module, Json.Int(result, "InstanceId")),
                    ["PropertyName"] = name, ["PropertyLabel"] = name, ["OldValue"] = Text(values[name]), ["NewValue"] = Text(value),
                });
                values[name] = value?.DeepClone();
            }
            return true;
        }

        /// <summary>
        /// A test sign-off row (a TestSignOffListItem holding the TestSignOffObj fields it was made
        /// from) with the names it shows worked out again from what it points at: the test type's
        /// name, the item's title, the tester's names, the device's name and the blueprints' paths.
        /// </summary>
        public static JsonObject SignOff(Store store, int projectId, string module, JsonObject row)
        {
            var contact = Item(store, projectId, "Contacts", Json.Int(row, "ContactId"));
            row["TestType"] = Json.Str(TestType(store, projectId, ModuleRoutes.Modules[module].Type, Json.Int(row, "TestTypeId")), "SurveyName");
            row["Title"] = TitleOf(store, projectId, module, Json.Int(row, "InstanceId"));
            row["FirstName"] = Json.Str(contact, "FirstName");
            row["LastName"] = Json.Str(contact, "LastName");
            row["ModuleDeviceName"] = Json.Str(Item(store, projectId, "Devices", Json.Int(row, "ModuleDeviceId")), "HostName");
            row["BlueprintList"] = string.Join(", ", ItemActionRoutes.BlueprintPaths(store, projectId, Json.Ids(row["BlueprintIds"])).Values);
            return row;
        }

        /// <summary>
        /// A new test sign-off of a module, made by the caller, unlocked and unarchived unless the
        /// row says otherwise, with a new RandomKey; the answer is its TestResultId (also its Id).
        /// </summary>
        public static int AddSignOff(Table t, int projectId, int type, JsonObject signOff, HttpContext c)
        {
            signOff["TestResultId"] = 0;
            signOff["ModuleId"] = type;
            signOff["ProjectId"] = projectId;
            signOff["CreatedById"] = Json.Str((JsonObject)c.Items["user"], "UserId");
            signOff["IsLocked"] ??= false;
            signOff["IsArchived"] ??= false;
            signOff["DataValues"] ??= new JsonObject();
            signOff["RandomKey"] = ModuleRoutes.NewKey();
            return (int)(signOff["Id"] = t.Save("TestResultId", signOff));
        }

        /// <summary>The TestSignOffObj fields of a sign-off row, its contact as its only ContactIds entry.</summary>
        private static readonly string[] SignOffFields = { "TestResultId", "TestTypeId", "ModuleId", "InstanceId", "ContactId", "IsModuleDevice", "ModuleDeviceId", "ManualDeviceName", "BlueprintIds", "TestWindowStart", "TestWindowEnd" };

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            foreach (var (module, (key, type)) in ModuleRoutes.Modules)
            {
                var g = api.MapGroup("/" + module);
                MapAttachments(g, store, module, type, settings);
                MapContacts(g, store, module, type, settings);
                MapLinked(g, store, module, "Tasks", "TaskId");
                MapLinked(g, store, module, "Defects", "DefectId");
                MapCustomForms(g, store, module, type);
                MapSurveys(g, store, module, type);
                MapHistory(g, store, module, key);
                MapDependencies(g, store, module, type);
                MapTestSignOffs(g, store, module, type, key, settings);
            }
        }

        /// <summary>The file's name, type, size and content, and who sent it when (now if not given).</summary>
        private static void Take(JsonObject row, IFormFile file, string user, DateTime? date)
        {
            using var content = new MemoryStream();
            file.CopyTo(content);
            row["FileNameOrig"] = Path.GetFileName(file.FileName);
            row["FileExtension"] = Path.GetExtension(file.FileName);
            row["ContentType"] = file.ContentType;
            row["FileSizeKb"] = (file.Length + 1023) / 1024;
            row["Content"] = Convert.ToBase64String(content.ToArray());
            row["LastModifiedBy"] = user;
            row["LastModifiedDate"] = date ?? DateTime.Now;
        }

        /// <summary>
        /// Files attached to the item of a module (Config: the project), of the type (an entry of
        /// the module's "Attachment" menu by id, else, where that is 0, by name), sent by the user
        /// at the date (now if none). False, with nothing attached, if there is no such item.
        /// </summary>
        public static bool Attach(Store store, int projectId, string module, int type, JsonObject settings, int instanceId, IEnumerable<IFormFile> files, int typeId, string typeName, string user, DateTime? date)
        {
            if (ModuleRoutes.Modules.ContainsKey(module) && Item(store, projectId, module, instanceId) == null)
            {
                return false;
            }
            (typeId, typeName) = Menu(store, projectId, settings, type, "Attachment", typeId, typeName);
            return store.With(projectId, "Attachments/" + module, t =>
            {
                foreach (var file in files)
                {
                    var row = new JsonObject { ["AttachmentId"] = 0, ["ProjectId"] = projectId, ["ModuleId"] = type, ["InstanceId"] = instanceId, ["AttachmentTypeId"] = typeId, ["AttachmentType"] = typeName };
                    Take(row, file, user, date);
                    row["Id"] = t.Save("AttachmentId", row);
                }
                return true;
            });
        }

        /// <summary>
        /// Files attached to items (table "Attachments/{module}": AttachmentListItem rows, the file
        /// in Content as base64, which only Download gives out); under Config (type 0), the
        /// project's resource files, the instance the project.
        /// </summary>
        public static void MapAttachments(RouteGroupBuilder g, Store store, string module, int type, JsonObject settings)
        {
            var name = "Attachments/" + module;
            static JsonObject Listed(JsonObject row)
            {
                var listed = Json.Obj(row);
                listed.Remove("Content");
                return listed;
            }

            g.MapGet("/Attachments/{instanceId:int}", (int projectId, int instanceId) => store.With(projectId, name, t => Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, "InstanceId") == instanceId).Select(Listed)))));
            g.MapGet("/Attachments/Info/{id:int}", (int projectId, int id) => store.With(projectId, name, t => t.Find("AttachmentId", id) is { } row ? Json.Send(Listed(row)) : Results.NotFound()));
            g.MapGet("/Attachments/Download/{id:int}", (int projectId, int id) => store.With(projectId, name, t =>
                t.Find("AttachmentId", id) is { } row ? Results.File(Convert.FromBase64String(Json.Str(row, "Content")), Json.Str(row, "ContentType"), Json.Str(row, "FileNameOrig")) : Results.NotFound()));

            // Body UpdateSingleProperty: Ids are attachment ids, Value the new Comment or InternalName.
            g.MapPost("/Attachments/Update/{property}", async (int projectId, string property, HttpContext c) =>
            {
                var update = Json.Obj(await Json.BodyAsync(c.Request));
                property = new[] { "Comment", "InternalName" }.FirstOrDefault(x => x.Equals(property, StringComparison.OrdinalIgnoreCase));
                return property == null ? Results.NotFound() : store.With(projectId, name, t =>
                {
                    var rows = Json.Ids(update["Ids"]).Select(id => t.Find("AttachmentId", id)).Where(x => x != null).ToList();
                    foreach (var row in rows)
                    {
                        row[property] = Json.Str(update, "Value");
                        row["LastModifiedBy"] = ModuleRoutes.UserName(c);
                        row["LastModifiedDate"] = DateTime.Now;
                    }
                    return rows.Count > 0 ? Json.Message($"{rows.Count} attachment(s) updated") : Json.Message("Attachment not found", 3, null, 404);
                });
            });

            // Multipart files for the item of header instanceId, of the type of header typeId or,
            // when that is 0, of header typeName (Attach).
            g.MapPost("/Attachments/Add", async (int projectId, HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                var instanceId = int.TryParse(c.Request.Headers["instanceId"], out var i) ? i : 0;
                return Attach(store, projectId, module, type, settings, instanceId, form.Files, int.TryParse(c.Request.Headers["typeId"], out var id) ? id : 0, c.Request.Headers["typeName"].ToString(), ModuleRoutes.UserName(c), null)
                    ? Json.Send(true) : Json.Message($"{module} item {instanceId} not found", 3, null, 404);
            });
            g.MapPost("/Attachments/Replace", async (int projectId, HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                return store.With(projectId, name, t =>
                {
                    if (t.Find("AttachmentId", int.TryParse(c.Request.Headers["attachmentId"], out var id) ? id : 0) is not { } row || form.Files.Count == 0)
                    {
                        return Results.NotFound();
                    }
                    Take(row, form.Files[0], ModuleRoutes.UserName(c), null);
                    return Json.Send(true);
                });
            });
            g.MapDelete("/Attachments/Remove/{instanceId:int}/{id:int}", (int projectId, int instanceId, int id) => store.With(projectId, name, t =>
                t.Rows.RemoveAll(x => Json.Int(x, "AttachmentId") == id && Json.Int(x, "InstanceId") == instanceId) > 0 ? Json.Message("Attachment removed") : Results.NotFound()));
        }

        /// <summary>
        /// A contact linked to a stored item of a module, of a type; a link of the same type already
        /// there is kept. False if there is no such item or contact.
        /// </summary>
        public static bool AddContact(Store store, int projectId, string module, int instanceId, int contactId, (int Id, string Name) contactType)
        {
            if (Item(store, projectId, module, instanceId) == null || Item(store, projectId, "Contacts", contactId) == null)
            {
                return false;
            }
            return store.With(projectId, "ItemContacts/" + module, t => t.Rows.Any(x => Json.Int(x, "InstanceId") == instanceId && Json.Int(x, "ContactId") == contactId && Json.Int(x, "ContactTypeId") == contactType.Id)
                || t.Save("Id", new JsonObject { ["Id"] = 0, ["InstanceId"] = instanceId, ["ContactId"] = contactId, ["ContactTypeId"] = contactType.Id, ["ContactType"] = contactType.Name }) > 0);
        }

        /// <summary>
        /// Contacts linked to items (table "ItemContacts/{module}": ContactInstance rows { Id,
        /// InstanceId, ContactId, ContactTypeId, ContactType }), the type an entry of the module's
        /// "ContactType" menu, given by id, or by name (header contactType) where the id is 0.
        /// </summary>
        private static void MapContacts(RouteGroupBuilder g, Store store, string module, int type, JsonObject settings)
        {
            var name = "ItemContacts/" + module;
            (int, string) TypeOf(int projectId, int typeId, HttpRequest r) => Menu(store, projectId, settings, type, "ContactType", typeId, r.Headers["contactType"].ToString());

            g.MapGet("/Contacts/{instanceId:int}", (int projectId, int instanceId) => Json.Send(Json.Array(ContactsOf(store, projectId, module, instanceId))));
            g.MapPost("/Contacts/Add/{instanceId:int}/{contactId:int}/{typeId:int}", (int projectId, int instanceId, int contactId, int typeId, HttpRequest r) =>
                AddContact(store, projectId, module, instanceId, contactId, TypeOf(projectId, typeId, r)) ? Json.Message("Contact added") : Json.Message("Item or contact not found", 3, null, 404));

            // The contact made from a user migration: the one made from it before, else a new one
            // of its names and email. The answer is the contact's id.
            g.MapPost("/Contacts/AddFromUserMigration/{instanceId:int}/{migrationId:int}/{typeId:int}", (int projectId, int instanceId, int migrationId, int typeId, HttpContext c) =>
            {
                var user = Item(store, projectId, "UserMigrations", migrationId);
                if (user == null)
                {
                    return Json.Message($"User migration {migrationId} not found", 3, null, 404);
                }
                var contactId = store.With(projectId, "Contacts", t => Json.Int(t.Rows.FirstOrDefault(x => Json.Int(x, "MigrationId") == migrationId)
                    ?? ModuleRoutes.Create(t, "Contacts", new JsonObject(new[] { "FirstName", "LastName", "Email" }.Select(f => KeyValuePair.Create(f, user[f]?.DeepClone())), Json.Options) { ["MigrationId"] = migrationId }, ModuleRoutes.UserName(c)), "Id"));
                return AddContact(store, projectId, module, instanceId, contactId, TypeOf(projectId, typeId, c.Request)) ? Json.Send(contactId) : Json.Message($"{module} item {instanceId} not found", 3, null, 404);
            });

            // Without a type segment, every link of the contact to the item goes.
            IResult Unlink(int projectId, int instanceId, int contactId, (int Id, string Name)? contactType) => store.With(projectId, name, t =>
                t.Rows.RemoveAll(x => Json.Int(x, "InstanceId") == instanceId && Json.Int(x, "ContactId") == contactId && (contactType == null || Json.Int(x, "ContactTypeId") == contactType.Value.Id)) > 0
                    ? Json.Message("Contact removed") : Results.NotFound());
            g.MapDelete("/Contacts/Remove/{instanceId:int}/{contactId:int}/{typeId:int}", (int projectId, int instanceId, int contactId, int typeId, HttpRequest r) => Unlink(projectId, instanceId, contactId, TypeOf(projectId, typeId, r)));
            g.MapDelete("/Contacts/Remove/{instanceId:int}/{contactId:int}", (int projectId, int instanceId, int contactId) => Unlink(projectId, instanceId, contactId, null));
        }

        /// <summary>
        /// Each pair of stored items linked (not twice) or unlinked: a task or defect (other, its id
        /// idName) and an item of the module.
        /// </summary>
        public static IResult LinkItems(Store store, int projectId, string other, string idName, IEnumerable<(int Id, int InstanceId)> pairs, bool add, string module) => store.With(projectId, $"Item{other}/{module}", t =>
        {
            var changed = 0;
            foreach (var (id, instanceId) in pairs)
            {
                var linked = t.Rows.FirstOrDefault(x => Json.Int(x, idName) == id && Json.Int(x, "InstanceId") == instanceId);
                if (!add && t.Rows.Remove(linked) || add && linked == null && Item(store, projectId, other, id) != null && Item(store, projectId, module, instanceId) != null)
                {
                    changed++;
                    if (add)
                    {
                        t.Rows.Add(new JsonObject { ["InstanceId"] = instanceId, [idName] = id });
                    }
                }
            }
            return changed > 0 ? Json.Message($"{changed} {other.ToLowerInvariant()} link(s) {(add ? "added" : "removed")}") : Json.Message($"No {other.ToLowerInvariant()} link changed", 3, null, 404);
        });

        /// <summary>
        /// Tasks or defects linked to items (table "Item{Tasks|Defects}/{module}": rows { InstanceId,
        /// TaskId | DefectId }), and tasks made for them (NewTask LinkedModuleId and
        /// LinkedInstanceIds), listed as the grid rows of those tasks or defects as stored now.
        /// AddExisting (and, for defects, RemoveExisting) take { TaskIds | DefectIds, InstanceIds }; Defects/Add
        /// creates a defect for the items and Defects/Update saves one.
        /// </summary>
        private static void MapLinked(RouteGroupBuilder g, Store store, string module, string other, string idName)
        {
            // The items linked (LinkItems) are of this module, or of the one a DefectsToInstancesDto
            // names (Defects/Defects/RemoveExisting takes the defects off items of any module).
            static IEnumerable<(int, int)> Pairs(JsonObject dto, string ids) => Json.Ids(dto[ids]).SelectMany(id => Json.Ids(dto["InstanceIds"]).Select(i => (id, i)));

            g.MapGet($"/{other}/{{instanceId:int}}", (int projectId, int instanceId) => Json.Send(Json.Array(LinkedTo(store, projectId, module, other, instanceId).Select(x => ModuleRoutes.GridRow(other, x)))));
            foreach (var route in other == "Defects" ? new[] { "AddExisting", "RemoveExisting" } : new[] { "AddExisting" })
            {
                g.MapPost($"/{other}/{route}", async (int projectId, HttpRequest r) =>
                {
                    var dto = Json.Obj(await Json.BodyAsync(r));
                    return LinkItems(store, projectId, other, idName, Pairs(dto, idName + "s"), route == "AddExisting", ModuleRoutes.ModuleOf(Json.Int(dto, "ModuleId")) ?? module);
                });
            }
            g.MapDelete($"/{other}/Remove/{{instanceId:int}}/{{id:int}}", (int projectId, int instanceId, int id) => LinkItems(store, projectId, other, idName, new[] { (id, instanceId) }, false, module));
            if (other != "Defects")
            {
                return;
            }

            // Body NewDefect: a new defect of its fields, linked to InstanceIds (else InstanceId);
            // the answer is the stored defect.
            g.MapPost("/Defects/Add", async (int projectId, HttpContext c) =>
            {
                var defect = Json.Obj(await Json.BodyAsync(c.Request));
                var instanceIds = Json.Ids(defect["InstanceIds"]) is { Count: > 0 } many ? many : new List<int> { Json.Int(defect, "InstanceId") };
                defect.Remove("InstanceIds");
                store.With(projectId, other, t => ModuleRoutes.Create(t, other, defect, ModuleRoutes.UserName(c)));
                LinkItems(store, projectId, other, idName, instanceIds.Select(i => (Json.Int(defect, "Id"), i)), true, module);
                return Json.Send(defect);
            });

            // Body DefectDetails: merged into the stored defect of its DefectId, else (header
            // matchOnName) of its ShortDescription; the answer is the defect as stored.
            g.MapPost("/Defects/Update", async (int projectId, HttpContext c) =>
            {
                var defect = Json.Obj(await Json.BodyAsync(c.Request));
                return store.With(projectId, other, t =>
                {
                    var stored = t.Find("Id", Json.Int(defect, idName)) ?? (Json.Header(c.Request, "matchOnName")
                        ? t.Rows.FirstOrDefault(x => Json.Str(defect, "ShortDescription") is { Length: > 0 } text && string.Equals(Json.Str(x, "ShortDescription"), text, StringComparison.OrdinalIgnoreCase)) : null);
                    if (stored == null)
                    {
                        return Results.NotFound();
                    }
                    ModuleRoutes.Merge(store, projectId, other, stored, defect, ModuleRoutes.UserName(c));
                    return Json.Send(stored);
                });
            });
        }

        /// <summary>An item's custom-form values (rows of table "CustomFormValues/{module}") by FieldId.</summary>
        public static Dictionary<int, JsonObject> Values(Store store, int projectId, string module, int instanceId) =>
            store.With(projectId, "CustomFormValues/" + module, t => t.Rows.Where(x => Json.Int(x, "InstanceId") == instanceId).ToDictionary(x => Json.Int(x, "FieldId")));

        /// <summary>
        /// Sets items' custom-form values, of the module's forms (type 0: of every module's, each
        /// value on an item of its field's module); rows: the item (idName), the field by FieldId,
        /// LegacyId or FieldPath, the value (valueName), who set it when (LastModifiedBy and
        /// LastModifiedDate; else the user, now). A read-only or invisible field, or a locked item,
        /// is only changed with the header updateReadOnly, updateInvisible or updateLocked; with append
        /// the value goes on a new line after the stored one. Each change goes into
        /// "History/{module}/CustomForm". The answer's Header is the CustomFieldUpdaterReport.
        /// </summary>
        public static async Task<IResult> UpdateValuesAsync(Store store, int projectId, int type, HttpContext c, string idName, string valueName)
        {
            var report = UpdateValues(store, projectId, type, Json.Objects(await Json.BodyAsync(c.Request)), name => Json.Header(c.Request, name), ModuleRoutes.UserName(c), idName, valueName);
            return Json.Message(report.ReportAsString(), report.FieldNotFoundCount == 0 ? 1 : 2);
        }

        /// <summary>UpdateValuesAsync's updates, made by the user, with the headers it allows.</summary>
        public static CustomFieldUpdaterReport UpdateValues(Store store, int projectId, int type, List<JsonObject> updates, Func<string, bool> allows, string user, string idName, string valueName)
        {
            var fields = FormFields(store, projectId, type);
            var report = new CustomFieldUpdaterReport { UpdatesToMakeCount = updates.Count };
            foreach (var update in updates)
            {
                var f = fields.FirstOrDefault(x => Json.Int(update, "FieldId") is var id and > 0 ? Json.Int(x.Field, "FieldId") == id
                    : Json.Int(update, "LegacyId") is var legacyId and > 0 ? Json.Int(x.Field, "LegacyId") == legacyId : string.Equals(FieldPath(x), Json.Str(update, "FieldPath"), StringComparison.OrdinalIgnoreCase));
                var module = ModuleRoutes.ModuleOf((int?)f.Form?.Module ?? 0);
                var item = module == null ? null : Item(store, projectId, module, Json.Int(update, idName));
                if (f.Field == null || item == null)
                {
                    report.FieldNotFoundCount++;
                    continue;
                }
                var (fieldId, value) = (Json.Int(f.Field, "FieldId"), Json.Str(update, valueName));
                var stored = Values(store, projectId, module, Json.Int(item, "Id")).GetValueOrDefault(fieldId);
                value = allows("append") && Json.Str(stored, "FieldValue") is { Length: > 0 } old ? old + "\n" + value : value;
                if (Json.Str(stored, "FieldValue") == value || Json.Flag(f.Field, "IsReadOnly") && !allows("updateReadOnly")
                    || !Json.Flag(f.Field, "IsVisible") && !allows("updateInvisible") || Json.Flag(item, "IsLocked") && !allows("updateLocked"))
                {
                    report.UpdateNotRequiredCount++;
                    continue;
                }
                History(store, projectId, $"History/{module}/CustomForm", user, new JsonObject
                {
                    ["Module"] = module, ["ModuleId"] = (int)f.Form.Module, ["InstanceId"] = Json.Int(item, "Id"), ["Title"] = CommonRoutes.TitleOf(item), ["CustomFormId"] = f.Form.Id,
                    ["FormName"] = f.Form.Name, ["SectionId"] = Json.Int(f.Section, "SectionId"), ["SectionName"] = Json.Str(f.Section, "SectionName"), ["FieldId"] = fieldId,
                    ["FieldName"] = Json.Str(f.Field, "FieldName"), ["OldValue"] = Json.Str(stored, "FieldValue"), ["NewValue"] = value,
                });
                store.With(projectId, "CustomFormValues/" + module, t =>
                {
                    t.Rows.Remove(stored);
                    t.Rows.Add(new JsonObject { ["InstanceId"] = Json.Int(item, "Id"), ["FieldId"] = fieldId, ["FieldValue"] = value, ["LastModifiedDate"] = update["LastModifiedDate"]?.DeepClone() ?? DateTime.Now, ["LastModifiedBy"] = Json.Str(update, "LastModifiedBy") ?? user });
                    return 0;
                });
                report.UpdatesMadeCount++;
            }
            return report;
        }

        /// <summary>
        /// Items' values of custom-form fields (table "CustomFormValues/{module}": rows { InstanceId,
        /// FieldId, FieldValue, LastModifiedDate, LastModifiedBy }), for the fields the custom-form
        /// designer laid out for the module's forms. Changes go into "History/{module}/CustomForm".
        /// </summary>
        private static void MapCustomForms(RouteGroupBuilder g, Store store, string module, int type)
        {
            // One form (by name or code) of the item: its sections in display order, each field
            // with the item's value.
            g.MapGet("/CustomForm/{form}/{instanceId:int}", (int projectId, string form, int instanceId) =>
            {
                if (!CustomFormTypes.TryGetCustomFormType(form, out var formType) || (int)formType.Module != type)
                {
                    return Results.NotFound();
                }
                var values = Values(store, projectId, module, instanceId);
                var sections = store.With(projectId, "CustomForms", t => t.Rows.Where(s => Json.Int(s, "CustomFormId") == formType.Id).OrderBy(s => Json.Int(s, "DisplayOrder")).ToList());
                return Json.Send(CustomFormRoutes.Full(formType, sections.Select(s => CustomFormRoutes.WithValues(s, instanceId, f => values.GetValueOrDefault(Json.Int(f, "FieldId"))?["FieldValue"]))));
            });

            // Body CustomFieldUpdater rows (Id = the item, the field by FieldId or FieldPath).
            g.MapPost("/CustomForm/Update", (int projectId, HttpContext c) => UpdateValuesAsync(store, projectId, type, c, "Id", "DataValue"));

            // Body: the item ids (as a JSON string). Headers customFormIds and customFormPaths (JSON
            // lists; "FormName\SectionName[\FieldName]" paths) narrow the fields, includeBlanks keeps
            // fields without a value, previousValue adds each value's last old value. Rows are
            // CustomFormApiValuesFull, which also serve as CustomFormApiValuesLite.
            g.MapPost("/CustomForm/Values", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                var formIds = Json.Ids(JsonNode.Parse(r.Headers["customFormIds"].ToString() is { Length: > 0 } f ? f : "null"));
                var paths = Json.Array(JsonNode.Parse(r.Headers["customFormPaths"].ToString() is { Length: > 0 } p ? p : "null") as JsonArray ?? new JsonArray()).Select(x => x.ToString()).ToList();
                var fields = FormFields(store, projectId, type).Where(x => (formIds.Count == 0 || formIds.Contains(x.Form.Id))
                    && (paths.Count == 0 || paths.Any(p => FieldPath(x).StartsWith(p, StringComparison.OrdinalIgnoreCase)))).ToList();
                var history = store.With(projectId, $"History/{module}/CustomForm", t => t.Rows.ToList());
                var rows = ids.SelectMany(id => fields.Select(x => (Field: x, Value: Values(store, projectId, module, id).GetValueOrDefault(Json.Int(x.Field, "FieldId")), InstanceId: id)))
                    .Where(x => x.Value != null || Json.Header(r, "includeBlanks")).Select(x => new JsonObject
                    {
                        ["InstanceId"] = x.InstanceId, ["FieldId"] = Json.Int(x.Field.Field, "FieldId"), ["FieldValue"] = Json.Str(x.Value, "FieldValue"),
                        ["PreviousValue"] = Json.Header(r, "previousValue") ? Json.Str(history.LastOrDefault(h => Json.Int(h, "InstanceId") == x.InstanceId && Json.Int(h, "FieldId") == Json.Int(x.Field.Field, "FieldId")), "OldValue") : null,
                        ["FormName"] = x.Field.Form.Name, ["SectionName"] = Json.Str(x.Field.Section, "SectionName"), ["FieldName"] = Json.Str(x.Field.Field, "FieldName"),
                        ["InternalName"] = Json.Str(x.Field.Field, "InternalName"), ["ControlType"] = Json.Str(x.Field.Field, "ControlType"), ["Options"] = Json.Str(x.Field.Field, "Options"),
                        ["LastModifiedDate"] = x.Value?["LastModifiedDate"]?.DeepClone(), ["LastModifiedBy"] = Json.Str(x.Value, "LastModifiedBy"),
                    });
                return Json.Send(Json.Array(rows));
            });
        }

        /// <summary>
        /// Items' survey results (table "SurveyResults/{module}": SurveyResult rows) for the
        /// module's surveys; an item without a stored result of a survey gets a blank one.
        /// </summary>
        private static void MapSurveys(RouteGroupBuilder g, Store store, string module, int type)
        {
            var name = "SurveyResults/" + module;
            IResult ResultsOf(int projectId, List<JsonObject> surveys, IEnumerable<int> ids) => surveys.Count == 0 ? Results.NotFound()
                : store.With(projectId, name, t => Json.Send(Json.Array(ids.SelectMany(id => surveys.Select(s => SurveyResult(t, s, id, type, false))))));

            g.MapGet("/Surveys/ByInstanceId/{instanceId:int}", (int projectId, int instanceId) => Json.Send(Json.Array(store.With(projectId, name, t =>
                Surveys(store, projectId, type, _ => true).Select(s => SurveyResult(t, s, instanceId, type, false)).ToList()))));
            g.MapPost("/Surveys/BySurveyId/{surveyId:int}", async (int projectId, int surveyId, HttpRequest r) => ResultsOf(projectId, Surveys(store, projectId, type, s => Json.Int(s, "SurveyId") == surveyId), await Json.IdsAsync(r)));
            g.MapPost("/Surveys/BySurveyName", async (int projectId, HttpRequest r) => ResultsOf(projectId, Surveys(store, projectId, type, s => Json.Str(s, "SurveyName") == r.Headers["surveyName"].ToString()), await Json.IdsAsync(r)));

            // Body SurveyResult rows: each result's DataValues saved for a stored item, unless the
            // result is locked; the answer is the results as stored.
            g.MapPost("/Surveys/Update", async (int projectId, HttpContext c) =>
            {
                var results = Json.Objects(await Json.BodyAsync(c.Request));
                return Json.Send(Json.Array(results.Select(result =>
                {
                    var survey = Surveys(store, projectId, type, s => Json.Int(s, "SurveyId") == Json.Int(result, "SurveyId")).FirstOrDefault();
                    if (survey == null || Item(store, projectId, module, Json.Int(result, "InstanceId")) == null)
                    {
                        return null;
                    }
                    var stored = store.With(projectId, name, t => SurveyResult(t, survey, Json.Int(result, "InstanceId"), type, true));
                    Answer(store, projectId, module, stored, result["DataValues"] as JsonObject ?? new JsonObject(), ModuleRoutes.UserName(c));
                    return stored;
                }).Where(x => x != null)));
            });

            // Body: item ids. Lock, Unlock, or clear the dates of the survey's emails.
            g.MapPost("/Surveys/{action}/{surveyId:int}", async (int projectId, string action, int surveyId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                var survey = Surveys(store, projectId, type, s => Json.Int(s, "SurveyId") == surveyId).FirstOrDefault();
                var change = action.ToLowerInvariant();
                if (survey == null || change is not ("lock" or "unlock" or "resetemailstats"))
                {
                    return Results.NotFound();
                }
                return store.With(projectId, name, t =>
                {
                    foreach (var result in ids.Select(id => SurveyResult(t, survey, id, type, true)))
                    {
                        foreach (var field in change == "resetemailstats" ? new[] { "RequestEmailSent", "ReminderEmailSent", "CompleteEmailSent" } : new[] { "IsLocked" })
                        {
                            result[field] = change == "resetemailstats" ? null : change == "lock";
                        }
                    }
                    return Json.Message($"{ids.Count} survey result(s): {action}");
                });
            });
        }

        /// <summary>
        /// An item's history between the startTime and endTime headers: Details ("History/{module}",
        /// written by the item updates), CustomForm, Survey and TestSignOff ("History/{module}/
        /// {kind}") and Links ("History/Links"). Survey and sign-off history go by idType: the
        /// module's key means the item, ContactId the tester.
        /// </summary>
        private static void MapHistory(RouteGroupBuilder g, Store store, string module, string key)
        {
            IResult Rows(int projectId, string table, string field, int id, HttpRequest r) => store.With(projectId, table, t =>
            {
                var (start, end) = (Accounts.ParseDate(r.Headers["startTime"]) ?? DateTime.MinValue, Accounts.ParseDate(r.Headers["endTime"]) ?? DateTime.MaxValue);
                return Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, field) == id && (DateTime)x["ModifiedDate"]! is var at && at >= start && at <= end)));
            });
            g.MapGet("/History/Details/{id:int}", (int projectId, int id, HttpRequest r) => Rows(projectId, "History/" + module, "InstanceId", id, r));
            g.MapGet("/History/CustomForm/{id:int}", (int projectId, int id, HttpRequest r) => Rows(projectId, $"History/{module}/CustomForm", "InstanceId", id, r));
            g.MapGet("/History/Links/{id:int}", (int projectId, int id, HttpRequest r) => Rows(projectId, "History/Links", key, id, r));
            g.MapGet("/History/{kind}/{idType}/{id:int}", (int projectId, string kind, string idType, int id, HttpRequest r) => kind.ToLowerInvariant() is "survey" or "testsignoff"
                ? Rows(projectId, $"History/{module}/{kind}", idType.Equals(key, StringComparison.OrdinalIgnoreCase) ? "InstanceId" : idType, id, r) : Results.NotFound());
        }

        /// <summary>
        /// Adds (or removes) the dependencies of a module's item on the stored items of the ids, of
        /// module type dependModule and project dependProject, each once. The answer is how many
        /// changed; null if there is no such item or module.
        /// </summary>
        public static int? Depend(Store store, int projectId, string module, int type, int instanceId, int dependModule, int dependProject, List<int> ids, bool add)
        {
            if (Item(store, projectId, module, instanceId) == null || ModuleRoutes.ModuleOf(dependModule) is not { } other)
            {
                return null;
            }
            return store.With(projectId, "Dependencies", t =>
            {
                var changed = 0;
                foreach (var id in ids)
                {
                    bool Same(JsonObject x) => Json.Int(x, "ModuleId") == type && Json.Int(x, "InstanceId") == instanceId && Json.Int(x, "DependModuleId") == dependModule
                        && Json.Int(x, "DependProjectId") == dependProject && Json.Int(x, "DependInstanceId") == id;
                    if (add && !t.Rows.Any(Same) && Item(store, dependProject, other, id) != null)
                    {
                        t.Rows.Add(new JsonObject { ["ModuleId"] = type, ["InstanceId"] = instanceId, ["DependModuleId"] = dependModule, ["DependProjectId"] = dependProject, ["DependInstanceId"] = id });
                        changed++;
                    }
                    changed += add ? 0 : t.Rows.RemoveAll(Same);
                }
                return changed;
            });
        }

        /// <summary>
        /// Items depending on other items, of any module, also of another project (table
        /// "Dependencies" of the item's project: rows { ModuleId, InstanceId, DependModuleId,
        /// DependProjectId, DependInstanceId }). Headers instanceId, dependModule and
        /// dependProjectId (0: this module, this project); body: the ids depended on.
        /// </summary>
        private static void MapDependencies(RouteGroupBuilder g, Store store, string module, int type)
        {
            IResult Change(int projectId, HttpRequest r, List<int> ids, bool add)
            {
                var instanceId = int.TryParse(r.Headers["instanceId"], out var i) ? i : 0;
                var dependModule = int.TryParse(r.Headers["dependModule"], out var m) && m > 0 ? m : type;
                var dependProject = int.TryParse(r.Headers["dependProjectId"], out var p) && p > 0 ? p : projectId;
                return Depend(store, projectId, module, type, instanceId, dependModule, dependProject, ids, add) is { } changed
                    ? Json.Message($"{changed} of {ids.Count} dependency(ies) {(add ? "added" : "removed")}", changed == ids.Count ? 1 : 2) : Json.Message("Item not found", 3, null, 404);
            }
            g.MapPost("/Dependencies/Add", async (int projectId, HttpRequest r) => Change(projectId, r, await Json.IdsAsync(r), true));
            g.MapDelete("/Dependencies/Remove", async (int projectId, HttpRequest r) => Change(projectId, r, await Json.IdsAsync(r), false));

            // The DependencyReport of the items sent (DependencyItems) by the headers maxDepth,
            // includeDependencyOf, includeRoot and asTree.
            g.MapPost("/Dependencies", async (int projectId, HttpRequest r) => Json.Send(new JsonObject { ["Items"] = DependencyItems(store, projectId, type, await Json.IdsAsync(r),
                int.TryParse(r.Headers["maxDepth"], out var d) ? d : 0, Json.Header(r, "includeDependencyOf"), Json.Header(r, "includeRoot"), Json.Header(r, "asTree")) }));
        }

        /// <summary>
        /// The DependencyReport items of a module's items: what each depends on (IsDependency) and,
        /// with dependencyOf, what depends on it, depth first to maxDepth levels (0: all), the items
        /// themselves at depth 0 with includeRoot. Without asTree an item is listed once.
        /// </summary>
        public static JsonArray DependencyItems(Store store, int projectId, int type, List<int> ids, int maxDepth, bool dependencyOf, bool includeRoot, bool asTree)
        {
            maxDepth = maxDepth > 0 ? maxDepth : int.MaxValue;
            var rows = store.With(projectId, "Dependencies", t => t.Rows.ToList());
            var items = new JsonArray();
            var seen = new HashSet<(bool, int, int, int)>();
            void Add(int project, int moduleId, int instanceId, int depth, bool isDependency, HashSet<(int, int)> path)
            {
                var item = Item(store, project, ModuleRoutes.ModuleOf(moduleId), instanceId);
                if (item == null || !seen.Add((isDependency, project, moduleId, instanceId)) && !asTree)
                {
                    return;
                }
                items.Add(new JsonObject
                {
                    ["Module"] = ModuleRoutes.ModuleOf(moduleId), ["ModuleId"] = moduleId, ["ProjectId"] = project, ["InstanceId"] = instanceId, ["ItemName"] = CommonRoutes.TitleOf(item),
                    ["Process"] = Json.Str(item, "Process"), ["Depth"] = depth, ["IsTopLevel"] = depth <= 1, ["IsDependency"] = isDependency, ["TierDepth"] = depth.ToString(),
                });
                var next = isDependency
                    ? rows.Where(x => project == projectId && Json.Int(x, "ModuleId") == moduleId && Json.Int(x, "InstanceId") == instanceId).Select(x => (Json.Int(x, "DependProjectId"), Json.Int(x, "DependModuleId"), Json.Int(x, "DependInstanceId")))
                    : rows.Where(x => Json.Int(x, "DependProjectId") == project && Json.Int(x, "DependModuleId") == moduleId && Json.Int(x, "DependInstanceId") == instanceId).Select(x => (projectId, Json.Int(x, "ModuleId"), Json.Int(x, "InstanceId")));
                foreach (var (p, m, i) in next.Where(x => depth < maxDepth && !path.Contains((x.Item2, x.Item3))).ToList())
                {
                    Add(p, m, i, depth + 1, isDependency, new HashSet<(int, int)>(path) { (m, i) });
                }
            }
            foreach (var id in ids)
            {
                foreach (var isDependency in dependencyOf ? new[] { true, false } : new[] { true })
                {
                    var count = items.Count;
                    Add(projectId, type, id, 0, isDependency, new HashSet<(int, int)> { (type, id) });
                    if (!includeRoot && items.Count > count)
                    {
                        items.RemoveAt(count);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Items' test sign-offs (table "TestSignOffs/{module}": SignOff rows, TestResultId their
        /// id), each of a test type of the module (table "TestTypes") and one tester. Changes to a
        /// sign-off go into "History/{module}/TestSignOff"; a locked one is not changed. Each is
        /// listed with its TestSignOffUrl: the project's public site and its RandomKey.
        /// </summary>
        private static void MapTestSignOffs(RouteGroupBuilder g, Store store, string module, int type, string key, JsonObject settings)
        {
            var name = "TestSignOffs/" + module;
            IResult SignOffs(int projectId, HttpRequest r, Func<JsonObject, bool> pick) => store.With(projectId, name, t =>
                Json.Send(Json.Array(t.Rows.Where(x => pick(x) && (Json.Header(r, "includeArchiveTestSignOffs") || !Json.Flag(x, "IsArchived"))).Select(x =>
                {
                    x["TestSignOffUrl"] = PublicLink(store, projectId, settings, $"p/test/{type}/{Json.Str(x, "RandomKey")}");
                    return SignOff(store, projectId, module, x);
                }))));
            g.MapGet("/TestSignOffs/Results/Item/{id:int}", (int projectId, int id, HttpRequest r) => SignOffs(projectId, r, x => Json.Int(x, "InstanceId") == id));
            g.MapGet("/TestSignOffs/Results/Contact/{id:int}", (int projectId, int id, HttpRequest r) => SignOffs(projectId, r, x => Json.Int(x, "ContactId") == id));
            g.MapGet("/TestSignOffs/Results/Type", (int projectId, HttpRequest r) => SignOffs(projectId, r, x => Json.Str(SignOff(store, projectId, module, x), "TestType") == r.Headers["typeName"].ToString()));
            g.MapGet("/TestSignOffs/TestTypes/", (int projectId, HttpRequest r) => store.With(projectId, "TestTypes", t =>
                Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, "ModuleId") == type && (!Json.Header(r, "enabledOnly") || Json.Flag(x, "IsEnabled")))))));

            // The wizard's scaffold: the test type, the sign-off's fields, the item's contacts, the
            // devices linked to it and the blueprint tree.
            IResult Scaffold(int projectId, JsonObject testType, JsonObject signOff, bool includeConfig)
            {
                var devices = store.With(projectId, "Links", t => t.Rows.Where(x => Json.Int(x, key) == Json.Int(signOff, "InstanceId") && x["DeviceId"] != null).Select(x => Json.Int(x, "DeviceId")).ToList());
                return Json.Send(new JsonObject
                {
                    ["TestTypeConfig"] = includeConfig ? testType?.DeepClone() : new JsonObject(), ["TestSignOffObj"] = new JsonObject(SignOffFields.Where(f => signOff[f] != null).Select(f => KeyValuePair.Create(f, signOff[f].DeepClone()))) { ["ContactIds"] = Json.Int(signOff, "ContactId") is var contactId and > 0 ? new JsonArray(contactId) : new JsonArray() },
                    ["Contacts"] = Json.Array(ContactsOf(store, projectId, module, Json.Int(signOff, "InstanceId"))),
                    ["Devices"] = Json.Array(devices.Select(id => Item(store, projectId, "Devices", id)).Where(x => x != null).Select(x => ModuleRoutes.GridRow("Devices", x))),
                    ["BlueprintTree"] = store.With(projectId, "Blueprints", t => BlueprintRoutes.SubItems(t, 0)), ["SendEmailAlert"] = false,
                });
            }
            g.MapGet("/TestSignOffs/NewTestScaffold/{typeId:int}/{instanceId:int}", (int projectId, int typeId, int instanceId) => TestType(store, projectId, type, typeId) is { } testType
                ? Scaffold(projectId, testType, new JsonObject { ["TestTypeId"] = typeId, ["ModuleId"] = type, ["InstanceId"] = instanceId, ["BlueprintIds"] = new JsonArray() }, true) : Results.NotFound());
            g.MapGet("/TestSignOffs/ExistingTestScaffold/{id:int}", (int projectId, int id, HttpRequest r) => store.With(projectId, name, t => t.Find("TestResultId", id)) is { } signOff
                ? Scaffold(projectId, TestType(store, projectId, type, Json.Int(signOff, "TestTypeId")), signOff, Json.Header(r, "includeConfig")) : Results.NotFound());

            // Body TestSignOffObj (as a JSON string): New makes one sign-off for each of ContactIds
            // (else ContactId) of a stored item and test type; Update saves the fields of the
            // sign-off of TestResultId. With sendEmailAlert each tester is emailed (Request or
            // Update), due at scheduleSendAt spread over spreadOverHours.
            foreach (var route in new[] { "New", "Update" })
            {
                g.MapPost("/TestSignOffs/" + route, async (int projectId, HttpContext c) =>
                {
                    var obj = Json.Obj(await Json.BodyAsync(c.Request));
                    var user = ModuleRoutes.UserName(c);
                    var ids = new List<int>();
                    var problem = store.With(projectId, name, t =>
                    {
                        if (route == "New")
                        {
                            if (TestType(store, projectId, type, Json.Int(obj, "TestTypeId")) == null || Item(store, projectId, module, Json.Int(obj, "InstanceId")) == null)
                            {
                                return "Test type or item not found";
                            }
                            foreach (var contactId in Json.Ids(obj["ContactIds"]) is { Count: > 0 } many ? many : new List<int> { Json.Int(obj, "ContactId") })
                            {
                                ids.Add(AddSignOff(t, projectId, type, new JsonObject(SignOffFields.Select(f => KeyValuePair.Create(f, obj[f]?.DeepClone()))) { ["ContactId"] = contactId }, c));
                            }
                            return null;
                        }
                        var stored = t.Find("TestResultId", Json.Int(obj, "TestResultId"));
                        if (stored == null || Json.Flag(stored, "IsLocked"))
                        {
                            return stored == null ? "Test sign-off not found" : "The test sign-off is locked";
                        }
                        foreach (var field in SignOffFields.Skip(4).Where(f => !JsonNode.DeepEquals(stored[f], obj[f])))
                        {
                            History(store, projectId, $"History/{module}/TestSignOff", user, new JsonObject
                            {
                                ["ModuleId"] = type, ["Module"] = module, ["SurveyId"] = Json.Int(stored, "TestTypeId"), ["TestResultId"] = Json.Int(stored, "TestResultId"), ["ContactId"] = Json.Int(stored, "ContactId"),
                                ["InstanceId"] = Json.Int(stored, "InstanceId"), ["Title"] = Json.Str(SignOff(store, projectId, module, stored), "Title"), ["TestTypeName"] = Json.Str(stored, "TestType"),
                                ["PropertyName"] = field, ["PropertyLabel"] = field, ["OldValue"] = Text(stored[field]), ["NewValue"] = Text(obj[field]),
                            });
                            stored[field] = obj[field]?.DeepClone();
                        }
                        ids.Add(Json.Int(stored, "TestResultId"));
                        return null;
                    });
                    if (problem != null)
                    {
                        return Json.Message(problem, 3, null, 400);
                    }
                    if (Json.Header(c.Request, "sendEmailAlert"))
                    {
                        ItemActionRoutes.SendSignOffEmails(store, projectId, module, c, ids, route == "New" ? "Request" : "Update",
                            new JsonObject { ["ScheduleSendAt"] = Accounts.ParseDate(c.Request.Headers["scheduleSendAt"]), ["SpreadOverHours"] = int.TryParse(c.Request.Headers["spreadOverHours"], out var h) ? h : 0 });
                    }
                    return Json.Message($"{ids.Count} test sign-off(s) saved", 1, new JsonArray(ids.Select(x => (JsonNode)x).ToArray()));
                });
            }

            // Body: sign-off ids. Lock/{bool} and Archive/{bool} set IsLocked or IsArchived; Delete removes.
            IResult Change(int projectId, List<int> ids, string flag, bool value) => store.With(projectId, name, t =>
            {
                var rows = ids.Select(id => t.Find("TestResultId", id)).Where(x => x != null).ToList();
                foreach (var row in rows)
                {
                    if (flag == null)
                    {
                        t.Rows.Remove(row);
                    }
                    else
                    {
                        row[flag] = value;
                    }
                }
                return Json.Message($"{rows.Count} of {ids.Count} test sign-off(s) {(flag == null ? "deleted" : $"{flag} = {value}")}", rows.Count == ids.Count ? 1 : 2);
            });
            g.MapPost("/TestSignOffs/Lock/{value:bool}", async (int projectId, bool value, HttpRequest r) => Change(projectId, await Json.IdsAsync(r), "IsLocked", value));
            g.MapPost("/TestSignOffs/Archive/{value:bool}", async (int projectId, bool value, HttpRequest r) => Change(projectId, await Json.IdsAsync(r), "IsArchived", value));
            g.MapDelete("/TestSignOffs/Delete", async (int projectId, HttpRequest r) => Change(projectId, await Json.IdsAsync(r), null, false));
        }
    }
}
