/*
 * Client for a module's dependency endpoints: it fetches a dependency report for instances and
 * adds or removes dependency links from one instance. Routes carry the route name of the module
 * type fixed at construction. Report options and link targets go as headers and the id lists as
 * the JSON body, and replies are read as typed Data through the shared ApiClient. The blocking
 * wrappers wait on Task.Result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project;
using RestSharp;

namespace RalreLia.Api.Modules.Shared
{
    public class Dependencies
    {
        /// <summary>
        /// The blocking form takes a list only, while the single-id async overload wraps its id
        /// into a one-element list and reuses the list version.
        /// </summary>
        public DependencyReport GetDependencies(List<int> instanceIds, bool asTree, bool includeRoot, bool includeDependencyOf, int maxDepth) => GetDependenciesAsync(instanceIds, asTree, includeRoot, includeDependencyOf, maxDepth).Result;
        public async Task<DependencyReport> GetDependenciesAsync(int instanceId, bool asTree, bool includeRoot, bool includeDependencyOf, int maxDepth)
            => await GetDependenciesAsync(new List<int> { instanceId }, asTree, includeRoot, includeDependencyOf, maxDepth);
        public async Task<DependencyReport> GetDependenciesAsync(List<int> instanceIds, bool asTree, bool includeRoot, bool includeDependencyOf, int maxDepth)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Dependencies", Method.POST);
            request.AddHeader("asTree", asTree.ToString());
            request.AddHeader("includeRoot", includeRoot.ToString());
            request.AddHeader("includeDependencyOf", includeDependencyOf.ToString());
            // maxDepth is sent as its decimal text, e.g. 3 becomes the header value 3, and no
            // range check is made here.
            request.AddHeader("maxDepth", maxDepth.ToString());
            request.AddJsonBody(instanceIds);
            var response = await this.ApiClient.ExecuteTaskAsync<DependencyReport>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        public MsMessage Add(int instanceId, int? dependModule, int? dependProjectId, List<int> dependencies) => AddAsync(instanceId, dependModule, dependProjectId, dependencies).Result;
        public async Task<MsMessage> AddAsync(int instanceId, int? dependModule, int? dependProjectId, List<int> dependencies)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Dependencies/Add", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("instanceId", instanceId.ToString());
            // A null module or project id is sent as "0" and a value such as 12 as "12", so the
            // server receives the same header for null and for an explicit 0.
            request.AddHeader("dependModule", dependModule == null ? "0" : dependModule.ToString());
            request.AddHeader("dependProjectId", dependProjectId == null ? "0" : dependProjectId.ToString());
            request.AddJsonBody(dependencies);
            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        public MsMessage Remove(int instanceId, int? dependModule, int? dependProjectId, List<int> dependencies) => RemoveAsync(instanceId, dependModule, dependProjectId, dependencies).Result;
        public async Task<MsMessage> RemoveAsync(int instanceId, int? dependModule, int? dependProjectId, List<int> dependencies)
        {
            // Uses DELETE but still carries the dependency ids in a JSON body, with the same three
            // headers as AddAsync.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Dependencies/Remove", Method.DELETE);
            request.AddHeader("instanceId", instanceId.ToString());
            request.AddHeader("dependModule", dependModule == null ? "0" : dependModule.ToString());
            request.AddHeader("dependProjectId", dependProjectId == null ? "0" : dependProjectId.ToString());
            request.AddJsonBody(dependencies);
            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, System.Reflection.MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Set once in the constructor, this value chooses the route prefix of every dependency
        /// request.
        /// </summary>
        private ModuleType ModuleType { get; }
        private ApiClient ApiClient { get; }
        public Dependencies(ModuleType module, ApiClient apiClient)
        {
            this.ApiClient = apiClient;
            this.ModuleType = module;
        }
    }
}
