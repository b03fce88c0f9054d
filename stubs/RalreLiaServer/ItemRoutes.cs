// Stand-in for the product's REST server: an item's notes and the links between items (each
// change to a link kept in its history), written from the client's calls (Modules/Shared/Notes.cs
// and Modules/Shared/Links.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Enum;

namespace RalreLia.Stubs.Server
{
    public static class ItemRoutes
    {
        /// <summary>
        /// NewNotes added to a module's items, each stored once per instance (InstanceIds, else
        /// InstanceId) as a NoteDto: NoteText becomes Note, NoteDate LastModifiedDate (now if not
        /// given), UserId AddedByUserId (the caller if not given), with a new NoteId and AddedBy
        /// (the user); null fields are left out. The users it alerts get a message (Alert). The
        /// answer is the new NoteIds.
        /// </summary>
        public static JsonArray AddNotes(Store store, int projectId, string module, int type, IEnumerable<JsonObject> newNotes, HttpContext c, string user) => store.With(projectId, "Notes/" + module, t =>
        {
            var ids = new JsonArray();
            foreach (var newNote in newNotes)
            {
                foreach (var instanceId in Json.Ids(newNote["InstanceIds"]) is { Count: > 0 } many ? many : new List<int> { Json.Int(newNote, "InstanceId") })
                {
                    var note = Json.Obj(newNote);
                    foreach (var field in note.Where(p => p.Value == null).Select(p => p.Key).Concat(new[] { "InstanceIds", "NoteText", "NoteDate", "UserId" }).ToList())
                    {
                        note.Remove(field);
                    }
                    note["NoteId"] = t.NextId();
                    note["InstanceId"] = instanceId;
                    note["ModuleId"] = type;
                    note["Note"] = newNote["NoteText"]?.DeepClone();
                    note["LastModifiedDate"] = newNote["NoteDate"]?.DeepClone() ?? DateTime.Now;
                    note["AddedByUserId"] = newNote["UserId"]?.DeepClone() ?? Json.Str((JsonObject)c.Items["user"], "UserId");
                    note["AddedBy"] = user;
                    t.Rows.Add(note);
                    Alert(store, projectId, module, note, user);
                    ids.Add(Json.Int(note, "NoteId"));
                }
            }
            return ids;
        });

