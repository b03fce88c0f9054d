// Stand-in for the product's REST server: the custom-form designer and the extensions built on
// it (connectors, service plans, plug-in and custom settings), written from the client's calls in
// Projects/CustomForms.cs and Projects/Extensions.cs. The designer's sections (table
// "CustomForms", rows CustomClientSection with their CustomFormFields) are the forms of the items,
// of the test sign-offs and of the extensions; an extension is one instance of a section (table
// "Extensions": InstanceId, SectionId, CustomFormId, ModuleId, SectionName, DataSource), and its
// values are kept on it as CustomField_{FieldId} properties; items' values are ItemTabRoutes'.
using System;
using System.Collections.Generic;
using System.Linq;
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
    public static class CustomFormRoutes
    {
        /// <summary>A section's fields, as stored (changes to them are kept).</summary>
        public static IEnumerable<JsonObject> FieldsOf(JsonObject section) => (section?["CustomFormFields"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();

        /// <summary>
        /// Saves a section with its fields: new ones (id 0) get the table's next id, so that no
        /// section and field share an id, and fields flagged DeleteThis are dropped. The answer is
        /// the section's id (0: no stored section of that id).
        /// </summary>
        public static int SaveSection(Table t, JsonObject section)
        {
            var fields = FieldsOf(section).Where(f => !Json.Flag(f, "DeleteThis")).Select(Json.Obj).ToList();
            var id = t.Save("SectionId", section);
            foreach (var field in fields.Where(_ => id > 0))
            {
                field["FieldId"] = Json.Int(field, "FieldId") is var fieldId and > 0 ? fieldId : t.NextId();
                field["SectionId"] = id;
                field["CustomFormId"] = Json.Int(section, "CustomFormId");
            }
            section["CustomFormFields"] = new JsonArray(fields.ToArray<JsonNode>());
            return id;
        }

        /// <summary>A form as the client reads it (CustomFormClientFull): its type and its sections.</summary>
        public static JsonObject Full(CustomFormType type, IEnumerable<JsonObject> sections) => new() { ["CustomForm"] = JsonSerializer.SerializeToNode(type), ["Sections"] = new JsonArray(sections.ToArray<JsonNode>()) };

        /// <summary>A copy of a section as one instance's (an item, an extension): its id on the section and its fields, each field with its value.</summary>
        public static JsonObject WithValues(JsonObject section, int instanceId, Func<JsonObject, JsonNode> valueOf)
        {
            var copy = Json.Obj(section);
            copy["InstanceId"] = instanceId;
            foreach (var field in FieldsOf(copy))
            {
                field["InstanceId"] = instanceId;
                field["FieldValue"] = valueOf(field)?.DeepClone();
            }
            return copy;
        }

        /// <summary>The service plans: the extensions of the servicing settings form.</summary>
        public static List<JsonObject> ServicePlans(Store store, int projectId) => store.With(projectId, "Extensions", t =>
            t.Rows.Where(x => Json.Int(x, "CustomFormId") == CustomFormTypes.ExtensionServicingSettings.Id).Select(Json.Obj).ToList());

        private static CustomFormType FormOf(JsonObject section) => CustomFormTypes.TryGetCustomFormType(Json.Int(section, "CustomFormId"), out var type) ? type : null;

        /// <summary>A module named by the client (its name or route name); none names every module.</summary>
        private static bool InModule(JsonObject section, string module) => string.IsNullOrEmpty(module)
            || FormOf(section) is { } type && (module.Equals(type.Module.ToString(), StringComparison.OrdinalIgnoreCase) || module.Equals(type.Module.GetModuleRouteName(), StringComparison.OrdinalIgnoreCase));

        // Paths as the program writes them (CustomFormTypes.GetPathToNameToIdList): Code\[Section]\[Field].
        private static string SectionPath(JsonObject section) => $"{FormOf(section)?.Code}\\[{Json.Str(section, "InternalName")}]";
        public static string FieldPath(JsonObject section, JsonObject field) => $"{SectionPath(section)}\\[{Json.Str(field, "InternalName")}]";

        private static void Merge(JsonObject stored, JsonObject sent)
        {
            foreach (var (name, value) in sent)
            {
                stored[name] = value?.DeepClone();
            }
        }

        public static void Map(RouteGroupBuilder api, Store store)
        {
            T Forms<T>(int projectId, Func<Table, T> work) => store.With(projectId, "CustomForms", work);
            var g = api.MapGroup("/Config/CustomFormAdmin");

            // A form's sections, and the designer's save of them all.
            g.MapGet("/FormType/{id:int}", (int projectId, int id) => Forms(projectId, t => Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, "CustomFormId") == id)))));
            g.MapPost("/FormType/Update", async (int projectId, HttpRequest r) =>
            {
                var sections = Json.Objects(await Json.BodyAsync(r));
                return Forms(projectId, t =>
                {
                    foreach (var section in sections)
                    {
                        if (Json.Flag(section, "DeleteThis"))
                        {
                            t.Remove("SectionId", Json.Int(section, "SectionId"));
                        }
                        else
                        {
                            SaveSection(t, section);
                        }
                    }
                    return Results.Ok();
                });
            });

            // One section, by id or by internal name (of the "module" header's forms); the list.
            g.MapGet("/Section/{key}", (int projectId, string key, HttpRequest r) => Forms(projectId, t =>
                t.Rows.FirstOrDefault(s => int.TryParse(key, out var id) ? Json.Int(s, "SectionId") == id : Json.Str(s, "InternalName") == key && InModule(s, r.Headers["module"])) is { } found
                    ? Json.Send(found) : Results.NotFound()));
            g.MapGet("/Section/List", (int projectId) => Forms(projectId, t => Json.Send(Json.Array(t.Rows.Where(s => FormOf(s) != null).Select(s =>
            {
                var (type, name, internalName) = (FormOf(s), Json.Str(s, "SectionName"), Json.Str(s, "InternalName"));
                return new JsonObject
                {
                    ["ProjectId"] = projectId, ["ModuleId"] = (int)type.Module, ["CustomFormId"] = type.Id, ["SectionId"] = Json.Int(s, "SectionId"),
                    ["LongName"] = type.Name, ["ShortName"] = type.Code, ["LongSectionPath"] = $"{type.Name}\\{name}", ["ShortSectionPath"] = $"{type.Code}\\{name}",
                    ["LongInternalSectionPath"] = $"{type.Name}\\[{internalName}]", ["ShortInternalSectionPath"] = SectionPath(s), ["TabName"] = type.TabName,
                    ["SectionName"] = name, ["SectionInternalName"] = internalName, ["SectionInternalId"] = s["InternalId"]?.DeepClone(), ["IsVisible"] = Json.Flag(s, "IsVisible"),
                };
            })))));

            // A section saved whole (answered as stored), or only its own settings (answered by its
            // id), or only some of its fields (by FieldId; 0 adds one).
            g.MapPost("/Section/Update", async (int projectId, HttpRequest r) =>
            {
                var section = Json.Obj(await Json.BodyAsync(r));
                return Forms(projectId, t => SaveSection(t, section) > 0 ? Json.Send(section) : Results.NotFound());
            });
            g.MapPost("/Section/UpdateV2", async (int projectId, HttpRequest r) =>
            {
                var sent = Json.Obj(await Json.BodyAsync(r));
                return Forms(projectId, t =>
                {
                    var id = Json.Int(sent, "SectionId");
                    if (Json.Flag(sent, "DeleteThis"))
                    {
                        return Json.Send(t.Remove("SectionId", id) ? id : 0);
                    }
                    var section = Json.Obj(t.Find("SectionId", id));
                    Merge(section, sent);
                    return Json.Send(SaveSection(t, section));
                });
            });
            g.MapPost("/Section/{id:int}/Fields/Update", async (int projectId, int id, HttpRequest r) =>
            {
                var updates = Json.Objects(await Json.BodyAsync(r));
                return Forms(projectId, t =>
                {
                    if (t.Find("SectionId", id) is not { } section)
                    {
                        return Results.NotFound();
                    }
                    var fields = (JsonArray)section["CustomFormFields"];
                    foreach (var update in updates)
                    {
                        if (FieldsOf(section).FirstOrDefault(f => Json.Int(f, "FieldId") == Json.Int(update, "FieldId") && Json.Int(f, "FieldId") > 0) is { } field)
                        {
                            Merge(field, update);
                        }
                        else
                        {
                            fields.Add(update);
                        }
                    }
                    SaveSection(t, section);
                    return Results.Ok();
                });
            });

            // Fields with their section's ids (CustomFormApiUpdateFieldConfig), of the forms of the
            // "validModule" header's module: by id or path, and a section's by its id or path.
            IResult Fields(int projectId, HttpRequest r, Func<JsonObject, JsonObject, bool> match, bool one) => Forms(projectId, t =>
            {
                var fields = t.Rows.Where(s => InModule(s, r.Headers["validModule"])).SelectMany(s => FieldsOf(s).Where(f => match(s, f)).Select(f =>
                {
                    var field = Json.Obj(f);
                    field["ModuleId"] = (int?)FormOf(s)?.Module;
                    return field;
                })).ToList();
                return !one ? Json.Send(Json.Array(fields)) : fields.Count > 0 ? Json.Send(fields[0]) : Results.NotFound();
            });
            g.MapGet("/Field/{id:int}", (int projectId, int id, HttpRequest r) => Fields(projectId, r, (s, f) => Json.Int(f, "FieldId") == id, true));
            g.MapGet("/Field/Path", (int projectId, HttpRequest r) => Fields(projectId, r, (s, f) => FieldPath(s, f).Equals(r.Headers["fieldPath"], StringComparison.OrdinalIgnoreCase), true));
            g.MapGet("/Field/Section/{id:int}", (int projectId, int id, HttpRequest r) => Fields(projectId, r, (s, f) => Json.Int(s, "SectionId") == id, false));
            g.MapGet("/Field/Section/Path", (int projectId, HttpRequest r) => Fields(projectId, r, (s, f) => SectionPath(s).Equals(r.Headers["sectionPath"], StringComparison.OrdinalIgnoreCase), false));

            // Fields (ids as a JSON header) copied, with new ids, or moved to another section.
            IResult CopyOrMove(int projectId, HttpRequest r, bool move) => Forms(projectId, t =>
            {
                var ids = Json.Ids(JsonNode.Parse(r.Headers["fieldIds"].ToString()));
                var target = int.TryParse(r.Headers[move ? "moveToSectionId" : "copyToSectionId"], out var id) ? t.Find("SectionId", id) : null;
                if (target == null)
                {
                    return Json.Message("Section not found", 3, null, 400);
                }
                var fields = t.Rows.SelectMany(s => FieldsOf(s).Where(f => ids.Contains(Json.Int(f, "FieldId"))).Select(f => (Array: (JsonArray)s["CustomFormFields"], Field: f))).ToList();
                foreach (var (from, field) in fields)
                {
                    var copy = Json.Obj(field);
                    copy["FieldId"] = move ? Json.Int(field, "FieldId") : 0;
                    if (move)
                    {
                        from.Remove(field);
                    }
                    ((JsonArray)target["CustomFormFields"]).Add(copy);
                }
                SaveSection(t, target);
                return Json.Message($"{fields.Count} field(s) {(move ? "moved" : "copied")}", fields.Count == ids.Count ? 1 : 2);
            });
            g.MapPost("/Fields/Copy", (int projectId, HttpRequest r) => CopyOrMove(projectId, r, false));
            g.MapPost("/Fields/Move", (int projectId, HttpRequest r) => CopyOrMove(projectId, r, true));

            // The fields' value history: the items' (CustomFormsHistoryView rows of each module's
            // "History/{module}/CustomForm").
            g.MapPost("/Fields/History/Delete", (int projectId, HttpRequest r) =>
            {
                var ids = Json.Ids(JsonNode.Parse(r.Headers["fieldIds"].ToString()));
                var deleted = ModuleRoutes.Modules.Keys.Sum(module => store.With(projectId, $"History/{module}/CustomForm", t => t.Rows.RemoveAll(x => ids.Contains(Json.Int(x, "FieldId")))));
                return Json.Message($"{deleted} history row(s) deleted");
            });

            // Values of any module's items (CustomFormApiValueUpdates: InstanceId, FieldId or
            // FieldPath, FieldValue), set as the items' custom-form tab sets them.
            api.MapPost("/Common/CustomForm/Update", (int projectId, HttpContext c) => ItemTabRoutes.UpdateValuesAsync(store, projectId, 0, c, "InstanceId", "FieldValue"));

            MapExtensions(api, store);
        }

        private static void MapExtensions(RouteGroupBuilder api, Store store)
        {
            T With<T>(int projectId, Func<Table, Table, T> work) => store.With(projectId, "Extensions", e => store.With(projectId, "CustomForms", f => work(e, f)));
            var x = api.MapGroup("/Extension");

            // An extension as a section of its form: the section's fields with its values.
            static JsonObject Instance(Table forms, JsonObject extension)
            {
                var section = WithValues(forms.Find("SectionId", Json.Int(extension, "SectionId")), Json.Int(extension, "InstanceId"), f => extension[$"CustomField_{Json.Int(f, "FieldId")}"] ?? f["DefaultValue"]);
                section["SectionName"] = Json.Str(extension, "SectionName") ?? Json.Str(section, "SectionName");
                return section;
            }

            // Its fields as ExtensionConfigFields, and the whole as an ExtensionConfigGroup.
            static JsonArray ConfigFields(JsonObject section) => new(FieldsOf(section).Select(f => (JsonNode)new JsonObject
            {
                ["FieldId"] = Json.Int(f, "FieldId"), ["Name"] = Json.Str(f, "InternalName"), ["Label"] = Json.Str(f, "FieldName"),
                ["ControlType"] = Json.Str(f, "ControlType"), ["Options"] = Json.Str(f, "Options"), ["Value"] = Json.Str(f, "FieldValue"),
            }).ToArray());
            static JsonObject Group(int projectId, Table forms, JsonObject extension)
            {
                var section = Instance(forms, extension);
                var module = (ModuleType)Json.Int(extension, "ModuleId");
                return new JsonObject
                {
                    ["ExtensionId"] = Json.Int(section, "SectionId"), ["InternalName"] = Json.Str(section, "InternalName"), ["SectionName"] = Json.Str(section, "SectionName"),
                    ["SectionId"] = Json.Int(section, "SectionId"), ["ModuleId"] = (int)module, ["Module"] = module.ToString(), ["ProjectId"] = projectId,
                    ["UITab"] = FormOf(section)?.TabName, ["DataSource"] = Json.Str(extension, "DataSource") is { Length: > 0 } ds ? JsonNode.Parse(ds) : null, ["Fields"] = ConfigFields(section),
                };
            }

            // The values sent (CustomFieldUpdater: Id is the extension, FieldId or FieldPath, an
            // internal name, the field), set on the extensions; the answer is how many were.
            static int SetValues(Table extensions, Table forms, IEnumerable<JsonObject> updates) => updates.Count(update =>
            {
                var extension = extensions.Find("InstanceId", Json.Int(update, "Id"));
                var fieldId = Json.Int(update, "FieldId") is var id and > 0 ? id
                    : Json.Int(FieldsOf(forms.Find("SectionId", Json.Int(extension, "SectionId"))).FirstOrDefault(f => Json.Str(f, "InternalName") == Json.Str(update, "FieldPath")), "FieldId");
                if (extension != null && fieldId > 0)
                {
                    extension[$"CustomField_{fieldId}"] = Json.Str(update, "DataValue");
                }
                return extension != null && fieldId > 0;
            });

            // Extensions stay licensed by the vendor: the check never passes here.
            x.MapGet("/License/{extension}", () => Json.Message("This extension has no licence.", 3, false));

            // A form's extensions (of a module; 0 for the project's own), with each one's data
            // source by its section's PKeyProxy; the form's sections by id, to make new ones of.
            IResult Form(int projectId, string form, int moduleId, bool onePerSection) => !CustomFormTypes.TryGetCustomFormType(form, out var type) ? Results.NotFound() : With(projectId, (e, f) =>
            {
                foreach (var section in f.Rows.Where(s => onePerSection && Json.Int(s, "CustomFormId") == type.Id && e.Rows.All(r => Json.Int(r, "SectionId") != Json.Int(s, "SectionId"))))
                {
                    e.Save("InstanceId", new JsonObject { ["InstanceId"] = 0, ["SectionId"] = Json.Int(section, "SectionId"), ["CustomFormId"] = type.Id, ["ModuleId"] = 0 });
                }
                var rows = e.Rows.Where(r => Json.Int(r, "CustomFormId") == type.Id && Json.Int(r, "ModuleId") == moduleId).ToList();
                var full = Full(type, rows.Select(r => Instance(f, r)));
                full["PlanDataSources"] = new JsonObject(rows.Select(r => KeyValuePair.Create($"{Json.Int(r, "SectionId")}-{Json.Int(r, "InstanceId")}", (JsonNode)Json.Str(r, "DataSource"))));
                return Json.Send(full);
            });
            x.MapGet("/CustomForm/{form}/{moduleId:int}", (int projectId, string form, int moduleId) => Form(projectId, form, moduleId, false));
            x.MapGet("/CustomForm/{form}/Names", (int projectId, string form) => !CustomFormTypes.TryGetCustomFormType(form, out var type) ? Results.NotFound() : With(projectId, (e, f) =>
                Json.Send(new JsonObject(f.Rows.Where(s => Json.Int(s, "CustomFormId") == type.Id).Select(s => KeyValuePair.Create(Json.Int(s, "SectionId").ToString(), (JsonNode)Json.Str(s, "SectionName")))))));

            // New (of a section), rename, delete and duplicate: the ids and names come in headers.
            x.MapPost("/CustomForm/New", (int projectId, HttpRequest r) => With(projectId, (e, f) =>
            {
                if (!int.TryParse(r.Headers["extensionId"], out var sectionId) || f.Find("SectionId", sectionId) is not { } section)
                {
                    return Json.Message("No such extension", 3, null, 400);
                }
                var row = new JsonObject
                {
                    ["InstanceId"] = 0, ["SectionId"] = Json.Int(section, "SectionId"), ["CustomFormId"] = Json.Int(section, "CustomFormId"),
                    ["ModuleId"] = int.TryParse(r.Headers["moduleId"], out var moduleId) ? moduleId : 0, ["SectionName"] = r.Headers["extensionName"].ToString(),
                };
                return Json.Send(RegistryRoutes.Msg($"'{Json.Str(row, "SectionName")}' created", true, e.Save("InstanceId", row)));
            }));
            JsonObject Extension(Table e, HttpRequest r, string header) => int.TryParse(r.Headers[header], out var id) ? e.Find("InstanceId", id) : null;
            x.MapPost("/CustomForm/Rename", (int projectId, HttpRequest r) => With(projectId, (e, f) =>
            {
                var row = Extension(e, r, "instanceId");
                return row == null ? Json.Message("Not found", 3, null, 404) : Json.Send(RegistryRoutes.Msg($"Renamed '{row["SectionName"] = r.Headers["extensionName"].ToString()}'", true, Json.Int(row, "InstanceId")));
            }));
            x.MapDelete("/CustomForm/Delete", (int projectId, HttpRequest r) => With(projectId, (e, f) =>
                e.Rows.Remove(Extension(e, r, "instanceId")) ? Json.Message("Deleted") : Json.Message("Not found", 3, null, 404)));
            x.MapPost("/ServicePlan/Duplicate", (int projectId, HttpRequest r) => With(projectId, (e, f) =>
            {
                if (Json.Obj(Extension(e, r, "fromPlanId")) is var row && Json.Int(row, "InstanceId") == 0)
                {
                    return Json.Message("Not found", 3, null, 404);
                }
                row["InstanceId"] = 0;
                row["SectionName"] = r.Headers["toPlanName"].ToString();
                return Json.Send(RegistryRoutes.Msg($"'{Json.Str(row, "SectionName")}' created", true, e.Save("InstanceId", row)));
            }));

            // The extensions' values, and the service plans' with their data sources.
            async Task<IResult> Update(int projectId, HttpRequest r)
            {
                var updates = Json.Objects(await Json.BodyAsync(r));
                return With(projectId, (e, f) => SetValues(e, f, updates) is var done && done == updates.Count ? Json.Message($"{done} value(s) saved") : Json.Message($"{done} of {updates.Count} value(s) saved", 2));
            }
            x.MapPost("/CustomForm/Update", Update);

            // The project's plug-in and custom settings forms (the project's own custom forms, route
            // Config: a section of theirs has one extension, made when first read, for the values).
            api.MapGet("/Config/CustomForm/{form}/{instanceId:int}", (int projectId, string form) => Form(projectId, form, 0, true));
            api.MapPost("/Config/CustomForm/Update", Update);
            x.MapPost("/ServicePlan/Update", async (int projectId, HttpRequest r) =>
            {
                var plans = Json.Obj(await Json.BodyAsync(r));
                return With(projectId, (e, f) =>
                {
                    var done = SetValues(e, f, Json.Objects(plans["CustomFieldUpdates"]));
                    foreach (var source in Json.Objects(plans["JsonDataSources"]).Where(s => e.Find("InstanceId", Json.Int(s, "Key")) != null))
                    {
                        e.Find("InstanceId", Json.Int(source, "Key"))["DataSource"] = Json.Str(source, "Value");
                    }
                    return Json.Message($"{done} value(s) saved");
                });
            });

            // An exported plan (ExtensionServicePlans, fields by internal name) made a new plan of
            // the first servicing section.
            x.MapPost("/ServicePlan/Import", async (int projectId, HttpRequest r) =>
            {
                var plan = await RegistryRoutes.UploadAsync(r, false);
                return With(projectId, (e, f) =>
                {
                    var section = f.Rows.FirstOrDefault(s => Json.Int(s, "CustomFormId") == CustomFormTypes.ExtensionServicingSettings.Id);
                    if (plan == null || section == null)
                    {
                        return Json.Message("Not a plan, or no servicing form to make it of", 3, null, 400);
                    }
                    var id = e.Save("InstanceId", new JsonObject
                    {
                        ["InstanceId"] = 0, ["SectionId"] = Json.Int(section, "SectionId"), ["CustomFormId"] = CustomFormTypes.ExtensionServicingSettings.Id,
                        ["ModuleId"] = Json.Int(plan, "ModuleId"), ["SectionName"] = Json.Str(plan, "PlanName"), ["DataSource"] = plan["DataSource"]?.ToJsonString(),
                    });
                    var fields = Json.Objects(plan["PlanFields"]);
                    fields.ForEach(field => field["Id"] = id);
                    return Json.Send(RegistryRoutes.Msg($"'{Json.Str(plan, "PlanName")}' imported, {SetValues(e, f, fields)} value(s)", true, id));
                });
            });

            // Service plans as id and name: by module and name, by id, and all by module.
            static JsonObject Pair(JsonObject plan) => new() { ["Key"] = Json.Int(plan, "InstanceId"), ["Value"] = Json.Str(plan, "SectionName") };
            IResult Plan(JsonObject plan) => plan == null ? Results.NotFound() : Json.Send(Pair(plan));
            x.MapGet("/ServicePlan/ByName/{moduleId:int}/{name}", (int projectId, int moduleId, string name) =>
                Plan(ServicePlans(store, projectId).FirstOrDefault(p => Json.Int(p, "ModuleId") == moduleId && Json.Str(p, "SectionName") == name)));
            x.MapGet("/ServicePlan/ById/{id:int}", (int projectId, int id) => Plan(ServicePlans(store, projectId).FirstOrDefault(p => Json.Int(p, "InstanceId") == id)));
            x.MapGet("/ServicePlan/List", (int projectId) => Json.Send(new JsonObject(ServicePlans(store, projectId).GroupBy(p => Json.Int(p, "ModuleId"))
                .Select(m => KeyValuePair.Create(m.Key.ToString(), (JsonNode)new JsonArray(m.Select(Pair).ToArray<JsonNode>()))))));

            // An extension's settings (ExtensionConfigGroup): by its id, or those of a form's
            // section of that internal name; a field's value set by its internal name.
            x.MapGet("/Data/{id:int}", (int projectId, int id) => With(projectId, (e, f) => e.Find("InstanceId", id) is { } row ? Json.Send(Group(projectId, f, row)) : Results.NotFound()));
            x.MapGet("/Data/{customFormId:int}/{internalName}", (int projectId, int customFormId, string internalName) => With(projectId, (e, f) =>
                Json.Send(new JsonArray(e.Rows.Where(r => Json.Int(r, "CustomFormId") == customFormId && Json.Str(f.Find("SectionId", Json.Int(r, "SectionId")), "InternalName") == internalName)
                    .Select(r => Group(projectId, f, r)).ToArray<JsonNode>()))));
            x.MapPost("/Data/{sectionId:int}/{instanceId:int}", async (int projectId, int sectionId, int instanceId, HttpRequest r) =>
            {
                var value = await Json.BodyAsync(r);
                var update = new JsonObject { ["Id"] = instanceId, ["FieldPath"] = r.Headers["fieldInternalName"].ToString(), ["DataValue"] = value is JsonValue v ? v.ToString() : value?.ToJsonString() };
                return With(projectId, (e, f) => Json.Int(e.Find("InstanceId", instanceId), "SectionId") == sectionId && SetValues(e, f, new[] { update }) == 1 ? Results.Ok() : Results.NotFound());
            });

            // The custom settings of a section (by id or internal name) of the custom settings form,
            // with the values of its extension.
            api.MapGet("/CustomSettings/Data/{key}", (int projectId, string key) => With(projectId, (e, f) =>
            {
                var section = f.Rows.FirstOrDefault(s => Json.Int(s, "CustomFormId") == CustomFormTypes.ExtensionCustomSettings.Id && (int.TryParse(key, out var id) ? Json.Int(s, "SectionId") == id : Json.Str(s, "InternalName") == key));
                var extension = e.Rows.FirstOrDefault(r => section != null && Json.Int(r, "SectionId") == Json.Int(section, "SectionId"));
                return section == null ? Results.NotFound() : Json.Send(ConfigFields(Instance(f, extension ?? new JsonObject { ["SectionId"] = Json.Int(section, "SectionId") })));
            }));
        }
    }
}
