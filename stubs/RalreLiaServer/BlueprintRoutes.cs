// Stand-in for the product's REST server: the blueprint tree and the blueprint rules, written from
// the client's calls (Projects/Blueprints.cs). Folders and blueprints are rows of one table,
// "Blueprints" ({ ItemId, ItemName, IsBlueprint, Flags, ParentId }, ParentId null at the root,
// which is folder 0 in the routes); a path joins the names from the root down with '\'.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RalreLia.Stubs.Server
{
    public static class BlueprintRoutes
    {
        private static JsonObject Parent(Table t, JsonObject item) => Json.Int(item, "ParentId") is var id and > 0 ? t.Find("ItemId", id) : null;

        /// <summary>The item and the folders above it, up to the root.</summary>
        private static IEnumerable<JsonObject> Lineage(Table t, JsonObject item)
        {
            for (; item != null; item = Parent(t, item))
            {
                yield return item;
            }
        }

        public static string PathOf(Table t, JsonObject item) => string.Join("\\", Lineage(t, item).Reverse().Select(x => Json.Str(x, "ItemName")));

        /// <summary>
        /// The blueprint (else folder) at a path of names from the root ("\" around and doubled
        /// aside); with create, made with the folders on the way when missing.
        /// </summary>
        public static JsonObject AtPath(Table t, string path, bool blueprint, bool create)
        {
            path = string.Join("\\", (path ?? "").Split('\\', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            return create ? Create(t, 0, path, blueprint) : t.Rows.FirstOrDefault(x => Json.Flag(x, "IsBlueprint") == blueprint && string.Equals(PathOf(t, x), path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The rows of the blueprint tree under the folders: their children, or every level below.</summary>
        public static List<JsonObject> Below(List<JsonObject> tree, IEnumerable<int> folderIds, bool allLevels)
        {
            var below = new List<JsonObject>();
            for (var parents = folderIds.ToHashSet(); parents.Count > 0;)
            {
                var level = tree.Where(x => parents.Contains(Json.Int(x, "ParentId"))).ToList();
                below.AddRange(level);
                parents = allLevels ? level.Select(x => Json.Int(x, "ItemId")).ToHashSet() : new HashSet<int>();
            }
            return below;
        }

        /// <summary>The folders of a folder (0: the root), then its blueprints, by name.</summary>
        private static IEnumerable<JsonObject> Children(Table t, int folderId)
        {
            return t.Rows.Where(x => Json.Int(x, "ParentId") == folderId).OrderBy(x => Json.Flag(x, "IsBlueprint")).ThenBy(x => Json.Str(x, "ItemName"), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The BlueprintTreeItem of an item: with its SubItems, the path of its folder
        /// (ParentItemName) and a short path ("...\Folder\Item").
        /// </summary>
        private static JsonObject Node(Table t, JsonObject item)
        {
            var node = Json.Obj(item);
            var parent = Parent(t, item);
            node["ParentItemName"] = PathOf(t, parent);
            node["MiniPath"] = parent == null ? Json.Str(item, "ItemName") : $"...\\{Json.Str(parent, "ItemName")}\\{Json.Str(item, "ItemName")}";
            node["SubItems"] = SubItems(t, Json.Int(item, "ItemId"));
            return node;
        }

        /// <summary>The BlueprintTreeItems in a folder (0: the root).</summary>
        public static JsonArray SubItems(Table t, int folderId) => new(Children(t, folderId).Select(x => (JsonNode)Node(t, x)).ToArray());

        private static int NewItem(Table t, string name, bool blueprint, JsonNode flags, int folderId)
        {
            return t.Save("ItemId", new JsonObject { ["ItemId"] = 0, ["ItemName"] = name, ["IsBlueprint"] = blueprint, ["Flags"] = flags ?? (JsonNode)0, ["ParentId"] = folderId > 0 ? folderId : (int?)null });
        }

        /// <summary>A tree of BlueprintTreeItems (the --project settings' BlueprintTree) added under a folder.</summary>
        public static void Add(Table t, JsonArray items, int folderId)
        {
            foreach (var item in Json.Objects(items))
            {
                Add(t, item["SubItems"] as JsonArray, NewItem(t, Json.Str(item, "ItemName"), Json.Flag(item, "IsBlueprint"), item["Flags"]?.DeepClone(), folderId));
            }
        }

        /// <summary>
        /// The item at the end of a path under a folder, each missing name on the way made a
        /// folder and the last (when blueprint) a blueprint; null if the folder is none.
        /// </summary>
        private static JsonObject Create(Table t, int folderId, string path, bool blueprint)
        {
            var names = (path ?? "").Split('\\', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            JsonObject item = folderId == 0 ? null : Item(t, folderId, false);
            if (folderId != 0 && item == null || names.Length == 0)
            {
                return null;
            }
            for (var i = 0; i < names.Length; i++)
            {
                var isBlueprint = blueprint && i == names.Length - 1;
                item = Children(t, folderId).FirstOrDefault(x => Json.Flag(x, "IsBlueprint") == isBlueprint && string.Equals(Json.Str(x, "ItemName"), names[i], StringComparison.OrdinalIgnoreCase))
                       ?? t.Find("ItemId", NewItem(t, names[i], isBlueprint, 0, folderId));
                folderId = Json.Int(item, "ItemId");
            }
            return item;
        }

        private static JsonObject Item(Table t, int id, bool blueprint) => t.Find("ItemId", id) is { } item && Json.Flag(item, "IsBlueprint") == blueprint ? item : null;

        /// <summary>The BlueprintView of a blueprint (with its folder) or of a folder (BlueprintId 0).</summary>
        private static JsonObject View(Table t, JsonObject item)
        {
            var blueprint = Json.Flag(item, "IsBlueprint");
            var folder = blueprint ? Parent(t, item) : item;
            return new JsonObject
            {
                ["FolderId"] = Json.Int(folder, "ItemId"), ["Folder"] = Json.Str(folder, "ItemName"), ["FolderPath"] = PathOf(t, folder), ["FolderFlags"] = Flags(folder),
                ["BlueprintId"] = blueprint ? Json.Int(item, "ItemId") : 0, ["BlueprintName"] = blueprint ? Json.Str(item, "ItemName") : null,
                ["BlueprintPath"] = blueprint ? PathOf(t, item) : null, ["BlueprintFlags"] = blueprint ? item["Flags"]?.DeepClone() : 0,
            };
        }

        private static long Flags(JsonObject item) => long.TryParse(Json.Str(item, "Flags"), out var flags) ? flags : 0;

        public static void Map(RouteGroupBuilder api, Store store, JsonObject settings)
        {
            var g = api.MapGroup("/Config/Blueprints");
            T With<T>(int projectId, Func<Table, T> work) => store.With(projectId, "Blueprints", work);
            IResult ViewOf(int projectId, int id, bool blueprint) => With(projectId, t => Item(t, id, blueprint) is { } item ? Json.Send(View(t, item)) : Results.NotFound());

            // A change to one blueprint or folder: true if it is there and the change is allowed.
            IResult Change(int projectId, int id, bool blueprint, Func<Table, JsonObject, bool> change) => With(projectId, t => Json.Send(Item(t, id, blueprint) is { } item && change(t, item)));

            g.MapGet("/{id:int}", (int projectId, int id) => ViewOf(projectId, id, true));
            g.MapGet("/Folder/{id:int}", (int projectId, int id) => ViewOf(projectId, id, false));
            g.MapPost("/ByPath", (int projectId, HttpRequest r) => With(projectId, t =>
                (AtPath(t, r.Headers["path"], true, false) ?? AtPath(t, r.Headers["path"], false, false)) is { } item ? Json.Send(View(t, item)) : Results.NotFound()));

            // Headers startFolderId and recurseFolders: the folders and blueprints in the folder
            // (and in its folders), each followed by what it holds.
            g.MapGet("/List", (int projectId, HttpRequest r) => With(projectId, t =>
            {
                var recurse = Json.Header(r, "recurseFolders");
                IEnumerable<JsonObject> In(int folderId) => Children(t, folderId).SelectMany(x => new[] { x }.Concat(recurse ? In(Json.Int(x, "ItemId")) : Enumerable.Empty<JsonObject>()));
                return Json.Send(new JsonArray(In(int.TryParse(r.Headers["startFolderId"], out var start) ? start : 0).Select(x => (JsonNode)View(t, x)).ToArray()));
            }));

            // The tree from a folder, or from the root: the project, as folder 0.
            g.MapGet("/Tree/{id:int?}", (int projectId, int? id) => With(projectId, t =>
            {
                if (id is > 0)
                {
                    return t.Find("ItemId", id.Value) is { } item ? Json.Send(Node(t, item)) : Results.NotFound();
                }
                var name = Json.Str(AdminRoutes.Settings(store, projectId, settings)["Project"], "ProjectName");
                return Json.Send(new JsonObject { ["ItemId"] = 0, ["ItemName"] = name, ["IsBlueprint"] = false, ["Flags"] = 0, ["MiniPath"] = name, ["SubItems"] = SubItems(t, 0) });
            }));

            // Each NewBlueprintPath: its path under ParentFolderId, folders made as needed; the
            // answer is the blueprints' views (the folder's id for a new folder).
            g.MapPost("/Create", async (int projectId, HttpRequest r) =>
            {
                var paths = Json.Objects(await Json.BodyAsync(r));
                return With(projectId, t => Json.Send(new JsonArray(paths.Select(x => Create(t, Json.Int(x, "ParentFolderId"), Json.Str(x, "Path"), true)).Where(x => x != null).Select(x => (JsonNode)View(t, x)).ToArray())));
            });
            g.MapPost("/Folder/Create", async (int projectId, HttpRequest r) =>
            {
                var path = await Json.BodyAsync(r);
                return With(projectId, t => Json.Send(Json.Int(Create(t, Json.Int(path, "ParentFolderId"), Json.Str(path, "Path"), false), "ItemId")));
            });

            // Body: the blueprint ids; path: the flags set on (or taken off) each of them.
            foreach (var (route, set) in new[] { ("Set", true), ("Unset", false) })
            {
                g.MapPost($"/Flags/{route}/{{flags:long}}", async (int projectId, long flags, HttpRequest r) =>
                {
                    var ids = await Json.IdsAsync(r);
                    return With(projectId, t =>
                    {
                        var items = ids.Select(id => Item(t, id, true)).Where(x => x != null).ToList();
                        items.ForEach(x => x["Flags"] = set ? Flags(x) | flags : Flags(x) & ~flags);
                        return Json.Send(items.Count == ids.Count);
                    });
                });
            }
            foreach (var (route, blueprint) in new[] { ("", true), ("/Folder", false) })
            {
                g.MapPut(route + "/Flags/{id:int}/{flags:long}", (int projectId, int id, long flags) => Change(projectId, id, blueprint, (_, item) =>
                {
                    item["Flags"] = flags;
                    return true;
                }));
                g.MapPut(route + "/Rename/{id:int}/{name}", (int projectId, int id, string name) => Change(projectId, id, blueprint, (_, item) =>
                {
                    if (name.Trim().Length == 0)
                    {
                        return false;
                    }
                    item["ItemName"] = name.Trim();
                    return true;
                }));

                // A folder is not moved into itself or a folder below it.
                g.MapPut(route + "/Move/{id:int}/{to:int}", (int projectId, int id, int to) => Change(projectId, id, blueprint, (t, item) =>
                {
                    var folder = Item(t, to, false);
                    if (to != 0 && (folder == null || Lineage(t, folder).Contains(item)))
                    {
                        return false;
                    }
                    item["ParentId"] = to > 0 ? to : (int?)null;
                    return true;
                }));

                // A folder goes with all it holds; items lose the blueprints removed.
                g.MapPost(route + "/Remove/{id:int}", (int projectId, int id) => Change(projectId, id, blueprint, (t, item) =>
                {
                    var removed = t.Rows.Where(x => Lineage(t, x).Contains(item)).ToList();
                    var ids = removed.Select(x => Json.Int(x, "ItemId")).ToHashSet();
                    t.Rows.RemoveAll(removed.Contains);
                    foreach (var module in ModuleRoutes.Modules.Keys)
                    {
                        store.With(projectId, "ItemBlueprints/" + module, b => b.Rows.RemoveAll(x => ids.Contains(Json.Int(x, "BlueprintId"))));
                    }
                    return true;
                }));
            }

            AdminRoutes.MapRows(api, store, "/Config/Blueprints/Rules/Get", "/Config/Blueprints/Rules/CreateUpdate", "BlueprintRules", "BlueprintRuleId");
        }
    }
}
