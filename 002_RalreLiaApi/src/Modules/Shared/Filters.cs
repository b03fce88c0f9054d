/*
 * Sends module-scoped filter queries for a grid of TView rows and turns the JSON replies into
 * lists, id lists or a count. Every route starts with the route name that ModuleTypeHelper gives
 * for the ModuleType fixed in the constructor, and every request goes through the shared
 * ApiClient. The named filters (all, my, process, subprocess, blueprint, folder) and the int
 * Filter overloads all funnel into the string FilterAsync, which puts the escaped value in the URL
 * path. Ids, names, the advanced filters and the object filter POST a JSON body instead. Each
 * synchronous method blocks on the Result of an async request.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Api.Interfaces;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.CustomForms;
using RestSharp;

namespace RalreLia.Api.Modules.Shared
{
    /// <summary>
    /// Implements IFilters&lt;TView&gt; for one module; TView is only the element type the JSON
    /// replies are deserialized into, so it has to match what the server returns for that module's
    /// routes.
    /// </summary>
    public class Filters<TView> : IFilters<TView>
    {
        /// <summary>
        /// Chooses the route prefix for every request; it is get-only and set once in the
        /// constructor, so one instance always talks to a single module's endpoints.
        /// </summary>
        private ModuleType ModuleType { get; }
        /// <summary>
        /// Executes every request; apart from the module, this is the only state the class keeps,
        /// so no data carries over between calls.
        /// </summary>
        private ApiClient ApiClient { get; }

        /// <summary>
        /// Stores both values without checking them; a null apiClient only shows up when the first
        /// request is executed.
        /// </summary>
        public Filters(ModuleType module, ApiClient apiClient)
        {
            ApiClient = apiClient;
            ModuleType = module;
        }

        /// <summary>
        /// Passes "all" as both the filter name and the filter value, so the path ends in
        /// Filter/all/all. Blocking on Result means a failure arrives wrapped in an
        /// AggregateException.
        /// </summary>
        public List<TView> All(GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("all", "all", gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<TView>> AllAsync(GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("all", "all", gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// Uses the int overload with 0, which becomes the path segment "0" and gives Filter/my/0.
        /// </summary>
        public List<TView> My(GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("my", 0, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// Unlike My, gridViewExtensions has no default here, so callers must pass it; null is
        /// allowed and is serialized to the header text null.
        /// </summary>
        public async Task<List<TView>> MyAsync(GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("my", 0, gridViewExtensions, searchterm, take, skip);
        }

        public List<TView> ByIds(List<int> ids, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return ByIdsAsync(ids, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// POSTs the id list as the JSON body to Filter/ByIds with the grid settings in a header,
        /// then parses the raw reply content with Newtonsoft.Json.
        /// </summary>
        public async Task<List<TView>> ByIdsAsync(List<int> ids, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/ByIds", Method.POST);
            // RestSharp timeouts are in milliseconds, so the request waits up to 60 seconds.
            request.Timeout = 60000;
            // The grid settings travel as JSON text in a header rather than in the body or the
            // query string.
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            request.AddJsonBody(ids);
            // Uses the plain executor rather than the retry one, and reads the content string
            // rather than a typed Data value.
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TView>>(response.Content);
        }

        public List<TView> ByNames(List<string> names, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return ByNamesAsync(names, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// Same request shape as ByIdsAsync but against Filter/ByNames; the names need no URL
        /// escaping because they go in the body, not the path.
        /// </summary>
        public async Task<List<TView>> ByNamesAsync(List<string> names, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/ByNames", Method.POST);
            request.Timeout = 60000;
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            request.AddJsonBody(names);
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TView>>(response.Content);
        }

        /// <summary>
        /// The name and id variants hit the same "process" route: an id of 42 gives
        /// Filter/process/42, while a name is escaped, so "Build Step" gives
        /// Filter/process/Build%20Step.
        /// </summary>
        public List<TView> ByProcessName(string process, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("process", process, gridViewExtensions, searchterm, take, skip).Result;
        }

        public List<TView> ByProcessId(int processId, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("process", processId, gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<TView>> ByProcessIdAsync(int processId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("process", processId, gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// Mirrors the process pair under the "subprocess" route name.
        /// </summary>
        public List<TView> BySubProcessName(string subprocess, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("subprocess", subprocess, gridViewExtensions, searchterm, take, skip).Result;
        }

        public List<TView> BySubProcessId(int subprocessId, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("subprocess", subprocessId, gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<TView>> BySubProcessIdAsync(int subprocessId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("subprocess", subprocessId, gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// Blueprint lookups use different route names for a path and an id ("blueprint" and
        /// "blueprintId"), unlike the process filters; a path such as "Root/Child" is escaped to
        /// Root%2FChild, so the slash stays inside one segment.
        /// </summary>
        public List<TView> ByBlueprintPath(string path, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("blueprint", path, gridViewExtensions, searchterm, take, skip).Result;
        }

        public List<TView> ByBlueprintId(int blueprintId, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("blueprintId", blueprintId, gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<TView>> ByBlueprintIdAsync(int blueprintId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("blueprintId", blueprintId, gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// Folder lookups follow the same split: "blueprintfolder" for a path and
        /// "blueprintfolderId" for an id.
        /// </summary>
        public List<TView> ByBlueprintFolderPath(string path, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("blueprintfolder", path, gridViewExtensions, searchterm, take, skip).Result;
        }

        public List<TView> ByBlueprintFolderId(int folderId, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("blueprintfolderId", folderId, gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<TView>> ByBlueprintFolderIdAsync(int folderId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("blueprintfolderId", folderId, gridViewExtensions, searchterm, take, skip);
        }

        public List<TView> ByAdvBlueprintFilter(BlueprintAdvFilter filter, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return ByAdvBlueprintFilterAsync(filter, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// POSTs the advanced filter as the body to Filter/AdvBlueprints while search and paging go
        /// in the query string; take and skip are always sent, even when they are 0.
        /// </summary>
        public async Task<List<TView>> ByAdvBlueprintFilterAsync(BlueprintAdvFilter filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/AdvBlueprints", Method.POST);
            request.Timeout = 60000;
            // A null or empty search term leaves the search parameter out entirely instead of
            // sending an empty search= value.
            if (!string.IsNullOrEmpty(searchterm))
            {
                request.AddQueryParameter("search", searchterm);
            }
            request.AddJsonBody(filter);
            request.AddQueryParameter("take", take.ToString());
            request.AddQueryParameter("skip", skip.ToString());
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TView>>(response.Content);
        }

        public List<TView> ByAdvCustomFormFilter(CustomFormAdvFilter filter, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return ByAdvCustomFormFilterAsync(filter, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// Same request as the blueprint variant, but sent to Filter/AdvCustomForm.
        /// </summary>
        public async Task<List<TView>> ByAdvCustomFormFilterAsync(CustomFormAdvFilter filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/AdvCustomForm", Method.POST);
            request.Timeout = 60000;
            if (!string.IsNullOrEmpty(searchterm))
            {
                request.AddQueryParameter("search", searchterm);
            }
            // The body is serialized by Newtonsoft.Json and attached as a raw application/json
            // parameter instead of through AddJsonBody, so the filter uses the same serializer as
            // the header and the reply.
            var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(filter);
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
            request.AddQueryParameter("take", take.ToString());
            request.AddQueryParameter("skip", skip.ToString());
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TView>>(response.Content);
        }

        /// <summary>
        /// Converts the id to text and calls the string overload, so it shares that overload's
        /// escaping, 60-second timeout and retrying executor.
        /// </summary>
        public List<TView> Filter(string filterName, int filterId, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync(filterName, filterId.ToString(), gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<TView>> FilterAsync(string filterName, int filterId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync(filterName, filterId.ToString(), gridViewExtensions, searchterm, take, skip);
        }

        public List<TView> Filter(string filterName, string filter, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync(filterName, filter, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// Central GET query behind the named filters: builds {module}/Filter/{filterName}/{escaped
        /// filter}, adds the optional search term plus take and skip, and deserializes the content
        /// into TView rows.
        /// </summary>
        public async Task<List<TView>> FilterAsync(string filterName, string filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            // EscapeDataString keeps the value inside one path segment, so "a b/c" becomes
            // a%20b%2Fc; a null filter throws ArgumentNullException before any request is built.
            // filterName is not escaped and must already be a valid segment.
            filter = Uri.EscapeDataString(filter);

            // Built without a method, so RestSharp sends a GET.
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/{filterName}/{filter}");
            request.Timeout = 60000;
            if (!string.IsNullOrEmpty(searchterm))
            {
                request.AddQueryParameter("search", searchterm);
            }
            request.AddQueryParameter("take", take.ToString());
            request.AddQueryParameter("skip", skip.ToString());
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            // Only the two path-based list queries pass 3 to ExecuteTaskWithRetryAsync; the POST,
            // id-only and count calls use ExecuteTaskAsync.
            var response = await ApiClient.ExecuteTaskWithRetryAsync(request, MethodBase.GetCurrentMethod(), false, 3);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TView>>(response.Content);
        }

        public List<TView> Filter(string filterName, int filterId, string filter, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync(filterName, filterId, filter, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// Adds an integer id segment between the filter name and the escaped filter, giving
        /// {module}/Filter/{filterName}/{filterId}/{filter}. The id is left unescaped because
        /// decimal digits and a leading minus are already path-safe.
        /// </summary>
        public async Task<List<TView>> FilterAsync(string filterName, int filterId, string filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            filter = Uri.EscapeDataString(filter);

            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/{filterName}/{filterId}/{filter}");
            request.Timeout = 60000;
            if (!string.IsNullOrEmpty(searchterm))
            {
                request.AddQueryParameter("search", searchterm);
            }
            request.AddQueryParameter("take", take.ToString());
            request.AddQueryParameter("skip", skip.ToString());
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            var response = await ApiClient.ExecuteTaskWithRetryAsync(request, MethodBase.GetCurrentMethod(), false, 3);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TView>>(response.Content);
        }

        public List<int> FilterIdsOnly(string filterName, string filter, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterIdsOnlyAsync(filterName, filter, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// Uses the same path as the string FilterAsync but asks for idsOnly and returns the typed
        /// executor's Data rather than parsing the content with Newtonsoft.
        /// </summary>
        public async Task<List<int>> FilterIdsOnlyAsync(string filterName, string filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            filter = Uri.EscapeDataString(filter);

            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/{filterName}/{filter}");
            request.Timeout = 60000;
            if (!string.IsNullOrEmpty(searchterm))
            {
                request.AddQueryParameter("search", searchterm);
            }
            // bool.ToString() yields the capitalized text True, so the query reads idsOnly=True.
            request.AddQueryParameter("idsOnly", true.ToString());
            request.AddQueryParameter("take", take.ToString());
            request.AddQueryParameter("skip", skip.ToString());
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            var response = await ApiClient.ExecuteTaskAsync<List<int>>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public int FilterCount(string filterName, string filter, GridViewExtensions gridViewExtensions = null, string searchterm = "")
        {
            return FilterCountAsync(filterName, filter, gridViewExtensions, searchterm).Result;
        }

        /// <summary>
        /// Queries the same filter route with count=True and sends no take or skip; the integer is
        /// taken from the typed Data.
        /// </summary>
        public async Task<int> FilterCountAsync(string filterName, string filter, GridViewExtensions gridViewExtensions, string searchterm = "")
        {
            filter = Uri.EscapeDataString(filter);

            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/{filterName}/{filter}");
            request.Timeout = 60000;
            if (!string.IsNullOrEmpty(searchterm))
            {
                request.AddQueryParameter("search", searchterm);
            }
            request.AddQueryParameter("count", true.ToString());
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod(), false);
            return response.Data;
        }

        public List<TView> FilterByObject(PrimaryGridFilter filter, GridViewExtensions gridViewExtensions = null, string searchTerm = "", int take = 0, int skip = 0)
        {
            return FilterByObjectAsync(filter, gridViewExtensions, searchTerm, take, skip).Result;
        }

        /// <summary>
        /// POSTs a PrimaryGridFilter to Filter/Object; its values never pass through URL escaping,
        /// because AddJsonBody places them in the body.
        /// </summary>
        public async Task<List<TView>> FilterByObjectAsync(PrimaryGridFilter filter, GridViewExtensions gridViewExtensions, string searchTerm = "", int take = 0, int skip = 0)
        {
            RestRequest request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Filter/Object", Method.POST);
            request.Timeout = 60000;
            if (!string.IsNullOrEmpty(searchTerm))
            {
                request.AddQueryParameter("search", searchTerm);
            }
            request.AddQueryParameter("take", take.ToString());
            request.AddQueryParameter("skip", skip.ToString());
            request.AddHeader("gridViewExtensions", Newtonsoft.Json.JsonConvert.SerializeObject(gridViewExtensions));
            request.AddJsonBody(filter);
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TView>>(response.Content);
        }
    }
}
