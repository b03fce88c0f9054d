using RestSharp;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Blueprints;


namespace RalreLia.Api.Projects
{

    /// <summary>
    /// Thin wrapper over ApiClient for the blueprint and blueprint folder endpoints under
    /// Config/Blueprints. Each sync method blocks on .Result of its Async form.
    /// </summary>
    public class Blueprints
    {
        public Blueprints(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        ApiClient ApiClient { get; }








        /// <summary>
        /// Get a Blueprint by Id
        /// </summary>
        /// <param name="blueprintId"></param>
        /// <returns></returns>
        public BlueprintView GetBlueprintById(int blueprintId)
        {
            return GetBlueprintByIdAsync(blueprintId).Result;
        }
        public async Task<BlueprintView> GetBlueprintByIdAsync(int blueprintId)
        {
            // The id is part of the route; there is no body.
            var restRequest = new RestRequest($"Config/Blueprints/{blueprintId}", Method.GET)
            { RequestFormat = DataFormat.Json };
            var response = await ApiClient.ExecuteTaskAsync<BlueprintView>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }


        /// <summary>
        /// Get a bluepring folder by Id
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public BlueprintView GetBlueprintFolderById(int folderId)
        {
            return GetBlueprintFolderByIdAsync(folderId).Result;
        }
        public async Task<BlueprintView> GetBlueprintFolderByIdAsync(int folderId)
        {
            var restRequest = new RestRequest($"Config/Blueprints/Folder/{folderId}", Method.GET)
            { RequestFormat = DataFormat.Json };
            var response = await ApiClient.ExecuteTaskAsync<BlueprintView>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }


        /// <summary>
        /// Get a Blueprint by Path
        /// </summary>
        /// <param name="path">Starts at the tree root and follows all the way to the blueprint name, desn't include project name</param>
        /// <returns></returns>
        public BlueprintView GetBlueprintByPath(string path)
        {
            return GetBlueprintByPathAsync(path).Result;
        }
        public async Task<BlueprintView> GetBlueprintByPathAsync(string path)
        {
            // POST is used for a lookup because the path goes in a header, not the URL. That way
            // separators inside it are not taken as route segments.
            var restRequest = new RestRequest($"Config/Blueprints/ByPath", Method.POST)
            { RequestFormat = DataFormat.Json };
            restRequest.AddHeader("path", path);
            var response = await ApiClient.ExecuteTaskAsync<BlueprintView>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }





        public List<BlueprintView> GetBlueprintList(int startFolderId, bool recurseFolders)
        {
            return GetBlueprintListAsync(startFolderId, recurseFolders).Result;
        }
        public async Task<List<BlueprintView>> GetBlueprintListAsync(int startFolderId, bool recurseFolders)
        {
            var restRequest = new RestRequest($"Config/Blueprints/List", Method.GET)
            { RequestFormat = DataFormat.Json };
            // Folder id and the recursion switch travel as headers; bool.ToString() gives "True"
            // or "False".
            restRequest.AddHeader("startFolderId", startFolderId.ToString());
            restRequest.AddHeader("recurseFolders", recurseFolders.ToString());

            var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            // Parsed from raw content with Newtonsoft; an empty body returns null.
            return JsonConvert.DeserializeObject<List<BlueprintView>>(response.Content);
        }








        /// <summary>
        /// Get a tree of items from the passed folderId.
        /// </summary>
        /// <param name="folderId">Folder to get items in</param>
        /// <returns></returns>
        public BlueprintTreeItem GetBlueprintTree(int? folderId)
        {
            return GetBlueprintTreeAsync(folderId).Result;
        }
        public async Task<BlueprintTreeItem> GetBlueprintTreeAsync(int? folderId)
        {
            // A null folderId interpolates as an empty string, giving "Config/Blueprints/Tree/".
            // What the server returns for that route is up to the server.
            var restRequest = new RestRequest($"Config/Blueprints/Tree/{folderId}", Method.GET)
            { RequestFormat = DataFormat.Json };
            var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<BlueprintTreeItem>(response.Content);
        }






        /// <summary>
        /// Create a Blueprint by passing a parent folder Id and blueprint path
        /// </summary>
        /// <param name="parentFolderId"></param>
        /// <param name="blueprintPath"></param>
        /// <returns></returns>
        public BlueprintView CreateBlueprint(int parentFolderId, string blueprintPath)
        {
            // Builds a NewBlueprintPath from the parent id and path, then uses the same list-based
            // create as the other overloads.
            return CreateBlueprintAsync(new NewBlueprintPath(parentFolderId, blueprintPath)).Result;
        }
        /// <summary>
        /// Create a Blueprint by Creating a path from the Parent Folder Id
        /// </summary>
        /// <param name="blueprint"></param>
        /// <returns></returns>
        public BlueprintView CreateBlueprint(NewBlueprintPath blueprint)
        {
            return CreateBlueprintAsync(blueprint).Result;
        }
        public async Task<BlueprintView> CreateBlueprintAsync(NewBlueprintPath blueprint)
        {
            // Sends a one-item list and takes element [0]. A null or empty reply throws instead of
            // returning null.
            return (await CreateBlueprintsAsync(new List<NewBlueprintPath> { blueprint }))[0];
        }



        /// <summary>
        /// Create Blueprints by Creating full paths from the Parent Folder Id
        /// </summary>
        /// <param name="blueprints"></param>
        /// <returns></returns>
        public List<BlueprintView> CreateBlueprints(List<NewBlueprintPath> blueprints)
        {
            return CreateBlueprintsAsync(blueprints).Result;
        }
        public async Task<List<BlueprintView>> CreateBlueprintsAsync(List<NewBlueprintPath> blueprints)
        {
            var restRequest = new RestRequest($"Config/Blueprints/Create", Method.POST) 
            { RequestFormat = DataFormat.Json };
            // Always posts a JSON array, even for one blueprint.
            restRequest.AddJsonBody(blueprints);

            var response = await ApiClient.ExecuteTaskAsync<List<BlueprintView>>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }





        /// <summary>
        /// Create a Blueprint Folder by passing a parent folder Id and new folder name
        /// </summary>
        /// <param name="parentFolderId"></param>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public int CreateFolder(int parentFolderId, string folderName)
        {
            // The folder name is wrapped in the same NewBlueprintPath type used for blueprints,
            // but it goes to the folder endpoint.
            return CreateFolderAsync(new NewBlueprintPath(parentFolderId, folderName)).Result;
        }
        /// <summary>
        /// Create a blueprint folder by Creating a path from the Parent Folder Id
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public int CreateFolder(NewBlueprintPath folder)
        {
            return CreateFolderAsync(folder).Result;
        }

        /// <summary>
        /// Create a blueprint folder by Creating a path from the Parent Folder Id
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public async Task<int> CreateFolderAsync(NewBlueprintPath folder)
        {
            var restRequest = new RestRequest($"Config/Blueprints/Folder/Create", Method.POST) 
            { RequestFormat = DataFormat.Json };
            restRequest.AddJsonBody(folder);

            // Returns the new folder id. A failed call yields default(int), which is 0.
            var response = await ApiClient.ExecuteTaskAsync<int>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }









        /// <summary>
        /// Flag one or more blueprints with a number of certain flags
        /// </summary>
        /// <param name="blueprintIds">The Ids of the blueprints to flag</param>
        /// <param name="flags">An Enum BlueprintFlags as a long</param>
        /// <returns></returns>
        public bool SetBlueprintsFlag(List<int> blueprintIds, long flags)
        {
            return SetBlueprintsFlagAsync(blueprintIds, flags).Result;
        }
        public async Task<bool> SetBlueprintsFlagAsync(List<int> blueprintIds, long flags)
        {
            // The flag mask is a route segment, so a long such as 5 is sent as ".../Set/5". The
            // ids go in the JSON body.
            var restRequest = new RestRequest($"Config/Blueprints/Flags/Set/{flags}", Method.POST);
            restRequest.AddJsonBody(blueprintIds);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            // A failed call gives false, the same as the server reporting no change.
            return response.Data;
        }
        /// <summary>
        /// Remove a flag from one or more blueprints
        /// </summary>
        /// <param name="blueprintIds">The Ids of the blueprints to un-flag</param>
        /// <param name="flags">The flags to remove from the blueprints</param>
        /// <returns></returns>
        public bool UnsetBlueprintsFlag(List<int> blueprintIds, long flags)
        {
            return UnsetBlueprintsFlagAsync(blueprintIds, flags).Result;
        }
        public async Task<bool> UnsetBlueprintsFlagAsync(List<int> blueprintIds, long flags)
        {
            // Same shape as the set call: the mask is in the route and the ids are in the body.
            var restRequest = new RestRequest($"Config/Blueprints/Flags/Unset/{flags}", Method.POST);
            restRequest.AddJsonBody(blueprintIds);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }







        /// <summary>
        /// Flag a blueprint with one or more flags
        /// </summary>
        /// <param name="blueprintId">the Blueprint to flag</param>
        /// <param name="flags">An Enum BlueprintFlags as a long</param>
        /// <returns></returns>
        public bool SetBlueprintFlags(int blueprintId, long flags)
        {
            return SetBlueprintFlagsAsync(blueprintId, flags).Result;
        }
        public async Task<bool> SetBlueprintFlagsAsync(int blueprintId, long flags)
        {
            // Single-blueprint form that uses PUT with both values in the route instead of a body.
            var restRequest = new RestRequest($"Config/Blueprints/Flags/{blueprintId}/{flags}", Method.PUT);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }




        /// <summary>
        /// Flag a Blueprint folder
        /// </summary>
        /// <param name="folderId">the folder to flag</param>
        /// <param name="flags">An Enum BlueprintFlags as an int</param>
        /// <returns></returns>
        public bool SetFolderFlags(int folderId, int flags)
        {
            return SetFolderFlagsAsync(folderId, flags).Result;
        }
        /// <summary>
        /// The folder mask is an int, while blueprint masks are long.
        /// </summary>
        public async Task<bool> SetFolderFlagsAsync(int folderId, int flags)
        {
            var restRequest = new RestRequest($"Config/Blueprints/Folder/Flags/{folderId}/{flags}", Method.PUT);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }




        /// <summary>
        /// Rename a Blueprint
        /// </summary>
        /// <param name="blueprintId"></param>
        /// <param name="blueprintName"></param>
        /// <returns></returns>
        public bool RenameBlueprint(int blueprintId, string blueprintName)
        {
            return RenameBlueprintAsync(blueprintId, blueprintName).Result;
        }
        public async Task<bool> RenameBlueprintAsync(int blueprintId, string blueprintName)
        {
            // The new name goes into the URL path. Names containing '/' or other reserved
            // characters change the route.
            var restRequest = new RestRequest($"Config/Blueprints/Rename/{blueprintId}/{blueprintName}", Method.PUT);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }




        /// <summary>
        /// Rename a Blueprint folder
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public bool RenameFolder(int folderId, string folderName)
        {
            return RenameFolderAsync(folderId, folderName).Result;
        }
        public async Task<bool> RenameFolderAsync(int folderId, string folderName)
        {
            // Folder names are placed in the path the same way, with the same character limits.
            var restRequest = new RestRequest($"Config/Blueprints/Folder/Rename/{folderId}/{folderName}", Method.PUT);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }





        /// <summary>
        /// Move a Blueprint to another folder
        /// </summary>
        /// <param name="blueprintId"></param>
        /// <param name="folderIdTo"></param>
        /// <returns></returns>
        public bool MoveBlueprint(int blueprintId, int folderIdTo)
        {
            return MoveBlueprintAsync(blueprintId, folderIdTo).Result;
        }
        public async Task<bool> MoveBlueprintAsync(int blueprintId, int folderIdTo)
        {
            // Both ids are route segments; the destination folder comes second.
            var restRequest = new RestRequest($"Config/Blueprints/Move/{blueprintId}/{folderIdTo}", Method.PUT);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }





        /// <summary>
        /// Move a Blueprint folder to another folder
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="folderIdTo"></param>
        /// <returns></returns>
        public bool MoveFolder(int folderId, int folderIdTo)
        {
            return MoveFolderAsync(folderId, folderIdTo).Result;
        }
        public async Task<bool> MoveFolderAsync(int folderId, int folderIdTo)
        {
            var restRequest = new RestRequest($"Config/Blueprints/Folder/Move/{folderId}/{folderIdTo}", Method.PUT);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }





        /// <summary>
        /// Delete a Blueprint.
        /// </summary>
        /// <param name="blueprintId"></param>
        /// <returns></returns>
        public bool RemoveBlueprint(int blueprintId)
        {
            return RemoveBlueprintAsync(blueprintId).Result;
        }
        public async Task<bool> RemoveBlueprintAsync(int blueprintId)
        {
            // Removal uses POST with the id in the route, not the DELETE method.
            var restRequest = new RestRequest($"Config/Blueprints/Remove/{blueprintId}", Method.POST);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }




        /// <summary>
        /// Remove a Blueprint folder.
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public bool RemoveFolder(int folderId)
        {
            return RemoveFolderAsync(folderId).Result;
        }
        public async Task<bool> RemoveFolderAsync(int folderId)
        {
            // Folder removal follows the same POST form as blueprint removal.
            var restRequest = new RestRequest($"Config/Blueprints/Folder/Remove/{folderId}", Method.POST);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }




        #region BluerpintRules IN OUT

        public List<AdmBlueprintRule> GetBlueprintRules()
        {
            return GetBlueprintRulesAsync().Result;
        }
        public async Task<List<AdmBlueprintRule>> GetBlueprintRulesAsync()
        {
            var restRequest = new RestRequest($"Config/Blueprints/Rules/Get", Method.GET);

            var response = await ApiClient.ExecuteTaskAsync<List<AdmBlueprintRule>>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }



        public void CreateUpdateBlueprintRules(List<AdmBlueprintRule> rules)
        {
            // Blocks with Wait(). Failures surface as an AggregateException.
            CreateUpdateBlueprintRulesAsync(rules).Wait();
        }
        public async Task CreateUpdateBlueprintRulesAsync(List<AdmBlueprintRule> rules)
        {
            var restRequest = new RestRequest($"Config/Blueprints/Rules/CreateUpdate", Method.POST);
            restRequest.AddJsonBody(rules);
            // The response is discarded, so a failed create or update is not reported to the
            // caller.
            await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
        }

        #endregion
    }
}
