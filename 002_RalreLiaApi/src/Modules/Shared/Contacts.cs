/*
 * Lists an instance's contacts and links or unlinks contacts on instances, for one module through
 * the shared ApiClient. A contact type can be given as a numeric id in the route or by name. When
 * given by name, the route carries 0 for the type and the name travels in a contactType header.
 * Each async method has a synchronous twin that blocks on it through Result. Results are a bool
 * from the status code, an int from the body, or the contact list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Contacts;
using RestSharp;

namespace RalreLia.Api.Modules.Shared;

/// <summary>
/// Contact specific API Methods Abstraction. Simply construct Contacts(module, apiClient) with the module type and apiClient
/// </summary>
public class Contacts
{
    /// <summary>
    /// Set only by the constructor; each request uses this module's route prefix and this client.
    /// </summary>
    private ApiClient ApiClient { get; }
    private ModuleType ModuleType { get; }



    public Contacts(ModuleType module, ApiClient apiClient)
    {
        ApiClient = apiClient;
        ModuleType = module;
    }
    
    
    public ObservableCollection<ContactInstance> GetContacts(int instanceId)
    {
        return GetContactsAsync(instanceId).Result;
    }
    public async Task<ObservableCollection<ContactInstance>> GetContactsAsync(int instanceId)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Contacts/{instanceId}");

        var response = await ApiClient.ExecuteTaskAsync<List<ContactInstance>>(request, MethodBase.GetCurrentMethod());

        // The list is copied into an ObservableCollection; if Data is null because the body did
        // not deserialize, this constructor throws ArgumentNullException.
        return new ObservableCollection<ContactInstance>(response.Data);
    }


    public bool Add(int instanceId, int contactId, int contactTypeId)
    {
        return AddAsync(instanceId, contactId, contactTypeId).Result;
    }
    
    public async Task<bool> AddAsync(int instanceId, int contactId, int contactTypeId)
    {
        // All three ids go in the path in the order instance, contact, type, and the request
        // carries no body.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Contacts/Add/{instanceId}/{contactId}/{contactTypeId}", Method.POST) { RequestFormat = DataFormat.Json };

        var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());

        // Only status 200 counts as success; the string body is not read.
        return response.StatusCode == HttpStatusCode.OK;
    }

    
    public bool Add(int instanceId, int contactId, string contactType)
    {
        return AddAsync(instanceId, contactId, contactType).Result;
    }
    
    
    public async Task<bool> AddAsync(int instanceId, int contactId, string contactType)
    {
        // The type segment is fixed at 0 and the type name goes in a contactType header instead,
        // e.g. P/Contacts/Add/42/7/0 with contactType set to the name.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Contacts/Add/{instanceId}/{contactId}/0", Method.POST) { RequestFormat = DataFormat.Json };
        request.AddHeader("contactType", contactType);
        
        var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());

        return response.StatusCode == HttpStatusCode.OK;
    }



    public int AddFromUserMigration(int instanceId, int migrationId, int contactTypeId)
    {
        return AddFromUserMigrationAsync(instanceId, migrationId, contactTypeId).Result;
    }

    public async Task<int> AddFromUserMigrationAsync(int instanceId, int migrationId, int contactTypeId)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Contacts/AddFromUserMigration/{instanceId}/{migrationId}/{contactTypeId}", Method.POST) { RequestFormat = DataFormat.Json };

        // Returns the int deserialized from the body; the status code is not checked.
        var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod());

        return response.Data;
    }


    public int AddFromUserMigration(int instanceId, int migrationId, string contactType)
    {
        return AddFromUserMigrationAsync(instanceId, migrationId, contactType).Result;
    }

    
    public async Task<int> AddFromUserMigrationAsync(int instanceId, int migrationId, string contactType)
    {
        // Uses the same convention as the named Add overload: 0 in the path and the name in the
        // header.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Contacts/AddFromUserMigration/{instanceId}/{migrationId}/0", Method.POST) { RequestFormat = DataFormat.Json };
        request.AddHeader("contactType", contactType);

        var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod());

        return response.Data;
    }




    public bool Remove(int instanceId, int contactId, int contactTypeId)
    {
        return RemoveAsync(instanceId, contactId, contactTypeId).Result;
    }

    public async Task<bool> RemoveAsync(int instanceId, int contactId, int contactTypeId)
    {
        // A DELETE with instance, contact and type id in the path; success is status 200 only.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Contacts/Remove/{instanceId}/{contactId}/{contactTypeId}", Method.DELETE);

        var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());

        return response.StatusCode == HttpStatusCode.OK;
    }


    
    public bool Remove(int instanceId, int contactId, string contactType)
    {
        return RemoveAsync(instanceId, contactId, contactType).Result;
    }

    public async Task<bool> RemoveAsync(int instanceId, int contactId, string contactType)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Contacts/Remove/{instanceId}/{contactId}/0", Method.DELETE);
        request.AddHeader("contactType", contactType);
        
        var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());

        return response.StatusCode == HttpStatusCode.OK;
    }



    
    public bool Remove(int instanceId, int contactId)
    {
        return RemoveAsync(instanceId, contactId).Result;
    }
    
    public async Task<bool> RemoveAsync(int instanceId, int contactId)
    {
        // The route ends after the contact id with no type segment, unlike the other two Remove
        // overloads.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Contacts/Remove/{instanceId}/{contactId}", Method.DELETE);

        var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());

        return response.StatusCode == HttpStatusCode.OK;
    }
}
