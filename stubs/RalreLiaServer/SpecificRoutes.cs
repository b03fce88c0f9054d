// Stand-in for the product's REST server: the module-specific routes, written from the client's
// calls in Modules/Specific (ApplicationRationalisation.cs and Applications.cs, ContactCrud.cs,
// TasksCrud.cs) and Modules/Common.cs. The deployment-unit slots are in DeployUnitSlotRoutes.cs,
// the link import, tags and search in LinkRoutes.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Applications.AppConfidenceEngine;

namespace RalreLia.Stubs.Server
{
    public static class SpecificRoutes
    {
        /// <summary>The client's DTOs read from and written to JSON, names matched without regard to case.</summary>
        internal static readonly JsonSerializerOptions Dto = new() { PropertyNameCaseInsensitive = true };

        /// <summary>A stored date (written as a DateTime or an ISO 8601 string).</summary>
        internal static DateTime? Date(JsonNode node, string name) => node?[name] is JsonValue v && v.TryGetValue(out DateTime date) ? date : null;

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            MapRationalisation(api.MapGroup("/Applications"), store);
            MapContacts(api.MapGroup("/Contacts"), store);
            MapTasks(api.MapGroup("/Tasks"), store, settings);

            // Session files are what the server's scripts leave for the client to download (a
            // message's DownloadSessionKey); no script host runs here, so there are none: a 404 that
            // says so, as a text file (the client reads a file's name from Content-Disposition).
            api.MapGet("/Common/Session/Download/{sessionId}", (string sessionId, HttpResponse response) =>
            {
                response.Headers.ContentDisposition = $"attachment; filename=\"{sessionId}.txt\"";
                return Results.Text($"No session file {sessionId}", "text/plain", null, 404);
            });

            DeployUnitSlotRoutes.Map(api, store);
            LinkRoutes.Map(api, store, settings);
        }

        /// <summary>"{done} of {count} {what}": a success when all were done, else a warning.</summary>
        internal static IResult Counted(int done, int count, string what) => Json.Message($"{done} of {count} {what}", done == count ? 1 : 2);

        /// <summary>Fields set on an application as ModuleRoutes sets them, each change in its history.</summary>
        private static void Set(Store store, int projectId, string user, JsonObject app, JsonObject fields) => ModuleRoutes.Merge(store, projectId, "Applications", app, fields, user);

        private static void SetStatus(Store store, int projectId, string user, JsonObject app, AppStatus status) =>
            Set(store, projectId, user, app, new JsonObject { ["AppStatusId"] = (int)status, ["AppStatus"] = status.ToString() });

        /// <summary>
        /// Supersedes the applications to toAppId (null: their supersedence is cleared), setting
        /// SupersededBy and SupersededTo (the target's vendor, name and version), and moves them to
        /// Rationalised when asked. No application is superseded to itself or to one not stored.
        /// The answer is how many were changed.
        /// </summary>
        internal static int Supersede(Store store, int projectId, string user, Table apps, IEnumerable<int> fromIds, int? toAppId, bool rationalise)
        {
            var to = toAppId is { } id ? apps.Find("AppId", id) : null;
            if (toAppId != null && to == null)
            {
                return 0;
            }
            var done = 0;
            foreach (var app in fromIds.Where(x => x != toAppId).Select(x => apps.Find("AppId", x)).Where(x => x != null))
            {
                Set(store, projectId, user, app, new JsonObject
                {
                    ["SupersededBy"] = toAppId,
                    ["SupersededTo"] = to == null ? null : string.Join(" ", new[] { "AppVendor", "AppName", "AppVersion" }.Select(f => Json.Str(to, f)).Where(x => !string.IsNullOrWhiteSpace(x))),
                });
                if (rationalise)
                {
                    SetStatus(store, projectId, user, app, AppStatus.Rationalised);
                }
                done++;
            }
            return done;
        }

        private static string Norm(string text) => Regex.Replace(text ?? "", @"\s+", " ").Trim().ToLowerInvariant();

        /// <summary>A version's numbers, padded, so that ordinal order is version order (2.10 after 2.9).</summary>
        private static string VersionKey(JsonObject app) => string.Concat(Regex.Matches(Json.Str(app, "AppVersion") ?? "", @"\d+").Select(m => m.Value.PadLeft(10, '0') + "."));

