// Stand-in for the product's REST server: a deployment unit's items and migration slots, written
// from the client's calls in Modules/DeploymentUnits.cs. An item of the unit's target module
// belongs to it by DeployUnitId and is booked in one of its slots by DeployUnitSlotStart and End,
// set as ModuleRoutes sets an item's fields (each change in its history).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RalreLia.Shared.Modules.DeploymentUnits;

namespace RalreLia.Stubs.Server
{
    public static class DeployUnitSlotRoutes
    {
        /// <summary>Fields set on an item of any module (ModuleRoutes.Merge), each change in its history.</summary>
        private static void Set(Store store, int projectId, JsonObject item, JsonObject fields, string user) => ModuleRoutes.Merge(store, projectId, ModuleRoutes.ModuleOf(Json.Int(item, "ModuleId")), item, fields, user);

        /// <summary>An item's slot: its start and end (null: none).</summary>
        private static JsonObject Slot(DateTime? start, DateTime? end) => new() { ["DeployUnitSlotStart"] = start, ["DeployUnitSlotEnd"] = end };

        public static bool IsLocked(JsonObject item) => Json.Flag(item, "IsLocked") || Json.Flag(item, "SelfScheduleIsLocked");

        private static IResult WithUnit(Store store, int projectId, string duId, Func<JsonObject, IResult> work) => store.With(projectId, "DeploymentUnits", t =>
            int.TryParse(duId, out var id) && t.Find("DeployUnitId", id) is { } unit ? work(unit) : Json.Message($"Deployment unit {duId} not found", 3, null, 400));

        /// <summary>The items of the unit's target module that belong to it.</summary>
        private static List<JsonObject> Members(Store store, int projectId, JsonObject unit) => ModuleRoutes.ModuleOf(Json.Int(unit, "TargetModuleId")) is { } module
            ? store.With(projectId, module, t => t.Rows.Where(x => Json.Int(x, "DeployUnitId") == Json.Int(unit, "DeployUnitId")).ToList())
            : new List<JsonObject>();

        /// <summary>
        /// A unit's own schedule, table "DeployUnitSchedules": { DeployUnitId, SlotConfig,
        /// SuspendedDays, BlockedSlots (a start time per blocked slot) }, empty until first saved.
        /// </summary>
        private static JsonObject Own(Store store, int projectId, int unitId) => store.With(projectId, "DeployUnitSchedules", t =>
        {
            if (t.Find("DeployUnitId", unitId) is not { } own)
            {
                t.Rows.Add(own = new JsonObject { ["DeployUnitId"] = unitId, ["SlotConfig"] = new JsonArray(), ["SuspendedDays"] = new JsonArray(), ["BlockedSlots"] = new JsonArray() });
            }
            return own;
        });

        /// <summary>
        /// A unit's slot rules (SlotScheduleGlobalConfig) and suspended days: the global ones of its
        /// target module (GlobalSlotConfig of the DeployUnitModuleConfig that the portal's
        /// self-schedule settings keep in table "SelfSchedule", by ModuleId), or its own.
        /// </summary>
        private static (JsonArray Rules, JsonArray Suspended) Rules(Store store, int projectId, JsonObject unit, bool global)
        {
            var config = global ? store.With(projectId, "SelfSchedule", t => t.Find("ModuleId", Json.Int(unit, "TargetModuleId"))) : Own(store, projectId, Json.Int(unit, "DeployUnitId"));
            return (config?[global ? "GlobalSlotConfig" : "SlotConfig"] as JsonArray ?? new JsonArray(), config?["SuspendedDays"] as JsonArray ?? new JsonArray());
        }

        /// <summary>The rules and suspended days (those not marked DeleteThis) become the unit's own.</summary>
        private static void Keep(Store store, int projectId, JsonObject unit, JsonNode rules, JsonNode suspended)
        {
            var own = Own(store, projectId, Json.Int(unit, "DeployUnitId"));
            own["SlotConfig"] = Json.Array(Json.Objects(rules).Where(x => !Json.Flag(x, "DeleteThis")));
            own["SuspendedDays"] = Json.Array(Json.Objects(suspended).Where(x => !Json.Flag(x, "DeleteThis")));
        }

