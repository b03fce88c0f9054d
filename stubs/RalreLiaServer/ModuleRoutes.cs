// Stand-in for the product's REST server: the module item routes, written from the client's
// calls (Modules/Shared/Crud.cs, Filters.cs, Update.cs and the Modules/Specific *Crud classes).
// Every module answers the same patterns on its own table of items; grid rows go out in the wire
// names of the client's grid row classes (RalreLia.Shared).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Modules.UserMigrations;

namespace RalreLia.Stubs.Server
{
    public static class ModuleRoutes
    {
        /// <summary>Each module's route name, its items' own key (besides Id) and its ModuleType number.</summary>
        public static readonly Dictionary<string, (string Key, int Type)> Modules = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Applications"] = ("AppId", 1), ["UserMigrations"] = ("MigrationId", 2), ["Devices"] = ("DeviceId", 3),
            ["Mailboxes"] = ("MailId", 4), ["Bespoke"] = ("BespokeId", 5), ["DeploymentUnits"] = ("DeployUnitId", 6),
            ["Defects"] = ("DefectId", 8), ["Contacts"] = ("ContactId", 12), ["Tasks"] = ("TaskId", 14),
        };

        /// <summary>
        /// Each module's grid row class (the client's Filters view type) as the [DataMember] name
        /// of each property: grid rows go out under those short names, the names the client reads.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> GridNames = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            ["Applications"] = typeof(ApplicationsList), ["UserMigrations"] = typeof(UserMigrationsList), ["Devices"] = typeof(DeviceMigrationsList),
            ["Mailboxes"] = typeof(MailMigrationsList), ["Bespoke"] = typeof(BespokeMigrationsList), ["DeploymentUnits"] = typeof(DeploymentUnitsList),
            ["Defects"] = typeof(DefectsList), ["Contacts"] = typeof(ContactsList), ["Tasks"] = typeof(TasksList),
        }.ToDictionary(x => x.Key, x => x.Value.GetProperties().Where(p => p.GetCustomAttribute<DataMemberAttribute>()?.Name != null)
            .ToDictionary(p => p.Name, p => p.GetCustomAttribute<DataMemberAttribute>().Name, StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);

        /// <summary>A stored item as a grid row of its module.</summary>
        public static JsonObject GridRow(string module, JsonObject item)
        {
            return new JsonObject(item.Select(p => KeyValuePair.Create(GridNames[module].GetValueOrDefault(p.Key, p.Key), p.Value?.DeepClone())));
        }

        public static string UserName(HttpContext c) => Json.Str((JsonObject)c.Items["user"], "UserName");

        public static void Map(RouteGroupBuilder api, Store store)
        {
            foreach (var (module, (key, type)) in Modules)
            {
                var g = api.MapGroup("/" + module);
                T With<T>(int projectId, Func<Table, T> work) => store.With(projectId, module, work);
                int IdOf(JsonNode item) => Json.Int(item, key) is var k and > 0 ? k : Json.Int(item, "Id");
                JsonObject Find(Table t, int id) => t.Rows.FirstOrDefault(x => IdOf(x) == id);

                // A new item gets the next id as Id and as the module's key.
                JsonObject Create(Table t, JsonObject item, HttpContext c)
                {
                    var id = t.NextId();
                    item["Id"] = id;
                    item[key] = id;
                    item["ModuleId"] = type;
                    t.Rows.Add(item);
                    t.Owner[id] = UserName(c);
                    return item;
                }

                // The sent fields replace the stored ones; the id stays.
                void Merge(JsonObject stored, JsonObject item)
                {
                    var id = IdOf(stored);
                    foreach (var (name, value) in item.ToList())
                    {
                        stored[name] = value?.DeepClone();
                    }
                    stored["Id"] = id;
                    stored[key] = id;
                }

                // The stored item a new or partial one stands for: by id, else by each field
                // named in a True "matchOn{Field}" header (matchOnLegacyId, matchOnCustomerId...).
                JsonObject Match(Table t, JsonObject item, IHeaderDictionary headers)
                {
                    if (IdOf(item) is var id and > 0)
                    {
                        return Find(t, id);
                    }
                    var fields = headers.Keys.Where(h => h.StartsWith("matchOn", StringComparison.OrdinalIgnoreCase) && bool.TryParse(headers[h], out var on) && on)
                        .Select(h => h.Substring(7)).Where(f => Json.Str(item, f) is { Length: > 0 }).ToList();
                    return fields.Count == 0 ? null : t.Rows.FirstOrDefault(x => fields.All(f => Json.Str(x, f) == Json.Str(item, f)));
                }

                IResult Flag(int projectId, List<int> ids, string flag, bool value, bool remove) => With(projectId, t =>
                {
                    var items = ids.Distinct().Select(id => Find(t, id)).Where(x => x != null).ToList();
                    foreach (var item in items)
                    {
                        item[flag] = value;
                        if (remove)
                        {
                            t.Rows.Remove(item);
                        }
                    }
                    return Json.Message($"{items.Count} of {ids.Count} item(s) {(remove ? "removed" : $"{flag} = {value}")}", items.Count == ids.Count ? 1 : 2);
                });

                IResult ByIds(int projectId, List<int> ids, bool grid) => With(projectId, t => Json.Send(Json.Array(ids.Select(id => Find(t, id)).Where(x => x != null).Select(x => grid ? GridRow(module, x) : x))));

                g.MapGet("/{id:int}", (int projectId, int id) => With(projectId, t => Find(t, id) is { } item ? Json.Send(item) : Results.NotFound()));
                g.MapPost("/ByIds", async (int projectId, HttpRequest r) => ByIds(projectId, await Json.IdsAsync(r), false));
                g.MapPost("/Filter/ByIds", async (int projectId, HttpRequest r) => ByIds(projectId, await Json.IdsAsync(r), true));

                // Items whose ItemName, Title or other *Name property is one of the names sent.
                g.MapPost("/Filter/ByNames", async (int projectId, HttpRequest r) =>
                {
                    var names = Json.Array(await Json.BodyAsync(r) as JsonArray ?? new JsonArray()).Select(x => x?.ToString()).ToHashSet(StringComparer.OrdinalIgnoreCase);
                    return With(projectId, t => Json.Send(Json.Array(t.Rows.Where(x => x.Any(p =>
                        (p.Key.EndsWith("Name", StringComparison.OrdinalIgnoreCase) || p.Key.Equals("Title", StringComparison.OrdinalIgnoreCase)) && p.Value is JsonValue v && names.Contains(v.ToString()))).Select(x => GridRow(module, x)))));
                });

                // The grid filters all, my (made by the caller), process and subprocess (by id or
                // name), without deleted items; query search, skip, take, idsOnly and count.
                g.MapGet("/Filter/{name}/{value}", (int projectId, string name, string value, HttpContext c) => With(projectId, t =>
                {
                    value = Uri.UnescapeDataString(value);
                    var query = c.Request.Query;
                    var field = name.Equals("process", StringComparison.OrdinalIgnoreCase) ? "Process" : "SubProcess";
                    IEnumerable<JsonObject> rows = t.Rows.Where(x => !Json.Flag(x, "IsDeleted"));
                    switch (name.ToLowerInvariant())
                    {
                        case "all":
                            break;
                        case "my":
                            rows = rows.Where(x => t.Owner.GetValueOrDefault(IdOf(x)) == UserName(c));
                            break;
                        case "process" or "subprocess":
                            rows = rows.Where(x => int.TryParse(value, out var id) ? Json.Int(x, field + "Id") == id : string.Equals(Json.Str(x, field), value, StringComparison.OrdinalIgnoreCase));
                            break;
                        default:
                            return Results.NotFound();
                    }
                    if (query["search"].ToString() is { Length: > 0 } search)
                    {
                        rows = rows.Where(x => Json.HasText(x, search));
                    }
                    if (bool.TryParse(query["count"], out var count) && count)
                    {
                        return Json.Send(rows.Count());
                    }
                    rows = rows.Skip(int.TryParse(query["skip"], out var skip) ? skip : 0).Take(int.TryParse(query["take"], out var take) && take > 0 ? take : int.MaxValue);
                    return bool.TryParse(query["idsOnly"], out var idsOnly) && idsOnly ? Json.Send(new JsonArray(rows.Select(x => (JsonNode)IdOf(x)).ToArray())) : Json.Send(Json.Array(rows.Select(x => GridRow(module, x))));
                }));

                g.MapPost("/Create", async (int projectId, HttpContext c) =>
                {
                    var item = Json.Obj(await Json.BodyAsync(c.Request));
                    return With(projectId, t => Json.Send(Create(t, item, c)));
                });

                // Each item is created unless one stored matches it (or lookupOnly); the answer is
                // the items sent, with the id of the item each now stands for (0 if none).
                g.MapPost("/CreateMany", async (int projectId, HttpContext c) =>
                {
                    var items = Json.Objects(await Json.BodyAsync(c.Request));
                    return With(projectId, t => Json.Send(Json.Array(items.Select(item =>
                    {
                        var stored = Match(t, item, c.Request.Headers) ?? (Json.Header(c.Request, "lookupOnly") ? null : Create(t, Json.Obj(item), c));
                        item["Id"] = stored == null ? 0 : IdOf(stored);
                        item[key] = Json.Int(item, "Id");
                        return item;
                    }))));
                });

                // The stored item of the same id, with the sent fields merged in; 404 if none.
                g.MapPost("/Update", async (int projectId, HttpRequest r) =>
                {
                    var item = Json.Obj(await Json.BodyAsync(r));
                    return With(projectId, t =>
                    {
                        var stored = Find(t, IdOf(item));
                        if (stored == null)
                        {
                            return Results.NotFound();
                        }
                        Merge(stored, item);
                        return Json.Send(stored);
                    });
                });

                // Partial items merged into those they match; UpdateManyLookup may create them.
                foreach (var route in new[] { "/UpdateMany", "/UpdateManyLookup" })
                {
                    g.MapPost(route, async (int projectId, HttpContext c) =>
                    {
                        var items = Json.Objects(await Json.BodyAsync(c.Request));
                        var create = route == "/UpdateManyLookup" && Json.Header(c.Request, "createIfNotFound");
                        return With(projectId, t =>
                        {
                            var done = 0;
                            foreach (var item in items)
                            {
                                var stored = Match(t, item, c.Request.Headers);
                                if (stored != null)
                                {
                                    Merge(stored, item);
                                }
                                else if (create)
                                {
                                    Create(t, item, c);
                                }
                                done += stored != null || create ? 1 : 0;
                            }
                            return Json.Message($"{done} of {items.Count} item(s) updated", done == items.Count ? 1 : 2);
                        });
                    });
                }

                // Body UpdateSingleProperty { Ids, PropertyName, Value }: the property set on each
                // item, as a number or true/false where the stored value is one.
                g.MapPost("/Update/Property", async (int projectId, HttpRequest r) =>
                {
                    var update = Json.Obj(await Json.BodyAsync(r));
                    var (name, value) = (Json.Str(update, "PropertyName"), Json.Str(update, "Value"));
                    if (string.IsNullOrEmpty(name))
                    {
                        return Json.Message("No PropertyName", 3, null, 400);
                    }
                    return With(projectId, t =>
                    {
                        var ids = Json.Ids(update["Ids"]);
                        var items = ids.Select(id => Find(t, id)).Where(x => x != null).ToList();
                        foreach (var item in items)
                        {
                            item[name] = item[name]?.GetValueKind() switch
                            {
                                JsonValueKind.Number when decimal.TryParse(value, CultureInfo.InvariantCulture, out var number) => number,
                                JsonValueKind.True or JsonValueKind.False when bool.TryParse(value, out var flag) => flag,
                                _ => (JsonNode)value,
                            };
                        }
                        return Json.Message($"{items.Count} of {ids.Count} item(s): {name} = {value}", items.Count == ids.Count ? 1 : 2);
                    });
                });

                // Body: the item ids; path: the new value. A delete with allowRealDelete removes.
                g.MapPost("/lock/{value:bool}", async (int projectId, bool value, HttpRequest r) => Flag(projectId, await Json.IdsAsync(r), "IsLocked", value, false));
                g.MapPost("/archive/{value:bool}", async (int projectId, bool value, HttpRequest r) => Flag(projectId, await Json.IdsAsync(r), "IsArchived", value, false));
                g.MapDelete("/delete/{value:bool}", async (int projectId, bool value, HttpRequest r) => Flag(projectId, await Json.IdsAsync(r), "IsDeleted", value, value && Json.Header(r, "allowRealDelete")));

                // Multipart: the file and the ImportContract (ImportDataContract). Each row of the
                // Excel or CSV file from StartDataRowIndex on becomes an item of its
                // ImportDetailFields columns (blank cells left out unless ImportBlankFields), matched
                // on the MatchOnKey fields, then created (CreateIfNotFound) or merged (UpdateIfFound,
                // locked ones only with AllowUpdateLocked). The answer is the ImportDataReport.
                g.MapPost("/ImportData/File", async (int projectId, HttpContext c) =>
                {
                    var form = await c.Request.ReadFormAsync();
                    var contract = Json.Obj(JsonNode.Parse(form["ImportContract"].ToString(), Json.Options));
                    var file = form.Files.FirstOrDefault();
                    var report = new JsonObject { ["FileName"] = file?.FileName, ["StartTime"] = DateTime.Now, ["DeletedOrLocked"] = new JsonArray(), ["InvalidDataLog"] = new JsonArray() };
                    if (file == null)
                    {
                        report["ErrorMessage"] = "No file was sent.";
                        report["IsSuccess"] = false;
                        return Json.Send(report);
                    }
                    var lines = Json.Cells(file, Json.Int(contract, "FileType"));
                    var keys = Json.Array(contract["MatchOnKey"] as JsonArray ?? new JsonArray()).Select(x => x.ToString()).ToList();
                    void Add(string name, int n = 1) => report[name] = Json.Int(report, name) + n;
                    return With(projectId, t =>
                    {
                        for (var row = Json.Int(contract, "StartDataRowIndex"); row < lines.Count; row++)
                        {
                            var cells = lines[row];
                            if (cells.All(x => x.Length == 0))
                            {
                                continue;
                            }
                            var item = new JsonObject(Json.Options);
                            foreach (var field in Json.Objects(contract["ImportDetailFields"]))
                            {
                                var value = cells.ElementAtOrDefault(Json.Int(field, "ColumnIndex")) ?? "";
                                if (value.Length > 0 || Json.Flag(contract, "ImportBlankFields"))
                                {
                                    item[Json.Str(field, "TargetField")] = value;
                                }
                            }
                            Add("RowsCount");
                            Add("DetailsTotalDataCount", item.Count);
                            var stored = keys.Count == 0 ? null : t.Rows.FirstOrDefault(x => keys.All(k => Json.Str(item, k) is { Length: > 0 } v && string.Equals(Json.Str(x, k), v, StringComparison.OrdinalIgnoreCase)));
                            if (stored == null)
                            {
                                Add("ToCreateCount");
                                if (Json.Flag(contract, "CreateIfNotFound"))
                                {
                                    Create(t, item, c);
                                    Add("CreatedCount");
                                }
                                continue;
                            }
                            Add("UpdatableItemsFoundCount");
                            if ((Json.Flag(stored, "IsLocked") || Json.Flag(stored, "IsDeleted")) && !Json.Flag(contract, "AllowUpdateLocked"))
                            {
                                report["DeletedOrLocked"]!.AsArray().Add(row);
                            }
                            else if (Json.Flag(contract, "UpdateIfFound"))
                            {
                                var changed = item.Count(p => Json.Str(stored, p.Key) != p.Value?.ToString());
                                Add("DetailsUpdatesMadeCount", changed);
                                Add("DetailsNotRequiredCount", item.Count - changed);
                                Add("UpdatableItemsMadeCount", changed > 0 ? 1 : 0);
                                Merge(stored, item);
                            }
                        }
                        report["IsSuccess"] = true;
                        report["EndTime"] = DateTime.Now;
                        return Json.Send(report);
                    });
                });

                ItemRoutes.MapNotes(g, store, module, type);
                ItemRoutes.MapLinks(g, store, key);
            }
        }
    }
}
