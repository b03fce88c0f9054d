/*
 * Client for a module's general write operations: single-property updates, moving items between
 * processes, cloning, sharing ids with another project, lock, archive, delete, and file-based data
 * and survey imports. Each blocking method waits on .Result of an async method that builds a
 * RestSharp request under the ModuleType route prefix and sends it through the ApiClient. Several
 * groups of overloads accept the same input in different forms, such as ids plus names, ids plus
 * numeric ids, a ready object, or a contract as an object, JSON text or JSON file. Every group
 * funnels into one async method per operation. The ModuleType and ApiClient properties from the
 * constructor are the only state.
 */
using RalreLia.Shared.Project;
using APIException = RalreLia.Api.Helpers.Exceptions.APIException;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Output.Api;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Import;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Project.Processes;
using System.IO;

namespace RalreLia.Api.Modules.Shared
{
    public class Update
    {
        /// <summary>
        /// Blocks on the async call, so exceptions surface wrapped in an AggregateException, as in
        /// every synchronous method of this class.
        /// </summary>
        public MsMessage UpdateProperty(UpdateSingleProperty updates)
        {
            return UpdatePropertyAsync(updates).Result;
        }
        public async Task<MsMessage> UpdatePropertyAsync(UpdateSingleProperty updates)
        {
            // The UpdateSingleProperty object is handed to AddJsonBody as it is and posted to
            // "{route}/Update/Property".
            RestRequest apiRequest = new RestRequest(string.Format("{0}/Update/Property", ModuleType.GetModuleRouteName()), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(updates);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        /// <summary>
        /// Overload that names the process and sub-process as text. It and the id-based overload
        /// only build a MoveToProcess and hand it to MoveToProcessAsync.
        /// </summary>
        public MsMessage MoveToProcess(List<int> ids, string process, string subProcess)
        {
            return MoveToProcessAsync(new MoveToProcess(ids, process, subProcess)).Result;
        }
        /// <summary>
        /// Numeric variant; subProcessId may be null and is passed through unchanged.
        /// </summary>
        public MsMessage MoveToProcess(List<int> ids, int processId, int? subProcessId)
        {
            return MoveToProcessAsync(new MoveToProcess(ids, processId, subProcessId)).Result;
        }
        public MsMessage MoveToProcess(MoveToProcess process)
        {
            return MoveToProcessAsync(process).Result;
        }
        public async Task<MsMessage> MoveToProcessAsync(MoveToProcess process)
        {
            // All three MoveToProcess overloads end here. The route is "{route}/Move/Process",
            // outside the Update path used by UpdatePropertyAsync.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/Move/Process", ModuleType.GetModuleRouteName()), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(process);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        public MsMessage Clone(CloneNewItem item)
        {
            return CloneAsync(item).Result;
        }
        public async Task<MsMessage> CloneAsync(CloneNewItem item)
        {
            RestRequest apiRequest = new RestRequest(string.Format("{0}/Clone", ModuleType.GetModuleRouteName()), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(item);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;   
        }
        public MsMessage CrossProjectAdd(int targetProjectId, List<int> ids)
        {
            return CrossProjectAddAsync(targetProjectId, ids).Result;
        }
        public async Task<MsMessage> CrossProjectAddAsync(int targetProjectId, List<int> ids)
        {
            // The target project and the ids are wrapped in one CrossProjectSharing body. Add and
            // Remove build it the same way and differ only in the route.
            CrossProjectSharing crossProjectSharing = new CrossProjectSharing(targetProjectId, ids);
            RestRequest apiRequest = new RestRequest(string.Format("{0}/CrossProject/Add", ModuleType.GetModuleRouteName()), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(crossProjectSharing);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        public MsMessage CrossProjectRemove(int targetProjectId, List<int> ids)
        {
            return CrossProjectRemoveAsync(targetProjectId, ids).Result;
        }
        public async Task<MsMessage> CrossProjectRemoveAsync(int targetProjectId, List<int> ids)
        {
            CrossProjectSharing crossProjectSharing = new CrossProjectSharing(targetProjectId, ids);
            RestRequest apiRequest = new RestRequest(string.Format("{0}/CrossProject/Remove", ModuleType.GetModuleRouteName()), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(crossProjectSharing);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        
        public MsMessage Lock(List<int> instanceIds, bool locked)
        {
            return LockAsync(instanceIds, locked).Result;
        }
        public async Task<MsMessage> LockAsync(List<int> instanceIds, bool locked)
        {
            // The flag is a route segment holding bool text, so locked = true gives
            // "{route}/lock/True". The list of instance ids is the body.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/lock/{1}", ModuleType.GetModuleRouteName(), locked), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(instanceIds);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        public MsMessage Archive(List<int> instanceIds, bool archived)
        {
            return ArchiveAsync(instanceIds, archived).Result;
        }
        public async Task<MsMessage> ArchiveAsync(List<int> instanceIds, bool archived)
        {
            // Same pattern as LockAsync: archived = false gives "{route}/archive/False".
            RestRequest apiRequest = new RestRequest(string.Format("{0}/archive/{1}", ModuleType.GetModuleRouteName(), archived), Method.POST);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddJsonBody(instanceIds);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        public MsMessage Delete(List<int> instanceIds, bool delete, bool allowRealDelete)
        {
            return DeleteAsync(instanceIds, delete, allowRealDelete).Result;
        }
        public async Task<MsMessage> DeleteAsync(List<int> instanceIds, bool delete, bool allowRealDelete)
        {
            // Two separate switches are sent. delete goes into the route ("{route}/delete/True")
            // and allowRealDelete into a header as "True" or "False", while the ids go in the body
            // of an HTTP DELETE.
            RestRequest apiRequest = new RestRequest(string.Format("{0}/delete/{1}", ModuleType.GetModuleRouteName(), delete), Method.DELETE);
            apiRequest.RequestFormat = DataFormat.Json;
            apiRequest.AddHeader("allowRealDelete", allowRealDelete.ToString());
            apiRequest.AddJsonBody(instanceIds);

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }
        /// <summary>
        /// Three entry points for a data import take a ready contract object, its JSON text, or the
        /// path of a JSON file holding it. All of them end in ImportDataFromFileAsync.
        /// </summary>
        public ImportDataReport ImportDataByContractObject(string filePath, ImportDataContract importDataContract)
        {
            return ImportDataFromFileAsync(filePath, importDataContract).Result;
        }
        public ImportDataReport ImportDataByContractString(string filePath, string contractText)
        {
            // Malformed JSON makes Newtonsoft.Json throw before any request is built.
            var importDataContract = JsonConvert.DeserializeObject<ImportDataContract>(contractText);
            return ImportDataFromFileAsync(filePath, importDataContract).Result;
        }
        public ImportDataReport ImportDataByContractFilePath(string filePath, string contractPath)
        {
            // The contract file is read whole into memory, and a missing file throws from
            // File.ReadAllText before any request is sent.
            var contractText = File.ReadAllText(contractPath);
            var importDataContract = JsonConvert.DeserializeObject<ImportDataContract>(contractText);
            return ImportDataFromFileAsync(filePath, importDataContract).Result;
        }
        public async Task<ImportDataReport> ImportDataFromFileAsync(string filePath, ImportDataContract importDataContract)
        {
            RestRequest apiRequest = new RestRequest(string.Format("{0}/ImportData/File", ModuleType.GetModuleRouteName()), Method.POST);
            // FileInfo is used only for the bare file name: C:\data\rows.csv is uploaded under the
            // parameter name "rows.csv".
            var inLoc = new FileInfo(filePath);
            apiRequest.AddFile(inLoc.Name, filePath);
            // The contract travels as a form field named ImportContract that holds its JSON text,
            // next to the file.
            apiRequest.AddParameter("ImportContract", JsonConvert.SerializeObject(importDataContract));
            // Forces a multipart/form-data body so the file and the contract field go together in
            // one request.
            apiRequest.AlwaysMultipartFormData = true;

            var response = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            // The report is parsed from the raw content with Newtonsoft.Json. The survey import
            // below instead takes Data from the typed call.
            return JsonConvert.DeserializeObject<ImportDataReport>(response.Content);
        }

        /// <summary>
        /// Checks a contract against a header row without uploading a file. The object overload and
        /// the JSON-text overload both call ValidateDataImportContractAsync.
        /// </summary>
        public MsMessage ValidateDataImportContractObject(ImportDataContract importDataContract, string headerRow)
        {
            return ValidateDataImportContractAsync(importDataContract, headerRow).Result;
        }
        public MsMessage ValidateDataImportContractString(string importDataContractText, string headerRow)
        {
            var importDataContract = JsonConvert.DeserializeObject<ImportDataContract>(importDataContractText);
            return ValidateDataImportContractAsync(importDataContract, headerRow).Result;
        }
        public async Task<MsMessage> ValidateDataImportContractAsync(ImportDataContract importDataContract, string headerRow)
        {
            RestRequest apiRequest = new RestRequest(string.Format("{0}/ImportData/ValidateContract", ModuleType.GetModuleRouteName()), Method.POST);
            // The header row is sent as an HTTP header and the contract JSON as the ImportContract
            // parameter. No file is attached, and multipart is not forced here.
            apiRequest.AddHeader("HeaderRow", headerRow);
            apiRequest.AddParameter("ImportContract", JsonConvert.SerializeObject(importDataContract));

            return (await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod())).Data;
        }

        /// <summary>
        /// Survey imports follow the same three entry points as data imports, with an
        /// ImportSurveysContract and an extra previewImport flag passed through unchanged.
        /// </summary>
        public ImportSurveysReport ImportSurveysByContractObject(string filePath, ImportSurveysContract importDataContract, bool previewImport)
        {
            return ImportSurveysFromFileAsync(filePath, importDataContract, previewImport).Result;
        }
        public ImportSurveysReport ImportSurveysByContractString(string filePath, string contractText, bool previewImport)
        {
            var importDataContract = JsonConvert.DeserializeObject<ImportSurveysContract>(contractText);
            return ImportSurveysFromFileAsync(filePath, importDataContract, previewImport).Result;
        }
        public ImportSurveysReport ImportSurveysByContractFilePath(string filePath, string contractPath, bool previewImport)
        {
            var contractText = File.ReadAllText(contractPath);
            var importDataContract = JsonConvert.DeserializeObject<ImportSurveysContract>(contractText);
            return ImportSurveysFromFileAsync(filePath, importDataContract, previewImport).Result;
        }
        public async Task<ImportSurveysReport> ImportSurveysFromFileAsync(string filePath, ImportSurveysContract importDataContract, bool previewImport)
        {
            RestRequest apiRequest = new RestRequest(string.Format("{0}/ImportSurvey/File", ModuleType.GetModuleRouteName()), Method.POST);
            var inLoc = new FileInfo(filePath);
            apiRequest.AddFile(inLoc.Name, filePath);
            // previewImport goes in a header as "True" or "False". The file and the contract are
            // attached exactly as in ImportDataFromFileAsync.
            apiRequest.AddHeader("previewImport", previewImport.ToString());
            apiRequest.AddParameter("ImportContract", JsonConvert.SerializeObject(importDataContract));
            apiRequest.AlwaysMultipartFormData = true;

            var response = await ApiClient.ExecuteTaskAsync<ImportSurveysReport>(apiRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        
        /// <summary>
        /// Source of the route prefix for every request in this class, set once in the constructor.
        /// </summary>
        ModuleType ModuleType { get; }
        /// <summary>
        /// Shared sender for all requests, never replaced after construction.
        /// </summary>
        ApiClient ApiClient { get; }

        public Update(ModuleType module, ApiClient apiClient)
        {
            ApiClient = apiClient;
            ModuleType = module;
        }
    }
}
