// Stand-in for the product's REST server: the portal's settings, pages, wrappers, blocks and
// auth rules, and the surveys and test types, written from the client's calls in
// Projects/Portal.cs and Projects/Surveys.cs. Each answers from what the client stored before.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Stubs.Server
{
    public static class PortalRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // A module's portal and self-schedule settings: those last saved, else none but its ids.
            foreach (var (path, table) in new[] { ("Portal", "PortalSettings"), ("SelfSchedule", "SelfSchedule") })
            {
                api.MapGet($"/Config/Portal/{path}/{{moduleId:int}}", (int projectId, int moduleId) => store.With(projectId, table, t =>
                    Json.Send(t.Find("ModuleId", moduleId) ?? new JsonObject { ["ProjectId"] = projectId, ["ModuleId"] = moduleId })));
                api.MapPost($"/Config/Portal/{path}/Update", async (int projectId, HttpRequest r) =>
                {
                    var row = Json.Obj(await Json.BodyAsync(r));
                    row["ProjectId"] = projectId;
                    return store.With(projectId, table, t =>
                    {
                        t.Remove("ModuleId", Json.Int(row, "ModuleId"));
                        t.Rows.Add(row);
                        return Json.Send(row);
                    });
                });
            }

            // Pages, wrappers, blocks and auth rules (tables Portal{Kind}s, ids {Kind}Id): list, get,
            // save (id 0: a new one; the message's InstanceId is the id) and delete (the id in a
            // header), which also takes the deleted block or rule out of the wrappers using it.
            foreach (var kind in new[] { "Page", "Wrapper", "Block", "AuthRule" })
            {
                var (table, idName) = ($"Portal{kind}s", kind + "Id");
                if (kind != "Block")
                {
                    api.MapGet($"/Config/Portal/{kind}/List", (int projectId) => store.With(projectId, table, t => Json.Send(Json.Array(t.Rows))));
                }
                api.MapGet($"/Config/Portal/{kind}/{{id:int}}", (int projectId, int id) => store.With(projectId, table, t => t.Find(idName, id) is { } row ? Json.Send(row) : Results.NotFound()));
                api.MapPost($"/Config/Portal/{kind}/Save", async (int projectId, HttpRequest r) =>
                {
                    var row = Json.Obj(await Json.BodyAsync(r));
                    row["ProjectId"] = projectId;
                    row["LastModifiedDate"] = DateTime.Now;
                    return store.With(projectId, table, t => t.Save(idName, row) is var id and > 0 ? Json.Send(RegistryRoutes.Msg($"{kind} saved", true, id)) : Json.Message($"{kind} not found", 3, null, 404));
                });
                api.MapPost($"/Config/Portal/{kind}/Delete", (int projectId, HttpRequest r) => store.With(projectId, table, t =>
                {
                    if (!int.TryParse(r.Headers[char.ToLowerInvariant(idName[0]) + idName[1..]], out var id) || !t.Remove(idName, id))
                    {
                        return Json.Message($"{kind} not found", 3, null, 404);
                    }
                    store.With(projectId, "PortalWrappers", w => w.Rows.SelectMany(x => x.Where(p => p.Key.EndsWith(idName) && Json.Int(x, p.Key) == id).Select(p => (Wrapper: x, p.Key))).ToList())
                        .ForEach(x => x.Wrapper[x.Key] = null);
                    return Json.Send(RegistryRoutes.Msg($"{kind} deleted", true, id));
                }));
            }

            // The block list is grouped by BlockType (PortalBlockTypes), with the auth rules.
            var groups = new[] { "BannerBlocks", "NavBarBlocks", "CssBlocks", "JsBlocks", "FooterBlocks", "HtmlHeadBlocks" };
            api.MapGet("/Config/Portal/Block/List", (int projectId) => store.With(projectId, "PortalBlocks", t =>
            {
                var lists = new JsonObject(groups.Select((name, i) => KeyValuePair.Create(name, (JsonNode)Json.Array(t.Rows.Where(x => Json.Int(x, "BlockType") == i + 1)))));
                lists["AuthRules"] = store.With(projectId, "PortalAuthRules", rules => Json.Array(rules.Rows));
                return Json.Send(lists);
            }));

            MapSurveys(api, store, "Survey", "Surveys", "surveyName");
            MapSurveys(api, store, "TestType", "TestTypes", "testTypeName");
        }

        /// <summary>
        /// Surveys and test types of a module (SurveyId): get by id or (POST) by name, list, create,
        /// update, export as a pack (a zip holding the JSON), import a pack as a new one, remove.
        /// A test type's sign-off form is a section of the TestSignOffTab custom form
        /// (CustomFormSectionId): made with it, and carried in its pack.
        /// </summary>
        private static void MapSurveys(RouteGroupBuilder api, Store store, string kind, string table, string nameHeader)
        {
            var root = "/Config/Portal/" + kind;
            var signOff = kind == "TestType";
            JsonObject Find(Table t, int moduleId, int id) => t.Rows.FirstOrDefault(x => Json.Int(x, "SurveyId") == id && Json.Int(x, "ModuleId") == moduleId);
            IResult Send(JsonObject row) => row == null ? Results.NotFound() : Json.Send(row);

            // A new one: its sign-off form made and pointed at first.
            JsonObject Add(int projectId, JsonObject row, JsonObject section)
            {
                if (signOff)
                {
                    section ??= new JsonObject { ["SectionName"] = Json.Str(row, "SurveyName"), ["IsVisible"] = true };
                    section["SectionId"] = 0;
                    CustomFormRoutes.FieldsOf(section).ToList().ForEach(f => f["FieldId"] = 0);
                    section["CustomFormId"] = CustomFormTypes.TestSignOffTab.Id;
                    row["CustomFormSectionId"] = store.With(projectId, "CustomForms", t => CustomFormRoutes.SaveSection(t, section));
                }
                row["SurveyId"] = 0;
                store.With(projectId, table, t => t.Save("SurveyId", row));
                return row;
            }

            api.MapGet(root + "/{moduleId:int}/{id:int}", (int projectId, int moduleId, int id) => store.With(projectId, table, t => Send(Find(t, moduleId, id))));
            api.MapPost(root + "/{moduleId:int}/{name}", (int projectId, int moduleId, string name) => store.With(projectId, table, t =>
                Send(t.Rows.FirstOrDefault(x => Json.Int(x, "ModuleId") == moduleId && string.Equals(Json.Str(x, "SurveyName"), name, StringComparison.OrdinalIgnoreCase)))));
            api.MapGet(root + "/{moduleId:int}/List", (int projectId, int moduleId) => store.With(projectId, table, t => Json.Send(Json.Array(t.Rows.Where(x => Json.Int(x, "ModuleId") == moduleId)))));
            api.MapPost(root + "/{moduleId:int}/Create", (int projectId, int moduleId, HttpRequest r) =>
                Json.Send(Add(projectId, new JsonObject { ["ModuleId"] = moduleId, ["SurveyName"] = r.Headers[nameHeader].ToString(), ["IsEnabled"] = true }, null)));
            api.MapPost(root + "/Update", async (int projectId, HttpRequest r) =>
            {
                var row = Json.Obj(await Json.BodyAsync(r));
                return store.With(projectId, table, t => Send(t.Save("SurveyId", row) > 0 ? row : null));
            });
            api.MapDelete(root + "/{moduleId:int}/Remove/{id:int}", (int projectId, int moduleId, int id) => store.With(projectId, table, t =>
                t.Rows.Remove(Find(t, moduleId, id)) ? Results.Ok() : Results.NotFound()));

            api.MapGet(root + "/Export/{id:int}", (int projectId, int id) =>
            {
                var row = Json.Obj(store.With(projectId, table, t => t.Find("SurveyId", id)));
                if (signOff)
                {
                    row["Section"] = store.With(projectId, "CustomForms", t => Json.Obj(t.Find("SectionId", Json.Int(row, "CustomFormSectionId"))));
                }
                return Json.Int(row, "SurveyId") == 0 ? Results.NotFound() : RegistryRoutes.Zip(Json.Str(row, "SurveyName") + ".json", row.ToJsonString());
            });
            api.MapPost(root + "/Import", async (int projectId, HttpRequest r) =>
            {
                var row = await RegistryRoutes.UploadAsync(r, true);
                if (row == null)
                {
                    return Json.Message($"Not a {kind} pack", 3, null, 400);
                }
                var section = row["Section"] as JsonObject;
                row.Remove("Section");
                var id = Json.Int(Add(projectId, row, section), "SurveyId");
                return Json.Send(RegistryRoutes.Msg($"'{Json.Str(row, "SurveyName")}' imported", true, id));
            });
        }
    }
}
