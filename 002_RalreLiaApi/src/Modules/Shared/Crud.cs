/*
 * Provides generic create, read and update calls for one module, addressed by a module name
 * string, returning TDetails and accepting TNew for creation. Each async method sends through the
 * shared ApiClient and parses the raw body with Newtonsoft rather than through RestSharp's typed
 * call. Each has a synchronous twin that blocks on it. Items implementing INewModuleItem have
 * their Properties turned into a JSON string before sending. The nested resolver makes that
 * serialization use C# member names and keep ignored, default and null members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Api.Helpers;
using RalreLia.Api.Interfaces;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace RalreLia.Api.Modules.Shared;

/// <summary>
/// Abstracts common CRUD methods used across modules into this class, simply construct Crud(name, apiClient) with the module name.
/// </summary>
/// <typeparam name="TDetails"></typeparam>
/// <typeparam name="TNew"></typeparam>
public class Crud<TDetails, TNew> : IApiCrud<TDetails, TNew>
{
    /// <summary>
    /// Prefix of every route: a name M gives M/5, M/ByIds, M/Create, M/Update and M/UpdateMany.
    /// </summary>
    private readonly string _apiModuleName;
    public ApiClient ApiClient { get; }

    public Crud(string apiModuleName, ApiClient apiClient)
    {
        ApiClient = apiClient;
        _apiModuleName = apiModuleName;
    }

    #region "API Method Abstractions"



    public TDetails GetById(int id)
    {
        return GetByIdAsync(id).Result;
    }
    
    public async Task<TDetails> GetByIdAsync(int id)
    {
        var request = new RestRequest($"{_apiModuleName}/{id}");

        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        // The status code is not checked; whatever body came back is parsed as TDetails.
        return JsonConvert.DeserializeObject<TDetails>(response.Content);
    }

    
    
    public List<TDetails> GetByIds(int[] ids)
    {
        return GetByIdsAsync(ids).Result;
    }

    public async Task<List<TDetails>> GetByIdsAsync(int[] ids)
    {
        // The ids are sent as a JSON array body, e.g. [1,2,3].
        var request = new RestRequest($"{_apiModuleName}/ByIds", Method.POST);
        request.AddJsonBody(ids);
        
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        return JsonConvert.DeserializeObject<List<TDetails>>(response.Content);
    }

    
    
    public TDetails Create(TNew item)
    {
        return CreateAsync(item).Result;
    }
    
    public async Task<TDetails> CreateAsync(TNew item)
    {
        var request = new RestRequest($"{_apiModuleName}/Create", Method.POST) { RequestFormat = DataFormat.Json };

        request.AddJsonBody(item);

        // This changes the caller's item: Properties is replaced by its JSON text, so an object
        // with a member a set to 1 becomes the string {"a":1}.
        if (item is INewModuleItem instance && instance.Properties != null)
        {
            var jsonSerializerSettings = new JsonSerializerSettings { ContractResolver = new UnderlyingNamePropertiesResolver() };
            instance.Properties = JsonConvert.SerializeObject(instance.Properties, jsonSerializerSettings);
        }
        
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        return JsonConvert.DeserializeObject<TDetails>(response.Content);
    }

    
    
    public TDetails Update(TDetails item, bool matchOnName = false)
    {
        return UpdateAsync(item, matchOnName).Result;
    }

    public async Task<TDetails> UpdateAsync(TDetails item, bool matchOnName = false)
    {
        var request = new RestRequest($"{_apiModuleName}/Update", Method.POST) { RequestFormat = DataFormat.Json };
        // matchOnName goes as a True or False header from bool.ToString.
        request.AddHeader("matchOnName", matchOnName.ToString());
        // The item is first turned into a JSON string, and that string is what is handed to
        // AddJsonBody.
        var serialisedItem = JsonConvert.SerializeObject(item);
        request.AddJsonBody(serialisedItem);

        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        return JsonConvert.DeserializeObject<TDetails>(response.Content);
    }
    
    public static List<T> SerialiseNewItemAdditionalProperties<T>(List<T> items)
    {
        // Stops escapes of json string objects as they get turned into a json string for api serialisation.
        var jsonSerializerSettings = new JsonSerializerSettings { ContractResolver = new UnderlyingNamePropertiesResolver() };
      
        // Items are changed in place and the same list is returned; a second pass over the same
        // items would serialize the already-produced string again, wrapping it in another layer of
        // quotes.
        foreach (var item in items)
        {
            if (item is INewModuleItem instance && instance.Properties != null)
            {
                instance.Properties = JsonConvert.SerializeObject(instance.Properties, jsonSerializerSettings);
            }
        }

        return items;
    }

    
    
    public bool UpdateViaApiObjects(List<object> updates, bool matchOnName)
    {
        return UpdateViaApiObjectsAsync(updates, matchOnName).Result;
    }

    public async Task<bool> UpdateViaApiObjectsAsync(List<object> updates, bool matchOnName)
    {
        var request = new RestRequest($"{_apiModuleName}/UpdateMany", Method.POST) { RequestFormat = DataFormat.Json };
        request.AddHeader("matchOnName", matchOnName.ToString());
        // Null or empty input returns false without sending anything.
        if (updates is null || updates.Count is 0)
        {
            return false;
        }

        var jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new UnderlyingNamePropertiesResolver(),
            DefaultValueHandling = DefaultValueHandling.Include,
            NullValueHandling = NullValueHandling.Include
        };

        string serialisedUpdates;

        // Only the first element's runtime type is checked; if it is a Hashtable, the whole list
        // goes through PsTools.PsHashTableToCSharpHashTable before serializing.
        if (updates[0].GetType().ToString() == "System.Collections.Hashtable")
        {
            serialisedUpdates = JsonConvert.SerializeObject(RalreLia.Api.Helpers.PsTools.PsHashTableToCSharpHashTable(updates), jsonSerializerSettings);
        }
        else
        {
            serialisedUpdates = JsonConvert.SerializeObject(updates, jsonSerializerSettings);
        }
        
        request.AddJsonBody(serialisedUpdates);
        
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        // Success is status 200 only.
        return response.StatusCode == HttpStatusCode.OK;
    }
    #endregion

    /// <summary>
    /// Used for Properties and update serialization so that each member keeps its C# name and is
    /// never dropped.
    /// </summary>
    protected class UnderlyingNamePropertiesResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            // UnderlyingName is the C# member name, so a property Foo marked JsonProperty("foo")
            // is written as Foo.
            property.PropertyName = property.UnderlyingName;
            // Overrides JsonIgnore and similar opt-outs, so every member the base resolver found
            // is written.
            property.Ignored = false; // Explicitly include all properties
            property.DefaultValueHandling = DefaultValueHandling.Include;
            property.NullValueHandling = NullValueHandling.Include;

            return property;
        }
    }
}
