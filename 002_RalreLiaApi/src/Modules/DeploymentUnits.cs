/*
 * Wraps the server's deployment-unit endpoints in pairs of methods: an async method that builds a
 * RestSharp request and runs it through the shared ApiClient, and a blocking method of the same
 * name without the suffix that waits on it. Deployment-unit, module and timing inputs travel
 * mostly as request headers, while lists of ids or slot dates go in the JSON body. The typed calls
 * return the deserialized response data. The related-items and schedule-config calls read the raw
 * content and deserialize it with Newtonsoft. Items are added to or removed from a unit through
 * GetModuleRouteName, which turns a module id into a route segment.
 */
using RalreLia.Api.Modules.Specific;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Modules;

public class DeploymentUnits : ModuleBase
{
    /// <summary>
    /// Prefixes every route built in this class and is also handed to the Crud helper as its module
    /// name.
    /// </summary>
    private const string ApiModuleName = "DeploymentUnits";
    /// <summary>
    /// The base constructor runs first, so ApiClient and ModuleType are already set when Filters
    /// and Crud are built from them.
    /// </summary>
    public DeploymentUnits(ApiClient apiClient)
        : base(ModuleType.DeploymentUnits, apiClient)
    {
        Filters = new DeploymentUnitFilters(ModuleType.DeploymentUnits, ApiClient);
        Crud = new DeploymentUnitCrud(ApiModuleName, ApiClient);
    }

    #region public properties
    public DeploymentUnitFilters Filters { get; set; }
    public DeploymentUnitCrud Crud { get; set; }
    #endregion

    #region AddItem
    /// <summary>
    /// Blocks on the async call through Result; any failure surfaces wrapped in an
    /// AggregateException rather than as the original exception.
    /// </summary>
    public MsMessage AddItems(int duId, List<int> instanceIds, int targetModuleId)
    {
        return AddItemsAsync(duId, instanceIds, targetModuleId).Result;
    }
    public async Task<MsMessage> AddItemsAsync(int duId, List<int> instanceIds, int targetModuleId)
    {
        // The route segment comes from GetModuleRouteName, which throws for an unsupported module
        // before any request is sent; for example, the Devices module id gives the route
        // DeploymentUnits/Add/Devices.
        var restRequest = new RestRequest($"{ApiModuleName}/Add/{GetModuleRouteName(targetModuleId)}", Method.POST) { RequestFormat = DataFormat.Json };
        // The target unit travels as a header, not in the route; the body carries only the
        // instance ids to add.
        restRequest.AddHeader("duId", duId.ToString());
        restRequest.AddJsonBody(instanceIds);
        // ConfigureAwait(false) keeps this method's continuation off the caller's synchronization
        // context, which matters because the blocking wrapper waits on this task.
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        // The null-forgiving operator only silences the nullable warning; if the response carries
        // no data, null is returned.
        return result.Data!;
    }

    #endregion
    #region RemoveItem
    