        internal static void Use(DeploymentUnitSlotUtilisation slot, int used)
        {
            slot.UsedSlots += used;
            slot.FreeSlots = Math.Max(0, slot.TotalSlots - slot.UsedSlots - slot.BlockedSlots);
            slot.Utilisation = slot.TotalSlots == 0 ? 0 : (double)slot.UsedSlots / slot.TotalSlots;
        }

        /// <summary>
        /// A unit's slots, by start: on each day from its StartDate to its EndDate that is not a
        /// suspended day, each rule (UseGlobalSchedule: the global ones) for that weekday, valid
        /// that day, gives NumOfSlots slots from its StartTime to its EndTime. Each of the unit's
        /// items booked at that start uses one, each block another.
        /// </summary>
        internal static List<DeploymentUnitSlotUtilisation> Slots(Store store, int projectId, JsonObject unit)
        {
            var (rules, suspended) = Rules(store, projectId, unit, Json.Flag(unit, "UseGlobalSchedule"));
            var booked = Members(store, projectId, unit).Select(x => SpecificRoutes.Date(x, "DeployUnitSlotStart")).ToList();
            var blocked = Own(store, projectId, Json.Int(unit, "DeployUnitId"))["BlockedSlots"]!.AsArray().Select(x => (DateTime)x).ToList();
            var slots = new List<DeploymentUnitSlotUtilisation>();
            for (var day = SpecificRoutes.Date(unit, "StartDate")?.Date; day <= SpecificRoutes.Date(unit, "EndDate"); day = day.Value.AddDays(1))
            {
                if (suspended.Any(x => SpecificRoutes.Date(x, "SuspendedDate")?.Date == day))
                {
                    continue;
                }
                foreach (var rule in rules.Where(x => !Json.Flag(x, "DeleteThis") && Json.Flag(x, day.Value.DayOfWeek.ToString())
                    && !(SpecificRoutes.Date(x, "ValidFromOverride")?.Date > day) && !(SpecificRoutes.Date(x, "ValidToOverride") < day)))
                {
                    TimeSpan Time(string field) => TimeSpan.TryParse(Json.Str(rule, field), out var time) ? time : TimeSpan.Zero;
                    var slot = new DeploymentUnitSlotUtilisation
                    {
                        ProjectId = projectId, DeployUnitId = Json.Int(unit, "DeployUnitId"), DeployUnit = Json.Str(unit, "DeployUnit"), TargetModuleId = Json.Int(unit, "TargetModuleId"),
                        SlotsStartTime = day.Value + Time("StartTime"), SlotsEndTime = day.Value + Time("EndTime"), TotalSlots = Json.Int(rule, "NumOfSlots"),
                    };
                    slot.BlockedSlots = blocked.Count(x => x == slot.SlotsStartTime);
                    Use(slot, booked.Count(x => x == slot.SlotsStartTime));
                    slots.Add(slot);
                }
            }
            return slots.OrderBy(x => x.SlotsStartTime).ToList();
        }

        /// <summary>
        /// A unit's slots (Slots) grouped by slot (start), day, week (from Sunday) or, by any other
        /// value, all together (the names in any case): each group one slot from its first start
        /// to its last end, its counts summed.
        /// </summary>
        internal static List<DeploymentUnitSlotUtilisation> Grouped(Store store, int projectId, JsonObject unit, string by)
        {
            Func<DeploymentUnitSlotUtilisation, DateTime> group = by?.ToLowerInvariant() switch
            {
                "slot" => x => x.SlotsStartTime,
                "day" => x => x.SlotsStartTime.Date,
                "week" => x => x.SlotsStartTime.Date.AddDays(-(int)x.SlotsStartTime.DayOfWeek),
                _ => x => DateTime.MinValue,
            };
            return Slots(store, projectId, unit).GroupBy(group).Select(g =>
            {
                var slot = new DeploymentUnitSlotUtilisation
                {
                    ProjectId = projectId, DeployUnitId = Json.Int(unit, "DeployUnitId"), DeployUnit = Json.Str(unit, "DeployUnit"), TargetModuleId = Json.Int(unit, "TargetModuleId"), SlotsStartTime = g.Min(x => x.SlotsStartTime),
                    SlotsEndTime = g.Max(x => x.SlotsEndTime), TotalSlots = g.Sum(x => x.TotalSlots), BlockedSlots = g.Sum(x => x.BlockedSlots),
                };
                Use(slot, g.Sum(x => x.UsedSlots));
                return slot;
            }).ToList();
        }

