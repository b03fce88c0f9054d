/*
 * Gives the user migration module bulk create and bulk update calls on top of the generic create,
 * read and update client. Create sends nine identity-matching flags plus lookupOnly. Update sends
 * eight matching flags plus createIfNotFound and parseProcessAndDropdownsByName. All of these go
 * as "True" or "False" headers, with the items as the JSON body. Updates accept PowerShell
 * objects, Hashtables or plain objects, choose a conversion by the first element's type, and
 * report success only on HTTP 200. Each async method has a blocking wrapper that waits on its
 * Result.
 */
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Modules.UserMigrations;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Modules.Tasks;

namespace RalreLia.Api.Modules.Specific
{
    public class UserMigrationCrud : Crud<UserMigrationDetails, NewUserMigration>
    {
        /// <summary>
        /// This copy of the constructor's module name builds both routes here; for example,
        /// "UserMigrations" gives "UserMigrations/UpdateManyLookup".
        /// </summary>
        private readonly string _apiModuleName;
        public UserMigrationCrud(string apiModuleName, ApiClient apiClient) : base(apiModuleName, apiClient)
        {
            _apiModuleName = apiModuleName;
        }

        public List<NewUserMigration> CreateMany(NewUserMigration[] items, bool matchOnMigrationId, bool matchOnSamAccount,
            bool matchOnAdSid, bool matchOnEmployeeId, bool matchOnUserPrincipalName, bool matchOnEmail,
            bool matchOnFullName, bool matchOnAzObjectId, bool matchOnLegacyId, bool lookupOnly)
        {
            return CreateManyAsync(items, matchOnMigrationId, matchOnSamAccount, matchOnAdSid, matchOnEmployeeId,
                matchOnUserPrincipalName, matchOnEmail, matchOnFullName, matchOnAzObjectId, matchOnLegacyId, lookupOnly).Result;
        }
        public async Task<List<NewUserMigration>> CreateManyAsync(NewUserMigration[] items, bool matchOnMigrationId, bool matchOnSamAccount,
            bool matchOnAdSid, bool matchOnEmployeeId, bool matchOnUserPrincipalName, bool matchOnEmail,
            bool matchOnFullName, bool matchOnAzObjectId, bool matchOnLegacyId, bool lookupOnly)
        {
            var request = new RestRequest($"{_apiModuleName}/CreateMany", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            // The header order differs from the parameter order, but headers are matched by name,
            // so only each name and the parameter it carries must stay paired.
            request.AddHeader("matchOnMigrationId", matchOnMigrationId.ToString());
            request.AddHeader("matchOnSamAccount", matchOnSamAccount.ToString());
            request.AddHeader("matchOnAdSid", matchOnAdSid.ToString());
            request.AddHeader("matchOnAzObjectId", matchOnAzObjectId.ToString());
            request.AddHeader("matchOnEmployeeId", matchOnEmployeeId.ToString());
            request.AddHeader("matchOnUserPrincipalName", matchOnUserPrincipalName.ToString());
            request.AddHeader("matchOnEmail", matchOnEmail.ToString());
            request.AddHeader("matchOnFullName", matchOnFullName.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());
            request.AddHeader("lookupOnly", lookupOnly.ToString());
            // The items are replaced by the helper's result before serialisation, so the body
            // carries whatever it returns rather than the caller's original array.
            items = SerialiserHelper.SerialiseNewItemAdditionalProperties(items);
            request.AddJsonBody(items);

            var response =  await ApiClient.ExecuteTaskAsync<List<NewUserMigration>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }


        /// <summary>
        /// Unlike create, update has no migration id match flag and no lookupOnly flag.
        /// </summary>
        public bool UpdateViaApiObjectsWithLookup(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnSamAccount,
            bool matchOnAdSid, bool matchOnEmployeeId, bool matchOnUserPrincipalName, bool matchOnEmail,
            bool matchOnFullName, bool matchOnAzObjectId, bool matchOnLegacyId)
        {
            return UpdateViaApiObjectsWithLookupAsync(updates, createIfNotFound, parseProcessAndDropdownsByName, matchOnSamAccount, matchOnAdSid, matchOnEmployeeId, matchOnUserPrincipalName,
                matchOnEmail, matchOnFullName, matchOnAzObjectId, matchOnLegacyId).Result;
        }

        public async Task<bool> UpdateViaApiObjectsWithLookupAsync(List<object> updates, bool createIfNotFound, bool parseProcessAndDropdownsByName, bool matchOnSamAccount,
            bool matchOnAdSid, bool matchOnEmployeeId, bool matchOnUserPrincipalName, bool matchOnEmail,
            bool matchOnFullName, bool matchOnAzObjectId, bool matchOnLegacyId)
        {
            var request = new RestRequest($"{_apiModuleName}/UpdateManyLookup", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            // The headers are set before the empty-input check, so an empty call still returns
            // false without sending anything.
            request.AddHeader("parseProcessAndDropdownsByName", parseProcessAndDropdownsByName.ToString());
            request.AddHeader("createIfNotFound", createIfNotFound.ToString());
            request.AddHeader("matchOnSamAccount", matchOnSamAccount.ToString());
            request.AddHeader("matchOnAdSid", matchOnAdSid.ToString());
            request.AddHeader("matchOnAzObjectId", matchOnAzObjectId.ToString());
            request.AddHeader("matchOnEmployeeId", matchOnEmployeeId.ToString());
            request.AddHeader("matchOnUserPrincipalName", matchOnUserPrincipalName.ToString());
            request.AddHeader("matchOnEmail", matchOnEmail.ToString());
            request.AddHeader("matchOnFullName", matchOnFullName.ToString());
            request.AddHeader("matchOnLegacyId", matchOnLegacyId.ToString());

            // Null or empty input returns false with no request sent, which the caller cannot tell
            // apart from an update the server refused.
            if (updates == null || updates.Count == 0)
                return false;

            // Including defaults and nulls means properties holding 0, false or null are still
            // written into the JSON instead of being dropped.
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings
            {
                ContractResolver = new UnderlyingNamePropertiesResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                NullValueHandling = NullValueHandling.Include
            };


            string jsonBody;
            // Only the first element's full runtime type name picks the conversion for the whole
            // list, so mixed lists follow whatever the first item is.
            switch (updates[0].GetType().ToString())
            {
                case "System.Management.Automation.PSObject":
                    // PowerShell objects are converted via UserMigrationsList with "MigrationId"
                    // passed as the key name.
                    jsonBody = JsonConvert.SerializeObject(updates.PsObjectToClassLists<UserMigrationsList>("MigrationId"), jsonSettings);
                    break;
                case "System.Collections.Hashtable":
                    jsonBody = JsonConvert.SerializeObject(updates.PsHashTableToCSharpHashTable(), jsonSettings);
                    break;
                default:
                    // Anything else is serialised as it stands with the same settings.
                    jsonBody = JsonConvert.SerializeObject(updates, jsonSettings);
                    break;
            }

            // The body here is the JSON string already produced above.
            request.AddJsonBody(jsonBody);
            var response =  await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

            // Success means exactly 200 OK; any other status returns false, and no response data
            // is read.
            return response.StatusCode == HttpStatusCode.OK;
        }

    }
}
