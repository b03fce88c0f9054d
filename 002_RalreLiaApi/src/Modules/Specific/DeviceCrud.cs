/*
 * Posts batch create and lookup-update requests for devices to the REST API, on top of the generic
 * Crud base. Devices can be matched on many identifiers, and each one is enabled by its own
 * boolean header sent as "True" or "False". Each blocking method waits with .Result on its async
 * version with the same parameter order. Update input is converted according to the type of its
 * first element and serialised with nulls and defaults included. Only an HTTP 200 status counts as
 * a successful update.
 */
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Modules.Devices;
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
    public class DeviceCrud : Crud<DeviceDetails, NewDevice>
    {
        /// <summary>
        /// Prefix used to build the "/CreateMany" and "/UpdateManyLookup" routes.
        /// </summary>
        private readonly string _apiModuleName;

        public DeviceCrud(string apiModuleName, ApiClient apiClient) : base(apiModuleName, apiClient)
        {
            _apiModuleName = apiModuleName;
        }

        /// <summary>
        /// Ten match and lookup flags, each forwarded in the same position to the async method.
        /// </summary>
        public List<NewDevice> CreateMany(NewDevice[] items, bool matchOnDeviceId, bool matchOnHostname, bool matchOnAssetTag, bool matchOnAdSid, bool matchOnSmBiosGuid, bool matchOnAzObjectId, bool matchOnAzDeviceId, bool matchOnIntuneId, bool matchOnLegacyId, bool lookupOnly)
        {
            return CreateManyAsync(items, matchOnDeviceId, matchOnHostname, matchOnAssetTag, matchOnAdSid, matchOnSmBiosGuid, matchOnAzObjectId, matchOnAzDeviceId, matchOnIntuneId, matchOnLegacyId, lookupOnly).Result;
        }

        public async Task<List<NewDevice>> CreateManyAsync(NewDevice[] items, bool matchOnDeviceId, bool matchOnHostname, bool matchOnAssetTag, bool matchOnAdSid, bool matchOnSmBiosGuid, bool matchOnAzObjectId, bool matchOnAzDeviceId, bool matchOnIntuneId, bool matchOnLegacyId, bool lookupOnly)
        {
            var request = new RestRequest(_apiModuleName + "/CreateMany", Method.POST) { RequestFormat = DataFormat.Json };
            // Headers are named, so the order in which they are added here does not have to follow
            // the parameter order.
            request.AddHeader("matchOnDeviceId", matchOnDeviceId.ToString());
            request.AddHeader("matchOnHostname", matchOnHostname.ToString());
            request.AddHeader("matchOnAdSid", matchOnAdSid.ToString());
            request.AddHeader("matchOnAssetTag", matchOnAssetTag.ToString());
            request.AddHeader("matchOnSmBiosGuid", matchOnSmBiosGuid.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            request.AddHeader("matchOnAzObjectId", matchOnAzObjectId.ToString());
            request.AddHeader("matchOnAzDeviceId", matchOnAzDeviceId.ToString());
            request.AddHeader("matchOnIntuneId", matchOnIntuneId.ToString());
            request.AddHeader("lookupOnly", lookupOnly.ToString());
            // The JSON body is built from the array the helper returns.
            items = SerialiserHelper.SerialiseNewItemAdditionalProperties(items);
            request.AddJsonBody(items);

            // The deserialised list is returned as is, with no status check.
            var response = await ApiClient.ExecuteTaskAsync<List<NewDevice>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Only updates accept matchOnHostnameAndDomain, and updates take no matchOnDeviceId or
        /// lookupOnly.
        /// </summary>
        public bool UpdateViaApiObjectsWithLookup(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnHostname, bool matchOnHostnameAndDomain, bool matchOnAssetTag, bool matchOnAdSid, bool matchOnSmBiosGuid, bool matchOnAzObjectId, bool matchOnAzDeviceId, bool matchOnIntuneId, bool matchOnLegacyId)
        {
            return UpdateViaApiObjectsWithLookupAsync(updates, createIfNotFound, parseProcessAndDropdownsByName, matchOnHostname, matchOnHostnameAndDomain, matchOnAssetTag, matchOnAdSid, matchOnSmBiosGuid, matchOnAzObjectId, matchOnAzDeviceId, matchOnIntuneId, matchOnLegacyId).Result;
        }

        public async Task<bool> UpdateViaApiObjectsWithLookupAsync(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnHostname, bool matchOnHostnameAndDomain, bool matchOnAssetTag, bool matchOnAdSid, bool matchOnSmBiosGuid, bool matchOnAzObjectId, bool matchOnAzDeviceId, bool matchOnIntuneId, bool matchOnLegacyId)
        {
            var request = new RestRequest(_apiModuleName + "/UpdateManyLookup", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("parseProcessAndDropdownsByName", parseProcessAndDropdownsByName.ToString());
            request.AddHeader("createIfNotFound", createIfNotFound.ToString());
            request.AddHeader("matchOnHostname", matchOnHostname.ToString());
            request.AddHeader("matchOnHostnameAndDomain", matchOnHostnameAndDomain.ToString());
            request.AddHeader("matchOnAdSid", matchOnAdSid.ToString());
            request.AddHeader("matchOnAssetTag", matchOnAssetTag.ToString());
            request.AddHeader("matchOnSmBiosGuid", matchOnSmBiosGuid.ToString());
            request.AddHeader("matchOnAzObjectId", matchOnAzObjectId.ToString());
            request.AddHeader("matchOnAzDeviceId", matchOnAzDeviceId.ToString());
            request.AddHeader("matchOnIntuneId", matchOnIntuneId.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());

            // Returns false with no request sent when the list is null or empty.
            if (updates == null || updates.Count == 0)
                return false;


            // Writing defaults and nulls means fields cleared to 0 or null still reach the server.
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new UnderlyingNamePropertiesResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                NullValueHandling = NullValueHandling.Include
            };


            string _update = "";
            // The first element's type picks the conversion for every item. PowerShell objects
            // become DeviceMigrationsList entries keyed on "DeviceId", hashtables are converted,
            // and other objects are serialised unchanged.
            switch (updates[0].GetType().ToString())
            {
                case "System.Management.Automation.PSObject":
                    _update = JsonConvert.SerializeObject(PsTools.PsObjectToClassLists<DeviceMigrationsList>(updates, "DeviceId"), serializerSettings);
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
            // Any other status, including other 2xx codes, gives false.
            return response.StatusCode == HttpStatusCode.OK;
        }


    }
}
