// Stand-in for the product's REST server: the module item routes, written from the client's
// calls (Modules/Shared/Crud.cs, Filters.cs, Update.cs and the Modules/Specific *Crud classes).
// Every module answers the same patterns on its own table of items, each change to an item kept in
// its history; grid rows go out in the wire names of the client's grid row classes (RalreLia.Shared).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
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

        /// <summary>The user fields of an item whose account's DisplayName its grid row carries as {Field}DisplayName.</summary>
        private static readonly string[] UserFields = { "CreatedBy", "AssignedTo", "DelegateTo1", "DelegateTo2", "OwnedBy", "PackagedBy" };

        /// <summary>The counts of gridViewExtensions' LinkCounts: its flag, the grid row's count and the module counted.</summary>
        private static readonly (string Flag, string Count, string Module)[] LinkCounts =
        {
            ("AppCount", "AppCount", "Applications"), ("UserCount", "UserCount", "UserMigrations"), ("DeviceCount", "DeviceCount", "Devices"), ("MailCount", "MailboxCount", "Mailboxes"),
            ("BespokeCount", "BespokeCount", "Bespoke"), ("TaskCount", "TaskCount", "Tasks"), ("DefectCount", "DefectCount", "Defects"),
        };

        /// <summary>The header gridViewExtensions (GridViewExtensions) of a grid's call; null where it is none or null.</summary>
        private static JsonNode Extensions(HttpRequest r) => r.Headers["gridViewExtensions"].ToString() is { Length: > 0 } e ? JsonNode.Parse(e) : null;

        /// <summary>
        /// A module's stored items as grid rows (GridRow) for a grid's call: each with its user
        /// fields' account names ({Field}DisplayName), each count the header gridViewExtensions'
        /// LinkCounts asks for (its links to that module that are not rejected, else its tasks or
        /// defects, ItemTabRoutes.LinkedTo) and, for an item in a deployment unit, with SelfSchedule's
        /// IncSelfScheduleLink its self-schedule page (the project's public site and the item's
        /// RandomKey), with IncSlotStatus whether its slot is Locked, Booked or Not booked.
        /// </summary>
        public static Func<JsonObject, JsonObject> GridRows(Store store, Accounts accounts, JsonObject settings, int projectId, string module, HttpRequest r)
        {
            var (extensions, key) = (Extensions(r), Modules[module].Key);
            var counts = LinkCounts.Where(x => Json.Flag(extensions?["LinkCounts"], x.Flag)).ToList();
            return item =>
            {
                var row = Json.Obj(item);
                foreach (var field in UserFields.Where(f => Json.Str(item, f) != null))
                {
                    row[field + "DisplayName"] = accounts.DisplayNameOf(Json.Str(item, field));
                }
                foreach (var (_, count, other) in counts)
                {
                    row[count] = other is "Tasks" or "Defects" ? ItemTabRoutes.LinkedTo(store, projectId, module, other, Json.Int(item, "Id")).Count
                        : store.With(projectId, "Links", t => t.Rows.Count(x => Json.Int(x, key) == Json.Int(item, key) && x[Modules[other].Key] != null && !Json.Flag(x, "IsRejected")));
                }
                if (item["DeployUnitId"] != null && Json.Flag(extensions?["SelfSchedule"], "IncSelfScheduleLink"))
                {
                    row["ExtSelfScheduleLink"] = ItemTabRoutes.PublicLink(store, projectId, settings, $"p/schedule/{Modules[module].Type}/{Json.Str(item, "RandomKey")}");
                }
                if (item["DeployUnitId"] != null && Json.Flag(extensions?["SelfSchedule"], "IncSlotStatus"))
                {
                    row["ExtSelfScheduleStatus"] = DeployUnitSlotRoutes.IsLocked(item) ? "Locked" : item["DeployUnitSlotStart"] != null ? "Booked" : "Not booked";
                }
                return GridRow(module, row);
            };
        }

        public static string UserName(HttpContext c) => Json.Str((JsonObject)c.Items["user"], "UserName");

        /// <summary>
        /// Which items a grid shows: archived ones only with its header gridViewExtensions'
        /// IncludeArchived (or in the archived segment), deleted ones only with IncludeDeleted (or
        /// in the deleted segment), and, where its AppPendingQueue flags any Show{Status},
        /// applications only of those statuses (an application of no status is in the main queue, Accepted).
        /// </summary>
        public static Func<JsonObject, bool> Shown(HttpRequest r, string segment = "")
        {
            var extensions = Extensions(r);
            bool Include(string flag) => Json.Flag(extensions, "Include" + flag) || segment.Equals(flag, StringComparison.OrdinalIgnoreCase);
            var statuses = Enum.GetValues<AppStatus>().Where(s => Json.Flag(extensions?["AppPendingQueue"], "Show" + s)).ToList();
            return x => (!Json.Flag(x, "IsArchived") || Include("Archived")) && (!Json.Flag(x, "IsDeleted") || Include("Deleted"))
                && (statuses.Count == 0 || Json.Int(x, "ModuleId") != Modules["Applications"].Type || statuses.Contains(Json.Int(x, "AppStatusId") is var s and > 0 ? (AppStatus)s : AppStatus.Accepted));
        }

        /// <summary>Whether an item's ItemName, Title or other *Name property is one of the names.</summary>
        public static bool Named(JsonObject item, ISet<string> names) => item.Any(p =>
            (p.Key.EndsWith("Name", StringComparison.OrdinalIgnoreCase) || p.Key.Equals("Title", StringComparison.OrdinalIgnoreCase)) && p.Value is JsonValue v && names.Contains(v.ToString()));

        /// <summary>A module's route name by its ModuleType number (null if none).</summary>
        public static string ModuleOf(int type) => Modules.FirstOrDefault(m => m.Value.Type == type).Key;

        /// <summary>A new key for a link to a public page (an item's or a sign-off's RandomKey).</summary>
        public static string NewKey() => Convert.ToHexString(RandomNumberGenerator.GetBytes(5));

        /// <summary>
        /// A new item of a module, made by the user now (CreatedBy, CreatedOn): the next id as Id
        /// and as the module's key, and a new RandomKey.
        /// </summary>
        public static JsonObject Create(Table t, string module, JsonObject item, string user)
        {
            var id = t.NextId();
            item["Id"] = id;
            item[Modules[module].Key] = id;
            item["ModuleId"] = Modules[module].Type;
            item["CreatedBy"] = user;
            item["CreatedOn"] = DateTime.Now;
            item["RandomKey"] = NewKey();
            t.Rows.Add(item);
            t.Owner[id] = user;
            return item;
        }

        /// <summary>The client's own state on an item (change tracking, field status, the details view's extras).</summary>
        private static readonly HashSet<string> ClientState = new[] { typeof(IHasUpdates), typeof(IHasFieldStatus), typeof(IDetailHistory) }
            .SelectMany(x => x.GetProperties()).Select(p => p.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Sets a field of a stored item. A changed value adds a DetailsHistoryView row to
        /// "History/{module}": the field with its old and new value. A field not stored reads as
        /// blank, so a blank value (null, "", false, 0, no date, empty) given to it is no change; the
        /// client's own state is no history.
        /// </summary>
        public static void Set(Store store, int projectId, string module, JsonObject item, string name, JsonNode value, string user)
        {
            static bool Blank(JsonNode node) => node is null or JsonArray { Count: 0 } or JsonObject { Count: 0 } || node is JsonValue && ItemTabRoutes.Text(node) is "" or "false" or "0" or "0001-01-01T00:00:00";
            var old = item[name];
            var changed = !JsonNode.DeepEquals(old, value) && !(Blank(old) && Blank(value)) && !ClientState.Contains(name);
            item[name] = value?.DeepClone();
            if (!changed)
            {
                return;
            }
            ItemTabRoutes.History(store, projectId, "History/" + module, user, new JsonObject
            {
                ["Module"] = module, ["ModuleId"] = Modules[module].Type, ["InstanceId"] = Json.Int(item, "Id"), ["Title"] = CommonRoutes.TitleOf(item),
                ["PropertyName"] = name, ["PropertyLabel"] = name, ["OldValue"] = ItemTabRoutes.Text(old), ["NewValue"] = ItemTabRoutes.Text(value),
            });
        }

        /// <summary>The sent fields set on a stored item, each change in its history; the ids stay.</summary>
        public static void Merge(Store store, int projectId, string module, JsonObject stored, JsonObject item, string user)
        {
            foreach (var (name, value) in item.ToList().Where(p => !p.Key.Equals("Id", StringComparison.OrdinalIgnoreCase) && !p.Key.Equals(Modules[module].Key, StringComparison.OrdinalIgnoreCase)))
            {
                Set(store, projectId, module, stored, name, value, user);
            }
        }

        /// <summary>
        /// The stored fields that a match name stands for, where they are not the field of that name:
        /// the "matchOn{Name}" headers of the Specific *Crud classes and the import page's MatchOnKey,
        /// as the client's DTOs build their lookups (GetLookup). The stand-in keeps no original
        /// application name apart from the current one.
        /// </summary>
        private static readonly Dictionary<string, string[]> MatchFields = new(StringComparer.OrdinalIgnoreCase)
        {
            ["CurrentName"] = new[] { "AppVendor", "AppName", "AppVersion" }, ["OriginalName"] = new[] { "AppVendor", "AppName", "AppVersion" },
            ["FullName"] = new[] { "FirstName", "LastName" }, ["HostnameAndDomain"] = new[] { "HostName", "Domain" }, ["DeployUnitName"] = new[] { "DeployUnit" },
            ["MailboxName"] = new[] { "MailName1" }, ["MailboxNameAll"] = new[] { "MailName1", "MailName2", "MailName3" }, ["MailboxFullName"] = new[] { "MailName1", "MailName2", "MailName3" },
            ["BespokeName"] = new[] { "BespokeName1" }, ["BespokeFullName"] = new[] { "BespokeName1", "BespokeName2", "BespokeName3" }, ["TaskSubject"] = new[] { "Subject" },
        };

        /// <summary>
        /// The stored row an item stands for by the first of the match names (with or without
        /// "matchOn") that it gives a value (an id of 0 is none) and that finds one: the first row
        /// whose fields the name stands for are all the item's, case aside. Null if none does.
        /// </summary>
        public static JsonObject MatchOn(IEnumerable<JsonObject> rows, JsonObject item, IEnumerable<string> names)
        {
            return names.Select(n => n.StartsWith("matchOn", StringComparison.OrdinalIgnoreCase) ? n[7..] : n).Select(n => MatchFields.GetValueOrDefault(n) ?? new[] { n })
                .Where(g => g.Any(f => Json.Str(item, f) is { Length: > 0 } and not "0"))
                .Select(g => rows.FirstOrDefault(x => g.All(f => string.Equals(Json.Str(x, f) ?? "", Json.Str(item, f) ?? "", StringComparison.OrdinalIgnoreCase)))).FirstOrDefault(x => x != null);
        }

        /// <summary>
        /// A module's items as grid rows (gridRow), those with the query's search text in any value,
        /// then counted (count) or paged (skip, take) and sent as rows or as their ids (idsOnly).
        /// </summary>
        public static IResult Page(Func<JsonObject, JsonObject> gridRow, IEnumerable<JsonObject> rows, IQueryCollection query)
        {
            if (query["search"].ToString() is { Length: > 0 } search)
            {
                rows = rows.Where(x => Json.HasText(x, search));
            }
            if (bool.TryParse(query["count"], out var count) && count)
            {
                return Json.Send(rows.Count());
            }
            rows = rows.Skip(int.TryParse(query["skip"], out var skip) ? skip : 0).Take(int.TryParse(query["take"], out var take) && take > 0 ? take : int.MaxValue);
            return bool.TryParse(query["idsOnly"], out var idsOnly) && idsOnly ? Json.Send(new JsonArray(rows.Select(x => (JsonNode)Json.Int(x, "Id")).ToArray())) : Json.Send(Json.Array(rows.Select(gridRow)));
        }

        /// <summary>
        /// The import's contact special fields: ContactLinkId, a contact of the item, and
        /// Contact{Name}Id, an item of the module that the item (a contact) is a contact of.
        /// </summary>
        private static readonly (string Field, string Module)[] ContactLinks =
        {
            ("ContactLinkId", null), ("ContactMigrationId", "UserMigrations"), ("ContactAppId", "Applications"), ("ContactDeviceId", "Devices"), ("ContactDeploymentUnitId", "DeploymentUnits"),
            ("ContactDefectId", "Defects"), ("ContactTaskId", "Tasks"), ("ContactBespokeId", "Bespoke"), ("ContactMailboxId", "Mailboxes"),
        };

        /// <summary>The special fields (ImportContractSpecialFields) that the item import sets.</summary>
        private static readonly string[] ImportedSpecialFields = new[]
        {
            "IsArchived", "AppStatus", "SupersededByAppId", "SupersededByLegacyId", "DefectLinkInstanceId", "DefectLinkLegacyInstanceId", "ContactLinkType", "DeployUnitName", "DeployUnitSlotTime",
            "CustomFieldId", "CustomFieldValue", "CustomFieldLastUpdated", "CustomFieldUserName", "CustomFieldLegacyId", "NoteText", "NoteDate", "NoteProcess", "NoteUserName", "BlueprintId", "BlueprintPath",
            "DependencyChildModule", "DependencyChildId", "DependencyChildLegacyId", "AttachmentFileName", "AttachmentType", "AttachmentAddedOn", "AttachmentAddedBy", "AttachmentSearchFolder",
        }.Concat(ContactLinks.Select(x => x.Field)).ToArray();

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            foreach (var (module, (key, type)) in Modules)
            {
                var g = api.MapGroup("/" + module);
                T With<T>(int projectId, Func<Table, T> work) => store.With(projectId, module, work);
                int IdOf(JsonNode item) => Json.Int(item, key) is var k and > 0 ? k : Json.Int(item, "Id");
                JsonObject Find(Table t, int id) => t.Rows.FirstOrDefault(x => IdOf(x) == id);

                // The stored item a new or partial one stands for: by id, else by the True
                // "matchOn{Name}" headers (matchOnLegacyId, matchOnCurrentName...).
                JsonObject Match(Table t, JsonObject item, IHeaderDictionary headers) => IdOf(item) is var id and > 0 ? Find(t, id)
                    : MatchOn(t.Rows, item, headers.Keys.Where(h => h.StartsWith("matchOn", StringComparison.OrdinalIgnoreCase) && bool.TryParse(headers[h], out var on) && on));

                IResult Flag(int projectId, List<int> ids, string flag, bool value, bool remove, HttpContext c) => With(projectId, t =>
                {
                    var items = ids.Distinct().Select(id => Find(t, id)).Where(x => x != null).ToList();
                    foreach (var item in items)
                    {
                        Set(store, projectId, module, item, flag, value, UserName(c));
                        if (remove)
                        {
                            t.Rows.Remove(item);
                        }
                    }
                    return Json.Message($"{items.Count} of {ids.Count} item(s) {(remove ? "removed" : $"{flag} = {value}")}", items.Count == ids.Count ? 1 : 2);
                });

                IResult ByIds(int projectId, List<int> ids, Func<JsonObject, JsonObject> row) => With(projectId, t => Json.Send(Json.Array(ids.Select(id => Find(t, id)).Where(x => x != null).Select(row))));
                Func<JsonObject, JsonObject> Rows(int projectId, HttpRequest r) => GridRows(store, accounts, settings, projectId, module, r);

                // A list field (one with a dropdown menu of its name, ItemTabRoutes.Menu) set to the
                // option of that id, else of that name: the field to its text and {Field}Id to its id.
                // False, with nothing set, where the menu has no such option.
                bool SetOption(int projectId, JsonObject item, string field, int id, string name, string user)
                {
                    var (optionId, text) = ItemTabRoutes.Menu(store, projectId, settings, type, field, id, name);
                    if (optionId == 0 || text == null)
                    {
                        return false;
                    }
                    Set(store, projectId, module, item, field, text, user);
                    Set(store, projectId, module, item, field + "Id", optionId, user);
                    return true;
                }

                g.MapGet("/{id:int}", (int projectId, int id) => With(projectId, t => Find(t, id) is { } item ? Json.Send(item) : Results.NotFound()));
                g.MapPost("/ByIds", async (int projectId, HttpRequest r) => ByIds(projectId, await Json.IdsAsync(r), x => x));
                g.MapPost("/Filter/ByIds", async (int projectId, HttpRequest r) => ByIds(projectId, await Json.IdsAsync(r), Rows(projectId, r)));

                // Items whose ItemName, Title or other *Name property is one of the names sent.
                g.MapPost("/Filter/ByNames", async (int projectId, HttpRequest r) =>
                {
                    var names = Json.Array(await Json.BodyAsync(r) as JsonArray ?? new JsonArray()).Select(x => x?.ToString()).ToHashSet(StringComparer.OrdinalIgnoreCase);
                    return With(projectId, t => Json.Send(Json.Array(t.Rows.Where(x => Named(x, names)).Select(Rows(projectId, r)))));
                });

                // The grid filters all, my (made by the caller; so too any filter whose header
                // gridViewExtensions has MyItemsOnly), process and subprocess (by id or name),
                // deployunitid and deployunitname, those of ItemActionRoutes.Pick, the segments
                // archived, deleted, locked, hasdependency (items depending on an item) and
                // isdependency (items an item of the project depends on), and any other name, as
                // the team and dropdown filters send theirs, the items whose field of that name holds
                // the value ("<any>": any value), of the items the grid shows (Shown); query search,
                // skip, take, idsOnly and count.
                g.MapGet("/Filter/{name}/{value}", (int projectId, string name, string value, HttpContext c) => With(projectId, t =>
                {
                    value = Uri.UnescapeDataString(value);
                    var field = name.ToLowerInvariant() switch { "process" => "Process", "subprocess" => "SubProcess", _ => "DeployUnit" };
                    var extensions = c.Request.Headers["gridViewExtensions"].ToString();
                    IEnumerable<JsonObject> rows = t.Rows.Where(Shown(c.Request, name));
                    if (name.Equals("my", StringComparison.OrdinalIgnoreCase) || extensions.Length > 0 && Json.Flag(JsonNode.Parse(extensions), "MyItemsOnly"))
                    {
                        rows = rows.Where(x => t.Owner.GetValueOrDefault(IdOf(x)) == UserName(c));
                    }
                    switch (name.ToLowerInvariant())
                    {
                        case "all" or "my":
                            break;
                        case "process" or "subprocess" or "deployunitid" or "deployunitname":
                            rows = rows.Where(x => int.TryParse(value, out var id) && !name.EndsWith("name", StringComparison.OrdinalIgnoreCase) ? Json.Int(x, field + "Id") == id : string.Equals(Json.Str(x, field), value, StringComparison.OrdinalIgnoreCase));
                            break;
                        case "archived" or "deleted" or "locked":
                            rows = rows.Where(x => Json.Flag(x, "Is" + char.ToUpperInvariant(name[0]) + name[1..].ToLowerInvariant()));
                            break;
                        case "hasdependency" or "isdependency":
                            var has = name.StartsWith("has", StringComparison.OrdinalIgnoreCase);
                            var dependent = store.With(projectId, "Dependencies", d => d.Rows.Where(x => has || Json.Int(x, "DependProjectId") == projectId)
                                .Select(x => has ? (Json.Int(x, "ModuleId"), Json.Int(x, "InstanceId")) : (Json.Int(x, "DependModuleId"), Json.Int(x, "DependInstanceId"))).ToHashSet());
                            rows = rows.Where(x => dependent.Contains((type, IdOf(x))));
                            break;
                        default:
                            var ids = ItemActionRoutes.Pick(store, projectId, module, name, value, "");
                            rows = rows.Where(x => ids?.Contains(IdOf(x)) ?? (value == "<any>" ? Json.Str(x, name) is { Length: > 0 } : string.Equals(Json.Str(x, name), value, StringComparison.OrdinalIgnoreCase)));
                            break;
                    }
                    return Page(Rows(projectId, c.Request), rows, c.Request.Query);
                }));

                g.MapPost("/Create", async (int projectId, HttpContext c) =>
                {
                    var item = Json.Obj(await Json.BodyAsync(c.Request));
                    return With(projectId, t =>
                    {
                        // Process and SubProcess come as names: the new item goes into them as Move puts items.
                        var created = Create(t, module, item, UserName(c));
                        ItemActionRoutes.Move(store, projectId, module, created, new[] { created }, UserName(c));
                        return Json.Send(created);
                    });
                });

                // Each item is created unless one stored matches it (or lookupOnly); the answer is
                // the items sent, with the id of the item each now stands for (0 if none).
                g.MapPost("/CreateMany", async (int projectId, HttpContext c) =>
                {
                    var items = Json.Objects(await Json.BodyAsync(c.Request));
                    return With(projectId, t => Json.Send(Json.Array(items.Select(item =>
                    {
                        var stored = Match(t, item, c.Request.Headers) ?? (Json.Header(c.Request, "lookupOnly") ? null : Create(t, module, Json.Obj(item), UserName(c)));
                        item["Id"] = stored == null ? 0 : IdOf(stored);
                        item[key] = Json.Int(item, "Id");
                        return item;
                    }))));
                });

                // The stored item of the same id, with the sent fields merged in; 404 if none.
                g.MapPost("/Update", async (int projectId, HttpContext c) =>
                {
                    var item = Json.Obj(await Json.BodyAsync(c.Request));
                    return With(projectId, t =>
                    {
                        var stored = Find(t, IdOf(item));
                        if (stored == null)
                        {
                            return Results.NotFound();
                        }
                        Merge(store, projectId, module, stored, item, UserName(c));
                        return Json.Send(stored);
                    });
                });

                // Partial items merged into those they match; UpdateManyLookup may create them and,
                // with parseProcessAndDropdownsByName, takes Process and SubProcess by name (Move) and
                // each list field by its option's name (SetOption).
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
                                    Merge(store, projectId, module, stored, item, UserName(c));
                                }
                                else if (create)
                                {
                                    stored = Create(t, module, item, UserName(c));
                                }
                                done += stored != null || create ? 1 : 0;
                                if (stored != null && Json.Header(c.Request, "parseProcessAndDropdownsByName"))
                                {
                                    ItemActionRoutes.Move(store, projectId, module, item, new[] { stored }, UserName(c));
                                    item.ToList().ForEach(p => SetOption(projectId, stored, p.Key, 0, Json.Str(item, p.Key), UserName(c)));
                                }
                            }
                            return Json.Message($"{done} of {items.Count} item(s) updated", done == items.Count ? 1 : 2);
                        });
                    });
                }

                // Body UpdateSingleProperty { Ids, PropertyName, Value }: the property set on each
                // item, as a number or true/false where the stored value is one; a list field takes
                // the option of the id sent (SetOption), "" clearing it and its {Field}Id.
                g.MapPost("/Update/Property", async (int projectId, HttpContext c) =>
                {
                    var update = Json.Obj(await Json.BodyAsync(c.Request));
                    var name = Json.Str(update, "PropertyName");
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
                            // The team menu's Clear sends -1 for a user field.
                            var value = Json.Str(update, "Value") is "-1" && item[name]?.GetValueKind() is not JsonValueKind.Number ? "" : Json.Str(update, "Value");
                            if (int.TryParse(value, out var option) && SetOption(projectId, item, name, option, null, UserName(c)))
                            {
                                continue;
                            }
                            if (value == "" && item[name + "Id"] != null)
                            {
                                Set(store, projectId, module, item, name + "Id", null, UserName(c));
                            }
                            Set(store, projectId, module, item, name, item[name]?.GetValueKind() switch
                            {
                                JsonValueKind.Number when decimal.TryParse(value, CultureInfo.InvariantCulture, out var number) => number,
                                JsonValueKind.True or JsonValueKind.False when bool.TryParse(value, out var flag) => flag,
                                _ => (JsonNode)value,
                            }, UserName(c));
                        }
                        return Json.Message($"{items.Count} of {ids.Count} item(s): {name} = {Json.Str(update, "Value")}", items.Count == ids.Count ? 1 : 2);
                    });
                });

                // Body: the item ids; path: the new value. A delete with allowRealDelete removes.
                g.MapPost("/lock/{value:bool}", async (int projectId, bool value, HttpContext c) => Flag(projectId, await Json.IdsAsync(c.Request), "IsLocked", value, false, c));
                g.MapPost("/archive/{value:bool}", async (int projectId, bool value, HttpContext c) => Flag(projectId, await Json.IdsAsync(c.Request), "IsArchived", value, false, c));
                g.MapDelete("/delete/{value:bool}", async (int projectId, bool value, HttpContext c) => Flag(projectId, await Json.IdsAsync(c.Request), "IsDeleted", value, value && Json.Header(c.Request, "allowRealDelete"), c));

                // Multipart: the file and the ImportContract (ImportDataContract). Each row of the
                // CSV file or the Excel file's WorkSheetName from StartDataRowIndex on becomes an item
                // of its ImportDetailFields columns (blank cells left out unless ImportBlankFields),
                // matched by the MatchOnKey names (MatchOn), else by a MatchOnCustom column's
                // custom-form value, then created (CreateIfNotFound) or merged (UpdateIfFound, locked
                // ones only with AllowUpdateLocked). Each item created or merged takes its
                // ImportCustomFields values (by field id) and its row's special fields, each through
                // the code of the route that does the same: IsArchived; AppStatus; SupersededByAppId
                // or SupersededByLegacyId (Supersede); DefectLinkInstanceId or
                // DefectLinkLegacyInstanceId (a linked defect); ContactLinkId and Contact{Name}Id
                // (ContactLinks) of type ContactLinkType; DeployUnitName (the unit's Add) and
                // DeployUnitSlotTime (BookAt in it); CustomFieldId or CustomFieldLegacyId with
                // CustomFieldValue, CustomFieldLastUpdated and CustomFieldUserName; NoteText with
                // NoteDate, NoteProcess (id or name) and NoteUserName; BlueprintId or BlueprintPath;
                // DependencyChildId or DependencyChildLegacyId of DependencyChildModule (type or name;
                // this module if none), a dependency; AttachmentFileName, the file of that name in or
                // under AttachmentSearchFolder on this server's disk, of AttachmentType, added on
                // AttachmentAddedOn by AttachmentAddedBy. An item of another module is found by its
                // id, else by its LegacyId. Then all of them move to MoveToProcessId
                // (MoveToSubProcessId) and go into AddToBlueprint1Id and AddToBlueprint2Id. What did
                // not take is counted skipped or logged by row; other special fields (History*) are
                // logged as not imported. The answer is the ImportDataReport.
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
                    var rows = Json.DataRows(file, Json.Int(contract, "FileType"), Json.Str(contract, "WorkSheetName"), Json.Int(contract, "StartDataRowIndex")).ToList();
                    var keys = Json.Array(contract["MatchOnKey"] as JsonArray ?? new JsonArray()).Select(x => x.ToString()).ToList();
                    void Add(string name, int n = 1) => report[name] = Json.Int(report, name) + n;
                    static string Cell(List<string> cells, JsonObject field) => cells.ElementAtOrDefault(Json.Int(field, "ColumnIndex")) ?? "";
                    static DateTime? Date(string text) => DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
                    var specials = Json.Objects(contract["ImportSpecialFields"]);
                    string Special(List<string> cells, string name) => specials.Where(x => Json.Str(x, "TargetField") == name).Select(x => Cell(cells, x)).FirstOrDefault(x => x.Length > 0);
                    void Placed(IResult result, int count) => Add(result is IStatusCodeHttpResult { StatusCode: 400 } ? "BlueprintsSkippedCount" : "BlueprintsAddedCount", count);
                    foreach (var name in specials.Select(x => Json.Str(x, "TargetField")).Except(ImportedSpecialFields).Distinct())
                    {
                        report["InvalidDataLog"]!.AsArray().Add($"Special field {name} not imported: this server has no import for it");
                    }
                    var imported = new HashSet<JsonObject>();

                    // An item of a module: the id given, else the one of the LegacyId given (0: none
                    // found); null if neither is given.
                    int? Legacy(string other, string id, string legacyId) => id == null && legacyId == null ? null : int.TryParse(id, out var i) ? i
                        : other == null || legacyId == null ? 0 : Json.Int(store.With(projectId, other, items => items.Rows.FirstOrDefault(x => Json.Str(x, "LegacyId") == legacyId)), "Id");

                    // The custom-form values and special fields of a row on the item created or merged.
                    void Import(JsonObject item, int row, List<string> cells)
                    {
                        imported.Add(item);
                        var (id, user) = (Json.Int(item, "Id"), UserName(c));
                        string Get(string name) => Special(cells, name);
                        void Log(string error) => report["InvalidDataLog"]!.AsArray().Add($"Row: {row} Error: {error}");
                        var values = Json.Objects(contract["ImportCustomFields"]).Select(x => new JsonObject { ["Id"] = id, ["FieldId"] = Json.Str(x, "TargetField"), ["DataValue"] = Cell(cells, x) })
                            .Append(new JsonObject
                            {
                                ["Id"] = id, ["FieldId"] = Get("CustomFieldId"), ["LegacyId"] = Get("CustomFieldLegacyId"), ["DataValue"] = Get("CustomFieldValue") ?? "",
                                ["LastModifiedDate"] = Date(Get("CustomFieldLastUpdated")), ["LastModifiedBy"] = Get("CustomFieldUserName"),
                            }).Where(x => x["FieldId"] != null || x["LegacyId"] != null || Json.Str(x, "DataValue").Length > 0).ToList();
                        var blanks = Json.Flag(contract, "ImportBlankFields") ? 0 : values.RemoveAll(x => Json.Str(x, "DataValue").Length == 0);
                        var done = ItemTabRoutes.UpdateValues(store, projectId, type, values, header => header == "updateLocked" && Json.Flag(contract, "AllowUpdateLocked"), user, "Id", "DataValue");
                        Add("CustomFieldsTotalDataCount", values.Count + blanks);
                        Add("CustomFieldsSkippedBlanksCount", blanks);
                        Add("CustomFieldsUpdatesMadeCount", done.UpdatesMadeCount);
                        Add("CustomFieldsNotRequiredCount", done.UpdateNotRequiredCount);
                        Add("CustomFieldsBadDataCount", done.FieldNotFoundCount);
                        if (bool.TryParse(Get("IsArchived"), out var archived) && archived != Json.Flag(item, "IsArchived"))
                        {
                            Set(store, projectId, module, item, "IsArchived", archived, user);
                            Add(archived ? "ArchivedCount" : "UnArchivedCount");
                        }
                        if (Enum.TryParse<AppStatus>(Get("AppStatus"), true, out var status))
                        {
                            Merge(store, projectId, module, item, new JsonObject { ["AppStatusId"] = (int)status, ["AppStatus"] = status.ToString() }, user);
                        }
                        var (blueprintId, path) = (Get("BlueprintId"), Get("BlueprintPath"));
                        if (blueprintId != null || path != null)
                        {
                            Placed(ItemActionRoutes.AddToBlueprint(store, projectId, module, new[] { id }, int.TryParse(blueprintId, out var blueprint) ? blueprint : null, path, null, false), 1);
                        }
                        if (Legacy("Applications", Get("SupersededByAppId"), Get("SupersededByLegacyId")) is { } by
                            && store.With(projectId, "Applications", apps => SpecificRoutes.Supersede(store, projectId, user, apps, new[] { Json.Int(item, "AppId") }, by, false)) == 0)
                        {
                            Log($"Not superseded by application {Get("SupersededByAppId") ?? Get("SupersededByLegacyId")}");
                        }
                        if (Legacy("Defects", Get("DefectLinkInstanceId"), Get("DefectLinkLegacyInstanceId")) is { } defect)
                        {
                            Add(ItemTabRoutes.LinkItems(store, projectId, "Defects", "DefectId", new[] { (defect, id) }, true, module) is IStatusCodeHttpResult { StatusCode: 404 } ? "DefectSkippedCount" : "DefectsAddedCount");
                        }
                        foreach (var (field, other) in ContactLinks.Where(x => Get(x.Field) != null))
                        {
                            var linked = int.TryParse(Get(field), out var to) ? to : 0;
                            var (on, instanceId, contactId) = other == null ? (module, id, linked) : (other, linked, module == "Contacts" ? id : 0);
                            var contactType = ItemTabRoutes.Menu(store, projectId, settings, Modules[on].Type, "ContactType", int.TryParse(Get("ContactLinkType"), out var typeId) ? typeId : 0, Get("ContactLinkType"));
                            Add(ItemTabRoutes.AddContact(store, projectId, on, instanceId, contactId, contactType) ? "ContactsAddedCount" : "ContactsSkippedCount");
                        }
                        if (Get("DeployUnitName") is var unitName && (unitName != null || Get("DeployUnitSlotTime") != null))
                        {
                            var unit = store.With(projectId, "DeploymentUnits", units => units.Rows.FirstOrDefault(x => unitName != null && string.Equals(Json.Str(x, "DeployUnit"), unitName, StringComparison.OrdinalIgnoreCase)));
                            var joins = Json.Int(item, "DeployUnitId") != Json.Int(unit, "DeployUnitId");
                            if (unit == null || DeployUnitSlotRoutes.Add(store, projectId, module, new List<int> { id }, unit, user) is IStatusCodeHttpResult { StatusCode: 400 })
                            {
                                Log($"Deployment unit {unitName} of {module} not found");
                            }
                            else
                            {
                                Add("DeployUnitsAddedCount", joins ? 1 : 0);
                            }
                            if (unit != null && Get("DeployUnitSlotTime") is { } time)
                            {
                                var booked = DeployUnitSlotRoutes.BookAt(store, projectId, unit, Date(time), new[] { id }, true, false, user)?.Updated.Count ?? 0;
                                Add("DeployUnitsSlotsUpdatedCount", booked);
                                if (booked == 0)
                                {
                                    Log($"Not booked in a slot of {unitName} at {time}");
                                }
                            }
                        }
                        if (Get("NoteText") is { } text)
                        {
                            // The note's process, by id or name.
                            var process = Get("NoteProcess") is { } p ? ItemActionRoutes.Process(store, projectId, module, new JsonObject { ["ProcessId"] = p, ["Process"] = p }).Process : new JsonObject();
                            if (process == null)
                            {
                                Log($"Note not added: process {Get("NoteProcess")} not found");
                            }
                            else
                            {
                                ItemRoutes.AddNotes(store, projectId, module, type, new[] { new JsonObject { ["InstanceId"] = id, ["NoteText"] = text, ["ProcessId"] = Json.Int(process, "ProcessId"), ["NoteDate"] = Date(Get("NoteDate")) } }, c, Get("NoteUserName") ?? user);
                            }
                            Add(process == null ? "NotesSkippedCount" : "NotesAddedCount");
                        }
                        var child = Get("DependencyChildModule");
                        var childType = child == null ? type : int.TryParse(child, out var n) ? n : Modules.GetValueOrDefault(child).Type;
                        if (Legacy(ModuleOf(childType), Get("DependencyChildId"), Get("DependencyChildLegacyId")) is { } dependOn)
                        {
                            var dependencies = ItemTabRoutes.Depend(store, projectId, module, type, id, childType, projectId, new List<int> { dependOn }, true) ?? 0;
                            Add("DependenciesAddedCount", dependencies);
                            if (dependencies == 0)
                            {
                                Log($"No dependency added on {child ?? module} {Get("DependencyChildId") ?? Get("DependencyChildLegacyId")}");
                            }
                        }
                        if (Get("AttachmentFileName") is { } fileName)
                        {
                            var folder = Get("AttachmentSearchFolder") ?? "";
                            var found = Directory.Exists(folder) ? Directory.EnumerateFiles(folder, fileName, SearchOption.AllDirectories).FirstOrDefault() : null;
                            if (store.With(projectId, "Attachments/" + module, a => a.Rows.Any(x => Json.Int(x, "InstanceId") == id && Json.Str(x, "FileNameOrig") == fileName)))
                            {
                                Add("AttachmentsPresentCount");
                            }
                            else if (found == null)
                            {
                                Add("AttachmentsFileNotFoundCount");
                            }
                            else
                            {
                                using var stream = File.OpenRead(found);
                                ItemTabRoutes.Attach(store, projectId, module, type, settings, id, new[] { new FormFile(stream, 0, stream.Length, "file", found) { Headers = new HeaderDictionary(), ContentType = "application/octet-stream" } },
                                    int.TryParse(Get("AttachmentType"), out var attachmentType) ? attachmentType : 0, Get("AttachmentType"), Get("AttachmentAddedBy") ?? user, Date(Get("AttachmentAddedOn")));
                                Add("AttachmentsAddedCount");
                            }
                        }
                    }

                    return With(projectId, t =>
                    {
                        foreach (var (row, cells) in rows)
                        {
                            var item = new JsonObject(Json.Options);
                            foreach (var field in Json.Objects(contract["ImportDetailFields"]))
                            {
                                var value = Cell(cells, field);
                                if (value.Length > 0 || Json.Flag(contract, "ImportBlankFields"))
                                {
                                    item[Json.Str(field, "TargetField")] = value;
                                }
                            }
                            Add("RowsCount");
                            Add("DetailsTotalDataCount", item.Count);
                            var custom = Json.Objects(contract["MatchOnCustom"]).Where(x => Cell(cells, x).Length > 0)
                                .SelectMany(x => ItemActionRoutes.Pick(store, projectId, module, "customformfield", Json.Str(x, "TargetField"), Cell(cells, x))).ToHashSet();
                            var stored = MatchOn(t.Rows, item, keys) ?? t.Rows.FirstOrDefault(x => custom.Contains(Json.Int(x, "Id")));
                            if (stored == null)
                            {
                                Add("ToCreateCount");
                                if (Json.Flag(contract, "CreateIfNotFound"))
                                {
                                    Import(Create(t, module, item, UserName(c)), row, cells);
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
                                Merge(store, projectId, module, stored, item, UserName(c));
                                Import(stored, row, cells);
                            }
                        }
                        if (Json.Int(contract, "MoveToProcessId") > 0)
                        {
                            var move = new JsonObject { ["ProcessId"] = Json.Int(contract, "MoveToProcessId"), ["SubProcessId"] = Json.Int(contract, "MoveToSubProcessId") };
                            if (ItemActionRoutes.Move(store, projectId, module, move, imported, UserName(c)) == null)
                            {
                                report["InvalidDataLog"]!.AsArray().Add($"Process {Json.Int(contract, "MoveToProcessId")} not found");
                            }
                            else
                            {
                                Add("ProcessMovedCount", imported.Count);
                            }
                        }
                        foreach (var blueprint in new[] { "AddToBlueprint1Id", "AddToBlueprint2Id" }.Select(x => Json.Int(contract, x)).Where(x => x > 0))
                        {
                            Placed(ItemActionRoutes.AddToBlueprint(store, projectId, module, imported.Select(x => Json.Int(x, "Id")), blueprint, null, null, false), imported.Count);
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
