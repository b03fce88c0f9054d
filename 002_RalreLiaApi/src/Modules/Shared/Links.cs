using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Links;
using RalreLia.Shared.Project.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace RalreLia.Api.Modules.Shared
{
    /// <summary>
    /// Wraps the link endpoints of one module; every route starts with the module's route name, so
    /// one instance only ever talks to the module it was built with.
    /// </summary>
    public class Links
    {
        private ModuleType ModuleType { get; }
        private ApiClient ApiClient { get; }

        /// <summary>
        /// Both values are fixed for the life of the instance; use a separate instance per module.
        /// </summary>
        public Links(ModuleType module, ApiClient apiClient)
        {
            ApiClient = apiClient;
            ModuleType = module;
        }

        /// <summary>
        /// Load Links - Tree Format
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public List<FullModuleLink> GetLinks(int instanceId, bool includeApps, bool includeUsers, bool includeDevices, bool includeMailboxes, bool includeBespoke, bool includeLinkInfo, bool includeLinkTags, bool includeRejectedLinks, bool includeArchiveDeleted, bool includePendingQueue, bool includeAffinity, bool appPreRationalisation)
        {
            // Blocks on the async call and keeps only the link list, dropping the echoed instance
            // id. Any failure comes back wrapped in an AggregateException rather than as the
            // original exception.
            return GetLinksAsync(instanceId, includeApps, includeUsers, includeDevices, includeMailboxes, includeBespoke, includeLinkInfo, includeLinkTags, includeRejectedLinks, includeArchiveDeleted, includePendingQueue, includeAffinity, appPreRationalisation).Result.Item1;
        }

        /// <summary>
        /// Load Links - Tree Format - Async
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public async Task<System.Tuple<List<FullModuleLink>, int>> GetLinksAsync(int instanceId, bool includeApps, bool includeUsers, bool includeDevices, bool includeMailboxes, bool includeBespoke, bool includeLinkInfo, bool includeLinkTags, bool includeRejectedLinks, bool includeArchiveDeleted, bool includePendingQueue, bool includeAffinity, bool appPreRationalisation)
        {
            // Every filter goes in a request header rather than the query string, so a server or
            // proxy that strips custom headers would see none of them.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Links/{instanceId}", Method.GET);
           
            // bool.ToString() sends "True" or "False", capitalised.
            request.AddHeader("includeApps", includeApps.ToString());
            request.AddHeader("includeUsers", includeUsers.ToString());
            request.AddHeader("includeDevices", includeDevices.ToString());
            request.AddHeader("includeMailboxes", includeMailboxes.ToString());
            request.AddHeader("includeBespoke", includeBespoke.ToString());
            request.AddHeader("includeLinkInfo", includeLinkInfo.ToString());
            request.AddHeader("includeArchiveDeleted", includeArchiveDeleted.ToString());
            request.AddHeader("includeLinkTags", includeLinkTags.ToString());
            request.AddHeader("includePendingQueue", includePendingQueue.ToString());
            request.AddHeader("includeRejectedLinks", includeRejectedLinks.ToString());
            request.AddHeader("includeAffinity", includeAffinity.ToString());

            // Sent like the include flags, but it changes how application links are returned
            // rather than adding a category.
            request.AddHeader("appPreRationalisation", appPreRationalisation.ToString());

            // The raw response is used here rather than a typed call, so the body is parsed with
            // Newtonsoft below instead of RestSharp's own deserialiser.
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            // The instance id is returned with the list so that callers running several loads at
            // once can match each result to its item. An empty or null body yields a null list.
            return new System.Tuple<List<FullModuleLink>, int>(JsonConvert.DeserializeObject<List<FullModuleLink>>(response.Content), instanceId);
        }

        /// <summary>
        /// Add Links
        /// </summary>
        /// <param name="linkFromIds"></param>
        /// <param name="linkToModuleType"></param>
        /// <param name="linkToIds"></param>
        /// <returns></returns>
        public MsMessage AddLinks(List<int> linkFromIds, int linkToModuleType, List<int> linkToIds)
        {
            // Blocks until the server replies; errors arrive wrapped in an AggregateException.
            return AddLinksAsync(linkFromIds, linkToModuleType, linkToIds).Result;
        }

        /// <summary>
        /// Add Links - Async
        /// </summary>
        /// <param name="linkFromIds"></param>
        /// <param name="linkToModuleType"></param>
        /// <param name="linkToIds"></param>
        /// <returns></returns>
        public async Task<MsMessage> AddLinksAsync(List<int> linkFromIds, int linkToModuleType, List<int> linkToIds)
        {
            // Links each id in linkFromIds, in this module, to each id in linkToIds in the target
            // module.
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Add", Method.POST);
            var obj = new AddLinksDto(linkFromIds, linkToModuleType, linkToIds);
            request.AddJsonBody(obj);

            // response.Data is null when the body can't be read as an MsMessage.
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Add Links - Allows you to create multiple links at once
        /// </summary>
        /// <param name="linkFromIds"></param>
        /// <param name="linkToModuleType"></param>
        /// <param name="linkToIds"></param>
        /// <param name="linkToModuleType2"></param>
        /// <param name="linkToIds2"></param>
        /// <returns></returns>
        public MsMessage AddLinks(List<int> linkFromIds, int linkToModuleType, List<int> linkToIds, int linkToModuleType2, List<int> linkToIds2)
        {
            // Blocks on the two-target version; errors arrive wrapped in an AggregateException.
            return AddLinksAsync(linkFromIds, linkToModuleType, linkToIds, linkToModuleType2, linkToIds2).Result;
        }

        /// <summary>
        /// Add Links - Allows you to create multiple links at once - Async
        /// </summary>
        /// <param name="linkFromIds"></param>
        /// <param name="linkToModuleType"></param>
        /// <param name="linkToIds"></param>
        /// <param name="linkToModuleType2"></param>
        /// <param name="linkToIds2"></param>
        /// <returns></returns>
        public async Task<MsMessage> AddLinksAsync(List<int> linkFromIds, int linkToModuleType, List<int> linkToIds, int linkToModuleType2, List<int> linkToIds2)
        {
            // Uses a different route from the single-target add; the DTO carries both target
            // module types and id lists.
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/AddMulti", Method.POST);
            var obj = new AddLinksDto(linkFromIds, linkToModuleType, linkToIds, linkToModuleType2, linkToIds2);
            request.AddJsonBody(obj);

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Set Last Used Date By Link Ids
        /// </summary>
        /// <param name="linkIds"></param>
        /// <param name="lastUsedDate"></param>
        /// <returns></returns>
        public MsMessage SetLastUsedDateByLinkIds(List<int> linkIds, DateTime? lastUsedDate)
        {
            return SetLastUsedDateByLinkIdsAsync(linkIds, lastUsedDate).Result;
        }

        /// <summary>
        /// Set Last Used Date By Link Ids - Async
        /// </summary>
        /// <param name="linkIds"></param>
        /// <param name="lastUsedDate"></param>
        /// <returns></returns>
        public async Task<MsMessage> SetLastUsedDateByLinkIdsAsync(List<int> linkIds, DateTime? lastUsedDate)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Direct/LastUsedDate", Method.POST);
            // A null date is sent as an empty header value rather than leaving the header out, so
            // the server always receives the header.
            if (lastUsedDate == null)
            {
                request.AddHeader("LastUsedDate", "");
            }
            else
            {
                // The date is formatted with the shared universal format so the server can parse
                // it whatever the client's culture.
                request.AddHeader("LastUsedDate", lastUsedDate.Value.ToString(StaticStrings.UniversalDateFormat));
            }
            // The body is the bare JSON array of link ids.
            request.AddJsonBody(linkIds);

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Reject By Link Ids
        /// </summary>
        /// <param name="linkIds"></param>
        /// <returns></returns>
        public MsMessage RejectByLinkIds(List<int> linkIds)
        {
            return RejectByLinkIdsAsync(linkIds).Result;
        }

        /// <summary>
        /// Reject By Link Ids - Async
        /// </summary>
        /// <param name="linkIds"></param>
        /// <returns></returns>
        public async Task<MsMessage> RejectByLinkIdsAsync(List<int> linkIds)
        {
            // "Direct" routes act on link ids; the "Items" routes further down act on a source id
            // plus target item ids.
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Direct/Reject", Method.POST);
            request.AddJsonBody(linkIds);

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Un-Reject By Link Ids
        /// </summary>
        /// <param name="linkIds"></param>
        /// <returns></returns>
        public MsMessage UnRejectByLinkIds(List<int> linkIds)
        {
            return UnRejectByLinkIdsAsync(linkIds).Result;
        }

        /// <summary>
        /// Un-Reject By Link Ids - Async
        /// </summary>
        /// <param name="linkIds"></param>
        /// <returns></returns>
        public async Task<MsMessage> UnRejectByLinkIdsAsync(List<int> linkIds)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Direct/UnReject", Method.POST);
            request.AddJsonBody(linkIds);

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Delete By Link Ids
        /// </summary>
        /// <param name="linkIds"></param>
        /// <returns></returns>
        public MsMessage DeleteByLinkIds(List<int> linkIds)
        {
            return DeleteByLinkIdsAsync(linkIds).Result;
        }

        /// <summary>
        /// Delete By Link Ids - Async
        /// </summary>
        /// <param name="linkIds"></param>
        /// <returns></returns>
        public async Task<MsMessage> DeleteByLinkIdsAsync(List<int> linkIds)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Direct/Delete", Method.POST);
            request.AddJsonBody(linkIds);

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Reject By Module Item Ids
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="rejectItemModuleType"></param>
        /// <param name="rejectItemIds"></param>
        /// <returns></returns>
        public MsMessage RejectByModuleItemIds(int fromId, int rejectItemModuleType, List<int> rejectItemIds)
        {
            return RejectByModuleItemIdsAsync(fromId, rejectItemModuleType, rejectItemIds).Result;
        }

        /// <summary>
        /// Reject By Module Item Ids - Async
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="rejectItemModuleType"></param>
        /// <param name="rejectItemIds"></param>
        /// <returns></returns>
        public async Task<MsMessage> RejectByModuleItemIdsAsync(int fromId, int rejectItemModuleType, List<int> rejectItemIds)
        {
            // Rejects the links from fromId, in this module, to the listed items of
            // rejectItemModuleType. Both scalars go in headers and the item ids in the body.
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Items/Reject", Method.POST);
            request.AddHeader("fromId", fromId.ToString());
            request.AddHeader("rejectItemModuleType", rejectItemModuleType.ToString());
            request.AddJsonBody(rejectItemIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Reject From Ids To All Module Type
        /// </summary>
        /// <param name="instanceIds"></param>
        /// <param name="rejectLinksToModuleType"></param>
        /// <param name="rejectWholeLink"></param>
        /// <returns></returns>
        public MsMessage RejectFromIdsToAllModuleType(List<int> instanceIds, int rejectLinksToModuleType, bool rejectWholeLink)
        {
            return RejectFromIdsToAllModuleTypeAsync(instanceIds, rejectLinksToModuleType, rejectWholeLink).Result;
        }

        /// <summary>
        /// Reject From Ids To All Module Type - Async
        /// </summary>
        /// <param name="instanceIds"></param>
        /// <param name="rejectLinksToModuleType"></param>
        /// <param name="rejectWholeLink"></param>
        /// <returns></returns>
        public async Task<MsMessage> RejectFromIdsToAllModuleTypeAsync(List<int> instanceIds, int rejectLinksToModuleType, bool rejectWholeLink)
        {
            // Acts on every link from each id in instanceIds to the given module type.
            // rejectWholeLink is only passed through as a header; its effect is decided by the
            // server.
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Module/Reject", Method.POST);
            request.AddHeader("rejectWholeLink", rejectWholeLink.ToString());
            request.AddHeader("rejectLinksToModuleType", rejectLinksToModuleType.ToString());
            request.AddJsonBody(instanceIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Reject From Ids To Specific Module Type
        /// </summary>
        /// <param name="rejectionList"></param>
        /// <param name="rejectLinksToModuleType"></param>
        /// <param name="rejectWholeLink"></param>
        /// <returns></returns>
        public MsMessage RejectFromIdsToSpecificModuleType(Dictionary<int, List<int>> rejectionList, int rejectLinksToModuleType, bool rejectWholeLink)
        {
            return RejectFromIdsToSpecificModuleTypeAsync(rejectionList, rejectLinksToModuleType, rejectWholeLink).Result;
        }

        /// <summary>
        /// Reject From Ids To Specific Module Type - Async
        /// </summary>
        /// <param name="rejectionList"></param>
        /// <param name="rejectLinksToModuleType"></param>
        /// <param name="rejectWholeLink"></param>
        /// <returns></returns>
        public async Task<MsMessage> RejectFromIdsToSpecificModuleTypeAsync(Dictionary<int, List<int>> rejectionList, int rejectLinksToModuleType, bool rejectWholeLink)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Module/RejectSpecific", Method.POST);
            request.AddHeader("rejectWholeLink", rejectWholeLink.ToString());
            request.AddHeader("rejectLinksToModuleType", rejectLinksToModuleType.ToString());

            // The dictionary is serialised by hand with Newtonsoft, so its int keys become JSON
            // object property names.
            var json = JsonConvert.SerializeObject(rejectionList);

            // The body here is that pre-built JSON string, not the dictionary, so it is serialised
            // again as a JSON string. The instance-list versions instead pass the list itself.
            // Keep this form unless the server's expected body changes too.
            request.AddJsonBody(json);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Un-Reject By Module Item Ids
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="rejectItemModuleType"></param>
        /// <param name="rejectItemIds"></param>
        /// <returns></returns>
        public MsMessage UnRejectByModuleItemIds(int fromId, int rejectItemModuleType, List<int> rejectItemIds)
        {
            return UnRejectByModuleItemIdsAsync(fromId, rejectItemModuleType, rejectItemIds).Result;
        }

        /// <summary>
        /// Un-Reject By Module Item Ids - Async
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="rejectItemModuleType"></param>
        /// <param name="rejectItemIds"></param>
        /// <returns></returns>
        public async Task<MsMessage> UnRejectByModuleItemIdsAsync(int fromId, int rejectItemModuleType, List<int> rejectItemIds)
        {
            // The same headers and body as the Items reject route, but it restores the rejected
            // links.
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Items/UnReject", Method.POST);
            request.AddHeader("fromId", fromId.ToString());
            request.AddHeader("rejectItemModuleType", rejectItemModuleType.ToString());
            request.AddJsonBody(rejectItemIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Delete By Module Item Ids
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="deleteItemModuleType"></param>
        /// <param name="deleteItemIds"></param>
        /// <returns></returns>
        public MsMessage DeleteByModuleItemIds(int fromId, int deleteItemModuleType, List<int> deleteItemIds)
        {
            return DeleteByModuleItemIdsAsync(fromId, deleteItemModuleType, deleteItemIds).Result;
        }


        /// <summary>
        /// Delete By Module Item Ids - Async
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="deleteItemModuleType"></param>
        /// <param name="deleteItemIds"></param>
        /// <returns></returns>
        public async Task<MsMessage> DeleteByModuleItemIdsAsync(int fromId, int deleteItemModuleType, List<int> deleteItemIds)
        {
            // The header name is deleteItemModuleType here, not rejectItemModuleType; the server
            // reads the two routes by different names.
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Items/Delete", Method.POST);
            request.AddHeader("fromId", fromId.ToString());
            request.AddHeader("deleteItemModuleType", deleteItemModuleType.ToString());
            request.AddJsonBody(deleteItemIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Delete From Ids To All Module Type
        /// </summary>
        /// <param name="instanceIds"></param>
        /// <param name="fromModuleTypeId"></param>
        /// <param name="deleteWholeLink"></param>
        /// <returns></returns>
        public MsMessage DeleteFromIdsToAllModuleType(List<int> instanceIds, int fromModuleTypeId, bool deleteWholeLink)
        {
            // The parameter is named fromModuleTypeId here, but it is passed through as the target
            // module type the async method sends as deleteLinksToModuleType.
            return DeleteFromIdsToAllModuleTypeAsync(instanceIds, fromModuleTypeId, deleteWholeLink).Result;
        }

        /// <summary>
        /// Delete From Ids To All Module Type - Async
        /// </summary>
        /// <param name="instanceIds"></param>
        /// <param name="deleteLinksToModuleType"></param>
        /// <param name="deleteWholeLink"></param>
        /// <returns></returns>
        public async Task<MsMessage> DeleteFromIdsToAllModuleTypeAsync(List<int> instanceIds, int deleteLinksToModuleType, bool deleteWholeLink)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Module/Delete", Method.POST);
            request.AddHeader("deleteWholeLink", deleteWholeLink.ToString());
            request.AddHeader("deleteLinksToModuleType", deleteLinksToModuleType.ToString());
            request.AddJsonBody(instanceIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Delete From Ids To Specific Module Type
        /// </summary>
        /// <param name="deleteList"></param>
        /// <param name="fromModuleTypeId"></param>
        /// <param name="deleteWholeLink"></param>
        /// <returns></returns>
        public MsMessage DeleteFromIdsToSpecificModuleType(Dictionary<int, List<int>> deleteList, int fromModuleTypeId, bool deleteWholeLink)
        {
            // As above, fromModuleTypeId is passed on as the target module type.
            return DeleteFromIdsToSpecificModuleTypeAsync(deleteList, fromModuleTypeId, deleteWholeLink).Result;
        }

        /// <summary>
        /// Delete From Ids To Specific Module Type - Async
        /// </summary>
        /// <param name="deleteList"></param>
        /// <param name="deleteLinksToModuleType"></param>
        /// <param name="deleteWholeLink"></param>
        /// <returns></returns>
        public async Task<MsMessage> DeleteFromIdsToSpecificModuleTypeAsync(Dictionary<int, List<int>> deleteList, int deleteLinksToModuleType, bool deleteWholeLink)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Links/Module/DeleteSpecific", Method.POST);
            request.AddHeader("deleteWholeLink", deleteWholeLink.ToString());
            request.AddHeader("deleteLinksToModuleType", deleteLinksToModuleType.ToString());

            // Serialised to a string before being added as the body, just as the reject-specific
            // call does.
            var json = JsonConvert.SerializeObject(deleteList);

            request.AddJsonBody(json);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
    }
}
