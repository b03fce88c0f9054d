/*
 * Sends bespoke migration records to the server in bulk, either creating them or updating them
 * with lookup, and carries every match and behaviour flag as a header. Creation passes items
 * through SerialiserHelper before RestSharp serialises them. Updates are turned into a JSON string
 * by hand after PsTools converts PowerShell objects or hashtables.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Modules.Bespoke;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace RalreLia.Api.Modules.Specific
{
    public class BespokeCrud(string apiModuleName, ApiClient apiClient) : Crud<BespokeMigrationDetails, NewBespokeMigration>(apiModuleName, apiClient)
    {
        private readonly string _apiModuleName = apiModuleName;

        /// <summary>
        /// Blocks on CreateManyAsync and returns the list the server sends back.
        /// </summary>
        public List<NewBespokeMigration> CreateMany(NewBespokeMigration[] items, bool matchOnBespokeId, bool matchOnBespokeName, bool matchOnBespokeFullName, bool matchOnAdSid, bool matchOnLegacyId, bool lookupOnly)
        {
            return CreateManyAsync(items, matchOnBespokeId, matchOnBespokeName, matchOnBespokeFullName, matchOnAdSid, matchOnLegacyId, lookupOnly).Result;
        }

        public async Task<List<NewBespokeMigration>> CreateManyAsync(NewBespokeMigration[] items, bool matchOnBespokeId, bool matchOnBespokeName, bool matchOnBespokeFullName, bool matchOnAdSid, bool matchOnLegacyId, bool lookupOnly)
        {
            var request = new RestRequest(_apiModuleName + "/CreateMany", Method.POST) {RequestFormat = DataFormat.Json};
            request.AddHeader("matchOnBespokeId", matchOnBespokeId.ToString());
            request.AddHeader("matchOnBespokeName", matchOnBespokeName.ToString());
            request.AddHeader("matchOnBespokeFullName", matchOnBespokeFullName.ToString());
            request.AddHeader("matchOnAdSid", matchOnAdSid.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            request.AddHeader("lookupOnly", lookupOnly.ToString());
            // The array is replaced by the helper's result before it becomes the body, so the
            // request carries whatever that helper changes in each item.
            items = SerialiserHelper.SerialiseNewItemAdditionalProperties(items);
            request.AddJsonBody(items);
            return (await ApiClient.ExecuteTaskAsync<List<NewBespokeMigration>>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public bool UpdateViaApiObjectsWithLookup(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnBespokeName, bool matchOnBespokeFullName, bool matchOnAdSid, bool matchOnLegacyId)
        {
            return UpdateViaApiObjectsWithLookupAsync(updates, createIfNotFound, parseProcessAndDropdownsByName, matchOnBespokeName, matchOnBespokeFullName, matchOnAdSid, matchOnLegacyId).Result;
        }

        public async Task<bool> UpdateViaApiObjectsWithLookupAsync(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnBespokeName, bool matchOnBespokeFullName, bool matchOnAdSid, bool matchOnLegacyId)
        {
            var request = new RestRequest(_apiModuleName + "/UpdateManyLookup", Method.POST) {RequestFormat = DataFormat.Json};
            request.AddHeader("parseProcessAndDropdownsByName", parseProcessAndDropdownsByName.ToString());
            request.AddHeader("createIfNotFound", createIfNotFound.ToString());
            request.AddHeader("matchOnBespokeName", matchOnBespokeName.ToString());
            request.AddHeader("matchOnBespokeFullName", matchOnBespokeFullName.ToString());
            request.AddHeader("matchOnAdSid", matchOnAdSid.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());

            // A null or empty list returns false without sending anything, and the headers built
            // above are discarded.
            if (updates == null || updates.Count == 0)
            {
                return false;
            }
            
            // Defaults and nulls are included, so a field set to zero, false or null is still
            // written into the payload.
            var settings = new JsonSerializerSettings { ContractResolver = new UnderlyingNamePropertiesResolver(), DefaultValueHandling = DefaultValueHandling.Include, NullValueHandling = NullValueHandling.Include };
            var jItems = "";
            // Only the first element's runtime type chooses the branch, so the whole list is
            // serialised as if every item shared that type; the match is made on the full type
            // name string.
            switch (updates[0].GetType().ToString())
            {
                case "System.Management.Automation.PSObject":
                    // PSObjects are converted into BespokeMigrationsList items, with "BespokeId"
                    // passed to the converter.
                    jItems = JsonConvert.SerializeObject(PsTools.PsObjectToClassLists<BespokeMigrationsList>(updates, "BespokeId"), settings);
                    break;
                case "System.Collections.Hashtable":
                    jItems = JsonConvert.SerializeObject(PsTools.PsHashTableToCSharpHashTable(updates), settings);
                    break;
                default: // Anything else gets sent straight through as it is.
                    jItems = JsonConvert.SerializeObject(updates, settings);
                    break;
            }

            // The body is the string that was already serialised above, as in
            // ApproveAppRatRecommendationsAsync.
            request.AddJsonBody(jItems);
            // Success means exactly HTTP 200; any other status, including other 2xx codes, returns
            // false.
            return (await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod())).StatusCode == HttpStatusCode.OK;
        }
    }
}
