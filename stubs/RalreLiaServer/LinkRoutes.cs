// Stand-in for the product's REST server: importing links from a sheet or a list of rows, their
// tags and the link search, written from the client's calls in Projects/Links.cs. The links are the
// rows of table "Links" that ItemRoutes.MapLinks keeps: the key of each item a link joins (AppId,
// MigrationId, DeviceId, MailId, BespokeId), a LinkId from the table's counter and IsRejected; a
// link's tags are its TagIds and Tags, and LinkTags (the names, comma separated) for the grid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Import;
using RalreLia.Shared.Project.Links;

namespace RalreLia.Stubs.Server
{
    public static class LinkRoutes
    {
        /// <summary>The modules a link joins, in the order of the import contract's field lists, each with the log's count of items it created.</summary>
        private static readonly (string Module, string Key, ModuleType Type, Action<LinkImportLog> Created)[] Sides =
        {
            ("Applications", "AppId", ModuleType.Applications, x => x.CreatedAppsCount++), ("UserMigrations", "MigrationId", ModuleType.UserMigrations, x => x.CreatedUsersCount++),
            ("Devices", "DeviceId", ModuleType.Devices, x => x.CreatedDevicesCount++), ("Mailboxes", "MailId", ModuleType.Mailboxes, x => x.CreatedMailboxCount++),
            ("Bespoke", "BespokeId", ModuleType.BespokeModule, x => x.CreatedBespokeCount++),
        };

        private static List<ImportContractField>[] FieldLists(ImportLinksContract c) => new[] { c.AppLinkFields, c.UserLinkFields, c.DeviceLinkFields, c.MailboxLinkFields, c.BespokeLinkFields };

        /// <summary>The project's link tags (CoreSettings LinkTagsVisible, as Config/Project/Get answers them).</summary>
        private static List<(int Id, string Name)> TagMenu(Store store, int projectId, JsonObject settings) =>
            Json.Objects(AdminRoutes.Settings(store, projectId, settings)["Project"]?["LinkTagsVisible"]).Select(x => (Json.Int(x, "MenuItemId"), Json.Str(x, "ItemValue"))).ToList();

        /// <summary>A link tag given by id (else by name): the project's tag of that id or name, else as given.</summary>
        private static (int Id, string Name) Tag(List<(int Id, string Name)> menu, int id, string name) =>
            menu.FirstOrDefault(x => id > 0 ? x.Id == id : string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)) is (_, not null) tag ? tag : (id, name);

        private static List<(int Id, string Name)> TagsOf(JsonObject link) => Json.Ids(link["TagIds"]).Zip(Json.Array(link["Tags"] as JsonArray ?? new JsonArray()).Select(x => x?.ToString())).ToList();

        /// <summary>Adds the tags to the link (once each), or removes them.</summary>
        private static void SetTags(JsonObject link, IEnumerable<(int Id, string Name)> tags, bool add)
        {
            var now = TagsOf(link).Except(tags).Concat(add ? tags : Enumerable.Empty<(int Id, string Name)>()).Distinct().ToList();
            link["TagIds"] = new JsonArray(now.Select(x => (JsonNode)x.Id).ToArray());
            link["Tags"] = new JsonArray(now.Select(x => (JsonNode)x.Name).ToArray());
            link["LinkTags"] = string.Join(", ", now.Select(x => x.Name));
        }

