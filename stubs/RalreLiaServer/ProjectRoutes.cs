// Stand-in for the product's REST server: dashboards and user messages, written from the
// client's calls (Modules/Dashboards.cs; Projects/Accounts.cs CheckMessages and SendMessages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Project.Reporting.Support;

namespace RalreLia.Stubs.Server
{
    public static class ProjectRoutes
    {
        /// <summary>The name of each module's data source on a DashboardPanel (Use{name}DataSource, {name}DataSourceJson).</summary>
        private static readonly Dictionary<int, string> PanelSources = new()
        {
            [1] = "Apps", [2] = "Users", [3] = "Devices", [4] = "Mail", [5] = "Bespoke", [6] = "DeployUnit", [8] = "Defects", [14] = "Tasks",
        };

        /// <summary>A message (table "Messages") to the users of those names, or to every user of the project (to null).</summary>
        public static void Send(Store store, int projectId, JsonNode message, IEnumerable<string> to) => store.With(projectId, "Messages", t =>
        {
            t.Rows.Add(new JsonObject { ["Id"] = t.NextId(), ["Sent"] = DateTime.Now, ["Message"] = message, ["To"] = to == null ? null : new JsonArray(to.Select(x => (JsonNode)x).ToArray()) });
            return t;
        });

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
            // config/0: the caller's default dashboard (IsDefault), else an empty one.
            d.MapGet("/config/{id:int}", (int projectId, int id, HttpContext c) => Dashboards(projectId, t => (id != 0 ? Find(t, id)
                : t.Rows.FirstOrDefault(x => Json.Flag(x, "IsDefault") && string.Equals(Json.Str(x, "OwnedById"), UserId(c), StringComparison.OrdinalIgnoreCase))
                  ?? new JsonObject { ["Title"] = "New Dashboard", ["Panels"] = new JsonArray() }) is { } found ? Json.Send(found) : Results.NotFound()));
            d.MapDelete("/config/{id:int}", (int projectId, int id) => Dashboards(projectId, t =>
                t.Rows.Remove(Find(t, id)) ? Json.Message("Dashboard deleted") : Json.Message($"Dashboard {id} not found", 3, null, 400)));

