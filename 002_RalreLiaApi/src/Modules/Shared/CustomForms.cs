/*
 * Client for a module's custom-form endpoints. It reads one form of an instance, reads field
 * values in full or lite shape, and posts field updates. Each method builds a RestSharp request
 * whose route starts with the route name of the module type fixed at construction. It sends the
 * request through the shared ApiClient along with the calling method's reflection info, then turns
 * the reply into a typed result. Options travel as HTTP headers, while id lists and update
 * payloads go in the JSON body, and every async method has a blocking twin.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using RestSharp;
using Newtonsoft.Json;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Api.Modules.Shared
{
    public class CustomForms
    {
        /// <summary>
        /// Blocks the calling thread on Task.Result until the request finishes, so a failure inside
        /// the task surfaces wrapped in an AggregateException; the other synchronous wrappers
        /// behave the same way.
        /// </summary>
        public CustomFormClientFull Get(int instanceId, string customForm) => GetAsync(instanceId, customForm).Result;
        public async Task<CustomFormClientFull> GetAsync(int instanceId, string customForm)
        {
            // The path ends in the form name and then the instance id, e.g. form Inspection with
            // instance 42 gives {route}/CustomForm/Inspection/42.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/CustomForm/{customForm}/{instanceId}");
            var response = await this.ApiClient.ExecuteTaskAsync(request, System.Reflection.MethodInfo.GetCurrentMethod());
            // Parses the raw Content string with Newtonsoft rather than using response.Data.
            return JsonConvert.DeserializeObject<CustomFormClientFull>(response.Content);
        }

        public MsMessage UpdateMany(List<CustomFieldUpdater> updates) => UpdateManyAsync(updates).Result;
        public async Task<MsMessage> UpdateManyAsync(List<CustomFieldUpdater> updates)
        {
            // The read-only and invisible headers are fixed to False, so this path never asks the
            // server to write those fields; UpdateValuesViaApiJsonAsync is the path that lets a
            // caller set them.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/CustomForm/Update", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("updateReadOnly", false.ToString());
            request.AddHeader("updateInvisible", false.ToString());
            request.AddJsonBody(updates);
            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        public List<CustomFormApiValuesFull> GetValuesFull(int moduleId, string mode, List<int> instanceIds, List<int> customFormIds, List<string> customFormPaths, bool previousValue, bool includeBlanks) => GetValuesFullAsync(moduleId, mode, instanceIds, customFormIds, customFormPaths, previousValue, includeBlanks).Result;
        public async Task<List<CustomFormApiValuesFull>> GetValuesFullAsync(int moduleId, string mode, List<int> instanceIds, List<int> customFormIds, List<string> customFormPaths, bool previousValue, bool includeBlanks)
        {
            // A moduleId of 0 means this object's own module; any other value is cast straight to
            // ModuleType, so moduleId 5 targets whichever module has enum value 5.
            var routeName = (moduleId == 0 ? ModuleTypeHelper.GetModuleRouteName(ModuleType) : ModuleTypeHelper.GetModuleRouteName((ModuleType)moduleId));
            var request = new RestRequest($"{routeName}/CustomForm/Values", Method.POST);
            request.AddHeader("mode", mode);
            // The id and path filters are sent as JSON text inside headers, e.g. ids 3 and 7
            // become the header value [3,7], and a null list becomes null.
            request.AddHeader("customFormIds", JsonConvert.SerializeObject(customFormIds));
            request.AddHeader("customFormPaths", JsonConvert.SerializeObject(customFormPaths));
            request.AddHeader("previousValue", previousValue.ToString());
            // Setting fullInfo to True is what separates this request from GetValuesLiteAsync,
            // apart from the type the reply is read into.
            request.AddHeader("fullInfo", true.ToString());
            request.AddHeader("includeBlanks", includeBlanks.ToString());
            // The instance ids whose values are wanted form the body, while everything else rides
            // in headers.
            request.AddJsonBody(JsonConvert.SerializeObject(instanceIds));
            var response = await this.ApiClient.ExecuteTaskAsync(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<CustomFormApiValuesFull>>(response.Content);
        }

        public List<CustomFormApiValuesLite> GetValuesLite(int moduleId, string mode, List<int> instanceIds, List<int> customFormIds, List<string> customFormPaths, bool previousValue, bool includeBlanks) => GetValuesLiteAsync(moduleId, mode, instanceIds, customFormIds, customFormPaths, previousValue, includeBlanks).Result;
        public async Task<List<CustomFormApiValuesLite>> GetValuesLiteAsync(int moduleId, string mode, List<int> instanceIds, List<int> customFormIds, List<string> customFormPaths, bool previousValue, bool includeBlanks)
        {
            var routeName = (moduleId == 0 ? ModuleTypeHelper.GetModuleRouteName(ModuleType) : ModuleTypeHelper.GetModuleRouteName((ModuleType)moduleId));
            var request = new RestRequest($"{routeName}/CustomForm/Values", Method.POST);
            request.AddHeader("mode", mode);
            request.AddHeader("customFormIds", JsonConvert.SerializeObject(customFormIds));
            request.AddHeader("customFormPaths", JsonConvert.SerializeObject(customFormPaths));
            request.AddHeader("previousValue", previousValue.ToString());
            // This request matches GetValuesFullAsync except that fullInfo is False and the reply
            // is read into the lite shape.
            request.AddHeader("fullInfo", false.ToString());
            request.AddHeader("includeBlanks", includeBlanks.ToString());
            request.AddJsonBody(JsonConvert.SerializeObject(instanceIds));
            var response = await this.ApiClient.ExecuteTaskAsync(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<CustomFormApiValuesLite>>(response.Content);
        }

        public bool UpdateValuesViaApiJson(string updateJson, bool updateReadOnly, bool updateInvisible, bool updateLocked, bool append) => UpdateValuesViaApiJsonAsync(updateJson, updateReadOnly, updateInvisible, updateLocked, append).Result;
        /// <summary>
        /// Takes an already built JSON payload and passes each flag as a header holding
        /// bool.ToString(), e.g. true sends True and false sends False.
        /// </summary>
        public async Task<bool> UpdateValuesViaApiJsonAsync(string updateJson, bool updateReadOnly, bool updateInvisible, bool updateLocked, bool append)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/CustomForm/Update", Method.POST);
            request.AddHeader("updateReadOnly", updateReadOnly.ToString());
            request.AddHeader("updateInvisible", updateInvisible.ToString());
            request.AddHeader("updateLocked", updateLocked.ToString());
            request.AddHeader("append", append.ToString());
            request.AddJsonBody(updateJson);
            var response = await this.ApiClient.ExecuteTaskAsync(request, System.Reflection.MethodInfo.GetCurrentMethod());
            // Returns only whether the call succeeded; any message in the reply body is not read.
            return response.IsSuccessful;
        }

        /// <summary>
        /// Set once in the constructor, this value chooses the route prefix of every request except
        /// value reads given a nonzero moduleId.
        /// </summary>
        private ModuleType ModuleType { get; }
        private ApiClient ApiClient { get; }
        public CustomForms(ModuleType module, ApiClient apiClient)
        {
            this.ApiClient = apiClient;
            this.ModuleType = module;
        }
    }
}