        /// <summary>
        /// Imports links, one a row: the row names items by field values (an item matches when it
        /// has all of them, case aside), or a link by LinkId. An item not found is created
        /// (ModuleRoutes.Create) when its module's create flag is set (an application as Pending
        /// with pending), else the row is invalid, as it is for an archived or deleted item. A row
        /// of two items or more then creates their link unless there is one of exactly them
        /// (Create), or rejects or deletes the links that join them all (DeletePartial: only their
        /// part of a link that joins more), each change in the links' history; the tags and
        /// LastUsedDate go on each link created or found. A preview changes nothing; the answer is
        /// the LinkImportLog.
        /// </summary>
        private static LinkImportLog Import(Store store, int projectId, string user, List<(Dictionary<string, string>[] Fields, int LinkId, DateTime? LastUsed, string Text)> rows,
            ImportLinkActions action, bool[] create, bool pending, List<(int, string)> tags, bool preview)
        {
            var log = new LinkImportLog();
            return store.With(projectId, "Links", links =>
            {
                foreach (var row in rows)
                {
                    log.LinksCount++;
                    var keys = new JsonObject();
                    for (var i = 0; i < Sides.Length; i++)
                    {
                        var (module, key, type, created) = Sides[i];
                        var fields = row.Fields[i];
                        var (status, id) = fields.Count == 0 ? (LinkLookupStatus.NotSet, 0) : store.With(projectId, module, t =>
                        {
                            if (t.Rows.FirstOrDefault(x => fields.All(f => string.Equals(Json.Str(x, f.Key), f.Value, StringComparison.OrdinalIgnoreCase))) is { } item)
                            {
                                return Json.Flag(item, "IsArchived") || Json.Flag(item, "IsDeleted") ? (LinkLookupStatus.Blocked, 0) : (LinkLookupStatus.Found, Json.Int(item, key));
                            }
                            if (!create[i])
                            {
                                return (LinkLookupStatus.NotFound, 0);
                            }
                            created(log);
                            var made = new JsonObject(fields.Where(f => f.Key != key).Select(f => KeyValuePair.Create(f.Key, (JsonNode)f.Value)), Json.Options);
                            if (type == ModuleType.Applications && pending)
                            {
                                made["AppStatusId"] = (int)AppStatus.Pending;
                                made["AppStatus"] = AppStatus.Pending.ToString();
                            }
                            return (LinkLookupStatus.Found, preview ? 0 : Json.Int(ModuleRoutes.Create(t, module, made, user), "Id"));
                        });
                        if (status is LinkLookupStatus.NotFound or LinkLookupStatus.Blocked)
                        {
                            log.AddInvalidEntry(type, status, $"{module}: {string.Join(", ", fields.Select(f => $"{f.Key} {f.Value}"))}");
                        }
                        else if (status == LinkLookupStatus.Found)
                        {
                            keys[key] = id;
                        }
                    }
                    if (keys.Count < row.Fields.Count(x => x.Count > 0))
                    {
                        log.InvalidLinksCount++;
                        log.BadLinksInfo.Add(row.Text);
                        continue;
                    }
                    if (keys.Count < 2 && row.LinkId == 0)
                    {
                        log.NotEnoughDataCount++;
                        log.NotEnoughData.Add(row.Text);
                        continue;
                    }
                    log.ValidLinksCount++;
                    var found = links.Rows.Where(x => row.LinkId > 0 ? Json.Int(x, "LinkId") == row.LinkId : keys.All(k => Json.Int(x, k.Key) == (int)k.Value!)).ToList();
                    if (action == ImportLinkActions.Create)
                    {
                        var link = found.FirstOrDefault(x => row.LinkId > 0 || Sides.Count(s => x[s.Key] != null) == keys.Count);
                        if (link != null)
                        {
                            log.ExistingLinks++;
                        }
                        else if (keys.Count >= 2)
                        {
                            log.LinksCreated++;
                            if (!preview)
                            {
                                links.Rows.Add(link = Json.Obj(keys));
                                link["LinkId"] = links.NextId();
                                link["IsRejected"] = false;
                                ItemRoutes.LinkHistory(store, projectId, link, "Add", user);
                            }
                        }
                        if (link != null && !preview)
                        {
                            if (tags.Count > 0)
                            {
                                SetTags(link, tags, true);
                            }
                            if (row.LastUsed != null)
                            {
                                link["LastUsedDate"] = row.LastUsed;
                            }
                        }
                    }
                    else if (action == ImportLinkActions.Reject)
                    {
                        log.LinksRejected += found.Count;
                        found.Where(x => !preview).ToList().ForEach(x =>
                        {
                            x["IsRejected"] = true;
                            ItemRoutes.LinkHistory(store, projectId, x, "Reject", user);
                        });
                    }
                    else
                    {
                        // DeletePartial takes the row's other items out of a link that joins more,
                        // its first item keeping the link with the rest (ItemRoutes.Part).
                        log.LinksDeleted += found.Count;
                        found.Where(x => !preview).Select(x => action == ImportLinkActions.DeletePartial && row.LinkId == 0 ? ItemRoutes.Part(links, x, keys.First().Key, keys.Skip(1).Select(k => k.Key).ToList()) : x).ToList().ForEach(x =>
                        {
                            links.Rows.Remove(x);
                            ItemRoutes.LinkHistory(store, projectId, x, "Delete", user);
                        });
                    }
                }
                log.EndTime = DateTime.Now;
                return log;
            });
        }