        /// <summary>
        /// The app confidence engine's recommendations, computed from the stored applications. An
        /// application's namesakes are those (not deleted) of the same vendor and name, case and
        /// spacing aside; each of its values is recommended as most of them give it (so a blank one
        /// is filled in), the version trimmed, and the newest version of them is recommended
        /// Accepted, the others Superseded to it. Each item comes with the id of that newest one.
        /// </summary>
        private static List<(AceApproveItem Item, int NewestId)> Recommend(Table apps, IEnumerable<int> ids)
        {
            return ids.Distinct().Select(id => apps.Find("AppId", id)).Where(x => x != null).Select(app =>
            {
                var namesakes = apps.Rows.Where(x => (x == app || !Json.Flag(x, "IsDeleted")) && new[] { "AppVendor", "AppName" }.All(f => Norm(Json.Str(x, f)) == Norm(Json.Str(app, f)))).ToList();
                string Usual(string field) => namesakes.Select(x => Json.Str(x, field)?.Trim()).Where(x => !string.IsNullOrEmpty(x)).GroupBy(x => x).OrderByDescending(x => x.Count()).FirstOrDefault()?.Key;
                var id = Json.Int(app, "AppId");
                var newest = Json.Int(namesakes.OrderBy(VersionKey, StringComparer.Ordinal).ThenBy(x => Json.Int(x, "AppId")).Last(), "AppId");
                return (new AceApproveItem
                {
                    AppId = id,
                    AppVendor = Json.Str(app, "AppVendor"), AppVendorTo = Usual("AppVendor"),
                    AppName = Json.Str(app, "AppName"), AppNameTo = Usual("AppName"),
                    AppVersion = Json.Str(app, "AppVersion"), AppVersionTo = Json.Str(app, "AppVersion")?.Trim(),
                    AppEdition = Json.Str(app, "AppEdition"), AppEditionTo = Usual("AppEdition"),
                    AceCategory = Json.Str(app, "AceCategory"), AceCategoryTo = Usual("AceCategory"),
                    AceDescription = Json.Str(app, "AceDescription"), AceDescriptionTo = Usual("AceDescription"),
                    AppStatus = Json.Int(app, "SupersededBy") is var by and > 0 && by != id ? "Superseded" : Json.Str(app, "AppStatus"),
                    AppStatusToEnum = id == newest ? AppStatusToEnum.Accepted : AppStatusToEnum.Superseded,
                }, newest);
            }).ToList();
        }

        /// <summary>The engine's hash of each stored application's vendor, name and version.</summary>
        private static JsonNode Hashes(Store store, int projectId) => store.With(projectId, "Applications", t => new JsonArray(t.Rows.Where(x => !Json.Flag(x, "IsDeleted")).Select(x => (JsonNode)new JsonObject
        {
            ["AppId"] = Json.Int(x, "AppId"),
            ["AppHash"] = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|", new[] { "AppVendor", "AppName", "AppVersion" }.Select(f => Norm(Json.Str(x, f))))))),
        }).ToArray()));

        private static void MapRationalisation(RouteGroupBuilder g, Store store)
        {
            // Body: the application ids; headers toAppId (blank: their supersedence is cleared) and
            // moveFromIdsToRationalised.
            g.MapPost("/Supersede", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                var to = int.TryParse(r.Headers["toAppId"], out var id) ? id : (int?)null;
                return store.With(projectId, "Applications", t => Counted(Supersede(store, projectId, ModuleRoutes.UserName(r.HttpContext), t, ids, to, Json.Header(r, "moveFromIdsToRationalised")), ids.Count, to == null ? "application(s) no longer superseded" : $"application(s) superseded to {to}"));
            });

            // Body: BulkSupersedeApps { FromAppIds, ToAppId } list; header moveFromIdsToRationalised.
            g.MapPost("/SupersedeBulk", async (int projectId, HttpRequest r) =>
            {
                var bulk = Json.Objects(await Json.BodyAsync(r));
                return store.With(projectId, "Applications", t => Counted(bulk.Sum(x => Supersede(store, projectId, ModuleRoutes.UserName(r.HttpContext), t, Json.Ids(x["FromAppIds"]), x["ToAppId"] == null ? null : Json.Int(x, "ToAppId"), Json.Header(r, "moveFromIdsToRationalised"))),
                    bulk.Sum(x => Json.Ids(x["FromAppIds"]).Count), "application(s) superseded"));
            });

