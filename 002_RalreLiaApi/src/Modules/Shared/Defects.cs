/*
 * Client for a module's defect endpoints. It lists the defects of an instance, creates a defect,
 * links or unlinks existing defects across instances, updates a defect and removes one from an
 * instance. Routes are prefixed with the route name of the module type fixed at construction, and
 * requests go through the shared ApiClient with the caller's reflection info. Create and update
 * return the server's DefectDetails, while link, unlink and remove report success only as an HTTP
 * 200 status. Each async call has a wrapper that blocks on Task.Result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Defects;
using RestSharp;

namespace RalreLia.Api.Modules.Shared
{
    public class Defects
    {
        public ObservableCollection<DefectsList> GetDefects(int instanceId) => GetDefectsAsync(instanceId).Result;
        public async Task<ObservableCollection<DefectsList>> GetDefectsAsync(int instanceId)
        {
            // The instance id is the last path segment, and no body is sent.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Defects/{instanceId}");
            var response = await this.ApiClient.ExecuteTaskAsync<List<DefectsList>>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            // Copies the list into an ObservableCollection so callers can bind to it; a null Data
            // would make that constructor throw ArgumentNullException.
            return new ObservableCollection<DefectsList>(response.Data);
        }

        public DefectDetails Add(NewDefect defectItem) => AddAsync(defectItem).Result;
        public async Task<DefectDetails> AddAsync(NewDefect defectItem)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Defects/Add", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(defectItem);
            var response = await this.ApiClient.ExecuteTaskAsync<DefectDetails>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Shortcut for a single defect that wraps it, the module type's int value and the instance
        /// ids into a DefectsToInstancesDto, then takes the AddExistingDefect path; e.g. defect 9
        /// with instances [1,2] links defect 9 to both instances.
        /// </summary>
        public bool AddDefectToItems(int defectId, List<int> instanceIds)
        {
            var dto = new DefectsToInstancesDto((int)ModuleType, new List<int> { defectId }, instanceIds);
            return AddExistingDefectAsync(dto).Result;
        }
        public bool AddExistingDefect(DefectsToInstancesDto existingDefectsToInstancesDto) => AddExistingDefectAsync(existingDefectsToInstancesDto).Result;
        public async Task<bool> AddExistingDefectAsync(DefectsToInstancesDto existingDefectsToInstancesDto)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Defects/AddExisting", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(existingDefectsToInstancesDto);
            var response = await this.ApiClient.ExecuteTaskAsync<string>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            // Only status 200 counts as success, so 201, 204 or any error all yield false, and the
            // string body is ignored.
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Mirrors AddDefectToItems: it builds the same one-defect DTO but sends it to the
        /// RemoveExisting route.
        /// </summary>
        public bool RemoveDefectFromItems(int defectId, List<int> instanceIds)
        {
            var dto = new DefectsToInstancesDto((int)ModuleType, new List<int> { defectId }, instanceIds);
            return RemoveExistingDefectAsync(dto).Result;
        }
        public bool RemoveExistingDefect(DefectsToInstancesDto existingDefects) => RemoveExistingDefectAsync(existingDefects).Result;
        public async Task<bool> RemoveExistingDefectAsync(DefectsToInstancesDto existingDefects)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Defects/RemoveExisting", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(existingDefects);
            var response = await this.ApiClient.ExecuteTaskAsync<string>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return response.StatusCode == HttpStatusCode.OK;
        }

        public DefectDetails Update(DefectDetails defect) => UpdateAsync(defect).Result;
        public async Task<DefectDetails> UpdateAsync(DefectDetails defect)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Defects/Update", Method.POST) { RequestFormat = DataFormat.Json };
            // Asks the server to match the defect by name; the literal lowercase true differs from
            // the True that bool.ToString() yields in the other clients.
            request.AddHeader("matchOnName", "true");
            request.AddJsonBody(defect);
            var response = await this.ApiClient.ExecuteTaskAsync<DefectDetails>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        public bool Remove(int instanceId, int defectId) => RemoveAsync(instanceId, defectId).Result;
        public async Task<bool> RemoveAsync(int instanceId, int defectId)
        {
            // Both ids travel in the path, so this DELETE carries no body; success again means
            // status 200 only.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Defects/Remove/{instanceId}/{defectId}", Method.DELETE);
            var response = await this.ApiClient.ExecuteTaskAsync<string>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Set once in the constructor, this value chooses the route prefix of every request; link
        /// and unlink also send its int value inside the DTO.
        /// </summary>
        private ModuleType ModuleType { get; }
        private ApiClient ApiClient { get; }
        public Defects(ModuleType module, ApiClient apiClient)
        {
            this.ApiClient = apiClient;
            this.ModuleType = module;
        }
    }
}