    public MsMessage RemoveItems(List<int> instanceIds, int targetModuleId)
    {
        return RemoveItemsAsync(instanceIds, targetModuleId).Result;
    }
    /// <summary>
    /// No deployment unit is sent here, so removal is identified only by the instance ids and the
    /// module route.
    /// </summary>
    public async Task<MsMessage> RemoveItemsAsync(List<int> instanceIds, int targetModuleId)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/Remove/{GetModuleRouteName(targetModuleId)}", Method.POST) { RequestFormat = DataFormat.Json };
        restRequest.AddJsonBody(instanceIds);
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }
    #endregion

    #region RelatedItems

    public List<object> GetRelatedItems(int duId, int relatedTabId, int relatedTabModule)
    {
        return GetRelatedItemsAsync(duId, relatedTabId, relatedTabModule).Result;
    }
    public async Task<List<object>> GetRelatedItemsAsync(int duId, int relatedTabId, int relatedTabModule)
    {
        // The route puts the tab id before the unit id, for example Related/3/12 for tab 3 of unit
        // 12.
        var restRequest = new RestRequest($"{ApiModuleName}/Related/{relatedTabId}/{duId}", Method.GET) { RequestFormat = DataFormat.Json };
        // This untyped call is used because the element type of the result is chosen only
        // afterwards, from relatedTabModule.
        var result = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);

        // Picks the list type to deserialize from the module value and casts each element to
        // object so every branch returns the same type. A null deserialization result becomes an
        // empty list. Any other module value throws ArgumentException, but only after the request
        // has already been sent and answered.
        return relatedTabModule switch
        {
            (int)ModuleType.Applications => JsonConvert.DeserializeObject<List<ApplicationsList>>(result.Content)?.Cast<object>().ToList() ?? [],
            (int)ModuleType.UserMigrations => JsonConvert.DeserializeObject<List<UserMigrationsList>>(result.Content)?.Cast<object>().ToList() ?? [],
            (int)ModuleType.Devices => JsonConvert.DeserializeObject<List<DeviceMigrationsList>>(result.Content)?.Cast<object>().ToList() ?? [],
            (int)ModuleType.Mailboxes => JsonConvert.DeserializeObject<List<MailMigrationsList>>(result.Content)?.Cast<object>().ToList() ?? [],
            (int)ModuleType.BespokeModule => JsonConvert.DeserializeObject<List<BespokeMigrationsList>>(result.Content)?.Cast<object>().ToList() ?? [],
            _ => throw new ArgumentException(),
        };
    }

    #endregion

    #region MigrationSlots

    public List<DeploymentUnitSlotUtilisation> GetMigrationSlots(int duId)
    {
        return GetMigrationSlotsAsync(duId).Result;
    }
    public async Task<List<DeploymentUnitSlotUtilisation>> GetMigrationSlotsAsync(int duId)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Slots/", Method.GET) { RequestFormat = DataFormat.Json };
        // Slots are read for the unit named in this header; the route itself carries no id.
        restRequest.AddHeader("duId", duId.ToString());
        var result = await ApiClient.ExecuteTaskAsync<List<DeploymentUnitSlotUtilisation>>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }
    public MsMessage UpdateManyMigrationSlots(int duId, List<DeploymentUnitSlotUpdate> slotUpdates)
    {
        return UpdateManyMigrationSlotsAsync(duId, slotUpdates).Result;
    }
    public async Task<MsMessage> UpdateManyMigrationSlotsAsync(int duId, List<DeploymentUnitSlotUpdate> slotUpdates)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/UpdateMany/", Method.POST) { RequestFormat = DataFormat.Json };
        restRequest.AddHeader("duId", duId.ToString());
        restRequest.AddJsonBody(JsonConvert.SerializeObject(slotUpdates));
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }

    public MsMessage UpdateSpecificMigrationSlots(int duId, List<int> instanceIds, DateTime startTime, bool overwriteCurrentSlot, bool allowOverBooking)
    {
        return UpdateSpecificMigrationSlotsAsync(duId, instanceIds, startTime, overwriteCurrentSlot, allowOverBooking).Result;
    }
    public async Task<MsMessage> UpdateSpecificMigrationSlotsAsync(int duId, List<int> instanceIds, DateTime startTime, bool overwriteCurrentSlot, bool allowOverBooking)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/UpdateSpecific/", Method.POST) { RequestFormat = DataFormat.Json };
        restRequest.AddHeader("duId", duId.ToString());
        // The start time goes in a header as text in the shared universal date format, and the two
        // flags are sent as "True" or "False", the output of bool.ToString.
        restRequest.AddHeader("startTime", startTime.ToString(StaticStrings.UniversalDateFormat));
        restRequest.AddHeader("overwriteCurrentSlot", overwriteCurrentSlot.ToString());
        restRequest.AddHeader("allowOverBooking", allowOverBooking.ToString());
        restRequest.AddJsonBody(instanceIds);
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }

    public DeploymentUnitUpdateReport AutoScheduleMigrationSlotsByInstanceIds(int moduleId, List<int> instanceIds, DateTime? scheduleFrom, DateTime? scheduleTo, int slotFillPercent, bool overwriteCurrentSlot)
    {
        return AutoScheduleMigrationSlotsByInstanceIdsAsync(moduleId, instanceIds, scheduleFrom, scheduleTo, slotFillPercent, overwriteCurrentSlot).Result;
    }
    public async Task<DeploymentUnitUpdateReport> AutoScheduleMigrationSlotsByInstanceIdsAsync(int moduleId, List<int> instanceIds, DateTime? scheduleFrom, DateTime? scheduleTo, int slotFillPercent, bool overwriteCurrentSlot)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/AutoSchedule/Instances", Method.POST) { RequestFormat = DataFormat.Json };
        // A missing bound is sent as an empty header value rather than left out. For example,
        // scheduleFrom set and scheduleTo null sends a formatted date for scheduleFrom and "" for
        // scheduleTo.
        var scheduleFromString = "";
        if (scheduleFrom is not null) 
            scheduleFromString = scheduleFrom.Value.ToString(StaticStrings.UniversalDateFormat);
        var scheduleToString = "";
        if (scheduleTo is not null) 
            scheduleToString = scheduleTo.Value.ToString(StaticStrings.UniversalDateFormat);
        restRequest.AddHeader("moduleId", moduleId.ToString());
        restRequest.AddHeader("scheduleFrom", scheduleFromString);
        restRequest.AddHeader("scheduleTo",scheduleToString);
        // The fill percentage is passed on unchanged; no range is checked on this side.
        restRequest.AddHeader("slotFillPercent", slotFillPercent.ToString());
        restRequest.AddHeader("overwriteCurrentSlot", overwriteCurrentSlot.ToString());
        restRequest.AddJsonBody(instanceIds);
        var result = await ApiClient.ExecuteTaskAsync<DeploymentUnitUpdateReport>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }
    public DeploymentUnitUpdateReport AutoScheduleMigrationSlotsByDeployUnitIds(List<int> deployUnitIds, DateTime? scheduleFrom, DateTime? scheduleTo, int slotFillPercent, bool overwriteCurrentSlot)
    {
        return AutoScheduleMigrationSlotsByDeployUnitIdsAsync(deployUnitIds, scheduleFrom, scheduleTo, slotFillPercent, overwriteCurrentSlot).Result;
    }
    public async Task<DeploymentUnitUpdateReport> AutoScheduleMigrationSlotsByDeployUnitIdsAsync(List<int> deployUnitIds, DateTime? scheduleFrom, DateTime? scheduleTo, int slotFillPercent, bool overwriteCurrentSlot)
    {
        // Same header scheme as the instance-based call, except that no moduleId is sent and the
        // body holds deployment unit ids instead of instance ids.
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/AutoSchedule/DeployUnits", Method.POST) { RequestFormat = DataFormat.Json };
        var scheduleFromString = "";
        if (scheduleFrom is not null)
            scheduleFromString = scheduleFrom.Value.ToString(StaticStrings.UniversalDateFormat);
        var scheduleToString = "";
        if (scheduleTo is not null)
            scheduleToString = scheduleTo.Value.ToString(StaticStrings.UniversalDateFormat);
        restRequest.AddHeader("scheduleFrom", scheduleFromString);
        restRequest.AddHeader("scheduleTo", scheduleToString);
        restRequest.AddHeader("slotFillPercent", slotFillPercent.ToString());
        restRequest.AddHeader("overwriteCurrentSlot", overwriteCurrentSlot.ToString());
        restRequest.AddJsonBody(deployUnitIds);
        var result = await ApiClient.ExecuteTaskAsync<DeploymentUnitUpdateReport>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }

    public DeploymentUnitUpdateReport ClearMigrationSlotsByInstanceIds(int moduleId, List<int> instanceIds)
    {
        return ClearMigrationSlotsByInstanceIdsAsync(moduleId, instanceIds).Result;
    }
    public async Task<DeploymentUnitUpdateReport> ClearMigrationSlotsByInstanceIdsAsync(int moduleId, List<int> instanceIds)
    {
        // A DELETE that still carries a JSON body of instance ids, with the module given in a
        // header.
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Clear/Instances", Method.DELETE) { RequestFormat = DataFormat.Json };
        restRequest.AddHeader("moduleId", moduleId.ToString());
        restRequest.AddJsonBody(instanceIds);
        var result = await ApiClient.ExecuteTaskAsync<DeploymentUnitUpdateReport>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }
    public DeploymentUnitUpdateReport ClearMigrationSlotsByDeployUnitIds(List<int> deployUnitIds)
    {
        return ClearMigrationSlotsByDeployUnitIdsAsync(deployUnitIds).Result;
    }
    public async Task<DeploymentUnitUpdateReport> ClearMigrationSlotsByDeployUnitIdsAsync(List<int> deployUnitIds)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Clear/Instances", Method.DELETE) { RequestFormat = DataFormat.Json };
        restRequest.AddJsonBody(deployUnitIds);
        var result = await ApiClient.ExecuteTaskAsync<DeploymentUnitUpdateReport>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }

    public MsMessage BlockDeploymentUnitSlots(int duId, List<DateTime> blockSlots)
    {
        return BlockDeploymentUnitSlotsAsync(duId, blockSlots).Result;
    }
    public async Task<MsMessage> BlockDeploymentUnitSlotsAsync(int duId, List<DateTime> blockSlots)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Block/", Method.POST) { RequestFormat = DataFormat.Json };
        restRequest.AddHeader("duId", duId.ToString());
        // Each date is formatted to text before it goes into the body, so the format is set here
        // and not by the body serializer. Three dates become three strings in the same order.
        var blockSlotStrings = blockSlots.Select(dateTime => dateTime.ToString(StaticStrings.UniversalDateFormat)).ToList();
        restRequest.AddJsonBody(blockSlotStrings);
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }
    public MsMessage UnblockDeploymentUnitSlots(int duId, List<DateTime> unblockSlots)
    {
        return UnblockDeploymentUnitSlotsAsync(duId, unblockSlots).Result;
    }
    public async Task<MsMessage> UnblockDeploymentUnitSlotsAsync(int duId, List<DateTime> unblockSlots)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Unblock/", Method.POST) { RequestFormat = DataFormat.Json };
        restRequest.AddHeader("duId", duId.ToString());
        // Formatted the same way as the block call, so dates that were blocked can be matched
        // exactly when they are unblocked.
        var unblockSlotStrings = unblockSlots.Select(dateTime => dateTime.ToString(StaticStrings.UniversalDateFormat)).ToList();
        restRequest.AddJsonBody(unblockSlotStrings);
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }

    public DeployUnitScheduleConfig GetScheduleConfig(int duId, string groupSlotBy)
    {
        return GetScheduleConfigAsync(duId, groupSlotBy).Result;
    }
    public async Task<DeployUnitScheduleConfig?> GetScheduleConfigAsync(int duId, string groupSlotBy)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Config/", Method.GET) { RequestFormat = DataFormat.Json };
        restRequest.AddHeader("duId", duId.ToString());
        restRequest.AddHeader("groupSlotBy", groupSlotBy);
        // The raw response content is deserialized here; if it does not describe a config, the
        // nullable result may be null.
        var result = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return JsonConvert.DeserializeObject<DeployUnitScheduleConfig>(result.Content!);
    }

    public MsMessage UpdateSlotSchedule(int duId, DeployUnitScheduleConfig deployUnitScheduleConfig)
    {
        
        return UpdateSlotScheduleAsync(duId, deployUnitScheduleConfig).Result;
    }
    public async Task<MsMessage?> UpdateSlotScheduleAsync(int duId, DeployUnitScheduleConfig deployUnitScheduleConfig)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Config/UpdateSlots/", Method.POST) { RequestFormat = DataFormat.Json };
        restRequest.AddHeader("duId", duId.ToString());
        // The config is serialized with Newtonsoft and attached as a raw request body of type
        // application/json, so the server receives exactly this JSON text.
        var content = JsonConvert.SerializeObject(deployUnitScheduleConfig);
        restRequest.AddParameter("application/json", content, ParameterType.RequestBody);
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }

    public MsMessage CopyGlobalSlotsToLocal(int duId)
    {

        return CopyGlobalSlotsToLocalAsync(duId).Result;
    }
    public async Task<MsMessage?> CopyGlobalSlotsToLocalAsync(int duId)
    {
        // Needs only the unit id header; no body is sent.
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Config/CopyGlobalToLocal/", Method.POST) { RequestFormat = DataFormat.Json };
        restRequest.AddHeader("duId", duId.ToString());
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }

    public MsMessage CopyLocalSlotsToLocal(int fromDuId, List<int> toDuIds)
    {
        return CopyLocalSlotsToLocalAsync(fromDuId, toDuIds).Result;
    }
    public async Task<MsMessage?> CopyLocalSlotsToLocalAsync(int fromDuId, List<int> toDuIds)
    {
        var restRequest = new RestRequest($"{ApiModuleName}/MigrationSlots/Config/CopyLocalToLocal/", Method.POST) { RequestFormat = DataFormat.Json };
        // The source unit goes in a header and the list of target unit ids forms the body.
        restRequest.AddHeader("fromDuId", fromDuId.ToString());
        restRequest.AddJsonBody(toDuIds);
        var result = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod()!).ConfigureAwait(false);
        return result.Data!;
    }

    #endregion

    #region Helpers
    /// <summary>
    /// Maps a module id to the route segment used by the add and remove calls, and throws
    /// ArgumentException for any module that cannot hold deployment-unit items.
    /// </summary>
    private string GetModuleRouteName(int moduleId)
    {
        var routeName = "";
        // Casting the int to the enum always succeeds, so ids with no matching member reach the
        // default branch and throw.
        switch ((ModuleType)moduleId)
        {
            case ModuleType.Applications: routeName = ModuleType.Applications.ToString()!;
                break;
            case ModuleType.UserMigrations: routeName = ModuleType.UserMigrations.ToString()!;
                break;
            case ModuleType.Devices: routeName = ModuleType.Devices.ToString()!;
                break;
            // A literal is used here, and it reads the same as the enum member name.
            case ModuleType.Mailboxes: routeName = "Mailboxes";
                break;
            // The bespoke route comes from a helper value, so it does not have to match the enum
            // member name.
            case ModuleType.BespokeModule: routeName = ModuleTypeHelper.BespokeRouteName;
                break;
            default:
                // The message includes the rejected id, for example "Invalid Target Module Id '99'
                // for Deployment Units".
                throw new ArgumentException($"Invalid Target Module Id '{moduleId}' for Deployment Units");
        }
        return routeName;

    }
    #endregion
}
