/*
 * Looks up, lists, updates and creates process records over the shared ApiClient. Lookups and
 * creation use the client's typed execution and return result.Data, while the bulk update only
 * reports whether the HTTP call succeeded. Each async method holds the request logic and its
 * synchronous twin blocks on Result. The parameter-list CreateAsync builds a DTO and forwards it
 * to the DTO overload.
 */
using RalreLia.Api.Projects;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Processes;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Projects
{
    public class Processes
    {
        private ApiClient ApiClient { get; }

        public Processes(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        public MsProcess GetProcessByIdOrPath(int processId, int subProcessId, string processPath, string module)
        {
            return GetProcessByIdOrPathAsync(processId, subProcessId, processPath, module).Result;
        }

        public async Task<MsProcess> GetProcessByIdOrPathAsync(int processId, int subProcessId, string processPath, string module)
        {
            // Although this call only reads, it is a POST and carries all four criteria as headers
            // rather than in the URL or body.
            var apiRequest = new RestRequest("Config/Processes/Get", Method.POST);
            apiRequest.AddHeader("processId", processId.ToString());
            apiRequest.AddHeader("subProcessId", subProcessId.ToString());
            apiRequest.AddHeader("processPath", processPath);
            apiRequest.AddHeader("module", module);
            // The extra true argument is the only difference from the other calls in this class,
            // and its effect is defined by ApiClient.
            var result = await ApiClient.ExecuteTaskAsync<MsProcess>(apiRequest, MethodBase.GetCurrentMethod(), true);
            return result.Data;
        }

        public List<ProcessItem> GetModuleProcesses(string module)
        {
            return GetModuleProcessesAsync(module).Result;
        }

        public async Task<List<ProcessItem>> GetModuleProcessesAsync(string module)
        {
            // The module name is concatenated into the path, so module Portal requests
            // Config/Portal/Processes, and a null module leaves an empty segment.
            var apiRequest = new RestRequest("Config/" + module + "/Processes");
            var result = await ApiClient.ExecuteTaskAsync<List<ProcessItem>>(apiRequest, MethodBase.GetCurrentMethod());
            return result.Data;
        }

        public bool Update(int moduleId, List<ProcessItem> updates)
        {
            return UpdateAsync(moduleId, updates).Result;
        }

        public async Task<bool> UpdateAsync(int moduleId, List<ProcessItem> updates)
        {
            var apiRequest = new RestRequest($"Config/Processes/Update/{moduleId}", Method.POST, DataFormat.Json);
            apiRequest.AddJsonBody(updates);
            var result = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod());
            // IsSuccessful is true only for a completed request with a 2xx status, and the
            // response body is ignored.
            return result.IsSuccessful;
        }

        public ProcessItem Create(string module, string process, int processDisplayOrder, string subprocess = "", int subprocessDisplayOrder = 0)
        {
            return CreateAsync(module, process, processDisplayOrder, subprocess, subprocessDisplayOrder).Result;
        }

        public async Task<ProcessItem> CreateAsync(string module, string process, int processDisplayOrder, string subprocess = "", int subprocessDisplayOrder = 0)
        {
            // Both visibility flags are always true here, so Create("Portal", "Intake", 3) gets
            // SubProcessName "" and SubProcessDisplayOrder 0 from the defaults.
            var _item = new CreateProcessDto
            {
                Module = module,
                ProcessName = process,
                ProcessDisplayOrder = processDisplayOrder,
                ProcessIsVisible = true,
                SubProcessName = subprocess,
                SubProcessDisplayOrder = subprocessDisplayOrder,
                SubProcessIsVisible = true
            };

            return await CreateAsync(_item);
        }

        public ProcessItem Create(CreateProcessDto process)
        {
            return CreateAsync(process).Result;
        }

        public async Task<ProcessItem> CreateAsync(CreateProcessDto process)
        {
            var apiRequest = new RestRequest($"Config/Processes/Create", Method.POST) { RequestFormat = DataFormat.Json };
            // The DTO goes as the JSON body, and the created item is read back from result.Data.
            apiRequest.AddJsonBody(process);
            var result = await ApiClient.ExecuteTaskAsync<ProcessItem>(apiRequest, MethodBase.GetCurrentMethod());
            return result.Data;
        }
    }
}
