/*
 * Adds task-specific calls on top of the generic create, read and update client. These cover bulk
 * create with match flags, bulk update that first converts PowerShell or Hashtable input,
 * linked-item lookup, and adding or removing a tag on many tasks. Routes are built from the module
 * name given at construction, which is kept here as well as passed to the base. Options travel as
 * headers holding "True" or "False" strings, while the item or id list is the JSON body. Each
 * operation has a blocking wrapper that waits on the async version's Result.
 */
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Modules.Specific
{
    public class TasksCrud : Crud<TaskDetails, NewTask>
    {
        /// <summary>
        /// This copy of the constructor's module name builds every route in this class; for
        /// example, a name of "Tasks" gives "Tasks/CreateMany".
        /// </summary>
        private readonly string _apiModuleName;
        public TasksCrud(string apiModuleName, ApiClient apiClient) : base(apiModuleName, apiClient)
        {
            _apiModuleName = apiModuleName;
        }

        public List<NewTask> CreateMany(NewTask[] items, bool matchOnTaskId, bool matchOnTaskSubject, bool matchOnLegacyId, bool lookupOnly)
        {
            return CreateManyAsync(items, matchOnTaskId, matchOnTaskSubject, matchOnLegacyId, lookupOnly).Result;
        }
        public async Task<List<NewTask>> CreateManyAsync(NewTask[] items, bool matchOnTaskId, bool matchOnTaskSubject, bool matchOnLegacyId, bool lookupOnly)
        {
            var request = new RestRequest($"{_apiModuleName}/CreateMany", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            // Each match flag and lookupOnly travel only as headers; the body holds nothing but
            // the items.
            request.AddHeader("matchOnTaskId", matchOnTaskId.ToString());
            request.AddHeader("matchOnTaskSubject", matchOnTaskSubject.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            request.AddHeader("lookupOnly", lookupOnly.ToString());
            // The items are replaced by the helper's result before serialisation, so the body
            // carries whatever it returns rather than the caller's original array.
            items = SerialiserHelper.SerialiseNewItemAdditionalProperties(items);
            request.AddJsonBody(items);

            var response =  await ApiClient.ExecuteTaskAsync<List<NewTask>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        public bool UpdateViaApiObjectsWithLookup(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnTaskSubject, bool matchOnLegacyId)
        {
            return UpdateViaApiObjectsWithLookupAsync(updates, createIfNotFound, parseProcessAndDropdownsByName,
                matchOnTaskSubject, matchOnLegacyId).Result;
        }
        public async Task<bool> UpdateViaApiObjectsWithLookupAsync(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnTaskSubject, bool matchOnLegacyId)
        {
            var request = new RestRequest($"{_apiModuleName}/UpdateManyLookup", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            // The headers are set before the empty-input check, so an empty call still returns
            // false without sending anything.
            request.AddHeader("parseProcessAndDropdownsByName", parseProcessAndDropdownsByName.ToString());
            request.AddHeader("createIfNotFound", createIfNotFound.ToString());
            request.AddHeader("matchOnTaskSubject", matchOnTaskSubject.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());

            // Null or empty input returns false with no request sent, which the caller cannot tell
            // apart from an update the server refused.
            if (updates == null || updates.Count == 0)
                return false;

            // Including defaults and nulls means properties holding 0, false or null are still
            // written into the JSON instead of being dropped.
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings
            {
                ContractResolver = new UnderlyingNamePropertiesResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                NullValueHandling = NullValueHandling.Include
            };


            string jsonBody;
            // Only the first element's full runtime type name picks the path for the whole list;
            // if a PSObject comes first, later Hashtables in the same list also go through the
            // PSObject conversion.
            switch (updates[0].GetType().ToString())
            {
                case "System.Management.Automation.PSObject":
                    // PowerShell objects are converted via TasksList with "TaskId" passed as the
                    // key name before serialising.
                    jsonBody = JsonConvert.SerializeObject(updates.PsObjectToClassLists<TasksList>("TaskId"), jsonSettings);
                    break;
                case "System.Collections.Hashtable":
                    jsonBody = JsonConvert.SerializeObject(updates.PsHashTableToCSharpHashTable(), jsonSettings);
                    break;
                default:
                    // Anything else, such as typed objects, is serialised as it stands with the
                    // same settings.
                    jsonBody = JsonConvert.SerializeObject(updates, jsonSettings);
                    break;
            }

            // The body here is the JSON string already produced above.
            request.AddJsonBody(jsonBody);
            var response =  await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

            // Success means exactly 200 OK; any other status, including other 2xx codes, returns
            // false, and no response data is read.
            return response.StatusCode == HttpStatusCode.OK;
        }

        public List<TaskLinkedItems> GetLinkedItems(int taskId)
        {
            return GetLinkedItemsAsync(taskId).Result;
        }
        public async Task<List<TaskLinkedItems>> GetLinkedItemsAsync(int taskId)
        {
            // The interpolation fills in the module name and leaves {0}, which Format then
            // replaces; module "Tasks" and id 42 give "Tasks/LinkedItems/42".
            var request = new RestRequest(string.Format($"{_apiModuleName}/LinkedItems/{{0}}", taskId), Method.GET);

            var response =  await ApiClient.ExecuteTaskAsync<List<TaskLinkedItems>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        public MsMessage AddTag(int[] taskIds, int tagId, bool useName, string tagName)
        {
            // The array is copied into a new list before the async call.
            return AddTagAsync(new List<int>(taskIds), tagId, useName, tagName).Result;
        }
        public async Task<MsMessage> AddTagAsync(List<int> taskIds, int tagId, bool useName, string tagName)
        {
            var request = new RestRequest($"{_apiModuleName}/Tags/Add", Method.POST);
            // Task ids form the JSON body, while the tag id, the useName flag and the tag name go
            // as headers.
            request.AddJsonBody(taskIds);
            request.AddHeader("tagId", tagId.ToString());
            request.AddHeader("useName", useName.ToString());
            request.AddHeader("tagName", tagName);

            var response =  await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        public MsMessage RemoveTag(int[] taskIds, int tagId, bool useName, string tagName)
        {
            return RemoveTagAsync(new List<int>(taskIds), tagId, useName, tagName).Result;
        }
        /// <summary>
        /// Mirrors AddTagAsync on the Tags/Remove route, with the same headers and body shape.
        /// </summary>
        public async Task<MsMessage> RemoveTagAsync(List<int> taskIds, int tagId, bool useName, string tagName)
        {
            var request = new RestRequest($"{_apiModuleName}/Tags/Remove", Method.POST);
            request.AddJsonBody(taskIds);
            request.AddHeader("tagId", tagId.ToString());
            request.AddHeader("useName", useName.ToString());
            request.AddHeader("tagName", tagName);

            var response =  await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
    }
}