            // A DashboardId of 0 saves a new dashboard, owned by the caller unless OwnedById is
            // given; otherwise it replaces the stored one. Panels and widgets (panel items) of a new
            // dashboard, and those saved without an id, get one. The reply's Tag is the id.
            d.MapPost("/config", async (int projectId, HttpContext c) =>
            {
                var dashboard = Json.Obj(await Json.BodyAsync(c.Request));
                return Dashboards(projectId, t =>
                {
                    var id = Json.Int(dashboard, "DashboardId");
                    var fresh = id == 0;
                    if (fresh)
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
                    foreach (var panel in (dashboard["Panels"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        panel["DashboardId"] = id;
                        panel["PanelId"] = Json.Int(panel, "PanelId") is var p and > 0 && !fresh ? p : t.NextId();
                        foreach (var item in (panel["PanelItems"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                        {
                            item["ItemId"] = Json.Int(item, "ItemId") is var i and > 0 && !fresh ? i : t.NextId();
                        }
                    }
                    t.Rows.Add(dashboard);
                    return Json.Message($"{Json.Str(dashboard, "Title")} saved", 1, id);
                });
            });
            // content/panel/{id}: for each widget (panel item) of the panel, the items of its module
            // that its data source picks (All: every item; Panel: the panel's data source of that
            // module, when it uses one; Custom: its own), counted by category: Process, or
            // SubProcess when the widget's variant names it. content/widget/{id}: the ids of the
            // widget's items of the categoryId header's category, for a new report (DmrId 0).
            IEnumerable<JsonObject> Panels(Table t) => t.Rows.SelectMany(x => Json.Objects(x["Panels"]));
            List<(string Category, int Id)> Widget(int projectId, JsonObject panel, JsonObject item)
            {
                var source = PanelSources.GetValueOrDefault(Json.Int(item, "ModuleId"));
                var json = Json.Str(item, "DataSourceType") switch
                {
                    "Custom" => Json.Str(item, "DataSourceJson"),
                    "Panel" when Json.Flag(panel, $"Use{source}DataSource") => Json.Str(panel, $"{source}DataSourceJson"),
                    _ => null,
                };
                var field = Json.Str(item, "SelectedVariant")?.Contains("SubProcess", StringComparison.OrdinalIgnoreCase) == true ? "SubProcess" : "Process";
                return ReportRoutes.Items(store, projectId, Json.Int(item, "ModuleId"), new ReportDataSource(json)).Select(x => (Json.Str(x, field) ?? "", ReportRoutes.Id(x))).ToList();
            }
            d.MapGet("/content/panel/{id:int}", (int projectId, int id) => Dashboards(projectId, t =>
            {
                var panel = Panels(t).FirstOrDefault(x => Json.Int(x, "PanelId") == id);
                if (panel == null)
                {
                    return Results.NotFound();
                }
                var data = Json.Objects(panel["PanelItems"]).SelectMany(item => Widget(projectId, panel, item).GroupBy(x => x.Category).Select(g => (JsonNode)new JsonObject
                {
                    ["ItemId"] = Json.Int(item, "ItemId"), ["CategoryId"] = g.Key, ["Category"] = g.Key, ["Total"] = g.Count(), ["ChartToolTip"] = $"{g.Key}: {g.Count()}",
                }));
                return Json.Send(new JsonObject { ["PanelId"] = id, ["IsFromCache"] = false, ["GeneratedAt"] = DateTime.Now, ["WidgetData"] = new JsonArray(data.ToArray()) });
            }));
            d.MapGet("/content/widget/{id:int}", (int projectId, int id, HttpRequest r) => Dashboards(projectId, t =>
            {
                var panel = Panels(t).FirstOrDefault(x => Json.Objects(x["PanelItems"]).Any(i => Json.Int(i, "ItemId") == id));
                var item = Json.Objects(panel?["PanelItems"]).FirstOrDefault(x => Json.Int(x, "ItemId") == id);
                return Json.Send(item == null ? new JsonObject { ["IsSuccess"] = false, ["ErrMessage"] = $"Widget {id} not found" } : new JsonObject
                {
                    ["IsSuccess"] = true, ["ModuleId"] = Json.Int(item, "ModuleId"), ["DmrId"] = 0,
                    ["Ids"] = new JsonArray(Widget(projectId, panel, item).Where(x => x.Category == r.Headers["categoryId"].ToString()).Select(x => (JsonNode)x.Id).ToArray()),
                });
            }));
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
            // sinceDateTime that the caller has not had yet (all of them with includeDelivered),
            // of those sent to some users only the caller's.
            api.MapPost("/Account/SendMessages", async (int projectId, HttpRequest r) =>
            {
                Send(store, projectId, await Json.BodyAsync(r), null);
                return Results.Ok();
            });
            api.MapGet("/Account/CheckMessages", (int projectId, HttpContext c) => store.With(projectId, "Messages", t =>
            {
                var since = Accounts.ParseDate(c.Request.Headers["sinceDateTime"].ToString()) ?? DateTime.MinValue;
                var rows = t.Rows.Where(x => (DateTime)x["Sent"]! >= since && (Json.Header(c.Request, "includeDelivered") || !t.Seen.Contains($"{x["Id"]}:{ModuleRoutes.UserName(c)}"))
                    && (x["To"] is not JsonArray to || to.Any(n => string.Equals(n?.ToString(), ModuleRoutes.UserName(c), StringComparison.OrdinalIgnoreCase)))).ToList();
                rows.ForEach(x => t.Seen.Add($"{x["Id"]}:{ModuleRoutes.UserName(c)}"));
                return Json.Send(Json.Array(rows.Select(x => x["Message"])));
            }));
        }
    }
}
