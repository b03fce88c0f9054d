/*
 * Wraps the server's extension, custom-settings and service-plan HTTP endpoints as pairs of
 * methods: an async method that builds one RestSharp request and sends it through the shared
 * ApiClient, and a synchronous twin that blocks on that task's Result. Reads either take the raw
 * body and deserialize it with Newtonsoft.Json, or let the client fill response.Data. Writes send
 * their inputs as path segments, headers, a JSON body or an uploaded file. The ApiClient passed to
 * the constructor is used by every call and is also handed to the BasicExtensionForms helper, so
 * both send through the same client.
 */
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Extensions;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Projects
{
    public class Extensions
    {
        /// <summary>
        /// Custom-form helper created in the constructor for ModuleType.RalreLia over the same
        /// ApiClient; the public setter lets a caller replace it after construction.
        /// </summary>
        public Modules.Shared.CustomForms BasicExtensionForms { get; set; }

        /// <summary>
        /// Blocks the caller until the async version finishes. A failure inside it surfaces from
        /// Task.Result as an AggregateException rather than as the original exception, and every
        /// synchronous twin below behaves the same way.
        /// </summary>
        public MsMessage CheckExtensionLicenseByExtInstanceId(int extInstanceId)
        {
            return this.CheckExtensionLicenseByExtInstanceIdAsync(extInstanceId).Result;
        }

        /// <summary>
        /// Puts the id straight into the path, so 17 gives Extension/License/17. The status code is
        /// not checked here, so the returned MsMessage is whatever Newtonsoft makes of the body.
        /// </summary>
        public async Task<MsMessage> CheckExtensionLicenseByExtInstanceIdAsync(int extInstanceId)
        {
            var request = new RestRequest($"Extension/License/{extInstanceId}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<MsMessage>(response.Content);
        }

        public MsMessage CheckExtensionLicenseByExtInstanceName(string extInstanceName)
        {
            return this.CheckExtensionLicenseByExtInstanceNameAsync(extInstanceName).Result;
        }

        /// <summary>
        /// Uses the same Extension/License/{value} path shape as the id lookup. A name made only of
        /// digits, such as "17", therefore produces the same URL as id 17 and cannot be told apart
        /// from it by the path.
        /// </summary>
        public async Task<MsMessage> CheckExtensionLicenseByExtInstanceNameAsync(string extInstanceName)
        {
            var request = new RestRequest($"Extension/License/{extInstanceName}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<MsMessage>(response.Content);
        }

        public ExtensionConfigGroup GetExtensionConfigDataByExtInstanceId(int extInstanceId)
        {
            return this.GetExtensionConfigDataByExtInstanceIdAsync(extInstanceId).Result;
        }

        /// <summary>
        /// Shares the Extension/Data prefix with UpdateExtensionConfigDataAsync, which POSTs to
        /// Extension/Data/{sectionId}/{instanceId}. This GET carries a single segment and
        /// deserializes the body into a single group.
        /// </summary>
        public async Task<ExtensionConfigGroup> GetExtensionConfigDataByExtInstanceIdAsync(int extInstanceId)
        {
            var request = new RestRequest($"Extension/Data/{extInstanceId}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<ExtensionConfigGroup>(response.Content);
        }

        public List<ExtensionConfigGroup> GetExtensionConfigsDataByInternalName(int customFormId, string internalName)
        {
            return this.GetExtensionConfigsDataByInternalNameAsync(customFormId, internalName).Result;
        }

        /// <summary>
        /// Builds a two-segment path, so form 3 and name "smtp" give Extension/Data/3/smtp. The
        /// body must be a JSON array, which is deserialized into a list of groups.
        /// </summary>
        public async Task<List<ExtensionConfigGroup>> GetExtensionConfigsDataByInternalNameAsync(int customFormId, string internalName)
        {
            var request = new RestRequest($"Extension/Data/{customFormId}/{internalName}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<List<ExtensionConfigGroup>>(response.Content);
        }

        public List<ExtensionConfigField> GetCustomSettingsByInstanceId(int sectionId)
        {
            return this.GetCustomSettingsByInstanceIdAsync(sectionId).Result;
        }

        /// <summary>
        /// The int argument is used only as the last path segment of CustomSettings/Data/{value}.
        /// The reply is read as a flat list of fields rather than as grouped config.
        /// </summary>
        public async Task<List<ExtensionConfigField>> GetCustomSettingsByInstanceIdAsync(int sectionId)
        {
            var request = new RestRequest($"CustomSettings/Data/{sectionId}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<List<ExtensionConfigField>>(response.Content);
        }

        public List<ExtensionConfigField> GetCustomSettingsByInternalName(string internalName)
        {
            return this.GetCustomSettingsByInternalNameAsync(internalName).Result;
        }

        /// <summary>
        /// Shares the CustomSettings/Data/{value} template with the numeric overload, so an
        /// all-digit internal name yields the same request URL.
        /// </summary>
        public async Task<List<ExtensionConfigField>> GetCustomSettingsByInternalNameAsync(string internalName)
        {
            var request = new RestRequest($"CustomSettings/Data/{internalName}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<List<ExtensionConfigField>>(response.Content);
        }

        public KeyValuePair<int, string> GetServicePlanByName(int moduleId, string planName)
        {
            return this.GetServicePlanByNameAsync(moduleId, planName).Result;
        }

        /// <summary>
        /// Module id and plan name each fill one path segment. Newtonsoft reads a KeyValuePair from
        /// an object with Key and Value properties, so {"Key":4,"Value":"Gold"} gives the pair (4,
        /// "Gold").
        /// </summary>
        public async Task<KeyValuePair<int, string>> GetServicePlanByNameAsync(int moduleId, string planName)
        {
            var request = new RestRequest($"Extension/ServicePlan/ByName/{moduleId}/{planName}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<KeyValuePair<int, string>>(response.Content);
        }

        public KeyValuePair<int, string> GetServicePlanById(int planId)
        {
            return this.GetServicePlanByIdAsync(planId).Result;
        }

        public async Task<KeyValuePair<int, string>> GetServicePlanByIdAsync(int planId)
        {
            var request = new RestRequest($"Extension/ServicePlan/ById/{planId}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<KeyValuePair<int, string>>(response.Content);
        }

        public Dictionary<int, List<KeyValuePair<int, string>>> GetServicePlansList()
        {
            return this.GetServicePlansListAsync().Result;
        }

        /// <summary>
        /// Expects a JSON object whose property names parse as ints, each mapping to an array of
        /// Key/Value objects. For example, {"2":[{"Key":4,"Value":"Gold"}]} becomes one entry with
        /// key 2 holding one pair.
        /// </summary>
        public async Task<Dictionary<int, List<KeyValuePair<int, string>>>> GetServicePlansListAsync()
        {
            var request = new RestRequest($"Extension/ServicePlan/List");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<Dictionary<int, List<KeyValuePair<int, string>>>>(response.Content);
        }

        public bool UpdateExtensionConfigData(int sectionId, int instanceId, string fieldInternalName, string newValue)
        {
            return this.UpdateExtensionConfigDataAsync(sectionId, instanceId, fieldInternalName, newValue).Result;
        }

        /// <summary>
        /// The field name travels in a header and the new value as the JSON body. Only the outcome
        /// is reported: IsSuccessful is true when the exchange completed with a 2xx status, and the
        /// reason for a false result is not returned.
        /// </summary>
        public async Task<bool> UpdateExtensionConfigDataAsync(int sectionId, int instanceId, string fieldInternalName, string newValue)
        {
            var request = new RestRequest($"Extension/Data/{sectionId}/{instanceId}", Method.POST);
            request.AddHeader("fieldInternalName", fieldInternalName);
            request.AddJsonBody(newValue);

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return response.IsSuccessful;
        }


        public ExtensionCustomForm GetExtension(string customForm, int moduleId)
        {
            return this.GetExtensionAsync(customForm, moduleId).Result;
        }

        /// <summary>
        /// Custom-form name and module id form the path Extension/CustomForm/{form}/{module}. The
        /// result is deserialized from the raw body, like the other reads above.
        /// </summary>
        public async Task<ExtensionCustomForm> GetExtensionAsync(string customForm, int moduleId)
        {
            var request = new RestRequest($"Extension/CustomForm/{customForm}/{moduleId}");

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<ExtensionCustomForm>(response.Content);
        }

        public MsMessage UpdateExtension(List<CustomFieldUpdater> updates)
        {
            return this.UpdateExtensionAsync(updates).Result;
        }

        /// <summary>
        /// Unlike the reads above, this call uses the generic ExecuteTaskAsync, so the client's own
        /// deserializer fills response.Data with the MsMessage reply.
        /// </summary>
        public async Task<MsMessage> UpdateExtensionAsync(List<CustomFieldUpdater> updates)
        {
            var request = new RestRequest("Extension/CustomForm/Update", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(updates);

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public MsMessage UpdateExtensionServicePlan(ExtensionServicePlansUpdates updates)
        {
            return this.UpdateExtensionServicePlanAsync(updates).Result;
        }

        public async Task<MsMessage> UpdateExtensionServicePlanAsync(ExtensionServicePlansUpdates updates)
        {
            var request = new RestRequest("Extension/ServicePlan/Update", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(updates);

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public MsMessage DuplicateExtensionServicePlan(int fromPlanId, string toPlanName)
        {
            return this.DuplicateExtensionServicePlanAsync(fromPlanId, toPlanName).Result;
        }

        /// <summary>
        /// Sends no body. The source plan id, rendered with ToString (12 becomes "12"), and the new
        /// plan name both go as headers.
        /// </summary>
        public async Task<MsMessage> DuplicateExtensionServicePlanAsync(int fromPlanId, string toPlanName)
        {
            var request = new RestRequest("Extension/ServicePlan/Duplicate", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("fromPlanId", fromPlanId.ToString());
            request.AddHeader("toPlanName", toPlanName);

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public MsMessage ImportExtensionServicePlan(string planConfigFile)
        {
            return this.ImportExtensionServicePlanAsync(planConfigFile).Result;
        }

        /// <summary>
        /// Uploads the file at planConfigFile as a part named after its last path segment, so
        /// C:\plans\gold.json is sent as gold.json. FileInfo only splits the path here and does not
        /// open the file.
        /// </summary>
        public async Task<MsMessage> ImportExtensionServicePlanAsync(string planConfigFile)
        {
            var request = new RestRequest("Extension/ServicePlan/Import", Method.POST) { RequestFormat = DataFormat.Json};

            var fileInfo = new FileInfo(planConfigFile);

            request.AddFile(fileInfo.Name, planConfigFile, null);

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public Dictionary<int, string> GetExtensionNames(string customForm)
        {
            return this.GetExtensionNamesAsync(customForm).Result;
        }

        /// <summary>
        /// Uses the generic call, so the reply must be a JSON object keyed by integers, and
        /// response.Data is returned as the client deserialized it.
        /// </summary>
        public async Task<Dictionary<int, string>> GetExtensionNamesAsync(string customForm)
        {
            var request = new RestRequest($"Extension/CustomForm/{customForm}/Names");

            var response = await this.ApiClient.ExecuteTaskAsync<Dictionary<int, string>>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }


        public MsMessage NewExtension(int extensionId, string extensionName, int moduleId)
        {
            return this.NewExtensionAsync(extensionId, extensionName, moduleId).Result;
        }

        /// <summary>
        /// All three values go as headers, so the POST has no body. The ints are converted with
        /// ToString before being added.
        /// </summary>
        public async Task<MsMessage> NewExtensionAsync(int extensionId, string extensionName, int moduleId)
        {
            var request = new RestRequest($"Extension/CustomForm/New", Method.POST);
            request.AddHeader("extensionId", extensionId.ToString());
            request.AddHeader("extensionName", extensionName);
            request.AddHeader("moduleId", moduleId.ToString());
            
            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public MsMessage RenameExtension(int extensionId, int instanceId, string extensionName)
        {
            return this.RenameExtensionAsync(extensionId, instanceId, extensionName).Result;
        }

        /// <summary>
        /// Uses the same header-only shape as NewExtensionAsync, with instanceId sent as an extra
        /// header.
        /// </summary>
        public async Task<MsMessage> RenameExtensionAsync(int extensionId, int instanceId, string extensionName)
        {
            var request = new RestRequest($"Extension/CustomForm/Rename", Method.POST);
            request.AddHeader("extensionId", extensionId.ToString());
            request.AddHeader("instanceId", instanceId.ToString());
            request.AddHeader("extensionName", extensionName);

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public MsMessage DeleteExtension(int extensionId, int instanceId)
        {
            return this.DeleteExtensionAsync(extensionId, instanceId).Result;
        }

        /// <summary>
        /// Uses the HTTP DELETE verb on a fixed path. The target is identified only by the
        /// extensionId and instanceId headers.
        /// </summary>
        public async Task<MsMessage> DeleteExtensionAsync(int extensionId, int instanceId)
        {
            var request = new RestRequest($"Extension/CustomForm/Delete", Method.DELETE);
            request.AddHeader("extensionId", extensionId.ToString());
            request.AddHeader("instanceId", instanceId.ToString());

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        #region Http Communications

        /// <summary>
        /// Set once in the constructor and shared by every request in the class and by
        /// BasicExtensionForms.
        /// </summary>
        private ApiClient ApiClient { get; }

        /// <summary>
        /// Stores the client before building BasicExtensionForms. That helper is given
        /// this.ApiClient, so it would receive null if these two steps were swapped.
        /// </summary>
        public Extensions(ApiClient apiClient)
        {
            this.ApiClient = apiClient;
            
            this.BasicExtensionForms = new Modules.Shared.CustomForms(ModuleType.RalreLia, this.ApiClient);
        }

        #endregion
    }
}
