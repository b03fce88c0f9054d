/*
 * Client for one module's test sign-off endpoints. Each public operation has a blocking method
 * that waits on .Result of its async twin. The async twin builds a RestSharp request under the
 * route prefix from ModuleType, adds options as headers or route segments, and sends it through
 * the shared ApiClient. Reads return lists, a dictionary or scaffolds, while create, update, lock,
 * archive and delete return the MsMessage from the response. The two read-only properties set in
 * the constructor are the only state, so one instance can serve many calls.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Project.Testing;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using APIException = RalreLia.Api.Helpers.Exceptions.APIException;

namespace RalreLia.Api.Modules.Shared
{
    public class TestSignOffs
    {
        /// <summary>
        /// Blocks until the async call finishes. A failure inside it reaches the caller wrapped in
        /// an AggregateException, as with every .Result wrapper in this class.
        /// </summary>
        public List<TestSignOffListItem> GetResultsForInstance(int instanceId, bool includeArchiveTestSignOffs)
        {
            return GetResultsForInstanceAsync(instanceId, includeArchiveTestSignOffs).Result;
        }
        public async Task<List<TestSignOffListItem>> GetResultsForInstanceAsync(int instanceId, bool includeArchiveTestSignOffs)
        {
            // With instanceId 42 the resource is "{route}/TestSignOffs/Results/Item/42", where
            // {route} is whatever GetModuleRouteName returns for this module.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/Results/Item/{1}", ModuleType.GetModuleRouteName(), instanceId));
            // bool.ToString() sends "True" or "False", so the header value is capitalised.
            apiRequest.AddHeader("includeArchiveTestSignOffs", includeArchiveTestSignOffs.ToString());

            var response = await ApiClient.ExecuteTaskAsync<List<TestSignOffListItem>>(apiRequest, MethodBase.GetCurrentMethod(), false);
            // Only the deserialized body is returned; the status and headers of the response are
            // dropped here.
            return response.Data;
        }
        public List<TestSignOffListItem> GetResultsForContact(int contactId, bool includeArchiveTestSignOffs)
        {
            return GetResultsForContactAsync(contactId, includeArchiveTestSignOffs).Result;
        }
        public async Task<List<TestSignOffListItem>> GetResultsForContactAsync(int contactId, bool includeArchiveTestSignOffs)
        {
            // Same shape as the instance query but keyed by contact: contactId 7 gives
            // "{route}/TestSignOffs/Results/Contact/7".
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/Results/Contact/{1}", ModuleType.GetModuleRouteName(), contactId));
            apiRequest.AddHeader("includeArchiveTestSignOffs", includeArchiveTestSignOffs.ToString());

            var response = await ApiClient.ExecuteTaskAsync<List<TestSignOffListItem>>(apiRequest, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
        public List<TestSignOffListItem> GetResultsForType(string typeName, bool includeArchiveTestSignOffs)
        {
            return GetResultsForTypeAsync(typeName, includeArchiveTestSignOffs).Result; 
        }
        public async Task<List<TestSignOffListItem>> GetResultsForTypeAsync(string typeName, bool includeArchiveTestSignOffs)
        {
            // The type is not part of the route. The fixed path carries it only through the
            // typeName header added next.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/Results/Type", ModuleType.GetModuleRouteName()));
            apiRequest.AddHeader("typeName", typeName);
            apiRequest.AddHeader("includeArchiveTestSignOffs", includeArchiveTestSignOffs.ToString());

            var response = await ApiClient.ExecuteTaskAsync<List<TestSignOffListItem>>(apiRequest, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
        public Dictionary<int, string> GetListOfTestTypes(bool enabledOnly)
        {
            return GetListOfTestTypesAsync(enabledOnly).Result;
        }
        public async Task<Dictionary<int, string>> GetListOfTestTypesAsync(bool enabledOnly)
        {
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/TestTypes/", ModuleType.GetModuleRouteName()));
            apiRequest.AddHeader("enabledOnly", enabledOnly.ToString());

            var response = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            // The raw content is deserialized with Newtonsoft.Json rather than through the typed
            // call. The list is then keyed by SurveyId with SurveyName as the value, and two
            // configs sharing a SurveyId make ToDictionary throw ArgumentException.
            return JsonConvert.DeserializeObject<List<TestTypeConfig>>(response.Content).ToDictionary(t => t.SurveyId, t => t.SurveyName);
        }
        public MsMessage CreateTestSignOff(TestSignOffObj testSignOffObj, bool sendEmailAlert = false, DateTime? scheduleSendAt = null, int spreadOverHours = 0)
        {
            return CreateTestSignOffAsync(testSignOffObj, sendEmailAlert, scheduleSendAt, spreadOverHours).Result;
        }
        public async Task<MsMessage> CreateTestSignOffAsync(TestSignOffObj testSignOffObj, bool sendEmailAlert = false, DateTime? scheduleSendAt = null, int spreadOverHours = 0)
        {
            // Posts a new sign-off, with the object in the body and the three delivery options
            // sent as headers.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/New", ModuleType.GetModuleRouteName()), Method.POST);
            // The object is turned into a JSON string with Newtonsoft.Json before it is attached.
            // Lock, Archive and Delete instead hand the list itself to AddJsonBody.
            apiRequest.AddJsonBody(JsonConvert.SerializeObject(testSignOffObj));
            apiRequest.AddHeader("sendEmailAlert", sendEmailAlert.ToString());
            // A null schedule sends an empty header value; otherwise the date is formatted with
            // StaticStrings.UniversalDateFormat.
            apiRequest.AddHeader("scheduleSendAt", scheduleSendAt?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            apiRequest.AddHeader("spreadOverHours", spreadOverHours.ToString());

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
        public NewTestScaffold GetNewTestScaffold(int testTypeId, int instanceId)
        {
            return GetNewTestScaffoldAsync(testTypeId, instanceId).Result;
        }
        public async Task<NewTestScaffold> GetNewTestScaffoldAsync(int testTypeId, int instanceId)
        {
            // Both ids are route segments, so type 3 and instance 42 give
            // "{route}/TestSignOffs/NewTestScaffold/3/42". The body is parsed with Newtonsoft.Json
            // below.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/NewTestScaffold/{1}/{2}", ModuleType.GetModuleRouteName(), testTypeId, instanceId));

            var response = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<NewTestScaffold>(response.Content);
        }
        public MsMessage UpdateTestSignOff(TestSignOffObj testSignOffObj, bool sendEmailAlert = false, DateTime? scheduleSendAt = null, int spreadOverHours = 0)
        {
            return UpdateTestSignOffAsync(testSignOffObj, sendEmailAlert, scheduleSendAt, spreadOverHours).Result;
        }
        public async Task<MsMessage> UpdateTestSignOffAsync(TestSignOffObj testSignOffObj, bool sendEmailAlert = false, DateTime? scheduleSendAt = null, int spreadOverHours = 0)
        {
            // Mirrors CreateTestSignOffAsync, with the same body and headers, but posts to the
            // Update route.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/Update", ModuleType.GetModuleRouteName()), Method.POST);
            apiRequest.AddJsonBody(JsonConvert.SerializeObject(testSignOffObj));
            apiRequest.AddHeader("sendEmailAlert", sendEmailAlert.ToString());
            apiRequest.AddHeader("scheduleSendAt", scheduleSendAt?.ToString(StaticStrings.UniversalDateFormat) ?? string.Empty);
            apiRequest.AddHeader("spreadOverHours", spreadOverHours.ToString());

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        public NewTestScaffold GetExistingTestScaffold(int testResultId, bool includeConfig)
        {
            return GetExistingTestScaffoldAsync(testResultId, includeConfig).Result;
        }
        public async Task<NewTestScaffold> GetExistingTestScaffoldAsync(int testResultId, bool includeConfig)
        {
            // Looks up one stored result by its id. includeConfig is passed as a header, and the
            // result is parsed into the same NewTestScaffold type the new-test call uses.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/ExistingTestScaffold/{1}", ModuleType.GetModuleRouteName(), testResultId));
            apiRequest.AddHeader("includeConfig", includeConfig.ToString());

            var response = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<NewTestScaffold>(response.Content);
        }
        public MsMessage Lock(List<int> testResultIds, bool locked)
        {
            return LockAsync(testResultIds, locked).Result;
        }
        public async Task<MsMessage> LockAsync(List<int> testResultIds, bool locked)
        {
            // The flag is a route segment, so one endpoint both sets and clears the lock: locked =
            // true gives "{route}/TestSignOffs/Lock/True".
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/Lock/{1}", ModuleType.GetModuleRouteName(), locked), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            // The id list is the JSON body, and an empty list is sent as it is with no check here.
            apiRequest.AddJsonBody(testResultIds);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        public MsMessage Archive(List<int> testResultIds, bool archived)
        {
            return ArchiveAsync(testResultIds, archived).Result;
        }
        public async Task<MsMessage> ArchiveAsync(List<int> testResultIds, bool archived)
        {
            // Works like LockAsync with the flag in the route: archived = false gives
            // "{route}/TestSignOffs/Archive/False".
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/Archive/{1}", ModuleType.GetModuleRouteName(), archived), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(testResultIds);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        public MsMessage Delete(List<int> testResultIds)
        {
            return DeleteAsync(testResultIds).Result;
        }
        public async Task<MsMessage> DeleteAsync(List<int> testResultIds)
        {
            // Uses HTTP DELETE with the ids in a JSON body. There is no flag, so the route is
            // fixed.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/TestSignOffs/Delete", ModuleType.GetModuleRouteName()), Method.DELETE);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(testResultIds);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }

        /// <summary>
        /// Supplies the route prefix for every request in this class and is set only in the
        /// constructor.
        /// </summary>
        ModuleType ModuleType { get; }
        /// <summary>
        /// Sends every request built here. A null passed to the constructor only shows up as a
        /// NullReferenceException at the first call.
        /// </summary>
        ApiClient ApiClient { get; }

        public TestSignOffs(ModuleType module, ApiClient apiClient)
        {
            ApiClient = apiClient;
            ModuleType = module;
        }
    }
}
