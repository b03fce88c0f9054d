// Stand-in for the product's REST server: dashboards and user messages, written from the
// client's calls (Modules/Dashboards.cs; Projects/Accounts.cs CheckMessages and SendMessages).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RalreLia.Stubs.Server
{
    public static class ProjectRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts)
        {
            static string UserId(HttpContext c) => Json.Str((JsonObject)c.Items["user"], "UserId");
            static JsonObject Find(Table t, int id) => t.Rows.FirstOrDefault(x => Json.Int(x, "DashboardId") == id);
            T Dashboards<T>(int projectId, Func<Table, T> work) => store.With(projectId, "Dashboards", work);

            // list/my: owned (OwnedById) by the caller; list/all; list/{username}: by that user.
            var d = api.MapGroup("/Dashboards");
            d.MapGet("/list/{who}", (int projectId, string who, HttpContext c) =>
            {
                var owner = who.Equals("my", StringComparison.OrdinalIgnoreCase) ? UserId(c) : Json.Str(accounts.Find(who), "UserId");
                return Dashboards(projectId, t => Json.Send(Json.Array(t.Rows.Where(x =>
                    who.Equals("all", StringComparison.OrdinalIgnoreCase) || string.Equals(Json.Str(x, "OwnedById"), owner, StringComparison.OrdinalIgnoreCase)))));
            });
            d.MapGet("/config/{id:int}", (int projectId, int id) => Dashboards(projectId, t => Find(t, id) is { } found ? Json.Send(found) : Results.NotFound()));
            d.MapDelete("/config/{id:int}", (int projectId, int id) => Dashboards(projectId, t =>
                t.Rows.Remove(Find(t, id)) ? Json.Message("Dashboard deleted") : Json.Message($"Dashboard {id} not found", 3, null, 400)));

            // A DashboardId of 0 saves a new dashboard, owned by the caller unless OwnedById is
            // given; otherwise it replaces the stored one. The reply's Tag is the id.
            d.MapPost("/config", async (int projectId, HttpContext c) =>
            {
                var dashboard = Json.Obj(await Json.BodyAsync(c.Request));
                return Dashboards(projectId, t =>
                {
                    var id = Json.Int(dashboard, "DashboardId");
                    if (id == 0)
                    {
                        dashboard["DashboardId"] = id = t.NextId();
                        if (!Guid.TryParse(Json.Str(dashboard, "OwnedById"), out var owner) || owner == Guid.Empty)
                        {
                            dashboard["OwnedById"] = UserId(c);
                        }
                    }
                    else if (!t.Rows.Remove(Find(t, id)))
                    {
                        return Json.Message($"Dashboard {id} not found", 3, null, 400);
                    }
                    t.Rows.Add(dashboard);
                    return Json.Message($"{Json.Str(dashboard, "Title")} saved", 1, id);
                });
            });
            d.MapPost("/config/NewOwner", (int projectId, HttpRequest r) => Dashboards(projectId, t =>
            {
                var found = int.TryParse(r.Headers["dashboardId"], out var id) ? Find(t, id) : null;
                if (found == null || !Guid.TryParse(r.Headers["ownerId"], out var owner))
                {
                    return Json.Message("Dashboard or owner not found", 3, null, 400);
                }
                found["OwnedById"] = owner.ToString();
                return Json.Message("Dashboard owner changed");
            }));

            // A message goes to every user of the project. CheckMessages answers those sent since
            // sinceDateTime that the caller has not had yet (all of them with includeDelivered).
            api.MapPost("/Account/SendMessages", async (int projectId, HttpRequest r) =>
            {
                var message = await Json.BodyAsync(r);
                return store.With(projectId, "Messages", t =>
                {
                    t.Rows.Add(new JsonObject { ["Id"] = t.NextId(), ["Sent"] = DateTime.Now, ["Message"] = message });
                    return Results.Ok();
                });
            });
            api.MapGet("/Account/CheckMessages", (int projectId, HttpContext c) => store.With(projectId, "Messages", t =>
            {
                var since = Accounts.ParseDate(c.Request.Headers["sinceDateTime"].ToString()) ?? DateTime.MinValue;
                var rows = t.Rows.Where(x => (DateTime)x["Sent"]! >= since && (Json.Header(c.Request, "includeDelivered") || !t.Seen.Contains($"{x["Id"]}:{ModuleRoutes.UserName(c)}"))).ToList();
                rows.ForEach(x => t.Seen.Add($"{x["Id"]}:{ModuleRoutes.UserName(c)}"));
                return Json.Send(Json.Array(rows.Select(x => x["Message"])));
            }));
        }
    }
}