        /// <summary>
        /// Books an item in the first of the slots (with room) unless it is locked (IsLocked or
        /// SelfScheduleIsLocked) or is booked already and not to be moved; its id goes in the
        /// report's list of that outcome.
        /// </summary>
        private static void Book(Store store, int projectId, string user, DeploymentUnitUpdateReport.Report report, JsonObject item, IEnumerable<DeploymentUnitSlotUtilisation> slots, bool overwrite)
        {
            var id = Json.Int(item, "Id");
            if (IsLocked(item))
            {
                report.Locked.Add(id);
            }
            else if (item["DeployUnitSlotStart"] != null && !overwrite)
            {
                report.NoChange.Add(id);
            }
            else if (slots.FirstOrDefault() is not { } slot)
            {
                report.NoSlots.Add(id);
            }
            else
            {
                Set(store, projectId, item, Slot(slot.SlotsStartTime, slot.SlotsEndTime), user);
                Use(slot, 1);
                report.Updated.Add(id);
            }
        }

        /// <summary>
        /// A DeploymentUnitUpdateReport of one report per unit the request names: with header
        /// moduleId, the body's items of that module, by their unit; else the body's units, with all
        /// their items. A locked unit (IsLocked) is left as it is: ErrorIsLocked.
        /// </summary>
        private static async Task<IResult> ForUnits(Store store, int projectId, HttpRequest r, Action<JsonObject, List<JsonObject>, DeploymentUnitUpdateReport.Report> work)
        {
            var ids = await Json.IdsAsync(r);
            return store.With(projectId, "DeploymentUnits", units =>
            {
                var targets = int.TryParse(r.Headers["moduleId"], out var type) && ModuleRoutes.ModuleOf(type) is { } module
                    ? store.With(projectId, module, t => ids.Select(id => t.Find("Id", id)).Where(x => x != null).GroupBy(x => Json.Int(x, "DeployUnitId")).Select(x => (Unit: units.Find("DeployUnitId", x.Key), Items: x.ToList())).ToList())
                    : ids.Select(id => units.Find("DeployUnitId", id)).Where(x => x != null).Select(x => (Unit: x, Items: Members(store, projectId, x))).ToList();
                var result = new DeploymentUnitUpdateReport();
                foreach (var (unit, items) in targets.Where(x => x.Unit != null))
                {
                    var report = new DeploymentUnitUpdateReport.Report(Json.Str(unit, "DeployUnit"), Json.Int(unit, "DeployUnitId")) { ErrorIsLocked = Json.Flag(unit, "IsLocked") };
                    if (!report.ErrorIsLocked)
                    {
                        work(unit, items, report);
                    }
                    result.Results.Add(report);
                }
                return Json.Send(JsonSerializer.SerializeToNode(result));
            });
        }

        /// <summary>The items join the unit (null: they leave theirs), booked in none of its slots yet.</summary>
        private static IResult Join(Store store, int projectId, string module, List<int> ids, JsonObject unit, string user) => store.With(projectId, module, t =>
        {
            var items = ids.Select(id => t.Find("Id", id)).Where(x => x != null).ToList();
            foreach (var item in items.Where(x => unit == null || Json.Int(x, "DeployUnitId") != Json.Int(unit, "DeployUnitId")))
            {
                var fields = Slot(null, null);
                fields["DeployUnitId"] = unit == null ? null : Json.Int(unit, "DeployUnitId");
                fields["DeployUnit"] = Json.Str(unit, "DeployUnit");
                fields["DuShortLocation"] = Json.Str(unit, "ShortLocation");
                Set(store, projectId, item, fields, user);
            }
            return SpecificRoutes.Counted(items.Count, ids.Count, unit == null ? "item(s) removed from their deployment unit" : $"item(s) added to {Json.Str(unit, "DeployUnit")}");
        });

