/*
 * Contact client built on the generic Crud that adds a field-by-field create plus search and
 * listing calls. Each extra request goes to a fixed "Contacts/..." route rather than the module
 * prefix, with options sent as headers and ids placed in the path. Each synchronous method blocks
 * on its async counterpart.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Modules.Contacts;
using RestSharp;

namespace RalreLia.Api.Modules.Specific
{
    public class ContactCrud(string apiModuleName, ApiClient apiClient) : Crud<ContactDetails, NewContact>(apiModuleName, apiClient)
    {
        private readonly string _apiModuleName = apiModuleName;

        public ContactDetails Create(string firstName, string lastName, string email, string phoneWork)
        {
            return CreateAsync(firstName, lastName, email, phoneWork).Result;
        }
        /// <summary>
        /// Builds a NewContact from the four fields and hands it to the base CreateAsync, so
        /// creation follows the generic Crud path.
        /// </summary>
        public async Task<ContactDetails> CreateAsync(string firstName, string lastName, string email, string phoneWork)
        {
            return await CreateAsync(new NewContact(firstName, lastName, email, phoneWork));
        }


        public List<ContactSearchViewDto> Search(string searchTerm, bool includeUserMigrations)
        {
            return SearchAsync(searchTerm, includeUserMigrations).Result;
        }
        public async Task<List<ContactSearchViewDto>> SearchAsync(string searchTerm, bool includeUserMigrations)
        {
            // The search term travels as a header, not in the body, together with the
            // includeUserMigrations flag as "True" or "False".
            var request = new RestRequest("Contacts/SearchInstanceContacts", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddHeader("searchTerm", searchTerm);
            request.AddHeader("includeUserMigrations", includeUserMigrations.ToString());
            return (await ApiClient.ExecuteTaskAsync<List<ContactSearchViewDto>>(request, MethodBase.GetCurrentMethod())).Data;
        }

        /// <summary>
        /// GetAll and GetAllWithRelatedCount differ only in the includeRelatedCount value they pass
        /// to GetAllAsync.
        /// </summary>
        public List<ContactsList> GetAll()
        {
            return GetAllAsync(false).Result;
        }

        public List<ContactsList> GetAllWithRelatedCount()
        {
            return GetAllAsync(true).Result;
        }
        public async Task<List<ContactsList>> GetAllAsync(bool includeRelatedCount)
        {
            // The list route is a POST with no body; its only input is the header.
            var request = new RestRequest("Contacts/All", Method.POST) {RequestFormat = DataFormat.Json};
            request.AddHeader("includeRelatedCount", includeRelatedCount.ToString());
            return (await ApiClient.ExecuteTaskAsync<List<ContactsList>>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public List<ContactRelatedItem> GetRelatedInstances(int contactId)
        {
            return GetRelatedInstancesAsync(contactId).Result;
        }
        public async Task<List<ContactRelatedItem>> GetRelatedInstancesAsync(int contactId)
        {
            // The contact id is part of the path and the request is a plain GET.
            var request = new RestRequest($"Contacts/Related/{contactId}", Method.GET) { RequestFormat = DataFormat.Json };
            return (await ApiClient.ExecuteTaskAsync<List<ContactRelatedItem>>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public List<ContactsList> GetContactsByMigrationId(int migrationId)
        {
            return GetContactsByMigrationIdAsync(migrationId).Result;
        }
        public async Task<List<ContactsList>> GetContactsByMigrationIdAsync(int migrationId)
        {
            // Same shape as the related-instances call, but keyed by migration id instead of
            // contact id.
            var request = new RestRequest($"Contacts/ByMigration/{migrationId}", Method.GET) { RequestFormat = DataFormat.Json };
            return (await ApiClient.ExecuteTaskAsync<List<ContactsList>>(request, MethodBase.GetCurrentMethod())).Data;
        }
    }

}
