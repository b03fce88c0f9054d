/*
 * Lists, attaches and removes tasks on a module's items through the server API, prefixing each
 * route with the module's route name. Async methods build RestSharp requests and await
 * ApiClient.ExecuteTaskAsync, while the sync forms block on Task.Result. The add and remove calls
 * count a request as successful only when its status is exactly 200 OK.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Tasks;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;


namespace RalreLia.Api.Modules.Shared;

public class Tasks
{
    public List<TasksList> GetTasks(int instanceId)
    {
        return GetTasksAsync(instanceId).Result;
    }
    public async Task<List<TasksList>> GetTasksAsync(int instanceId)
    {
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Tasks/{instanceId}");
        return (await ApiClient.ExecuteTaskAsync<List<TasksList>>(request, MethodBase.GetCurrentMethod(), false)).Data;
    }

    public bool AddTaskToItems(int taskId, List<int> instanceIds)
    {
        // The single task id is wrapped in a list, so taskId 9 on items [1,2] becomes
        // AddExistingTasks([9], [1,2]) and goes through the same path as a bulk add.
        var addExistingTask = new AddExistingTasks(new List<int> { taskId }, instanceIds);
        return AddExistingTaskAsync(addExistingTask).Result;
    }

    public bool AddExistingTask(AddExistingTasks existingTasks)
    {
        return AddExistingTaskAsync(existingTasks).Result;
    }

    public async Task<bool> AddExistingTaskAsync(AddExistingTasks existingTasks)
    {
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Tasks/AddExisting", Method.POST);
        request.AddJsonBody(existingTasks);
        request.RequestFormat = DataFormat.Json;
        var result = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod(), false);
        // Any other status, including 201 or 204, yields false, and the string body is not
        // inspected.
        return result.StatusCode == HttpStatusCode.OK;
    }

    public bool Remove(int instanceId, int taskId)
    {
        return RemoveAsync(instanceId, taskId).Result;
    }

    public async Task<bool> RemoveAsync(int instanceId, int taskId)
    {
        // Both ids are sent in the path of a DELETE, for example Tasks/Remove/7/9 under the module
        // route.
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Tasks/Remove/{instanceId}/{taskId}", Method.DELETE);
        var result = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod(), false);
        return result.StatusCode == HttpStatusCode.OK;
    }

    private ModuleType ModuleType { get; }

    private ApiClient ApiClient { get; }

    public Tasks(ModuleType module, ApiClient apiClient)
    {
        ApiClient = apiClient;
        ModuleType = module;
    }
}