        /// <summary>
        /// The links a LinkSearcher picks: of the LimitTo* ids and tags (each list that has any) and
        /// none of the Exclude* ones; only untagged ones with LimitToLinksWithoutTags; rejected ones
        /// only with IncludeRejectedLinks, and those joining an archived or deleted item only with
        /// IncludeArchivedOrDeletedLinks; last used in the date range given; at most
        /// MaxNumOfLinksToReturn (when above 0).
        /// </summary>
        private static List<JsonObject> Search(Store store, int projectId, LinkSearcher s)
        {
            s.InitArrays();
            static bool Pick<T>(List<T> limit, List<T> exclude, List<T> values) => (limit.Count == 0 || values.Any(limit.Contains)) && !values.Any(exclude.Contains);
            var limits = new[] { (s.LimitToAppIds, s.ExcludeAppIds), (s.LimitToMigrationIds, s.ExcludeMigrationIds), (s.LimitToDeviceIds, s.ExcludeDeviceIds), (s.LimitToMailboxIds, s.ExcludeMailboxIds), (s.LimitToBespokeIds, s.ExcludeBespokeIds) };
            var hidden = Sides.Select(x => s.IncludeArchivedOrDeletedLinks ? new HashSet<int>()
                : store.With(projectId, x.Module, t => t.Rows.Where(i => Json.Flag(i, "IsArchived") || Json.Flag(i, "IsDeleted")).Select(i => Json.Int(i, "Id")).ToHashSet())).ToList();
            return store.With(projectId, "Links", t => t.Rows.Where(x =>
            {
                var ids = Sides.Select(side => x[side.Key] == null ? new List<int>() : new List<int> { Json.Int(x, side.Key) }).ToList();
                var tags = TagsOf(x);
                var used = SpecificRoutes.Date(x, "LastUsedDate");
                return (s.LimitToLinkIds.Count == 0 || s.LimitToLinkIds.Contains(Json.Int(x, "LinkId"))) && limits.Select((l, i) => Pick(l.Item1, l.Item2, ids[i])).All(p => p)
                    && Pick(s.LimitToLinkTagIds, s.ExcludeLinkTagIds, tags.Select(y => y.Id).ToList()) && Pick(s.LimitToLinkTags, s.ExcludeLinkTags, tags.Select(y => y.Name).ToList())
                    && !(s.LimitToLinksWithoutTags && tags.Count > 0) && (s.IncludeRejectedLinks || !Json.Flag(x, "IsRejected")) && !ids.Where((y, i) => y.Any(hidden[i].Contains)).Any()
                    && (s.LastUsedAfterDate == null || used >= s.LastUsedAfterDate) && (s.LastUsedBeforeDate == null || used <= s.LastUsedBeforeDate);
            }).Take(s.MaxNumOfLinksToReturn > 0 ? s.MaxNumOfLinksToReturn : int.MaxValue).Select(x =>
            {
                var link = Json.Obj(x);
                if (s.RemoveLinkTagsFromResults)
                {
                    new[] { "TagIds", "Tags", "LinkTags" }.ToList().ForEach(y => link.Remove(y));
                }
                return link;
            }).ToList());
        }

