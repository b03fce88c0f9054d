/*
 * Fetches change-history lists for one module's records: details, surveys, test sign-offs, custom
 * forms and links. Each async method builds a GET under the module's History route and puts the
 * optional time window in headers; three of them also add a verbose flag. Each returns the Data of
 * a typed ApiClient call, and each synchronous method blocks on the Result of its async
 * counterpart.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.History;
using RestSharp;

namespace RalreLia.Api.Modules.Shared
{
    /// <summary>
    /// Holds only the module and client given to the constructor, so one instance serves a single
    /// module's history routes.
    /// </summary>
    public class History
    {
        private ModuleType ModuleType { get; }
        private ApiClient ApiClient { get; }

        public History(ModuleType module, ApiClient apiClient)
        {
            ApiClient = apiClient;
            ModuleType = module;
        }

        /// <summary>
        /// Blocks on the async call, so exceptions surface wrapped in an AggregateException.
        /// </summary>
        public List<DetailsHistoryView> GetDetailsHistory(int instanceId, DateTime? startTime, DateTime? endTime, bool verbose)
        {
            return GetDetailsHistoryAsync(instanceId, startTime, endTime, verbose).Result;
        }

        public async Task<List<DetailsHistoryView>> GetDetailsHistoryAsync(int instanceId, DateTime? startTime, DateTime? endTime, bool verbose)
        {
            // No per-request Timeout is set here, unlike the filter requests, and the instance id
            // is placed directly in the path.
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/History/Details/{instanceId}");
            // A null bound is sent as an empty header rather than left out, so the startTime and
            // endTime headers are always present; a value is formatted with
            // StaticStrings.UniversalDateFormat.
            request.AddHeader("startTime", startTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            request.AddHeader("endTime", endTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            // bool.ToString() sends the text True or False.
            request.AddHeader("verbose", verbose.ToString());
            var response = await ApiClient.ExecuteTaskAsync<List<DetailsHistoryView>>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }

        public List<SurveysHistoryView> GetSurveyHistory(string idType, int id, DateTime? startTime, DateTime? endTime, bool verbose)
        {
            return GetSurveyHistoryAsync(idType, id, startTime, endTime, verbose).Result;
        }

        public async Task<List<SurveysHistoryView>> GetSurveyHistoryAsync(string idType, int id, DateTime? startTime, DateTime? endTime, bool verbose)
        {
            // idType and id become path segments, and idType is inserted without escaping, so it
            // must not contain characters such as / or ?.
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/History/Survey/{idType}/{id}");
            request.AddHeader("startTime", startTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            request.AddHeader("endTime", endTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            request.AddHeader("verbose", verbose.ToString());
            var response = await ApiClient.ExecuteTaskAsync<List<SurveysHistoryView>>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }

        public List<TestSignOffsHistoryView> GetTestSignOffHistory(string idType, int id, DateTime? startTime, DateTime? endTime, bool verbose)
        {
            return GetTestSignOffHistoryAsync(idType, id, startTime, endTime, verbose).Result;
        }

        public async Task<List<TestSignOffsHistoryView>> GetTestSignOffHistoryAsync(string idType, int id, DateTime? startTime, DateTime? endTime, bool verbose)
        {
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/History/TestSignOff/{idType}/{id}");
            request.AddHeader("startTime", startTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            request.AddHeader("endTime", endTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            request.AddHeader("verbose", verbose.ToString());
            var response = await ApiClient.ExecuteTaskAsync<List<TestSignOffsHistoryView>>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }

        public List<CustomFormsHistoryView> GetCustomFormHistory(int instanceId, DateTime? startTime, DateTime? endTime)
        {
            return GetCustomFormHistoryAsync(instanceId, startTime, endTime).Result;
        }

        public async Task<List<CustomFormsHistoryView>> GetCustomFormHistoryAsync(int instanceId, DateTime? startTime, DateTime? endTime)
        {
            // Custom form history sends only the time window, with no verbose header.
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/History/CustomForm/{instanceId}");
            request.AddHeader("startTime", startTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            request.AddHeader("endTime", endTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            var response = await ApiClient.ExecuteTaskAsync<List<CustomFormsHistoryView>>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }

        public List<LinksHistoryView> GetLinksHistory(int instanceId, DateTime? startTime, DateTime? endTime)
        {
            return GetLinksHistoryAsync(instanceId, startTime, endTime).Result;
        }

        public async Task<List<LinksHistoryView>> GetLinksHistoryAsync(int instanceId, DateTime? startTime, DateTime? endTime)
        {
            // Link history has the same request shape as custom form history, only under the Links
            // route.
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/History/Links/{instanceId}");
            request.AddHeader("startTime", startTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            request.AddHeader("endTime", endTime?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            var response = await ApiClient.ExecuteTaskAsync<List<LinksHistoryView>>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
    }
}