        /// <summary>The module's items join the unit if that is its target module (Join).</summary>
        public static IResult Add(Store store, int projectId, string module, List<int> ids, JsonObject unit, string user) => ModuleRoutes.Modules.TryGetValue(module, out var m) && m.Type == Json.Int(unit, "TargetModuleId")
            ? Join(store, projectId, module, ids, unit, user) : Json.Message($"{Json.Str(unit, "DeployUnit")} does not take {module}", 3, null, 400);

        /// <summary>
        /// The unit's items of the ids booked in its slot that starts at the time (Book), a full one
        /// only with overBooking; the report of the outcomes, null if no slot starts then.
        /// </summary>
        public static DeploymentUnitUpdateReport.Report BookAt(Store store, int projectId, JsonObject unit, DateTime? start, IEnumerable<int> ids, bool overwrite, bool overBooking, string user)
        {
            var slot = Slots(store, projectId, unit).Where(x => x.SlotsStartTime == start).ToList();
            if (slot.Count == 0)
            {
                return null;
            }
            var members = Members(store, projectId, unit);
            var report = new DeploymentUnitUpdateReport.Report();
            foreach (var item in ids.Select(id => members.FirstOrDefault(x => Json.Int(x, "Id") == id)).Where(x => x != null))
            {
                Book(store, projectId, user, report, item, slot.Where(x => x.FreeSlots > 0 || overBooking), overwrite);
            }
            return report;
        }

        public static void Map(RouteGroupBuilder api, Store store)
        {
            var g = api.MapGroup("/DeploymentUnits");

            // Header duId; body: ids of the module's items, which join the unit (Add).
            g.MapPost("/Add/{module}", async (int projectId, string module, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                return WithUnit(store, projectId, r.Headers["duId"], unit => Add(store, projectId, module, ids, unit, ModuleRoutes.UserName(r.HttpContext)));
            });

            // Body: ids of the module's items, which leave their unit.
            g.MapPost("/Remove/{module}", async (int projectId, string module, HttpRequest r) =>
                ModuleRoutes.Modules.ContainsKey(module) ? Join(store, projectId, module, await Json.IdsAsync(r), null, ModuleRoutes.UserName(r.HttpContext)) : Results.NotFound());

            // The grid rows of the items of the unit's related tab's module (RelatedModule{tab}Id
            // of its target module's self-schedule settings) that its items are linked to.
            g.MapGet("/Related/{tab:int}/{duId:int}", (int projectId, int tab, int duId) => WithUnit(store, projectId, duId.ToString(), unit =>
            {
                var related = ModuleRoutes.ModuleOf(Json.Int(store.With(projectId, "SelfSchedule", t => t.Find("ModuleId", Json.Int(unit, "TargetModuleId"))), $"RelatedModule{tab}Id"));
                if (related == null || ModuleRoutes.ModuleOf(Json.Int(unit, "TargetModuleId")) is not { } target)
                {
                    return Json.Send(new JsonArray());
                }
                var (from, to) = (ModuleRoutes.Modules[target].Key, ModuleRoutes.Modules[related].Key);
                var members = Members(store, projectId, unit).Select(x => Json.Int(x, "Id")).ToHashSet();
                var linked = store.With(projectId, "Links", t => t.Rows.Where(x => !Json.Flag(x, "IsRejected") && members.Contains(Json.Int(x, from)) && x[to] != null).Select(x => Json.Int(x, to)).ToHashSet());
                return store.With(projectId, related, t => Json.Send(Json.Array(t.Rows.Where(x => linked.Contains(Json.Int(x, "Id"))).Select(x => ModuleRoutes.GridRow(related, x)))));
            }));

            // Header duId: the unit's DeploymentUnitSlotUtilisation list.
            g.MapGet("/MigrationSlots/Slots/", (int projectId, HttpRequest r) => WithUnit(store, projectId, r.Headers["duId"], unit => Json.Send(JsonSerializer.SerializeToNode(Slots(store, projectId, unit)))));

            // Header duId; body: the DeploymentUnitSlotUpdate list (as a JSON string). Each value
            // whose ...Specified flag is true is set on the unit's item of that InstanceId.
            g.MapPost("/MigrationSlots/UpdateMany/", async (int projectId, HttpRequest r) =>
            {
                var updates = Json.Objects(await Json.BodyAsync(r));
                return WithUnit(store, projectId, r.Headers["duId"], unit =>
                {
                    var members = Members(store, projectId, unit);
                    var done = 0;
                    foreach (var update in updates)
                    {
                        if (members.FirstOrDefault(x => Json.Int(x, "Id") == Json.Int(update, "InstanceId")) is not { } item)
                        {
                            continue;
                        }
                        Set(store, projectId, item, new JsonObject(new[] { "DeployUnitSlotStart", "DeployUnitSlotEnd", "SelfScheduleIsLocked", "AllowExpiredSelfSchedule", "IsSchedulingException" }
                            .Where(f => Json.Flag(update, f + "Specified")).Select(f => KeyValuePair.Create(f, update[f]?.DeepClone()))), ModuleRoutes.UserName(r.HttpContext));
                        done++;
                    }
                    return SpecificRoutes.Counted(done, updates.Count, "item(s) updated");
                });
            });

            // Headers duId, startTime, overwriteCurrentSlot and allowOverBooking; body: item ids.
            // The unit's items are booked in its slot that starts at startTime (BookAt); the answer
            // is the report's summary.
            g.MapPost("/MigrationSlots/UpdateSpecific/", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                return WithUnit(store, projectId, r.Headers["duId"], unit =>
                {
                    var report = BookAt(store, projectId, unit, Accounts.ParseDate(r.Headers["startTime"]), ids, Json.Header(r, "overwriteCurrentSlot"), Json.Header(r, "allowOverBooking"), ModuleRoutes.UserName(r.HttpContext));
                    if (report == null)
                    {
                        return Json.Message($"No slot starts at {r.Headers["startTime"]}", 3, null, 400);
                    }
                    var message = new DeploymentUnitUpdateReport { Results = { report } }.GetApiClientResult();
                    return Json.Message(message.Header, (int)message.Status);
                });
            });

