/*
 * Wraps the dashboard endpoints of a REST service as pairs of blocking and async calls. Each async
 * method builds a RestSharp request whose path starts with the route name that ModuleTypeHelper
 * gives for ModuleType.Dashboard. It adds an id or name segment, headers or a JSON body, then
 * sends the request through the shared ApiClient along with MethodBase.GetCurrentMethod() and
 * false. Each blocking method waits on its async twin through Result and returns the same value.
 * The injected ApiClient is the only state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Project;
using RestSharp;

namespace RalreLia.Api.Modules
{
    public class Dashboards
    {
        /// <summary>
        /// Set once in the constructor; every request in this class is sent through this client.
        /// </summary>
        private ApiClient ApiClient { get; }

        public Dashboards(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        /// <summary>
        /// Blocks the calling thread until the async call finishes and returns its result.
        /// </summary>
        public DashboardPanelData GetPanelData(int panelId, bool useCache)
        {
            return GetPanelDataAsync(panelId, useCache).Result;
        }

        public async Task<DashboardPanelData> GetPanelDataAsync(int panelId, bool useCache)
        {
            // The panel id becomes the last path segment, so panelId 7 requests
            // "<route>/content/panel/7".
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/content/panel/{panelId}", Method.GET);
            // The cache flag travels as a header rather than a query parameter, and
            // bool.ToString() writes it as "True" or "False".
            request.AddHeader("useCache", useCache.ToString());

            var responce = await ApiClient.ExecuteTaskAsync<DashboardPanelData>(request, MethodBase.GetCurrentMethod(), false);

            // Returns whatever ApiClient deserialized into Data for this response type.
            return responce.Data;
        }

        public DashboardDataminingIds GetWidgetDataminingIds(int itemId, string categoryId, string childCategoryId)
        {
            return GetWidgetDataminingIdsAsync(itemId, categoryId, childCategoryId).Result;
        }

        public async Task<DashboardDataminingIds> GetWidgetDataminingIdsAsync(int itemId, string categoryId, string childCategoryId)
        {
            // The widget is chosen by the path, while the two category ids below narrow the
            // request through headers.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/content/widget/{itemId}", Method.GET);
            request.AddHeader("categoryId", categoryId);
            request.AddHeader("childCategoryId", childCategoryId);

            var responce = await ApiClient.ExecuteTaskAsync<DashboardDataminingIds>(request, MethodBase.GetCurrentMethod(), false);

            return responce.Data;
        }

        /// <summary>
        /// Blocking form of GetMyDashboardListAsync.
        /// </summary>
        public List<ClientDashboard> GetMyDashboardList()
        {
            return GetMyDashboardListAsync().Result;
        }

        public async Task<List<ClientDashboard>> GetMyDashboardListAsync()
        {
            // Of the three list calls, this one ends in "list/my", GetAllDashboardListAsync ends
            // in "list/all" and GetDashboardListForUserAsync puts the username in that position.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/list/my", Method.GET);

            var responce = await ApiClient.ExecuteTaskAsync<List<ClientDashboard>>(request, MethodBase.GetCurrentMethod(), false);

            return responce.Data;
        }

        public List<ClientDashboard> GetAllDashboardList()
        {
            return GetAllDashboardListAsync().Result;
        }

        public async Task<List<ClientDashboard>> GetAllDashboardListAsync()
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/list/all", Method.GET);

            var responce = await ApiClient.ExecuteTaskAsync<List<ClientDashboard>>(request, MethodBase.GetCurrentMethod(), false);

            return responce.Data;
        }

        public List<ClientDashboard> GetDashboardListForUser(string username)
        {
            return GetDashboardListForUserAsync(username).Result;
        }

        public async Task<List<ClientDashboard>> GetDashboardListForUserAsync(string username)
        {
            // The username is placed into the path exactly as passed in.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/list/{username}", Method.GET);

            var responce = await ApiClient.ExecuteTaskAsync<List<ClientDashboard>>(request, MethodBase.GetCurrentMethod(), false);

            return responce.Data;
        }

        public ClientDashboard GetDashboardConfig(int dashboardId)
        {
            return GetDashboardConfigAsync(dashboardId).Result;
        }

        public async Task<ClientDashboard> GetDashboardConfigAsync(int dashboardId)
        {
            // Uses the same path as DeleteDashboardConfigAsync, so only the HTTP method, GET here,
            // separates reading a config from deleting it.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/config/{dashboardId}", Method.GET);

            var responce = await ApiClient.ExecuteTaskAsync<ClientDashboard>(request, MethodBase.GetCurrentMethod(), false);

            return responce.Data;
        }

        public MsMessage UpdateDashboardConfig(ClientDashboard dashboard)
        {
            return UpdateDashboardConfigAsync(dashboard).Result;
        }

        public async Task<MsMessage> UpdateDashboardConfigAsync(ClientDashboard dashboard)
        {
            // The path carries no id here; the whole dashboard object is sent as the JSON body of
            // the POST.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/config", Method.POST);
            request.AddJsonBody(dashboard);

            var responce = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return responce.Data;
        }

        public MsMessage ChangeDashboardOwner(int dashboardId, Guid ownerId)
        {
            return ChangeDashboardOwnerAsync(dashboardId, ownerId).Result;
        }

        public async Task<MsMessage> ChangeDashboardOwnerAsync(int dashboardId, Guid ownerId)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/config/NewOwner", Method.POST);
            // Both ids go as headers; Guid.ToString() gives the hyphenated 32-digit hex form.
            request.AddHeader("dashboardId", dashboardId.ToString());
            request.AddHeader("ownerId", ownerId.ToString());

            // Unlike the other calls, this uses the non-generic execute and deserializes the raw
            // Content with Newtonsoft below.
            var responce = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return Newtonsoft.Json.JsonConvert.DeserializeObject<MsMessage>(responce.Content);
        }

        public MsMessage DeleteDashboardConfig(int dashboardId)
        {
            return DeleteDashboardConfigAsync(dashboardId).Result;
        }

        public async Task<MsMessage> DeleteDashboardConfigAsync(int dashboardId)
        {
            // DELETE on the same path that GetDashboardConfigAsync reads with GET.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType.Dashboard)}/config/{dashboardId}", Method.DELETE);

            var responce = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return responce.Data;
        }
    }
}
