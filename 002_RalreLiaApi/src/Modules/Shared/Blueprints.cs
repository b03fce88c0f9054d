/*
 * Adds instances to blueprints, removes them from blueprints or folders, and lists an instance's
 * blueprint paths within one module, through the shared ApiClient. Most public add and remove
 * methods only fill a BlueprintHelperDto with the instance ids and one kind of target: an id, a
 * path, a folder id or a folder path. They then hand it to one private sender for adds or one for
 * removes. AddToBlueprintMany builds its own request. Each async method has a blocking synchronous
 * twin, and results are the server's MsMessage or a bool from the status code.
 */
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Blueprints;
using RestSharp;

namespace RalreLia.Api.Modules.Shared;

/// <summary>
/// Blueprint specific API Methods Abstraction. Simply construct Blueprints(module, apiClient) with the module type and apiClient
/// </summary>
public class Blueprints
{
    /// <summary>
    /// Set only by the constructor; all routes are built from this module type and sent through
    /// this client.
    /// </summary>
    private ApiClient ApiClient { get; }
    private ModuleType ModuleType { get; }



    public Blueprints(ModuleType module, ApiClient apiClient)
    {
        ApiClient = apiClient;
        ModuleType = module;
    }

    
    public Dictionary<int, string> GetBlueprintPaths(int instanceId)
    {
        // Blocks on the async call through Result, as every synchronous method in this class does.
        return GetBlueprintPathsAsync(instanceId).Result;
    }
    public async Task<Dictionary<int, string>> GetBlueprintPathsAsync(int instanceId)
    {
        return await GetBlueprintPathsAsyncInternal(instanceId);
    }
    

    
    public MsMessage AddToBlueprintId(int[] instanceIds, int blueprintId)
    {
        return AddToBlueprintIdAsync(instanceIds, blueprintId).Result;
    }
    public async Task<MsMessage> AddToBlueprintIdAsync(int[] instanceIds, int blueprintId)
    {
        var addToBlueprintDto = new BlueprintHelperDto { InstanceIds = instanceIds, BlueprintId = blueprintId };

        // Adding by id never creates a blueprint: createBlueprint is fixed at false here, while
        // the path variant forwards the caller's flag.
        return await AddToBlueprintAsync(addToBlueprintDto, false);
    }



    
    public MsMessage AddToBlueprintPath(int[] instanceIds, string blueprintPath, string exclusivePath, bool createIfNotFound)
    {
        return AddToBlueprintPathAsync(instanceIds, blueprintPath, exclusivePath, createIfNotFound).Result;
    }