        /// <summary>A message (ProjectRoutes.Send) about the note to each user its AlertUserNames (comma separated) names.</summary>
        private static void Alert(Store store, int projectId, string module, JsonObject note, string user)
        {
            var names = (Json.Str(note, "AlertUserNames") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (names.Length > 0)
            {
                ProjectRoutes.Send(store, projectId, new JsonObject
                {
                    ["Header"] = $"{user}: a note on {ItemTabRoutes.TitleOf(store, projectId, module, Json.Int(note, "InstanceId"))}", ["Content"] = Json.Str(note, "Note"), ["Status"] = 0,
                    ["ProjectId"] = projectId, ["ModuleId"] = Json.Int(note, "ModuleId"), ["InstanceId"] = Json.Int(note, "InstanceId"),
                }, names);
            }
        }

        /// <summary>Notes of one module's items, added by the caller (AddNotes).</summary>
        public static void MapNotes(RouteGroupBuilder g, Store store, string module, int type)
        {
            var name = "Notes/" + module;
            g.MapGet("/Notes/{instanceId:int}", (int projectId, int instanceId) =>
                store.With(projectId, name, t => Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, "InstanceId") == instanceId)))));

            foreach (var route in new[] { "/Notes/Add", "/Notes/AddMany" })
            {
                g.MapPost(route, async (int projectId, HttpContext c) =>
                {
                    var body = await Json.BodyAsync(c.Request);
                    var ids = AddNotes(store, projectId, module, type, route.EndsWith("Many") ? Json.Objects(body) : new List<JsonObject> { Json.Obj(body) }, c, ModuleRoutes.UserName(c));
                    return Json.Message($"{ids.Count} note(s) added", 1, ids);
                });
            }

            // Body NoteDto, as the note's edit window sends it: its text, ProcessId, SubProcessId,
            // IsPublic and AlertUserNames are stored, and those users alerted.
            g.MapPost("/Notes/Update", async (int projectId, HttpRequest r) =>
            {
                var note = Json.Obj(await Json.BodyAsync(r));
                return store.With(projectId, name, t =>
                {
                    var stored = t.Rows.FirstOrDefault(x => Json.Int(x, "NoteId") == Json.Int(note, "NoteId"));
                    if (stored == null)
                    {
                        return Json.Message("Note not found", 3, null, 400);
                    }
                    foreach (var field in new[] { "Note", "ProcessId", "SubProcessId", "IsPublic", "AlertUserNames" })
                    {
                        stored[field] = note[field]?.DeepClone();
                    }
                    stored["LastModifiedDate"] = DateTime.Now;
                    Alert(store, projectId, module, stored, ModuleRoutes.UserName(r.HttpContext));
                    return Json.Message("Note updated", 1, Json.Int(stored, "NoteId"));
                });
            });
            g.MapDelete("/Notes/Remove/{instanceId:int}/{noteId:int}", (int projectId, int instanceId, int noteId) => store.With(projectId, name, t =>
                t.Rows.RemoveAll(x => Json.Int(x, "NoteId") == noteId && Json.Int(x, "InstanceId") == instanceId) > 0 ? Json.Message("Note removed") : Json.Message("Note not found", 3, null, 400)));
        }

        private static readonly (string Header, string Key)[] Includes =
            { ("includeApps", "AppId"), ("includeUsers", "MigrationId"), ("includeDevices", "DeviceId"), ("includeMailboxes", "MailId"), ("includeBespoke", "BespokeId") };

        private static string KeyOf(int moduleType) => ModuleRoutes.Modules.Values.FirstOrDefault(x => x.Type == moduleType).Key;

        /// <summary>
        /// The links grid's columns for the item of each module a link joins: the columns read
        /// from that item's own fields (column, field), and the prefix of its Process, SubProcess
        /// and ProcessStatus columns (AppProcess, UserSubProcess...).
        /// </summary>
        private static readonly (string Key, string Prefix, (string Column, string Field)[] Fields)[] LinkedItemColumns =
        {
            ("AppId", "App", new[] { ("AppVendor", "AppVendor"), ("AppName", "AppName"), ("AppVersion", "AppVersion") }),
            ("MigrationId", "User", new[] { ("FirstName", "FirstName"), ("LastName", "LastName"), ("SamAccount", "SamAccount"), ("Domain", "Domain") }),
            ("DeviceId", "Device", new[] { ("HostName", "HostName"), ("DeviceDomain", "Domain"), ("OperatingSystem", "OperatingSystem") }),
            ("MailId", "Mail", new[] { ("MailName1", "MailName1"), ("MailName2", "MailName2"), ("MailName3", "MailName3") }),
            ("BespokeId", "Bespoke", new[] { ("BespokeName1", "BespokeName1"), ("BespokeName2", "BespokeName2"), ("BespokeName3", "BespokeName3") }),
        };

        /// <summary>
        /// A link row with the columns of each item it joins, read from that item as it is stored
        /// now, and its ProcessStatus (ItemTabRoutes.ProcessStatusOf); a column whose field the
        /// item has not stored is left out.
        /// </summary>
        public static JsonObject WithLinkedItems(Store store, int projectId, JsonObject link)
        {
            var row = Json.Obj(link);
            foreach (var (key, prefix, fields) in LinkedItemColumns.Where(x => link[x.Key] != null))
            {
                var module = ModuleRoutes.Modules.First(m => m.Value.Key == key).Key;
                var item = store.With(projectId, module, t => t.Rows.FirstOrDefault(x => Json.Int(x, key) == Json.Int(link, key)));
                foreach (var (column, field) in fields.Concat(new[] { "Process", "SubProcess" }.Select(f => (prefix + f, f))))
                {
                    if (item?[field] != null)
                    {
                        row[column] = item[field].DeepClone();
                    }
                }
                if (item != null && ItemTabRoutes.ProcessStatusOf(store, projectId, module, item) is { } status)
                {
                    row[prefix + "ProcessStatus"] = status;
                }
            }
            return row;
        }

        /// <summary>
        /// A change to a link (Add, Reject, UnReject, Delete, LastUsedDate) recorded in
        /// "History/Links" as a LinksHistoryView row: the keys of the items it joins, with their
        /// titles (ApplicationTitle, UserMigrationTitle, DeviceTitle, MailMigrationTitle, BespokeTitle).
        /// </summary>
        public static void LinkHistory(Store store, int projectId, JsonObject link, string action, string user)
        {
            var row = new JsonObject { ["LinkId"] = Json.Int(link, "LinkId"), ["Action"] = action, ["IsRejected"] = Json.Flag(link, "IsRejected"), ["IsDeleted"] = action == "Delete" };
            if (action == "Delete")
            {
                row["DeletedDate"] = DateTime.Now;
                row["DeletedBy"] = user;
            }
            foreach (var (key, title) in new[] { ("AppId", "ApplicationTitle"), ("MigrationId", "UserMigrationTitle"), ("DeviceId", "DeviceTitle"), ("MailId", "MailMigrationTitle"), ("BespokeId", "BespokeTitle") }.Where(x => link[x.Item1] != null))
            {
                row[key] = Json.Int(link, key);
                row[title] = ItemTabRoutes.TitleOf(store, projectId, ModuleRoutes.Modules.First(m => m.Value.Key == key).Key, Json.Int(link, key));
            }
            ItemTabRoutes.History(store, projectId, "History/Links", user, row);
        }

        /// <summary>
        /// The part of a link a partial change is to: where the link joins other items besides
        /// the one of key and those of others, those of others leave it for a link of their own
        /// with key's item, which is answered; else the link itself.
        /// </summary>
        public static JsonObject Part(Table links, JsonObject link, string key, IList<string> others)
        {
            if (!ModuleRoutes.Modules.Values.Any(m => m.Key != key && !others.Contains(m.Key) && link[m.Key] != null))
            {
                return link;
            }
            var part = new JsonObject { ["LinkId"] = links.NextId(), [key] = Json.Int(link, key), ["IsRejected"] = Json.Flag(link, "IsRejected") };
            foreach (var other in others)
            {
                part[other] = Json.Int(link, other);
                link.Remove(other);
            }
            links.Rows.Add(part);
            return part;
        }

        /// <summary>
        /// Links of a project, one table for every module: a row holds the key of each item it
        /// joins (AppId, MigrationId, DeviceId...), a LinkId and IsRejected.
        /// </summary>
        public static void MapLinks(RouteGroupBuilder g, Store store, string key)
        {
            // The links of one item, to the modules whose include header is not False, each with
            // the columns of the items it joins. Links to archived or deleted items come only with
            // includeArchiveDeleted, to pending applications only with includePendingQueue; without
            // appPreRationalisation a superseded application's links are those of the one that
            // superseded it.
            g.MapGet("/Links/{instanceId:int}", (int projectId, int instanceId, HttpRequest r) => store.With(projectId, "Links", t =>
            {
                bool Off(string header) => r.Headers[header].ToString().Equals("False", StringComparison.OrdinalIgnoreCase);
                var by = Json.Header(r, "appPreRationalisation") ? new Dictionary<int, int>() : ReportRoutes.SupersededBy(store, projectId);
                JsonObject Current(JsonObject link)
                {
                    var row = Json.Obj(link);
                    if (link["AppId"] != null)
                    {
                        row["AppId"] = ReportRoutes.Supersedence(by, Json.Int(link, "AppId")).DefaultIfEmpty(Json.Int(link, "AppId")).Last();
                    }
                    return row;
                }
                bool Shown(JsonObject item) => (Json.Header(r, "includeArchiveDeleted") || !Json.Flag(item, "IsArchived") && !Json.Flag(item, "IsDeleted"))
                    && (Json.Header(r, "includePendingQueue") || Json.Int(item, "AppStatusId") != (int)AppStatus.Pending);
                return Json.Send(Json.Array(t.Rows.Select(Current).Where(x => Json.Int(x, key) == instanceId && !(Off("includeRejectedLinks") && Json.Flag(x, "IsRejected"))
                    && Includes.Where(i => i.Key != key && x[i.Key] != null).ToList() is var others && (others.Count == 0 || others.Any(i => !Off(i.Header)))
                    && others.All(i => Shown(ItemTabRoutes.Item(store, projectId, ModuleRoutes.Modules.First(m => m.Value.Key == i.Key).Key, Json.Int(x, i.Key)))))
                    .Select(x => WithLinkedItems(store, projectId, x))));
            }));

            // Body AddLinksDto: a link from each LinkFromIds item to each LinkToIds item (and to
            // each LinkToIds2 item, when there are any); a link already there is not added again.
            foreach (var route in new[] { "/Links/Add", "/Links/AddMulti" })
            {
                g.MapPost(route, async (int projectId, HttpRequest r) =>
                {
                    var dto = Json.Obj(await Json.BodyAsync(r));
                    var sides = new List<(string Key, List<int> Ids)> { (key, Json.Ids(dto["LinkFromIds"])), (KeyOf(Json.Int(dto, "LinkToModuleType")), Json.Ids(dto["LinkToIds"])) };
                    if (dto["LinkToIds2"] is JsonArray { Count: > 0 })
                    {
                        sides.Add((KeyOf(Json.Int(dto, "LinkToModuleType2")), Json.Ids(dto["LinkToIds2"])));
                    }
                    if (sides.Any(x => x.Key == null))
                    {
                        return Json.Message("Unknown module type", 3, null, 400);
                    }
                    var links = sides.Aggregate(new[] { new JsonObject() }.AsEnumerable(), (rows, side) => rows.SelectMany(row => side.Ids.Select(id =>
                    {
                        var link = Json.Obj(row);
                        link[side.Key] = id;
                        return link;
                    }))).ToList();
                    return store.With(projectId, "Links", t =>
                    {
                        var added = links.Where(link => !t.Rows.Any(x => link.All(p => Json.Int(x, p.Key) == (int)p.Value!))).ToList();
                        foreach (var link in added)
                        {
                            link["LinkId"] = t.NextId();
                            link["IsRejected"] = false;
                            t.Rows.Add(link);
                            LinkHistory(store, projectId, link, "Add", ModuleRoutes.UserName(r.HttpContext));
                        }
                        return Json.Message($"{added.Count} link(s) added");
                    });
                });
            }

            // Reject, UnReject, Delete or LastUsedDate the links chosen by: Direct, body = link ids;
            // Items, headers fromId and *ModuleType, body = that module's item ids; Module, body =
            // this module's item ids, all their links to *ModuleType; Module/*Specific, body =
            // { fromId: [item ids] }. A link is changed whole unless *WholeLink is False (Part).
            g.MapPost("/Links/{scope}/{action}", async (int projectId, string scope, string action, HttpRequest r) =>
            {
                var body = await Json.BodyAsync(r);
                var typeHeader = r.Headers.Keys.FirstOrDefault(h => h.EndsWith("ModuleType", StringComparison.OrdinalIgnoreCase));
                var other = typeHeader != null && int.TryParse(r.Headers[typeHeader], out var type) ? KeyOf(type) : null;
                var fromId = int.TryParse(r.Headers["fromId"], out var f) ? f : 0;
                var change = action.ToLowerInvariant().Replace("specific", "");
                var partial = r.Headers.Keys.FirstOrDefault(h => h.EndsWith("WholeLink", StringComparison.OrdinalIgnoreCase)) is { } whole && !Json.Header(r, whole);
                Func<JsonObject, bool> pick = (scope.ToLowerInvariant(), action.EndsWith("Specific", StringComparison.OrdinalIgnoreCase), other != null) switch
                {
                    ("direct", false, _) => x => Json.Ids(body).Contains(Json.Int(x, "LinkId")),
                    ("items", false, true) => x => Json.Int(x, key) == fromId && Json.Ids(body).Contains(Json.Int(x, other)),
                    ("module", false, true) => x => Json.Ids(body).Contains(Json.Int(x, key)) && x[other] != null,
                    ("module", true, true) => x => Json.Ids(body?[Json.Int(x, key).ToString()]).Contains(Json.Int(x, other)),
                    _ => null,
                };
                if (pick == null || !new[] { "reject", "unreject", "delete", "lastuseddate" }.Contains(change))
                {
                    return Results.NotFound();
                }
                return store.With(projectId, "Links", t =>
                {
                    var rows = t.Rows.Where(pick).ToList();
                    foreach (var row in rows.Select(x => partial ? Part(t, x, key, new[] { other }) : x))
                    {
                        if (change == "delete")
                        {
                            t.Rows.Remove(row);
                        }
                        else if (change == "lastuseddate")
                        {
                            row["LastUsedDate"] = Accounts.ParseDate(r.Headers["LastUsedDate"].ToString());
                        }
                        else
                        {
                            row["IsRejected"] = change == "reject";
                        }
                        LinkHistory(store, projectId, row, action.Replace("Specific", "", StringComparison.OrdinalIgnoreCase), ModuleRoutes.UserName(r.HttpContext));
                    }
                    return Json.Message($"{rows.Count} link(s): {action}");
                });
            });
        }
    }
}
