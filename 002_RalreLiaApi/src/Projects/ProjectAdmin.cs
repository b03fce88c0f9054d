/*
 * Wraps the project configuration endpoints of a REST service in typed client calls covering
 * housekeeping, logs, field layouts, project settings, the encryption key, micro updates, plugin
 * and settings transfer, auto update and licensing. Most operations come as a blocking method that
 * waits on the Task result of an async twin. The async twin builds a RestRequest, sends it through
 * the shared ApiClient and maps the response to deserialized Data, raw bytes, a success flag or a
 * 404-aware count. The only state is the ApiClient given at construction, so instances hold
 * nothing between calls. License syncing chains two project calls around one call to a separate
 * backend server, and each step must succeed before the next runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Api.Helpers;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Settings.Modules.CoreSettings;
using RalreLia.Shared.Settings.ModuleParts;
using Newtonsoft.Json;
using RestSharp;

namespace RalreLia.Api.Projects
{
    /// <summary>
    /// Client-side facade: every method issues one or more HTTP requests and holds no cache, so
    /// repeated calls always hit the server again.
    /// </summary>
    public class ProjectAdmin
    {
        /// <summary>
        /// Set once in the constructor and used by every request below, so its base address and
        /// authentication decide which project all of these calls act on.
        /// </summary>
        private ApiClient ApiClient { get; }

        /// <summary>
        /// The client is stored as given with no null check, so a null argument only fails when the
        /// first request is sent.
        /// </summary>
        public ProjectAdmin(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }
        
        #region House Keeping

        /// <summary>
        /// Blocking wrapper: reading .Result ties up the calling thread until the request finishes,
        /// and a failure inside the async method surfaces as an AggregateException rather than the
        /// original exception; the other synchronous wrappers in this class follow the same
        /// pattern.
        /// </summary>
        public MsMessage RunHouseKeepingJob(string jobName)
        {
            return RunHouseKeepingJobAsync(jobName).Result;
        }

        public async Task<MsMessage> RunHouseKeepingJobAsync(string jobName)
        {
            var request = new RestRequest("Config/Project/HouseKeeping/Run", Method.POST)
                {RequestFormat = DataFormat.Json};
            
            // The job is identified only by this header; the POST carries no body, so the server
            // must read the job name from the headers.
            request.AddHeader("jobName", jobName);

            // Data is returned without looking at the status code, so callers must judge success
            // from the returned MsMessage itself.
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }

        #endregion
        
        #region Logs

        public byte[] GetCoreLogFiles()
        {
            return GetCoreLogFilesAsync().Result;
        }

        public async Task<byte[]> GetCoreLogFilesAsync()
        {
            var request = new RestRequest("Config/Project/Logs/CoreZipFile")
                {RequestFormat = DataFormat.Json};

            // The untyped overload is used because the payload is a zip archive, not JSON, despite
            // the RequestFormat set above.
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            // RawBytes hands back the archive exactly as received, ready to be written straight to
            // a .zip file.
            return response.RawBytes;
        }

        #endregion

        #region Details Fields

        public List<DetailsFieldSetting> GetDetailsFieldsInfo(string module)
        {
            return GetDetailsFieldsInfoAsync(module).Result;
        }

        public async Task<List<DetailsFieldSetting>> GetDetailsFieldsInfoAsync(string module)
        {
            // The module name is placed unescaped into the path, so it must already be a valid
            // single URL segment.
            var request = new RestRequest($"Config/Details/Fields/{module}")
                {RequestFormat = DataFormat.Json};

            var response = await ApiClient.ExecuteTaskAsync<List<DetailsFieldSetting>>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }

        public DetailsFieldSetting GetDetailsFieldInfo(string module, string fieldName)
        {
            return GetDetailsFieldInfoAsync(module, fieldName).Result;
        }

        public async Task<DetailsFieldSetting> GetDetailsFieldInfoAsync(string module, string fieldName)
        {
            // Module and field name become two consecutive path segments, for example module
            // "Orders" and field "Status" give Config/Details/Fields/Orders/Status.
            var request = new RestRequest($"Config/Details/Fields/{module}/{fieldName}")
                {RequestFormat = DataFormat.Json};

            var response = await ApiClient.ExecuteTaskAsync<DetailsFieldSetting>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }

        #endregion

        #region Project Config General

        public MsMessage CreateProject(string projectName, NewProjectOptions options)
        {
            return CreateProjectAsync(projectName, options).Result;
        }

        public async Task<MsMessage> CreateProjectAsync(string projectName, NewProjectOptions options)
        {
            var request = new RestRequest("Config/Project/Create", Method.POST)
                {RequestFormat = DataFormat.Json};

            // The new project's name travels in a header while the options object is serialized as
            // the JSON body, so both parts are needed for the create call.
            request.AddHeader("projectName", projectName);
            request.AddJsonBody(options);

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }
        
        public ProjectInfoLite Exists(string projectName)
        {
            return ExistsAsync(projectName).Result;
        }

        public async Task<ProjectInfoLite> ExistsAsync(string projectName)
        {
            // Escaping keeps the name in one path segment, for example "My Project/2" becomes
            // "My%202" after the slash is turned into %2F, so spaces and slashes cannot split the
            // route.
            var request = new RestRequest($"Config/Project/Exists/{Uri.EscapeDataString(projectName)}")
                {RequestFormat = DataFormat.Json};

            var response = await ApiClient.ExecuteTaskAsync<ProjectInfoLite>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }

        public int UpdateCore(CoreSettings updates)
        {
            return UpdateCoreAsync(updates).Result;
        }

        public async Task<int> UpdateCoreAsync(CoreSettings updates)
        {
            var request = new RestRequest("Config/Project/Update/Core", Method.POST)
                {RequestFormat = DataFormat.Json};

            request.AddJsonBody(updates);

            var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod(), true);
            // A 404 maps to 0 rather than to whatever Data holds; otherwise the server's integer
            // is passed through, so a 200 carrying 3 returns 3. The Update methods for Grid,
            // Detail, DetailCustomFields and Tabs below apply the same rule.
            return response.StatusCode == HttpStatusCode.NotFound ? 0 : response.Data;
        }

        public Dictionary<string, string> UpdateGlobal(Dictionary<string, string> updates)
        {
            return UpdateGlobalAsync(updates).Result;
        }

        public async Task<Dictionary<string, string>> UpdateGlobalAsync(Dictionary<string, string> updates)
        {
            var request = new RestRequest($"Config/Project/Update/Global", Method.POST)
                {RequestFormat = DataFormat.Json};

            request.AddJsonBody(updates);

            // The dictionary sent and the dictionary returned are separate values; the response
            // content comes from the server, not from the input.
            var response = await ApiClient.ExecuteTaskAsync<Dictionary<string, string>>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }
        
        public CrossProjectConfig GetCrossProject()
        {
            return GetCrossProjectAsync().Result;
        }

        public async Task<CrossProjectConfig> GetCrossProjectAsync()
        {
            var request = new RestRequest($"Config/Project/Get/CrossProject", Method.GET)
                {RequestFormat = DataFormat.Json};
            
            // The untyped call is used here and the content is parsed with Newtonsoft.Json
            // directly, so the Newtonsoft settings apply to CrossProjectConfig rather than
            // RestSharp's own deserializer.
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), true);
            return JsonConvert.DeserializeObject<CrossProjectConfig>(response.Content);
        }

        public Dictionary<string, string> UpdateCrossProject(List<ProjectCrossProjectDto> updates)
        {
            return UpdateCrossProjectAsync(updates).Result;
        }

        public async Task<Dictionary<string, string>> UpdateCrossProjectAsync(List<ProjectCrossProjectDto> updates)
        {
            var request = new RestRequest($"Config/Project/Update/CrossProject", Method.POST)
                {RequestFormat = DataFormat.Json};

            // The whole list is sent in one request, so every DTO in it is posted together.
            request.AddJsonBody(updates);

            var response = await ApiClient.ExecuteTaskAsync<Dictionary<string, string>>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }

        public Dictionary<string, string> UpdateGeneral(Dictionary<string, string> updates)
        {
            return UpdateGeneralAsync(updates).Result;
        }

        public async Task<Dictionary<string, string>> UpdateGeneralAsync(Dictionary<string, string> updates)
        {            
            var request = new RestRequest("Config/Project/Update/General", Method.POST)
                {RequestFormat = DataFormat.Json};

            // Key/value pairs are posted as a JSON object, and the server's reply is returned as
            // its own dictionary.
            request.AddJsonBody(updates);

            var response = await ApiClient.ExecuteTaskAsync<Dictionary<string, string>>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }
        
        public bool UpdateProjectEmails(Dictionary<string, string> updates)
        {
            return UpdateProjectEmailsAsync(updates).Result;
        }

        public async Task<bool> UpdateProjectEmailsAsync(Dictionary<string, string> updates)
        {
            var request = new RestRequest("Config/Project/Update/ProjectEmails", Method.POST)
                {RequestFormat = DataFormat.Json};

            request.AddJsonBody(updates);

            // The response is typed as a dictionary, but only the success flag is used below, so
            // any content the server sends back is discarded.
            var response = await ApiClient.ExecuteTaskAsync<Dictionary<string, string>>(request, MethodBase.GetCurrentMethod(), true);
            // IsSuccessful covers any 2xx status, so callers learn only whether the update was
            // accepted.
            return response.IsSuccessful;
        }
        
        public int UpdateGrid(List<MainGridColumnSetting> updates)
        {
            return UpdateGridAsync(updates).Result;
        }
        
        public async Task<int> UpdateGridAsync(List<MainGridColumnSetting> updates)
        {
            var request = new RestRequest("Config/Project/Update/Grid", Method.POST)
                {RequestFormat = DataFormat.Json};

            request.AddJsonBody(updates);

            var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod(), true);
            // As in UpdateCoreAsync, a 404 gives 0 and any other status returns Data unchanged.
            return response.StatusCode == HttpStatusCode.NotFound ? 0 : response.Data;
        }
        
        public int UpdateDetail(List<DetailsFieldSetting> updates)
        {
            return UpdateDetailAsync(updates).Result;
        }
        
        public async Task<int> UpdateDetailAsync(List<DetailsFieldSetting> updates)
        {
            var request = new RestRequest("Config/Project/Update/Detail", Method.POST)
                {RequestFormat = DataFormat.Json};

            request.AddJsonBody(updates);

            var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod(), true);
            // Same 404-to-0 rule as the other count-returning updates.
            return response.StatusCode == HttpStatusCode.NotFound ? 0 : response.Data;
        }
        
        public int UpdateDetailCustomFields(List<DetailViewCustomFieldConfig> updates)
        {
            return UpdateDetailCustomFieldsAsync(updates).Result;
        }
        
        public async Task<int> UpdateDetailCustomFieldsAsync(List<DetailViewCustomFieldConfig> updates)
        {
            var request = new RestRequest("Config/Project/Update/DetailCustomFields", Method.POST)
                {RequestFormat = DataFormat.Json};

            request.AddJsonBody(updates);

            var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod(), true);
            // Same 404-to-0 rule; custom field configs are posted as one list.
            return response.StatusCode == HttpStatusCode.NotFound ? 0 : response.Data;
        }

        public int UpdateTabs(List<ModuleTabSetting> updates)
        {
            return UpdateTabsAsync(updates).Result;
        }
        
        public async Task<int> UpdateTabsAsync(List<ModuleTabSetting> updates)
        {
            var request = new RestRequest("Config/Project/Update/Tabs", Method.POST)
                {RequestFormat = DataFormat.Json};

            request.AddJsonBody(updates);

            var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod(), true);
            // Same 404-to-0 rule; tab settings are posted as one list.
            return response.StatusCode == HttpStatusCode.NotFound ? 0 : response.Data;
        }
        
        #endregion

        #region Project AesKey

        public string GetProjectAesKey()
        {
            return GetProjectAesKeyAsync().Result;
        }

        public async Task<string> GetProjectAesKeyAsync()
        {
            var request = new RestRequest("Config/Project/AesKey/Get")
                {RequestFormat = DataFormat.Json};

            // The key comes back deserialized as a plain string, and no status check is made
            // before returning it.
            var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }
        
        #endregion
        
        #region Micro Update

        public MsMessage StartMicroUpdateService()
        {
            return StartMicroUpdateServiceAsync().Result;
        }

        public async Task<MsMessage> StartMicroUpdateServiceAsync()
        {
            // No method is given, so RestSharp's default GET is used to trigger the service start.
            var request = new RestRequest("Config/MicroUpdate/Start")
                {RequestFormat = DataFormat.Json};

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }

        public MicroUpdateConfig GetMicroUpdateSettings()
        {
            return GetMicroUpdateSettingsAsync().Result;
        }

        public async Task<MicroUpdateConfig> GetMicroUpdateSettingsAsync()
        {
            var request = new RestRequest("Config/MicroUpdate/Get")
                {RequestFormat = DataFormat.Json};

            // Returns the micro update configuration exactly as the server deserializes it.
            var response = await ApiClient.ExecuteTaskAsync<MicroUpdateConfig>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }

        public MicroUpdateConfig UpdateMicroUpdateSettings(MicroUpdateConfig config)
        {
            return UpdateMicroUpdateSettingsAsync(config).Result;
        }

        public async Task<MicroUpdateConfig> UpdateMicroUpdateSettingsAsync(MicroUpdateConfig config)
        {
            var request = new RestRequest("Config/MicroUpdate/Update", Method.POST)
                {RequestFormat = DataFormat.Json};

            request.AddJsonBody(config);

            // The returned config is the server's answer to the update, not the object that was
            // passed in.
            var response = await ApiClient.ExecuteTaskAsync<MicroUpdateConfig>(request, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }

        #endregion

        #region Settings and Customization's import export

        public MsMessage ImportPlugin(string filePath)
        {
            return ImportPluginAsync(filePath).Result;
        }

        public async Task<MsMessage> ImportPluginAsync(string filePath)
        {
            // No JSON format is set because the body is a file upload, not a serialized object.
            var request = new RestRequest("Config/Project/Import/Plugin", Method.POST);
            // The full path is used both as the form field name and as the file to read, so the
            // server receives the local path as the part name.
            request.AddFile(filePath, filePath);
            // Forces a multipart/form-data body so the file is sent as a form part.
            request.AlwaysMultipartFormData = true;
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }

        public MsMessage ExportPlugin(string manifest)
        {
            return ExportPluginAsync(manifest).Result;
        }

        public async Task<MsMessage> ExportPluginAsync(string manifest)
        {
            var request = new RestRequest("Config/Project/Export/Plugin", Method.POST);
            // The manifest goes as a raw text/plain body, so the server receives the string
            // unchanged rather than JSON-encoded.
            request.AddParameter("text/plain", manifest, ParameterType.RequestBody);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
        
        public bool ImportSettings(string filePath)
        {
            return ImportSettingsAsync(filePath).Result;
        }

        public async Task<bool> ImportSettingsAsync(string filePath)
        {
            var request = new RestRequest("Config/Project/Import/Settings", Method.POST);
            // As in ImportPluginAsync, the full path doubles as the form field name.
            request.AddFile(filePath, filePath);
            request.AlwaysMultipartFormData = true;
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            // Only an exact 200 counts as success, so another 2xx such as 204 returns false.
            return response.StatusCode == HttpStatusCode.OK;
        }
        
        public byte[] ExportSettings()
        {
            return ExportSettingsAsync().Result;
        }

        public async Task<byte[]> ExportSettingsAsync()
        {
            var request = new RestRequest("Config/Project/Export/Settings", Method.GET);
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            // The exported settings are returned as raw bytes, for the caller to store or pass
            // back to ImportSettings.
            return response.RawBytes;
        }

        #endregion
        
        #region Auto Update
        
        public MsMessage AutoUpdate(string filePath)
        {
            return AutoUpdateAsync(filePath).Result;
        }

        public async Task<MsMessage> AutoUpdateAsync(string filePath)
        {
            var request = new RestRequest("Config/Project/AutoUpdate", Method.POST);

            // FileInfo is used only to get the bare file name, for example a path ending in
            // pkg.zip yields "pkg.zip".
            var updateFile = new FileInfo(filePath);

            // Unlike the imports above, the form part is named after the file name rather than the
            // full path.
            request.AddFile(updateFile.Name, filePath);
            request.AlwaysMultipartFormData = false;

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
        
        public MsMessage GetLastUpdateLog()
        {
            return GetLastUpdateLogAsync().Result;
        }

        public async Task<MsMessage> GetLastUpdateLogAsync()
        {
            // Plain GET returning the server's last update log as an MsMessage.
            var request = new RestRequest("Config/Project/LastUpdateLog");
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
        
        #endregion

        #region License

        public MsMessage CheckLicense()
        {
            return CheckLicenseAsync().Result;
        }

        public async Task<MsMessage> CheckLicenseAsync()
        {
            // The license check result is passed back as an MsMessage, with no status inspection.
            var request = new RestRequest("Config/Project/License/Check", Method.GET);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
        
        /// <summary>
        /// Async only, with no blocking wrapper; it reports only whether the accept request
        /// returned a 2xx.
        /// </summary>
        public async Task<bool> AcceptLicenseAsync()
        {
            var request = new RestRequest("Config/Project/License/Accept", Method.POST);
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            return response.IsSuccessful;
        }
        
        public ActiveLicense GetLicense()
        {
            return GetLicenseAsync().Result;
        }

        public async Task<ActiveLicense> GetLicenseAsync()
        {
            // Returns the active license as the server deserializes it.
            var request = new RestRequest("Config/Project/License/Get", Method.GET);
            var response = await ApiClient.ExecuteTaskAsync<ActiveLicense>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }

        public async Task<string> GetLicenseKeyAsync()
        {
            // Reads the same SyncKey endpoint that SyncWithLicenseServer uses as its first step,
            // returning the customer key as a string.
            var request = new RestRequest("Config/Project/License/SyncKey", Method.GET);
            var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }
        
        /// <summary>
        /// Three-step flow: read the customer key from the project, exchange it at the license
        /// server for a license key, then apply that key to the project. Each failure returns its
        /// own MsMessage instead of throwing.
        /// </summary>
        public async Task<MsMessage> SyncWithLicenseServer()
        {
            try
            {
                //Get Customer Key from Project
                var syncKeyRequest = new RestRequest("Config/Project/License/SyncKey", Method.GET);
                // The key is read through the project's ApiClient, not the backend connection.
                var syncKeyResult = await ApiClient.ExecuteTaskAsync<string>(syncKeyRequest, MethodBase.GetCurrentMethod(), false);

                // An empty or whitespace key counts as failure even on a 2xx, because it would be
                // pointless to send to the license server.
                if (!syncKeyResult.IsSuccessful || string.IsNullOrWhiteSpace(syncKeyResult.Data))
                {
                    return new MsMessage("Failed to get CustomerKey", "Failed to get CustomerKey");
                }

                //Request License Key for License Server
                if (!MsBackendServer.TryGetBackendConnection(out var repo, ApiClient, out var connError))
                {
                    // The connection error text from the backend lookup is passed through as the
                    // second message string so the caller sees the cause.
                    return new MsMessage("Could not connect to license server", connError);
                }

                var syncRequest = new RestRequest("license/1/sync", Method.POST);
                // The customer key is sent as a JSON body, so a plain string is serialized as a
                // JSON string literal.
                syncRequest.AddJsonBody(syncKeyResult.Data);
                
                // This request goes to the separate backend connection, not the project's
                // ApiClient.
                var remoteSyncResult = await repo.ExecuteAsync<string>(syncRequest);

                // As with the customer key, a 2xx carrying a blank license key is treated as
                // failure.
                if (!remoteSyncResult.IsSuccessful || string.IsNullOrWhiteSpace(remoteSyncResult.Data))
                {
                    return new MsMessage("Failed to get License Key", "Failed to get License Key from License Server");
                }
                
                //Apply License Key to this Project
                var licenseUpdRequest = new RestRequest("Config/Project/License/Update", Method.POST);
                // The license key received from the license server is posted to the project
                // exactly as returned.
                licenseUpdRequest.AddJsonBody(remoteSyncResult.Data);
                var licenseUpdResult = await ApiClient.ExecuteTaskAsync<MsMessage>(licenseUpdRequest, MethodBase.GetCurrentMethod(), false);

                // On success the project's own message is returned; otherwise a fixed failure
                // message replaces it.
                return licenseUpdResult.IsSuccessful ? licenseUpdResult.Data : new MsMessage("Failed to apply License Key", "Failed to apply License Key");
            }
            catch
            {
                // Any exception from the three steps, including connection or deserialization
                // errors, is turned into the same generic failure message, so the caller never
                // sees an exception from this method.
                return new MsMessage("Failed to apply License Key", "Failed to apply License Key");
            }
        }

        /// <summary>
        /// Applies a key supplied by the caller to the same Update endpoint that
        /// SyncWithLicenseServer uses in its last step, skipping both remote steps.
        /// </summary>
        public async Task<MsMessage> ManuallyUpdateLicenseKey(string licenseKey)
        {
            var request = new RestRequest("Config/Project/License/Update", Method.POST);
            request.AddJsonBody(licenseKey);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);
            
            // A non-2xx status yields a fixed failure message; unlike the sync path, exceptions
            // are not caught here and propagate to the caller.
            if (!response.IsSuccessful)
            {
                return new MsMessage("Failed to apply License Key", "Failed to apply License Key");
            }

            return response.Data;
        }

        #endregion
    }
}