    public async Task<MsMessage> AddToBlueprintPathAsync(int[] instanceIds, string blueprintPath, string exclusivePath, bool createIfNotFound)
    {
        // createIfNotFound is not stored in the DTO; it travels separately as the createBlueprint
        // header set in AddToBlueprintAsync.
        var addToBlueprintDto = new BlueprintHelperDto { InstanceIds = instanceIds, BlueprintPath = blueprintPath, ExclusivePath = exclusivePath};

        return await AddToBlueprintAsync(addToBlueprintDto, createIfNotFound);
    }

    
    public bool AddToBlueprintMany(BlueprintsAddToMany[] targetBlueprints, bool createBlueprint)
    {
        return AddToBlueprintManyAsync(targetBlueprints, createBlueprint).Result;
    }
    public async Task<bool> AddToBlueprintManyAsync(BlueprintsAddToMany[] targetBlueprints, bool createBlueprint)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Blueprints/AddMany", Method.POST) { RequestFormat = DataFormat.Json };
        // bool.ToString gives True or False, so the header carries one of those two words.
        request.AddHeader("createBlueprint", createBlueprint.ToString());
        request.AddJsonBody(targetBlueprints);

        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        // Success means status 200 only; the response body is not read.
        return response.StatusCode == HttpStatusCode.OK;
    }




    
    public MsMessage RemoveFromBlueprintId(int[] instanceIds, int blueprintId)
    {
        return RemoveFromBlueprintIdAsync(instanceIds, blueprintId).Result;
    }
    
    public async Task<MsMessage> RemoveFromBlueprintIdAsync(int[] instanceIds, int blueprintId)
    {
        // Only the instance ids and the blueprint id are set, leaving the path and folder fields
        // unset; the same DTO type serves every remove variant.
        var removeFromBlueprintDto = new BlueprintHelperDto { InstanceIds = instanceIds, BlueprintId = blueprintId };

        return await RemoveFromBlueprintAsync(removeFromBlueprintDto);
    }


    
    
    public MsMessage RemoveFromBlueprintPath(int[] instanceIds, string blueprintPath)
    {
        return RemoveFromBlueprintPathAsync(instanceIds, blueprintPath).Result;
    }

    public async Task<MsMessage> RemoveFromBlueprintPathAsync(int[] instanceIds, string blueprintPath)
    {
        var removeFromBlueprintDto = new BlueprintHelperDto { InstanceIds = instanceIds, BlueprintPath = blueprintPath };

        return await RemoveFromBlueprintAsync(removeFromBlueprintDto);
    }


    
    
    public MsMessage RemoveFromFolderId(int[] instanceIds, int folderId)
    {
        return RemoveFromFolderIdAsync(instanceIds, folderId).Result;
    }

    public async Task<MsMessage> RemoveFromFolderIdAsync(int[] instanceIds, int folderId)
    {
        // Folder removals share the blueprint Remove endpoint; only the FolderId field
        // distinguishes this call from RemoveFromBlueprintIdAsync.
        var removeFromBlueprintDto = new BlueprintHelperDto { InstanceIds = instanceIds, FolderId = folderId };

        return await RemoveFromBlueprintAsync(removeFromBlueprintDto);
    }

    
    public MsMessage RemoveFromFolderPath(int[] instanceIds, string folderPath)
    {
        return RemoveFromFolderPathAsync(instanceIds, folderPath).Result;
    }
    
    public async Task<MsMessage> RemoveFromFolderPathAsync(int[] instanceIds, string folderPath)
    {
        var removeFromBlueprintDto = new BlueprintHelperDto { InstanceIds = instanceIds, FolderPath = folderPath };

        return await RemoveFromBlueprintAsync(removeFromBlueprintDto);
    }





    private async Task<Dictionary<int,string>> GetBlueprintPathsAsyncInternal(int instanceId)
    {
        // A GET to the module's Blueprints route with the instance id as the last segment, e.g.
        // P/Blueprints/42 for prefix P and instance 42.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Blueprints/{instanceId}") { RequestFormat = DataFormat.Json };

        var response = await ApiClient.ExecuteTaskAsync<Dictionary<int, string>>(request, MethodBase.GetCurrentMethod());

        // Returns whatever RestSharp deserialized into the dictionary; the status code is not
        // checked.
        return response.Data;
    }

    private async Task<MsMessage> AddToBlueprintAsync(BlueprintHelperDto targetBlueprint, bool createBlueprint)
    {
        // One endpoint serves both the id and path add variants; which target applies is carried
        // inside the JSON body.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Blueprints/Add", Method.POST) { RequestFormat = DataFormat.Json };
        request.AddHeader("createBlueprint", createBlueprint.ToString());
        request.AddJsonBody(targetBlueprint);

        var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());

        return response.Data;
    }
    
    private async Task<MsMessage> RemoveFromBlueprintAsync(BlueprintHelperDto targetBlueprint)
    {
        // A DELETE that carries a JSON body naming which blueprint or folder the instances leave.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Blueprints/Remove", Method.DELETE) { RequestFormat = DataFormat.Json };
        request.AddJsonBody(targetBlueprint);

        var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());

        // The MsMessage is returned as deserialized, without a status check.
        return response.Data;
    }
}
