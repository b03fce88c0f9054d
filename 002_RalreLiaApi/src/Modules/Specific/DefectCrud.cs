/*
 * Sends batch create and lookup-update requests for defects to the REST API, and a bulk removal of
 * existing defect links, on top of the generic Crud base. Each operation has a blocking wrapper
 * that waits on its async version with .Result. Options travel as HTTP headers holding "True" or
 * "False", and the items travel in a JSON body. Update input is converted according to the runtime
 * type of its first element before it is serialised, and success means an HTTP 200 status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Modules.Defects;
using Method = RestSharp.Method;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using System.Net;
using System.Reflection;

namespace RalreLia.Api.Modules.Specific
{
    public class DefectCrud : Crud<DefectDetails, NewDefect>
    {
        /// <summary>
        /// Route prefix for the batch endpoints below; for example, a name of "Defects" gives
        /// "Defects/CreateMany".
        /// </summary>
        private readonly string _apiModuleName;

        public DefectCrud(string apiModuleName, ApiClient apiClient) : base(apiModuleName, apiClient)
        {
            _apiModuleName = apiModuleName;
        }
        


        /// <summary>
        /// Takes lookupOnly before matchOnLegacyId, the reverse of CreateManyAsync, and swaps them
        /// back when forwarding, so each flag still reaches its own header. Blocking on .Result
        /// wraps any failure in an AggregateException.
        /// </summary>
        public List<NewDefect> CreateMany(NewDefect[] items, bool matchOnDefectId, bool matchOnShortDescription, bool lookupOnly, bool matchOnLegacyId)
        {
            return CreateManyAsync(items, matchOnDefectId, matchOnShortDescription, matchOnLegacyId, lookupOnly).Result;
        }

        public async Task<List<NewDefect>> CreateManyAsync(NewDefect[] items, bool matchOnDefectId, bool matchOnShortDescription, bool matchOnLegacyId, bool lookupOnly)
        {
            var request = new RestRequest(_apiModuleName + "/CreateMany", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("matchOnDefectId", matchOnDefectId.ToString());
            request.AddHeader("matchOnShortDescription", matchOnShortDescription.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            request.AddHeader("lookupOnly", lookupOnly.ToString());
            // The request body is built from the array the helper returns.
            items = SerialiserHelper.SerialiseNewItemAdditionalProperties(items);
            request.AddJsonBody(items);

            // The list is returned as RestSharp deserialised it, with no status check here.
            var response = await ApiClient.ExecuteTaskAsync<List<NewDefect>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        public bool UpdateViaApiObjectsWithLookup(List<Object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnShortDescription, bool matchOnLegacyId)
        {
            return UpdateViaApiObjectsWithLookupAsync(updates, createIfNotFound, parseProcessAndDropdownsByName, matchOnShortDescription, matchOnLegacyId).Result;
        }

        public async Task<bool> UpdateViaApiObjectsWithLookupAsync(List<Object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnShortDescription, bool matchOnLegacyId)
        {
            var request = new RestRequest(_apiModuleName + "/UpdateManyLookup", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("parseProcessAndDropdownsByName", parseProcessAndDropdownsByName.ToString());
            request.AddHeader("createIfNotFound", createIfNotFound.ToString());
            request.AddHeader("matchOnShortDescription", matchOnShortDescription.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            // The headers are already set, but a null or empty list returns false and no request
            // is sent.
            if (updates == null || updates.Count == 0)
                return false;


            // Defaults and nulls are written rather than skipped, so a field set to null or 0 is
            // still sent to the server.
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new UnderlyingNamePropertiesResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                NullValueHandling = NullValueHandling.Include
            };


            string _update = "";
            // The first element's type name alone picks the conversion for the whole list.
            // PowerShell objects become DefectsList entries keyed on "DefectId", hashtables go
            // through the hashtable converter, and anything else is serialised as given.
            switch (updates[0].GetType().ToString())
            {
                case "System.Management.Automation.PSObject":
                    _update = JsonConvert.SerializeObject(PsTools.PsObjectToClassLists<DefectsList>(updates, "DefectId"), serializerSettings);
                    break;
                case "System.Collections.Hashtable":
                    _update = JsonConvert.SerializeObject(PsTools.PsHashTableToCSharpHashTable(updates), serializerSettings);
                    break;
                default:
                    _update = JsonConvert.SerializeObject(updates, serializerSettings);
                    break;
            }


            request.AddJsonBody(_update);

            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            // Any status other than 200, including other 2xx codes, gives false.
            return response.StatusCode == HttpStatusCode.OK;
        }
        
        public bool RemoveMultipleDefects(DefectsToInstancesDto existingDefects)
        {
            return RemoveMultipleDefectsAsync(existingDefects).Result;
        }

        public async Task<bool> RemoveMultipleDefectsAsync(DefectsToInstancesDto existingDefects)
        {
            // This route is fixed and does not use _apiModuleName. The string body is ignored and
            // only the status decides the result.
            var request = new RestRequest("Defects/Defects/RemoveExisting", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(existingDefects);

            var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());
            return response.StatusCode == HttpStatusCode.OK;
        }

    }
}
