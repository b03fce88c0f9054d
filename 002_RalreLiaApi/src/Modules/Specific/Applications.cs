/*
 * Wraps application operations as HTTP POST calls on an API client. Each async method builds a
 * RestSharp request under the module name, puts its option flags in headers and its items or ids
 * in a JSON body, then awaits ApiClient.ExecuteTaskAsync. Each synchronous method calls its async
 * twin and blocks on Result. The lookup update first picks a serialisation route from the runtime
 * type of the first update, so PowerShell objects, hashtables and plain objects all reach one
 * endpoint as JSON text. ApplicationFilters runs deploy-unit queries through the inherited
 * FilterAsync with fixed filter keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Project;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace RalreLia.Api.Modules.Specific
{
    /// <summary>
    /// Adds bulk create, lookup-based update, supersede and state-change calls to the generic base
    /// class, and sends every one of them as a POST to a route under the module name.
    /// </summary>
    public class ApplicationCrud : Crud<ApplicationDetails, NewApplication>
    {
        /// <summary>
        /// Prefix for every route built below; with a module name of "Applications", Accept posts
        /// to "Applications/Accept".
        /// </summary>
        private readonly string _apiModuleName;

        public ApplicationCrud(string apiModuleName, ApiClient apiClient) : base(apiModuleName, apiClient)
        {
            _apiModuleName = apiModuleName;
        }

        /// <summary>
        /// Blocks the calling thread on CreateManyAsync, so a failure surfaces from Result as an
        /// AggregateException wrapping the original exception.
        /// </summary>
        public List<NewApplication> CreateMany(NewApplication[] items, bool matchOnAppId,
            bool matchOnCustomerId, bool matchOnCurrentName, bool matchOnOriginalName, bool matchOnLegacyId, bool matchOnIntuneId, bool lookupOnly)
        {
            return CreateManyAsync(items, matchOnAppId, matchOnCustomerId, matchOnCurrentName,
                matchOnOriginalName, matchOnLegacyId, matchOnIntuneId,lookupOnly).Result;
        }

        public async Task<List<NewApplication>> CreateManyAsync(NewApplication[] items, bool matchOnAppId,
            bool matchOnCustomerId, bool matchOnCurrentName, bool matchOnOriginalName,  bool matchOnLegacyId, bool matchOnIntuneId,
            bool lookupOnly)
        {
            var request = new RestRequest($"{_apiModuleName}/CreateMany", Method.POST)
            {
                RequestFormat = DataFormat.Json,
            };
            // Each flag travels as a header, not in the body; bool.ToString gives "True" or
            // "False", so matchOnAppId = true sends the header value "True".
            request.AddHeader("matchOnAppId", matchOnAppId.ToString());
            request.AddHeader("matchOnCustomerId", matchOnCustomerId.ToString());
            request.AddHeader("matchOnCurrentName", matchOnCurrentName.ToString());
            request.AddHeader("matchOnOriginalName", matchOnOriginalName.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            request.AddHeader("matchOnIntuneId", matchOnIntuneId.ToString());
            request.AddHeader("lookupOnly", lookupOnly.ToString());
            // The array is replaced by what SerialiserHelper returns, so the body holds that
            // processed array rather than the caller's original.
            items = SerialiserHelper.SerialiseNewItemAdditionalProperties(items);
            request.AddJsonBody(items);
            var response =
                await ApiClient.ExecuteTaskAsync<List<NewApplication>>(request, MethodInfo.GetCurrentMethod());
            // Returns whatever the client deserialised into the list; the HTTP status is not
            // checked here, unlike the lookup update below.
            return response.Data;
        }

        /// <summary>
        /// Updates payload lookup style
        /// </summary>
        public bool UpdateViaApiObjectsWithLookup(List<object> updates, bool createIfNotFound,
            bool parseProcessAndDropdownsByName, bool matchOnCustomerId, bool matchOnCurrentName,
            bool matchOnOriginalName, bool matchOnLegacyId, bool matchOnIntuneId)
        {
            // Blocks on the async version; this path has no appId match flag, unlike CreateMany,
            // but adds createIfNotFound and name-based parsing flags.
            return UpdateViaApiObjectsWithLookupAsync(updates, createIfNotFound, parseProcessAndDropdownsByName,
                matchOnCustomerId, matchOnCurrentName, matchOnOriginalName, matchOnLegacyId, matchOnIntuneId).Result;
        }

        /// <summary>
        /// Async version of UpdateViaApiObjectsWithLookup, as used from powershell scripts
        /// </summary>
        public async Task<bool> UpdateViaApiObjectsWithLookupAsync(List<object> updates,
            bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnCustomerId,
            bool matchOnCurrentName, bool matchOnOriginalName, bool matchOnLegacyId,
            bool matchOnIntuneId)
        {
            var request = new RestRequest($"{_apiModuleName}/UpdateManyLookup", Method.POST)
            {
                RequestFormat = DataFormat.Json,
            };
            // Headers are attached before the empty-input check, but that check returns before any
            // request is sent, so they matter only when there are updates.
            request.AddHeader("parseProcessAndDropdownsByName", parseProcessAndDropdownsByName.ToString());
            request.AddHeader("createIfNotFound", createIfNotFound.ToString());
            request.AddHeader("matchOnCustomerId", matchOnCustomerId.ToString());
            request.AddHeader("matchOnCurrentName", matchOnCurrentName.ToString());
            request.AddHeader("matchOnOriginalName", matchOnOriginalName.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            request.AddHeader("matchOnIntuneId", matchOnIntuneId.ToString());
            // A null or empty list returns false without a network call, and a caller cannot tell
            // that result apart from a failed update.
            if (updates == null || updates.Count == 0) return false;
            var jsonSerializerSettings = new JsonSerializerSettings();
            // Both handling options are set to Include, so properties holding null, zero or false
            // are still written out instead of being dropped from the payload.
            jsonSerializerSettings.ContractResolver = new UnderlyingNamePropertiesResolver();
            jsonSerializerSettings.DefaultValueHandling = DefaultValueHandling.Include;
            jsonSerializerSettings.NullValueHandling = NullValueHandling.Include;
            var apps = "";
            // Only the first element's runtime type chooses the path, so a mixed list is
            // serialised entirely by the first element's rule. Matching on the full type name as a
            // string means no compile-time reference to the PowerShell type is needed here.
            var objectType = updates[0].GetType().ToString();
            switch (objectType)
            {
                // PowerShell objects are converted by PsTools into ApplicationsList instances,
                // with "AppId" passed in, before serialising.
                case "System.Management.Automation.PSObject":
                    apps = JsonConvert.SerializeObject(
                        PsTools.PsObjectToClassLists<ApplicationsList>(updates, "AppId"), jsonSerializerSettings);
                    break;
                // Hashtables are first turned into C# hashtables by PsTools and then serialised as
                // JSON objects.
                case "System.Collections.Hashtable":
                    // See
                    //https://www.red-gate.com/simple-talk/dotnet/net-development/using-c-to-create-powershell-cmdlets-supporting-typed-dictionaries/
                    // and principally the binder class reference
                    // "In cases like these, where I can’t dynamically type the output of something, I generally find that converting a PowerShell hashtable to a JSON object is a handy way of doing things."
                    apps = JsonConvert.SerializeObject(PsTools.PsHashTableToCSharpHashTable(updates),
                        jsonSerializerSettings);
                    break;
                // Anything else, such as typed objects from C# callers, is serialised as given.
                default:
                    apps = JsonConvert.SerializeObject(updates, jsonSerializerSettings);
                    break;
            }

            // The body is the JSON text produced by whichever branch ran above.
            request.AddJsonBody(apps);

            var response = await ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());
            // Only an exact 200 OK counts as success; any other status, including other 2xx codes,
            // yields false.
            return (response.StatusCode == HttpStatusCode.OK);
        }

        /// <summary>
        /// Completes a supersede of a set of appIds to a another appid
        /// </summary>
        public MsMessage Supersede(int[] appIds, int? toAppId, bool moveFromIdsToRationalised)
        {
            // Copying into a List<int> throws ArgumentNullException if appIds is null, before any
            // request is built.
            return SupersedeAsync(new List<int>(appIds), toAppId, moveFromIdsToRationalised).Result;
        }

        /// <summary>
        /// Completes a supersede of a set of appIds to a another appid
        /// </summary>
        public async Task<MsMessage> SupersedeAsync(List<int> fromAppIds, int? toAppId, bool moveFromIdsToRationalised)
        {
            var request = new RestRequest($"{_apiModuleName}/Supersede", Method.POST);
            request.AddJsonBody(fromAppIds);
            // A null toAppId becomes an empty header value, because Nullable<int>.ToString returns
            // an empty string when there is no value.
            request.AddHeader("toAppId", toAppId.ToString());
            request.AddHeader("moveFromIdsToRationalised", moveFromIdsToRationalised.ToString());
            // The reply is deserialised as an MsMessage and returned as is; the status code is not
            // inspected.
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        public MsMessage SupersedeBulk(List<BulkSupersedeApps> apps, bool moveFromIdsToRationalised)
        {
            // Blocks on SupersedeBulkAsync and returns its message unchanged.
            return SupersedeBulkAsync(apps, moveFromIdsToRationalised).Result;
        }

        /// <summary>
        /// Completes a supersede of a set of appIds to a another appid
        /// </summary>
        public async Task<MsMessage> SupersedeBulkAsync(List<BulkSupersedeApps> apps,
            bool moveFromIdsToRationalised)
        {
            var request = new RestRequest($"{_apiModuleName}/SupersedeBulk", Method.POST);
            // Unlike Supersede, no toAppId header is sent; the whole BulkSupersedeApps list goes
            // in the body, and only the rationalise flag is a header.
            request.AddJsonBody(apps);
            request.AddHeader("moveFromIdsToRationalised", moveFromIdsToRationalised.ToString());
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Sets a set of AppIds to Accepted state
        /// </summary>
        public MsMessage Accept(int[] appIds)
        {
            // Accept, Reject, Pending and Rationalise share one pattern: copy the ids, POST them
            // as a JSON array to the route named after the target state, and return the MsMessage
            // reply without checking the status.
            return AcceptAsync(new List<int>(appIds)).Result;
        }

        /// <summary>
        /// Sets a set of AppIds to Accepted state
        /// </summary>
        public async Task<MsMessage> AcceptAsync(List<int> appIds)
        {
            // No RequestFormat is set here, unlike CreateMany; AddJsonBody alone supplies the JSON
            // body.
            var request = new RestRequest($"{_apiModuleName}/Accept", Method.POST);
            request.AddJsonBody(appIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Sets a set of AppIds to Rejected state
        /// </summary>
        public MsMessage Reject(int[] appIds)
        {
            return RejectAsync(new List<int>(appIds)).Result;
        }

        /// <summary>
        /// Sets a set of AppIds to Rejected state
        /// </summary>
        public async Task<MsMessage> RejectAsync(List<int> appIds)
        {
            var request = new RestRequest($"{_apiModuleName}/Reject", Method.POST);
            request.AddJsonBody(appIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodInfo.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Sets a set of AppIds to Pending state
        /// </summary>
        public MsMessage Pending(int[] appIds)
        {
            return PendingAsync(new List<int>(appIds)).Result;
        }

        /// <summary>
        /// Sets a set of AppIds to Pending state
        /// </summary>
        public async Task<MsMessage> PendingAsync(List<int> appIds)
        {
            var request = new RestRequest($"{_apiModuleName}/Pending", Method.POST);
            request.AddJsonBody(appIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodInfo.GetCurrentMethod());
            return response.Data;
        }


        /// <summary>
        /// Sets a set of AppIds to Rationalised state
        /// </summary>
        public MsMessage Rationalise(int[] appIds)
        {
            return RationaliseAsync(new List<int>(appIds)).Result;
        }

        /// <summary>
        /// Sets a set of AppIds to Rationalised state
        /// </summary>
        public async Task<MsMessage> RationaliseAsync(List<int> appIds)
        {
            var request = new RestRequest($"{_apiModuleName}/Rationalise", Method.POST);
            request.AddJsonBody(appIds);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodInfo.GetCurrentMethod());
            return response.Data;
        }

    }

    /// <summary>
    /// Filter queries for application lists, fixed to the Applications module by the constructor;
    /// each method passes a filter key and value to the inherited FilterAsync.
    /// </summary>
    public class ApplicationFilters : Filters<ApplicationsList>
    {
        /// <summary>
        /// The synchronous variant defaults gridViewExtensions to null, while the async variant
        /// requires the caller to pass it; searchterm, take and skip pass through unchanged.
        /// </summary>
        public List<ApplicationsList> ByDeployUnitName(string deployUnitName, GridViewExtensions gridViewExtensions = null,
            string searchterm = "",
            int take = 0, int skip = 0)
        {
            return FilterAsync("deployunitname", deployUnitName, gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<ApplicationsList>> ByDeployUnitNameAsync(string deployUnitName, GridViewExtensions gridViewExtensions,
            string searchterm = "",
            int take = 0, int skip = 0)
        {
            return await FilterAsync("deployunitname", deployUnitName, gridViewExtensions, searchterm, take, skip);
        }

        public List<ApplicationsList> ByDeployUnitId(int deployUnitId, GridViewExtensions gridViewExtensions = null, string searchterm = "",
            int take = 0, int skip = 0)
        {
            // The integer id goes to FilterAsync under the "deployunitid" key, which is separate
            // from the name-based key above.
            return FilterAsync("deployunitid", deployUnitId, gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<ApplicationsList>> ByDeployUnitIdAsync(int deployUnitId, GridViewExtensions gridViewExtensions,
            string searchterm = "",
            int take = 0, int skip = 0)
        {
            return await FilterAsync("deployunitid", deployUnitId, gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// The module type is fixed here, so callers supply only the API client.
        /// </summary>
        public ApplicationFilters(ApiClient apiClient) : base(ModuleType.Applications, apiClient)
        {
        }
    }
}