        public static void Map(RouteGroupBuilder api, Store store, JsonObject settings)
        {
            var g = api.MapGroup("/Links");

            // Multipart: the Excel or CSV file and the ImportLinksContract; header previewImport.
            // From StartDataRowIndex on, each row names the items of each module by the cells of
            // its *LinkFields columns (a Domain\SamAccount cell gives Domain and SamAccount) and
            // may give a LinkId and a LastUsedDate; the contract's LinkTag goes on every link.
            g.MapPost("/Import/FromFile", async (int projectId, HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                var contract = JsonSerializer.Deserialize<ImportLinksContract>(form["ImportContract"].ToString(), SpecificRoutes.Dto);
                if (form.Files.FirstOrDefault() is not { } file)
                {
                    return Json.Send(JsonSerializer.SerializeToNode(new LinkImportLog { ErrorReport = "No file was sent.", EndTime = DateTime.Now }));
                }
                var rows = Json.DataRows(file, (int)contract.FileType, contract.WorkSheetName, contract.StartDataRowIndex).Select(x => x.Cells).Select(cells =>
                {
                    string Cell(ImportContractField field) => cells.ElementAtOrDefault(field.ColumnIndex)?.Trim() ?? "";
                    string Special(string name) => contract.SpecialLinkFields.FirstOrDefault(x => x.TargetField == name) is { } field ? Cell(field) : "";
                    var fields = FieldLists(contract).Select(list => list.Where(x => Cell(x).Length > 0)
                        .SelectMany(x => x.TargetField == "DomainAndSamAccount" && Cell(x).Split('\\') is [var domain, var sam] ? new[] { ("Domain", domain), ("SamAccount", sam) } : new[] { (x.TargetField, Cell(x)) })
                        .DistinctBy(x => x.Item1).ToDictionary(x => x.Item1, x => x.Item2)).ToArray();
                    return (fields, int.TryParse(Special("LinkId"), out var id) ? id : 0, DateTime.TryParse(Special("LastUsedDate"), out var used) ? used : (DateTime?)null, string.Join(",", cells));
                }).ToList();
                var create = new[] { contract.CreateIfNotFoundApps, contract.CreateIfNotFoundUsers, contract.CreateIfNotFoundDevices, contract.CreateIfNotFoundMail, contract.CreateIfNotFoundBespoke };
                var tags = string.IsNullOrWhiteSpace(contract.LinkTag) && contract.LinkTagId is null or 0 ? new List<(int, string)>()
                    : new List<(int, string)> { Tag(TagMenu(store, projectId, settings), contract.LinkTagId ?? 0, contract.LinkTag) };
                return Json.Send(JsonSerializer.SerializeToNode(Import(store, projectId, ModuleRoutes.UserName(c), rows, contract.ImportLinkAction, create, contract.CreateAppsInPending, tags, Json.Header(c.Request, "previewImport"))));
            });

            // Body: the ImportUserAppDeviceLinkContract (as a JSON string). Each row's user,
            // application and device, named by the value of its module's match field, are linked;
            // missing items are created with CreateMissingItems; the LinkTags go on every link.
            g.MapPost("/Import/UserAppDevice", async (int projectId, HttpContext c) =>
            {
                var contract = (await Json.BodyAsync(c.Request)).Deserialize<ImportUserAppDeviceLinkContract>(SpecificRoutes.Dto);
                Dictionary<string, string> Named(string field, string value) => string.IsNullOrWhiteSpace(field) || string.IsNullOrWhiteSpace(value) ? new() : new() { [field] = value.Trim() };
                var rows = contract.Rows.Select(x => (new Dictionary<string, string>[] { Named(contract.AppMatchField, x.App), Named(contract.UserMatchField, x.User), Named(contract.DeviceMatchField, x.Device), new(), new() },
                    0, (DateTime?)null, $"{x.User},{x.App},{x.Device}")).ToList();
                var menu = TagMenu(store, projectId, settings);
                var create = new[] { contract.CreateMissingItems, contract.CreateMissingItems, contract.CreateMissingItems, false, false };
                return Json.Send(JsonSerializer.SerializeToNode(Import(store, projectId, ModuleRoutes.UserName(c), rows, ImportLinkActions.Create, create, false, contract.LinkTags.Select(x => Tag(menu, 0, x)).ToList(), false)));
            });

            // Form field ImportContract; header HeaderRow, the sheet's header cells (comma
            // separated). Each mapped column must be one of the header's (and the one of its
            // ColumnName, if given), and the contract must name the items of two modules, or a LinkId.
            g.MapPost("/Import/ValidateContract", async (HttpRequest r) =>
            {
                var contract = JsonSerializer.Deserialize<ImportLinksContract>((await r.ReadFormAsync())["ImportContract"].ToString(), SpecificRoutes.Dto);
                var header = r.Headers["HeaderRow"].ToString().Split(',').Select(x => x.Trim()).ToList();
                var problems = FieldLists(contract).Append(contract.SpecialLinkFields).SelectMany(x => x)
                    .Where(x => x.ColumnIndex < 0 || x.ColumnIndex >= header.Count || !string.IsNullOrEmpty(x.ColumnName) && !x.ColumnName.Equals(header[x.ColumnIndex], StringComparison.OrdinalIgnoreCase))
                    .Select(x => $"{x.TargetField}: the header has no column {x.ColumnName ?? x.ColumnIndex.ToString()}").ToList();
                if (FieldLists(contract).Count(x => x.Count > 0) < 2 && !contract.SpecialLinkFields.Any(x => x.TargetField == "LinkId"))
                {
                    problems.Add("The contract names the items of fewer than two modules, and no LinkId");
                }
                return problems.Count == 0 ? Json.Message("The links import contract is valid") : Json.Message(string.Join("; ", problems), 3);
            });

            // Body UpdateLinkTagsDto { LinkIds, TagIds, TagNames }: the tags added to (or removed
            // from) each link.
            foreach (var add in new[] { true, false })
            {
                g.MapPost(add ? "/AddTags" : "/RemoveTags", async (int projectId, HttpRequest r) =>
                {
                    var dto = (await Json.BodyAsync(r)).Deserialize<UpdateLinkTagsDto>(SpecificRoutes.Dto);
                    var menu = TagMenu(store, projectId, settings);
                    var tags = dto.TagIds.Select(x => Tag(menu, x, null)).Concat(dto.TagNames.Select(x => Tag(menu, 0, x))).ToList();
                    return store.With(projectId, "Links", t =>
                    {
                        var links = dto.LinkIds.Select(x => t.Find("LinkId", x)).Where(x => x != null).ToList();
                        links.ForEach(x => SetTags(x, tags, add));
                        return SpecificRoutes.Counted(links.Count, dto.LinkIds.Count, add ? "link(s) tagged" : "link(s) untagged");
                    });
                });
            }

            // Body: link ids; the answer is each link's LinkToTags { LinkId, TagIds, Tags }.
            g.MapPost("/GetTags", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                return store.With(projectId, "Links", t => Json.Send(new JsonArray(ids.Select(x => t.Find("LinkId", x)).Where(x => x != null).Select(x => (JsonNode)new JsonObject
                {
                    ["LinkId"] = Json.Int(x, "LinkId"), ["TagIds"] = Json.Array(x["TagIds"] as JsonArray ?? new JsonArray()), ["Tags"] = Json.Array(x["Tags"] as JsonArray ?? new JsonArray()),
                }).ToArray())));
            });