            // Headers scheduleFrom and scheduleTo (blank: no bound), slotFillPercent (1 to 99: a
            // slot is filled up to that part of it, else whole) and overwriteCurrentSlot. Each item
            // is booked in the first slot in that range, not yet over, with room.
            foreach (var route in new[] { "Instances", "DeployUnits" })
            {
                g.MapPost("/MigrationSlots/AutoSchedule/" + route, (int projectId, HttpRequest r) =>
                {
                    var (from, to) = (Accounts.ParseDate(r.Headers["scheduleFrom"]) ?? DateTime.MinValue, Accounts.ParseDate(r.Headers["scheduleTo"]) ?? DateTime.MaxValue);
                    var fill = (int.TryParse(r.Headers["slotFillPercent"], out var percent) && percent is > 0 and < 100 ? percent : 100) / 100.0;
                    return ForUnits(store, projectId, r, (unit, items, report) =>
                    {
                        var slots = Slots(store, projectId, unit).Where(x => x.IsLive && x.SlotsStartTime >= from && x.SlotsStartTime.Date <= to.Date).ToList();
                        foreach (var item in items)
                        {
                            Book(store, projectId, ModuleRoutes.UserName(r.HttpContext), report, item, slots.Where(x => x.UsedSlots + x.BlockedSlots < Math.Ceiling(x.TotalSlots * fill)), Json.Header(r, "overwriteCurrentSlot"));
                        }
                    });
                });
            }

            // Each booked item that is not locked loses its slot.
            g.MapDelete("/MigrationSlots/Clear/Instances", (int projectId, HttpRequest r) => ForUnits(store, projectId, r, (unit, items, report) =>
            {
                foreach (var item in items)
                {
                    var outcome = IsLocked(item) ? report.Locked : item["DeployUnitSlotStart"] == null ? report.NoChange : report.Updated;
                    outcome.Add(Json.Int(item, "Id"));
                    if (outcome == report.Updated)
                    {
                        Set(store, projectId, item, Slot(null, null), ModuleRoutes.UserName(r.HttpContext));
                    }
                }
            }));

