/*
 * Wraps the portal configuration endpoints: the module-level portal and self-schedule settings,
 * plus four managed collections of pages, wrappers, blocks and authorization rules. Each
 * collection has a list GET, a GET with the numeric id in the URL path, a POST to Save that
 * carries the object as the body, and a POST to Delete that carries the id in a request header
 * instead of the URL or body. Every async method builds one request, sends it through the shared
 * ApiClient together with the current method, and parses the raw response text with Newtonsoft.
 * Each synchronous twin blocks on the async Result.
 */
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Portal;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Projects
{
    public class Portal
    {
        /// <summary>
        /// Set only by the constructor, and every request in the class goes through this one
        /// client.
        /// </summary>
        private ApiClient ApiClient { get; }

        public Portal(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        public PortalSharedConfig GetPortalConfig(int moduleId)
        {
            // Blocks until the async call finishes, and any failure arrives wrapped in an
            // AggregateException.
            return GetPortalConfigAsync(moduleId).Result;
        }


        public async Task<PortalSharedConfig> GetPortalConfigAsync(int moduleId)
        {
            // The module id becomes a path segment, so module 7 requests Config/Portal/Portal/7.
            var apiRequest = new RestRequest($"Config/Portal/Portal/{moduleId}") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());

            // The body is read as text and parsed here, and an empty body yields null instead of a
            // config object.
            return JsonConvert.DeserializeObject<PortalSharedConfig>(result.Content);
        }


        public PortalSharedConfig UpdatePortalConfig(PortalSharedConfig config)
        {
            return UpdatePortalConfigAsync(config).Result;
        }


        public async Task<PortalSharedConfig> UpdatePortalConfigAsync(PortalSharedConfig config)
        {
            // Posts the full config and returns the config parsed from the reply, which is a
            // separate object from the one passed in.
            var apiRequest = new RestRequest($"Config/Portal/Portal/Update", Method.POST) { RequestFormat = DataFormat.Json };
            apiRequest.AddJsonBody(config);
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());

            return JsonConvert.DeserializeObject<PortalSharedConfig>(result.Content);
        }


        public DeployUnitModuleConfig GetSelfScheduleConfig(int moduleId)
        {
            return GetSelfScheduleConfigAsync(moduleId).Result;
        }


        public async Task<DeployUnitModuleConfig> GetSelfScheduleConfigAsync(int moduleId)
        {
            // Uses the same id-in-path scheme as the portal config, but the reply is read as the
            // deployment-unit module config type.
            var apiRequest = new RestRequest($"Config/Portal/SelfSchedule/{moduleId}") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());

            return JsonConvert.DeserializeObject<DeployUnitModuleConfig>(result.Content);
        }

        public DeployUnitModuleConfig UpdateSelfScheduleConfig(DeployUnitModuleConfig deployUnitModuleConfig)
        {
            return UpdateSelfScheduleConfigAsync(deployUnitModuleConfig).Result;
        }


        public async Task<DeployUnitModuleConfig> UpdateSelfScheduleConfigAsync(DeployUnitModuleConfig deployUnitModuleConfig)
        {
            var apiRequest = new RestRequest($"Config/Portal/SelfSchedule/Update", Method.POST) { RequestFormat = DataFormat.Json };
            // The config is serialized by Newtonsoft first and the resulting string is handed to
            // AddJsonBody, unlike the other POSTs here, which give RestSharp the object itself.
            apiRequest.AddJsonBody(JsonConvert.SerializeObject(deployUnitModuleConfig));
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());

            // The reply is parsed back into the same type, so the caller gets the server's copy of
            // the saved settings.
            return JsonConvert.DeserializeObject<DeployUnitModuleConfig>(result.Content);
        }


        public List<PortalPage> GetPortalPageList()
        {
            return GetPortalPageListAsync().Result;
        }


        public async Task<List<PortalPage>> GetPortalPageListAsync()
        {
            // Takes no parameters, and the whole page list comes back in one response.
            var apiRequest = new RestRequest($"Config/Portal/Page/List") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<PortalPage>>(result.Content);
        }


        public PortalPage GetPortalPage(int pageId)
        {
            return GetPortalPageAsync(pageId).Result;
        }


        public async Task<PortalPage> GetPortalPageAsync(int pageId)
        {
            var apiRequest = new RestRequest($"Config/Portal/Page/{pageId}") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<PortalPage>(result.Content);
        }

        public MsMessage SavePortalPage(PortalPage page)
        {
            // Synchronous form of SavePortalPageAsync; blocks the caller until the POST completes.
            return SavePortalPageAsync(page).Result;
        }


        public async Task<MsMessage> SavePortalPageAsync(PortalPage page)
        {
            var apiRequest = new RestRequest("Config/Portal/Page/Save", Method.POST) { RequestFormat = DataFormat.Json };
            // The complete page object travels as the JSON body, and the reply is an MsMessage
            // rather than the saved page.
            apiRequest.AddJsonBody(page);
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsMessage>(result.Content);
        }

        public MsMessage DeletePortalPage(int pageId)
        {
            return DeletePortalPageAsync(pageId).Result;
        }


        public async Task<MsMessage> DeletePortalPageAsync(int pageId)
        {
            var apiRequest = new RestRequest($"Config/Portal/Page/Delete", Method.POST) { RequestFormat = DataFormat.Json };
            // The id is sent as a header named pageId and the request has no body, so for page 12
            // the header value is the string 12.
            apiRequest.AddHeader("pageId", pageId.ToString());
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsMessage>(result.Content);
        }


        public List<PortalWrapper> GetPortalWrapperList()
        {
            return GetPortalWrapperListAsync().Result;
        }


        public async Task<List<PortalWrapper>> GetPortalWrapperListAsync()
        {
            // Wrappers use the same list, get, save and delete layout as pages, under
            // Config/Portal/Wrapper.
            var apiRequest = new RestRequest($"Config/Portal/Wrapper/List") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<PortalWrapper>>(result.Content);
        }


        public PortalWrapper GetPortalWrapper(int wrapperId)
        {
            return GetPortalWrapperAsync(wrapperId).Result;
        }


        public async Task<PortalWrapper> GetPortalWrapperAsync(int wrapperId)
        {
            var apiRequest = new RestRequest($"Config/Portal/Wrapper/{wrapperId}") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            // Returns null when the reply body is empty, as every Newtonsoft parse in this class
            // does.
            return JsonConvert.DeserializeObject<PortalWrapper>(result.Content);
        }

        public MsMessage SavePortalWrapper(PortalWrapper wrapper)
        {
            return SavePortalWrapperAsync(wrapper).Result;
        }


        public async Task<MsMessage> SavePortalWrapperAsync(PortalWrapper wrapper)
        {
            var apiRequest = new RestRequest("Config/Portal/Wrapper/Save", Method.POST) { RequestFormat = DataFormat.Json };
            // AddBody serializes according to the request's RequestFormat, which is set to JSON
            // above, so the wrapper is still sent as a JSON body.
            apiRequest.AddBody(wrapper);
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsMessage>(result.Content);
        }

        public MsMessage DeletePortalWrapper(int wrapperId)
        {
            return DeletePortalWrapperAsync(wrapperId).Result;
        }


        public async Task<MsMessage> DeletePortalWrapperAsync(int wrapperId)
        {
            var apiRequest = new RestRequest($"Config/Portal/Wrapper/Delete", Method.POST) { RequestFormat = DataFormat.Json };
            // The id travels in a wrapperId header, following the same header convention as the
            // other delete calls.
            apiRequest.AddHeader("wrapperId", wrapperId.ToString());
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsMessage>(result.Content);
        }


        public PortalBlockLists GetPortalBlocksList()
        {
            return GetPortalBlocksListAsync().Result;
        }


        public async Task<PortalBlockLists> GetPortalBlocksListAsync()
        {
            // Unlike the other list calls, the reply is a single PortalBlockLists object rather
            // than a List, so its shape differs from the page and wrapper lists.
            var apiRequest = new RestRequest($"Config/Portal/Block/List") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<PortalBlockLists>(result.Content);
        }


        public PortalBlock GetPortalBlock(int blockId)
        {
            return GetPortalBlockAsync(blockId).Result;
        }


        public async Task<PortalBlock> GetPortalBlockAsync(int blockId)
        {
            // Block id 5 produces Config/Portal/Block/5.
            var apiRequest = new RestRequest($"Config/Portal/Block/{blockId}") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<PortalBlock>(result.Content);
        }

        public MsMessage SavePortalBlock(PortalBlock block)
        {
            return SavePortalBlockAsync(block).Result;
        }


        public async Task<MsMessage> SavePortalBlockAsync(PortalBlock block)
        {
            var apiRequest = new RestRequest("Config/Portal/Block/Save", Method.POST) { RequestFormat = DataFormat.Json };
            // AddBody sends the block as JSON only because the initializer sets RequestFormat to
            // JSON; removing that initializer would change the body format.
            apiRequest.AddBody(block);
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsMessage>(result.Content);
        }

        public MsMessage DeletePortalBlock(int blockId)
        {
            return DeletePortalBlockAsync(blockId).Result;
        }


        public async Task<MsMessage> DeletePortalBlockAsync(int blockId)
        {
            var apiRequest = new RestRequest($"Config/Portal/Block/Delete", Method.POST) { RequestFormat = DataFormat.Json };
            // The blockId header carries the id, and the server's MsMessage reply reports the
            // outcome.
            apiRequest.AddHeader("blockId", blockId.ToString());
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsMessage>(result.Content);
        }


        public List<PortalAuthRule> GetPortalAuthRuleList()
        {
            return GetPortalAuthRuleListAsync().Result;
        }


        public async Task<List<PortalAuthRule>> GetPortalAuthRuleListAsync()
        {
            // Authorization rules are the last collection and follow the same four-call layout.
            var apiRequest = new RestRequest($"Config/Portal/AuthRule/List") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<PortalAuthRule>>(result.Content);
        }


        public PortalAuthRule GetPortalAuthRule(int authRuleId)
        {
            return GetPortalAuthRuleAsync(authRuleId).Result;
        }


        public async Task<PortalAuthRule> GetPortalAuthRuleAsync(int authRuleId)
        {
            var apiRequest = new RestRequest($"Config/Portal/AuthRule/{authRuleId}") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<PortalAuthRule>(result.Content);
        }

        public MsMessage SavePortalAuthRule(PortalAuthRule authRule)
        {
            return SavePortalAuthRuleAsync(authRule).Result;
        }


        public async Task<MsMessage> SavePortalAuthRuleAsync(PortalAuthRule authRule)
        {
            var apiRequest = new RestRequest("Config/Portal/AuthRule/Save", Method.POST) { RequestFormat = DataFormat.Json };
            // Sent with AddBody, so like wrappers and blocks it depends on the JSON RequestFormat
            // set in the initializer.
            apiRequest.AddBody(authRule);
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsMessage>(result.Content);
        }

        public MsMessage DeletePortalAuthRule(int authRuleId)
        {
            return DeletePortalAuthRuleAsync(authRuleId).Result;
        }


        public async Task<MsMessage> DeletePortalAuthRuleAsync(int authRuleId)
        {
            var apiRequest = new RestRequest($"Config/Portal/AuthRule/Delete", Method.POST) { RequestFormat = DataFormat.Json };
            // The id is sent in an authRuleId header, and the MsMessage is parsed from the raw
            // text like every other reply in this class.
            apiRequest.AddHeader("authRuleId", authRuleId.ToString());
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsMessage>(result.Content);
        }
    }
}
