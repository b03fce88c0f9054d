/*
 * Reads and writes the current user's preference records for events, dashboards and reports
 * through the shared ApiClient. Each category has a GET that lists records and a POST that sends
 * one edited record back. Every call has an async form that holds the request logic and a
 * synchronous wrapper that blocks on its Result. Reads parse the raw response text with
 * Newtonsoft, while updates let the client's typed execution produce an MsMessage.
 */
using RalreLia.Shared.Project.Registry;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Projects
{
    public class MyPrefs
    {
        /// <summary>
        /// Set once through the constructor and reused for every request; the class keeps no other
        /// state.
        /// </summary>
        private ApiClient ApiClient { get; }

        public MyPrefs(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        public List<MyPrefsEvent> GetMyPrefsEventAlerts()
        {
            // Blocks the calling thread until the async call completes, and a failure inside it
            // surfaces as an AggregateException rather than the original exception.
            return GetMyPrefsEventAlertsAsync().Result;
        }

        public async Task<List<MyPrefsEvent>> GetMyPrefsEventAlertsAsync()
        {
            var apiRequest = new RestRequest($"Config/MyPrefs/Events") { RequestFormat = DataFormat.Json };
            // The current method is passed along with the request, and the response is taken
            // untyped so its text can be parsed below.
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());

            // An empty response body deserializes to null rather than an empty list, so a caller
            // that iterates the result must check for null first.
            return JsonConvert.DeserializeObject<List<MyPrefsEvent>>(result.Content);
        }


        public List<MyPrefsDashboards> GetMyPrefsDashboardsAlerts()
        {
            return GetMyPrefsDashboardsAlertsAsync().Result;
        }

        public async Task<List<MyPrefsDashboards>> GetMyPrefsDashboardsAlertsAsync()
        {
            var apiRequest = new RestRequest($"Config/MyPrefs/Dashboards") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());

            return JsonConvert.DeserializeObject<List<MyPrefsDashboards>>(result.Content);
        }


        public List<MyPrefsReports> GetMyPrefsReportAlerts()
        {
            return GetMyPrefsReportAlertsAsync().Result;
        }


        public async Task<List<MyPrefsReports>> GetMyPrefsReportAlertsAsync()
        {
            var apiRequest = new RestRequest($"Config/MyPrefs/Reports") { RequestFormat = DataFormat.Json };
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());

            return JsonConvert.DeserializeObject<List<MyPrefsReports>>(result.Content);
        }


        public Shared.Project.MsMessage UpdateMyPrefsEventAlerts(MyPrefsEvent updates)
        {
            return UpdateMyPrefsEventAlertsAsync(updates).Result;
        }
        public async Task<Shared.Project.MsMessage> UpdateMyPrefsEventAlertsAsync(MyPrefsEvent updates)
        {
            var apiRequest = new RestRequest($"Config/MyPrefs/Events/Update", Method.POST) { RequestFormat = DataFormat.Json };
            // The whole record is sent as the JSON body, and only the endpoint path says which
            // preference category it belongs to.
            apiRequest.AddJsonBody(updates);
            // The typed overload deserializes the reply here, so result.Data is the MsMessage and
            // the raw Content is never read.
            var result = await ApiClient.ExecuteTaskAsync<Shared.Project.MsMessage>(apiRequest, MethodBase.GetCurrentMethod());
            return result.Data;
        }


        public Shared.Project.MsMessage UpdateMyPrefsDashboardsAlerts(MyPrefsDashboards updates)
        {
            return UpdateMyPrefsDashboardsAlertsAsync(updates).Result;
        }
        public async Task<Shared.Project.MsMessage> UpdateMyPrefsDashboardsAlertsAsync(MyPrefsDashboards updates)
        {
            var apiRequest = new RestRequest($"Config/MyPrefs/Dashboards/Update", Method.POST) { RequestFormat = DataFormat.Json };
            apiRequest.AddJsonBody(updates);
            var result = await ApiClient.ExecuteTaskAsync<Shared.Project.MsMessage>(apiRequest, MethodBase.GetCurrentMethod());
            return result.Data;
        }


        public Shared.Project.MsMessage UpdateMyPrefsReportAlerts(MyPrefsReports updates)
        {
            return UpdateMyPrefsReportAlertsAsync(updates).Result;
        }
        public async Task<Shared.Project.MsMessage> UpdateMyPrefsReportAlertsAsync(MyPrefsReports updates)
        {
            var apiRequest = new RestRequest($"Config/MyPrefs/Reports/Update", Method.POST) { RequestFormat = DataFormat.Json };
            apiRequest.AddJsonBody(updates);
            var result = await ApiClient.ExecuteTaskAsync<Shared.Project.MsMessage>(apiRequest, MethodBase.GetCurrentMethod());
            return result.Data;
        }
    }
}
