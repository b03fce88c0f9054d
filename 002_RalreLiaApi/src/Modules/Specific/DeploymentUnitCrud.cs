/*
 * Posts batch create and lookup-update requests for deployment units to the REST API, extending
 * the generic Crud base. Each blocking method waits with .Result on its async version, which takes
 * the same parameters in the same order. Boolean options become headers such as
 * "matchOnDeployUnitName: True", and the items go in a JSON body. Updates are serialised according
 * to the type of their first element, and only an HTTP 200 status counts as success.
 */
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Modules.DeploymentUnits;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Method = RestSharp.Method;

namespace RalreLia.Api.Modules.Specific
{
    public class DeploymentUnitCrud : Crud<DeploymentUnitDetails, NewDeploymentUnit>
    {
        /// <summary>
        /// Prefix for the "/CreateMany" and "/UpdateManyLookup" routes.
        /// </summary>
        private readonly string _apiModuleName;

        public DeploymentUnitCrud(string apiModuleName, ApiClient apiClient) : base(apiModuleName, apiClient)
        {
            _apiModuleName = apiModuleName;
        }

        public List<NewDeploymentUnit> CreateMany(NewDeploymentUnit[] items, bool matchOnDeployUnitId, bool matchOnDeployUnitName, bool matchOnLegacyId, bool lookupOnly)
        {
            return CreateManyAsync(items, matchOnDeployUnitId, matchOnDeployUnitName, matchOnLegacyId, lookupOnly).Result;
        }

        public async Task<List<NewDeploymentUnit>> CreateManyAsync(NewDeploymentUnit[] items, bool matchOnDeployUnitId, bool matchOnDeployUnitName, bool matchOnLegacyId, bool lookupOnly)
        {
            var request = new RestRequest(_apiModuleName + "/CreateMany", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("matchOnDeployUnitId", matchOnDeployUnitId.ToString());
            request.AddHeader("matchOnDeployUnitName", matchOnDeployUnitName.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            request.AddHeader("lookupOnly", lookupOnly.ToString());
            // The JSON body comes from the array the helper returns.
            items = SerialiserHelper.SerialiseNewItemAdditionalProperties(items);
            request.AddJsonBody(items);

            // Returns the deserialised list without checking the status code.
            var response = await ApiClient.ExecuteTaskAsync<List<NewDeploymentUnit>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }


        public bool UpdateViaApiObjectsWithLookup(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnDeployUnitName, bool matchOnLegacyId)
        {
            return UpdateViaApiObjectsWithLookupAsync(updates, createIfNotFound, parseProcessAndDropdownsByName, matchOnDeployUnitName, matchOnLegacyId).Result;
        }

        public async Task<bool> UpdateViaApiObjectsWithLookupAsync(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnDeployUnitName, bool matchOnLegacyId)
        {
            var request = new RestRequest(_apiModuleName + "/UpdateManyLookup", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("parseProcessAndDropdownsByName", parseProcessAndDropdownsByName.ToString());
            request.AddHeader("createIfNotFound", createIfNotFound.ToString());
            request.AddHeader("matchOnDeployUnitName", matchOnDeployUnitName.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            // Returns false without a request when there is nothing to update, even though the
            // headers are already set.
            if (updates == null || updates.Count == 0)
                return false;


            // Including defaults and nulls means cleared values such as 0 or null are still sent.
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new UnderlyingNamePropertiesResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                NullValueHandling = NullValueHandling.Include
            };


            string _update = "";
            // The first element's type decides the path for the whole list. PowerShell objects are
            // mapped to DeploymentUnitsList keyed on "DeployUnitId", hashtables are converted, and
            // anything else is serialised directly.
            switch (updates[0].GetType().ToString())
            {
                case "System.Management.Automation.PSObject":
                    _update = JsonConvert.SerializeObject(PsTools.PsObjectToClassLists<DeploymentUnitsList>(updates, "DeployUnitId"), serializerSettings);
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
            // Only an exact 200 yields true.
            return response.StatusCode == HttpStatusCode.OK;
        }


    }
}