            // Body: the LinkSearcher (as a JSON string). Full: the links with the columns of the
            // items they join (ItemRoutes.WithLinkedItems); Lite: a FastModuleLink per pair of items
            // a link joins; IdsOnly: their LinkIds.
            g.MapPost("/Search/{shape}", async (int projectId, string shape, HttpRequest r) =>
            {
                var links = Search(store, projectId, (await Json.BodyAsync(r)).Deserialize<LinkSearcher>(SpecificRoutes.Dto) ?? new LinkSearcher());
                return shape.ToLowerInvariant() switch
                {
                    "full" => Json.Send(Json.Array(links.Select(x => ItemRoutes.WithLinkedItems(store, projectId, x)))),
                    "idsonly" => Json.Send(new JsonArray(links.Select(x => (JsonNode)Json.Int(x, "LinkId")).ToArray())),
                    "lite" => Json.Send(new JsonArray(links.SelectMany(x => Sides.Where(s => x[s.Key] != null).SelectMany((from, i) => Sides.Where(s => x[s.Key] != null).Skip(i + 1).Select(to => (JsonNode)new JsonObject
                    {
                        ["LinkId"] = Json.Int(x, "LinkId"), ["FromModuleId"] = (int)from.Type, ["FromId"] = Json.Int(x, from.Key),
                        ["ToModuleId"] = (int)to.Type, ["ToId"] = Json.Int(x, to.Key), ["IsRejected"] = Json.Flag(x, "IsRejected"),
                    }))).ToArray())),
                    _ => Results.NotFound(),
                };
            });
        }
    }
}