            // Body: the application ids, given the route's AppStatusId and AppStatus.
            foreach (var (route, status) in new[] { ("Accept", AppStatus.Accepted), ("Reject", AppStatus.Rejected), ("Pending", AppStatus.Pending), ("Rationalise", AppStatus.Rationalised) })
            {
                g.MapPost("/" + route, async (int projectId, HttpRequest r) =>
                {
                    var ids = await Json.IdsAsync(r);
                    return store.With(projectId, "Applications", t =>
                    {
                        var apps = ids.Select(id => t.Find("AppId", id)).Where(x => x != null).ToList();
                        apps.ForEach(x => SetStatus(store, projectId, ModuleRoutes.UserName(r.HttpContext), x, status));
                        return Counted(apps.Count, ids.Count, "application(s) " + status);
                    });
                });
            }

            // Body: the application ids; the answer is the AceReport of their recommendations.
            g.MapPost("/AppConfidenceEngine/GetRecommendations", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                return store.With(projectId, "Applications", t => Json.Send(JsonSerializer.SerializeToNode(new AceReport { IsSuccess = true, Items = Recommend(t, ids).Select(x => x.Item).ToList() })));
            });

            // Body: the AceApproveItem list (as a JSON string). Each approved value is taken, and an
            // approved status applied: Accepted or Rejected, or Superseded to the newest namesake.
            g.MapPost("/AppConfidenceEngine/ApproveRecommendations", async (int projectId, HttpRequest r) =>
            {
                var items = (await Json.BodyAsync(r)).Deserialize<List<AceApproveItem>>(Dto) ?? new List<AceApproveItem>();
                var user = ModuleRoutes.UserName(r.HttpContext);
                return store.With(projectId, "Applications", t =>
                {
                    var newest = Recommend(t, items.Select(x => x.AppId)).ToDictionary(x => x.Item.AppId, x => x.NewestId);
                    var approved = items.Where(x => x.AnyApprovals() && newest.ContainsKey(x.AppId)).ToList();
                    foreach (var item in approved)
                    {
                        var app = t.Find("AppId", item.AppId);
                        Set(store, projectId, user, app, new JsonObject(new[]
                        {
                            (item.ApproveAppVendor, "AppVendor", item.AppVendorTo), (item.ApproveAppName, "AppName", item.AppNameTo), (item.ApproveAppVersion, "AppVersion", item.AppVersionTo),
                            (item.ApproveAppEdition, "AppEdition", item.AppEditionTo), (item.ApproveAceCategory, "AceCategory", item.AceCategoryTo), (item.ApproveAceDescription, "AceDescription", item.AceDescriptionTo),
                        }.Where(x => x.Item1).Select(x => KeyValuePair.Create(x.Item2, (JsonNode)x.Item3))));
                        if (item.ApproveStatus && item.AppStatusToEnum == AppStatusToEnum.Superseded)
                        {
                            Supersede(store, projectId, user, t, new[] { item.AppId }, newest[item.AppId], true);
                        }
                        else if (item.ApproveStatus && item.AppStatusToEnum != AppStatusToEnum.NotSet)
                        {
                            SetStatus(store, projectId, user, app, item.AppStatusToEnum == AppStatusToEnum.Accepted ? AppStatus.Accepted : AppStatus.Rejected);
                        }
                    }
                    return Counted(approved.Count, items.Count, "application(s) changed as approved");
                });
            });

            // The engine's cloud sync is an outside service, not set up here: the sync stops at
            // IsEnabled, and a downloaded packet would change nothing. The hash cache and the packet
            // to upload are the stored applications' hashes.
            g.MapGet("/AppConfidenceEngine/IsEnabled", () => Json.Message("The App Confidence Engine cloud sync is not set up on this server.", 2));
            g.MapPost("/AppConfidenceEngine/CloudSyncDown", () => Json.Message("The App Confidence Engine cloud sync is not set up on this server.", 2));
            g.MapGet("/AppConfidenceEngine/CloudSyncUp", (int projectId) => Json.Send(new JsonObject { ["CustomerId"] = projectId.ToString(), ["Items"] = Hashes(store, projectId) }));
            g.MapGet("/AppConfidenceEngine/AppsHashCache", (int projectId) => Json.Send(Hashes(store, projectId)));
            g.MapGet("/AppConfidenceEngine/AppsHashCacheExists", (int projectId) => Json.Send(Hashes(store, projectId).AsArray().Count > 0));
        }

        /// <summary>
        /// Contacts and the items they are attached to: an item's contacts tab (ItemTabRoutes) keeps,
        /// per module, table "ItemContacts/{module}" of ContactInstance rows { Id, InstanceId,
        /// ContactId, ContactTypeId, ContactType }.
        /// </summary>
        private static void MapContacts(RouteGroupBuilder g, Store store)
        {
            List<(string Module, int Type, JsonObject Row)> Attached(int projectId, int contactId) => ModuleRoutes.Modules.SelectMany(m =>
                store.With(projectId, "ItemContacts/" + m.Key, t => t.Rows.Where(x => Json.Int(x, "ContactId") == contactId).Select(x => (m.Key, m.Value.Type, x)).ToList())).ToList();

            // The contacts (not deleted); with header includeRelatedCount True each has RelatedCount,
            // the number of items it is attached to.
            g.MapPost("/All", (int projectId, HttpRequest r) => store.With(projectId, "Contacts", t => Json.Send(Json.Array(t.Rows.Where(x => !Json.Flag(x, "IsDeleted")).Select(x =>
            {
                var row = Json.Obj(x);
                if (Json.Header(r, "includeRelatedCount"))
                {
                    row["RelatedCount"] = Attached(projectId, Json.Int(x, "ContactId")).Count;
                }
                return row;
            })))));

            // Header searchTerm: the contacts with it in any value, and with includeUserMigrations
            // True the user migrations too, as ContactSearchViewDto (ModuleId 12 or 2).
            g.MapPost("/SearchInstanceContacts", (int projectId, HttpRequest r) =>
            {
                var term = r.Headers["searchTerm"].ToString();
                var modules = Json.Header(r, "includeUserMigrations") ? new[] { "Contacts", "UserMigrations" } : new[] { "Contacts" };
                return Json.Send(new JsonArray(modules.SelectMany(m => store.With(projectId, m, t => t.Rows.Where(x => !Json.Flag(x, "IsDeleted") && term.Length > 0 && Json.HasText(x, term)).Select(x => (JsonNode)new JsonObject
                {
                    ["ModuleId"] = ModuleRoutes.Modules[m].Type, ["ContactId"] = Json.Int(x, "ContactId"), ["MigrationId"] = Json.Int(x, "MigrationId"),
                    ["FirstName"] = Json.Str(x, "FirstName"), ["LastName"] = Json.Str(x, "LastName"), ["Email"] = Json.Str(x, "Email"),
                }).ToList())).ToArray()));
            });

            // The items a contact is attached to, as ContactRelatedItem { ModuleId, InstanceId, Title, ContactType }.
            g.MapGet("/Related/{contactId:int}", (int projectId, int contactId) => Json.Send(new JsonArray(Attached(projectId, contactId).Select(x => (JsonNode)new JsonObject
            {
                ["ModuleId"] = x.Type, ["InstanceId"] = Json.Int(x.Row, "InstanceId"), ["ContactType"] = Json.Str(x.Row, "ContactType"),
                ["Title"] = store.With(projectId, x.Module, t => t.Find("Id", Json.Int(x.Row, "InstanceId")) is { } item ? CommonRoutes.TitleOf(item) : null),
            }).ToArray())));

            // The contacts attached to a user migration.
            g.MapGet("/ByMigration/{migrationId:int}", (int projectId, int migrationId) =>
            {
                var ids = ItemTabRoutes.ContactsOf(store, projectId, "UserMigrations", migrationId).Select(x => Json.Int(x, "ContactId")).ToHashSet();
                return store.With(projectId, "Contacts", t => Json.Send(Json.Array(t.Rows.Where(x => ids.Contains(Json.Int(x, "ContactId"))))));
            });
        }

        /// <summary>A task's tags: TagIdList and TagList, its tags' ids and names (comma separated, in the same order), and TagIds.</summary>
        private static void MapTasks(RouteGroupBuilder g, Store store, JsonObject settings)
        {
            // Body: the task ids; headers tagId, tagName and useName (True: the tag is the value
            // named tagName of the Tasks module's "Tag" dropdown menu).
            foreach (var add in new[] { true, false })
            {
                g.MapPost(add ? "/Tags/Add" : "/Tags/Remove", async (int projectId, HttpRequest r) =>
                {
                    var ids = await Json.IdsAsync(r);
                    var name = r.Headers["tagName"].ToString();
                    var tagId = !Json.Header(r, "useName") ? (int.TryParse(r.Headers["tagId"], out var given) ? given : 0)
                        : ItemTabRoutes.Menu(store, projectId, settings, (int)ModuleType.Tasks, "Tag", 0, name).Id;
                    if (tagId == 0)
                    {
                        return Json.Message($"No task tag {name}", 3, null, 400);
                    }
                    return store.With(projectId, "Tasks", t =>
                    {
                        var tasks = ids.Select(id => t.Find("TaskId", id)).Where(x => x != null).ToList();
                        foreach (var task in tasks)
                        {
                            var names = (Json.Str(task, "TagList") ?? "").Split(',');
                            var tags = (Json.Str(task, "TagIdList") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select((x, i) => (Id: int.Parse(x), Name: names.ElementAtOrDefault(i)))
                                .Where(x => x.Id != tagId).Concat(add ? new[] { (Id: tagId, Name: name) } : new (int Id, string Name)[0]).ToList();
                            ModuleRoutes.Merge(store, projectId, "Tasks", task, new JsonObject
                            {
                                ["TagIdList"] = string.Join(",", tags.Select(x => x.Id)), ["TagList"] = string.Join(",", tags.Select(x => x.Name)),
                                ["TagIds"] = new JsonArray(tags.Select(x => (JsonNode)x.Id).ToArray()),
                            }, ModuleRoutes.UserName(r.HttpContext));
                        }
                        return Counted(tasks.Count, ids.Count, add ? $"task(s) tagged {name}" : $"task(s) untagged {name}");
                    });
                });
            }

            // The items a task was made for (NewTask LinkedModuleId and LinkedInstanceIds) and those
            // it was added to later ({module}/Tasks/AddExisting: ItemActionRoutes.Pick "task"), as
            // TaskLinkedItems.
            g.MapGet("/LinkedItems/{taskId:int}", (int projectId, int taskId) =>
            {
                var task = store.With(projectId, "Tasks", t => t.Find("TaskId", taskId));
                return Json.Send(new JsonArray(ModuleRoutes.Modules.SelectMany(m =>
                {
                    var ids = ItemActionRoutes.Pick(store, projectId, m.Key, "task", taskId.ToString(), "");
                    ids.UnionWith(Json.Int(task, "LinkedModuleId") == m.Value.Type ? Json.Ids(task["LinkedInstanceIds"]) : new List<int>());
                    return store.With(projectId, m.Key, t => ids.Select(id => t.Find("Id", id)).Where(x => x != null).Select(x => (JsonNode)new JsonObject
                    {
                        ["ProjectId"] = projectId, ["TaskId"] = taskId, ["TaskTitle"] = Json.Str(task, "Subject"), ["ModuleName"] = m.Key, ["ModuleId"] = m.Value.Type,
                        ["InstanceId"] = Json.Int(x, "Id"), ["InstanceTitle"] = CommonRoutes.TitleOf(x), ["InstanceName"] = Json.Str(x, "ItemName") ?? CommonRoutes.TitleOf(x),
                        ["ProcessName"] = Json.Str(x, "Process"), ["SubProcessName"] = Json.Str(x, "SubProcess"), ["ProcessStatus"] = ItemTabRoutes.ProcessStatusOf(store, projectId, m.Key, x),
                    }).ToList());
                }).ToArray()));
            });
        }
    }
}
