// Stand-in for the product's REST server: the global search, the email queue and the user's alert
// preferences, written from the client's calls (Modules/Common.cs, Modules/Shared/Emails.cs
// ShareItemsViaEmail, Projects/MyPrefs.cs). Each answers from what the client stored before. The
// project settings are AdminRoutes'.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RalreLia.Stubs.Server
{
    public static class CommonRoutes
    {
        /// <summary>An item's Title, else its ItemName, else its first *Name property that has text.</summary>
        public static string TitleOf(JsonObject item)
        {
            return new[] { Json.Str(item, "Title"), Json.Str(item, "ItemName") }
                .Concat(item.Where(p => p.Key.EndsWith("Name", StringComparison.OrdinalIgnoreCase)).Select(p => Json.Str(item, p.Key)))
                .FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
        }

        /// <summary>
        /// An email queued (table "EmailQueue") to be sent at a time (now if none), noting the
        /// template it came from (0: none). Answers its row.
        /// </summary>
        public static JsonObject Enqueue(Table queue, int moduleId, int instanceId, string to, string subject, string body, DateTime? at = null, int templateId = 0)
        {
            var email = new JsonObject
            {
                ["EmailCentreId"] = queue.NextId(), ["ModuleId"] = moduleId, ["InstanceId"] = instanceId, ["EmailTo"] = to, ["Subject"] = subject,
                ["Body"] = body, ["ScheduleSendAt"] = at ?? DateTime.Now, ["SentDate"] = null, ["IsSent"] = false, ["TemplateId"] = templateId,
            };
            queue.Rows.Add(email);
            return email;
        }

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            // The items of every module (not deleted) with the term in any of their values; header
            // projectId names another project of the caller's to search instead (0 = this one).
            api.MapGet("/Common/GlobalSearch", (int projectId, HttpContext c) =>
            {
                var term = c.Request.Headers["searchTerm"].ToString();
                var other = int.TryParse(c.Request.Headers["projectId"], out var o) ? o : 0;
                if (other > 0 && Accounts.ResolveProject((JsonObject)c.Items["user"], other) != other)
                {
                    return Results.StatusCode(403);
                }
                var hits = new JsonArray();
                foreach (var (module, (key, type)) in ModuleRoutes.Modules)
                {
                    store.With(other > 0 ? other : projectId, module, t =>
                    {
                        foreach (var item in t.Rows.Where(x => !Json.Flag(x, "IsDeleted") && term.Length > 0 && Json.HasText(x, term)))
                        {
                            hits.Add(new JsonObject { ["Id"] = Json.Int(item, key), ["ModuleId"] = type, ["Module"] = module, ["Title"] = TitleOf(item) });
                        }
                        return 0;
                    });
                }
                return Json.Send(new JsonObject { ["SearchText"] = term, ["Results"] = hits });
            });

            // Sharing items by email queues one email per user and item, to the user's Email (else
            // the user name as given), due now; the queue lists them by ScheduleSendAt.
            foreach (var (module, (_, type)) in ModuleRoutes.Modules)
            {
                api.MapPost($"/{module}/Email/Share/Items", async (int projectId, HttpContext c) =>
                {
                    var share = Json.Obj(await Json.BodyAsync(c.Request));
                    var items = store.With(projectId, module, t => Json.Ids(share["InstanceIds"]).Select(id => t.Rows.FirstOrDefault(x => Json.Int(x, "Id") == id)).Where(x => x != null).ToList());
                    var to = Json.Array(share["SendToUsers"] as JsonArray ?? new JsonArray()).Select(x => x?.ToString()).ToList();
                    return store.With(projectId, "EmailQueue", t =>
                    {
                        foreach (var (user, item) in to.SelectMany(u => items.Select(i => (u, i))))
                        {
                            Enqueue(t, type, Json.Int(item, "Id"), Json.Str(accounts.Find(user), "Email") ?? user, $"{ModuleRoutes.UserName(c)} shared: {TitleOf(item)}", Json.Str(share, "MessageToUsers"));
                        }
                        return Json.Message($"{to.Count * items.Count} email(s) queued", to.Count > 0 && items.Count > 0 ? 1 : 2);
                    });
                });
            }

            // Header emailMessageId: that email; else those due between rangeStart and rangeEnd.
            api.MapGet("/Common/EmailQueue", (int projectId, HttpRequest r) => store.With(projectId, "EmailQueue", t =>
            {
                if (int.TryParse(r.Headers["emailMessageId"], out var id))
                {
                    return t.Rows.FirstOrDefault(x => Json.Int(x, "EmailCentreId") == id) is { } email ? Json.Send(email) : Results.NotFound();
                }
                var (start, end) = (Accounts.ParseDate(r.Headers["rangeStart"]) ?? DateTime.MinValue, Accounts.ParseDate(r.Headers["rangeEnd"]) ?? DateTime.MaxValue);
                return Json.Send(Json.Array(t.Rows.Where(x => (DateTime)x["ScheduleSendAt"]! is var at && at >= start && at <= end)));
            }));
            api.MapPost("/Common/EmailQueue/Remove", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                return store.With(projectId, "EmailQueue", t => Json.Message($"{t.Rows.RemoveAll(x => ids.Contains(Json.Int(x, "EmailCentreId")) && !Json.Flag(x, "IsSent"))} email(s) removed"));
            });

            // The unsent emails chosen are spread evenly from scheduleSendAt (now if blank) over
            // spreadOverHours.
            api.MapPost("/Common/EmailQueue/Reschedule", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                var at = Accounts.ParseDate(r.Headers["scheduleSendAt"]) ?? DateTime.Now;
                var hours = int.TryParse(r.Headers["spreadOverHours"], out var h) ? h : 0;
                return store.With(projectId, "EmailQueue", t =>
                {
                    var emails = t.Rows.Where(x => ids.Contains(Json.Int(x, "EmailCentreId")) && !Json.Flag(x, "IsSent")).ToList();
                    for (var i = 0; i < emails.Count; i++)
                    {
                        emails[i]["ScheduleSendAt"] = at.AddHours((double)hours * i / emails.Count);
                    }
                    return Json.Message($"{emails.Count} email(s) rescheduled");
                });
            });

            // The caller's own Events, Reports and Dashboards alerts. An update with AlertId 0 adds
            // one, with DeleteThis removes it, else replaces it; the reply's Tag is the AlertId.
            var kinds = new[] { "Events", "Reports", "Dashboards" };
            api.MapGet("/Config/MyPrefs/{kind}", (int projectId, string kind, HttpContext c) => !kinds.Contains(kind) ? Results.NotFound()
                : store.With(projectId, "MyPrefs/" + kind, t => Json.Send(Json.Array(t.Rows.Where(x => t.Owner[Json.Int(x, "AlertId")] == ModuleRoutes.UserName(c))))));
            api.MapPost("/Config/MyPrefs/{kind}/Update", async (int projectId, string kind, HttpContext c) =>
            {
                var alert = Json.Obj(await Json.BodyAsync(c.Request));
                return !kinds.Contains(kind) ? Results.NotFound() : store.With(projectId, "MyPrefs/" + kind, t =>
                {
                    var id = Json.Int(alert, "AlertId");
                    var stored = t.Rows.FirstOrDefault(x => Json.Int(x, "AlertId") == id && t.Owner[id] == ModuleRoutes.UserName(c));
                    if (id != 0 && stored == null)
                    {
                        return Json.Message($"Alert {id} not found", 3, null, 400);
                    }
                    t.Rows.Remove(stored);
                    if (Json.Flag(alert, "DeleteThis"))
                    {
                        return Json.Message("Alert removed", 1, id);
                    }
                    if (id == 0)
                    {
                        alert["AlertId"] = id = t.NextId();
                        t.Owner[id] = ModuleRoutes.UserName(c);
                    }
                    t.Rows.Add(alert);
                    return Json.Message("Alert saved", 1, id);
                });
            });
        }
    }
}