            // Header duId; body: a start time per slot to block (or unblock).
            foreach (var block in new[] { true, false })
            {
                g.MapPost(block ? "/MigrationSlots/Block/" : "/MigrationSlots/Unblock/", async (int projectId, HttpRequest r) =>
                {
                    var starts = Json.Array(await Json.BodyAsync(r) as JsonArray ?? new JsonArray()).Select(x => Accounts.ParseDate(x?.ToString())).Where(x => x != null).Select(x => x.Value).ToList();
                    return WithUnit(store, projectId, r.Headers["duId"], unit =>
                    {
                        var blocked = Own(store, projectId, Json.Int(unit, "DeployUnitId"))["BlockedSlots"]!.AsArray();
                        var done = 0;
                        foreach (var start in starts)
                        {
                            if (block)
                            {
                                blocked.Add(start);
                                done++;
                            }
                            else if (blocked.FirstOrDefault(x => (DateTime)x == start) is { } one)
                            {
                                blocked.Remove(one);
                                done++;
                            }
                        }
                        return SpecificRoutes.Counted(done, starts.Count, block ? "slot(s) blocked" : "slot(s) unblocked");
                    });
                });
            }

            // Headers duId and groupSlotBy: the unit's DeployUnitScheduleConfig, its rules and
            // suspended days and its slots grouped by that (Grouped).
            g.MapGet("/MigrationSlots/Config/", (int projectId, HttpRequest r) => WithUnit(store, projectId, r.Headers["duId"], unit =>
            {
                var (rules, suspended) = Rules(store, projectId, unit, Json.Flag(unit, "UseGlobalSchedule"));
                return Json.Send(new JsonObject
                {
                    ["DeployUnitId"] = Json.Int(unit, "DeployUnitId"), ["UseGlobalSchedule"] = Json.Flag(unit, "UseGlobalSchedule"), ["SlotConfig"] = Json.Array(rules),
                    ["SuspendedDays"] = Json.Array(suspended), ["SlotUtilisation"] = JsonSerializer.SerializeToNode(Grouped(store, projectId, unit, r.Headers["groupSlotBy"])),
                });
            }));

            // Header duId; body: the DeployUnitScheduleConfig, whose rules and suspended days become
            // the unit's own. A unit on the global schedule keeps it: the module's self-schedule
            // settings hold that one.
            g.MapPost("/MigrationSlots/Config/UpdateSlots/", async (int projectId, HttpRequest r) =>
            {
                var config = Json.Obj(await Json.BodyAsync(r));
                return WithUnit(store, projectId, r.Headers["duId"], unit =>
                {
                    if (Json.Flag(unit, "UseGlobalSchedule"))
                    {
                        return Json.Message($"{Json.Str(unit, "DeployUnit")} uses the global schedule: nothing saved", 2);
                    }
                    Keep(store, projectId, unit, config["SlotConfig"], config["SuspendedDays"]);
                    return Json.Message($"{Json.Str(unit, "DeployUnit")} schedule saved");
                });
            });

            // Header duId: the unit's own rules and suspended days become a copy of the global ones.
            g.MapPost("/MigrationSlots/Config/CopyGlobalToLocal/", (int projectId, HttpRequest r) => WithUnit(store, projectId, r.Headers["duId"], unit =>
            {
                var (rules, suspended) = Rules(store, projectId, unit, true);
                Keep(store, projectId, unit, rules, suspended);
                return Json.Message($"{rules.Count} global slot rule(s) copied to {Json.Str(unit, "DeployUnit")}");
            }));

            // Header fromDuId; body: the units (others than it) given a copy of its own rules and
            // suspended days.
            g.MapPost("/MigrationSlots/Config/CopyLocalToLocal/", async (int projectId, HttpRequest r) =>
            {
                var ids = await Json.IdsAsync(r);
                return WithUnit(store, projectId, r.Headers["fromDuId"], from =>
                {
                    var (rules, suspended) = Rules(store, projectId, from, false);
                    var to = ids.Where(x => x != Json.Int(from, "DeployUnitId")).Select(x => store.With(projectId, "DeploymentUnits", t => t.Find("DeployUnitId", x))).Where(x => x != null).ToList();
                    to.ForEach(x => Keep(store, projectId, x, rules, suspended));
                    return SpecificRoutes.Counted(to.Count, ids.Count, $"deployment unit(s) given the schedule of {Json.Str(from, "DeployUnit")}");
                });
            });
        }
    }
}
