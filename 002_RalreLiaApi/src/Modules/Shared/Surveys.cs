/*
 * Reads and changes survey results for the items of one module through the server API. Every route
 * is prefixed with the module's route name from GetModuleRouteName, so one class serves any
 * ModuleType. Each async method builds a RestSharp request, sends lists of instance ids as a JSON
 * array body, and awaits ApiClient.ExecuteTaskAsync; the sync twins block on Task.Result. The read
 * and update calls return the deserialized Data, while the lock, unlock and email-stats calls
 * report only whether the response succeeded.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Surveys;
using RestSharp;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;


namespace RalreLia.Api.Modules.Shared;

public class Surveys
{
    public List<SurveyResult> GetSurveyResultsByInstance(int instanceId)
    {
        return GetSurveyResultsByInstanceAsync(instanceId).Result;
    }

    public async Task<List<SurveyResult>> GetSurveyResultsByInstanceAsync(int instanceId)
    {
        // No method is given, so RestSharp uses its default GET; for example, instanceId 7
        // requests the module route followed by /Surveys/ByInstanceId/7.
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Surveys/ByInstanceId/{instanceId}");
        return (await ApiClient.ExecuteTaskAsync<List<SurveyResult>>(request, MethodBase.GetCurrentMethod(), false)).Data;
    }

    public List<SurveyResult> GetSurveyResultsBySurvey(int surveyId, List<int> instanceIds)
    {
        return GetSurveyResultsBySurveyAsync(surveyId, instanceIds).Result;
    }

    public async Task<List<SurveyResult>> GetSurveyResultsBySurveyAsync(int surveyId, List<int> instanceIds)
    {
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Surveys/BySurveyId/{surveyId}", Method.POST);
        // The list itself becomes the body, so instance ids 1, 2 and 3 are sent as the JSON array
        // [1,2,3] and an empty list is sent as [].
        request.AddJsonBody(instanceIds);
        return (await ApiClient.ExecuteTaskAsync<List<SurveyResult>>(request, MethodBase.GetCurrentMethod(), false)).Data;
    }

    public List<SurveyResult> GetSurveyResultsBySurveyName(string surveyName, List<int> instanceIds)
    {
        return GetSurveyResultsBySurveyNameAsync(surveyName, instanceIds).Result;
    }

    public async Task<List<SurveyResult>> GetSurveyResultsBySurveyNameAsync(string surveyName, List<int> instanceIds)
    {
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Surveys/BySurveyName", Method.POST);
        // The survey name is sent in a header rather than in the path, and the instance ids form
        // the body.
        request.AddHeader("surveyName", surveyName);
        request.AddJsonBody(instanceIds);
        return (await ApiClient.ExecuteTaskAsync<List<SurveyResult>>(request, MethodBase.GetCurrentMethod(), false)).Data;
    }

    public List<SurveyResult> UpdateSurveyResults(List<SurveyResult> results, bool triggerEvents)
    {
        return UpdateSurveyResultsAsync(results, triggerEvents).Result;
    }

    public async Task<List<SurveyResult>> UpdateSurveyResultsAsync(List<SurveyResult> results, bool triggerEvents)
    {
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Surveys/Update", Method.POST);
        request.AddJsonBody(results);
        // triggerEvents is sent as the header text "True" or "False". The call returns the list
        // the server sends back, not the list passed in.
        request.AddHeader("triggerEvents", triggerEvents.ToString());
        return (await ApiClient.ExecuteTaskAsync<List<SurveyResult>>(request, MethodBase.GetCurrentMethod(), false)).Data;
    }    

    public bool UnlockSurveyInstances(int surveyId, List<int> instanceIds)
    {
        return UnlockSurveyInstancesAsync(surveyId, instanceIds).Result;
    }

    public async Task<bool> UnlockSurveyInstancesAsync(int surveyId, List<int> instanceIds)
    {
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Surveys/Unlock/{surveyId}", Method.POST);
        request.AddJsonBody(instanceIds);
        var result = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        // IsSuccessful is true only for a completed response with a 2xx status, and the response
        // body is not read.
        return result.IsSuccessful;
    }    

    public bool LockSurveyInstances(int surveyId, List<int> instanceIds)
    {
        return LockSurveyInstancesAsync(surveyId, instanceIds).Result;
    }

    public async Task<bool> LockSurveyInstancesAsync(int surveyId, List<int> instanceIds)
    {
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Surveys/Lock/{surveyId}", Method.POST);
        request.AddJsonBody(instanceIds);
        var result = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return result.IsSuccessful;
    }

    public bool ResetSurveyEmailStatsInstances(int surveyId, List<int> instanceIds)
    {
        return ResetSurveyEmailStatsInstancesAsync(surveyId, instanceIds).Result;
    }

    public async Task<bool> ResetSurveyEmailStatsInstancesAsync(int surveyId, List<int> instanceIds)
    {
        var request = new RestRequest($"{ModuleType.GetModuleRouteName()}/Surveys/ResetEmailStats/{surveyId}", Method.POST);
        request.AddJsonBody(instanceIds);
        var result = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return result.IsSuccessful;
    }    

    /// <summary>
    /// Chooses the route prefix for every request in this class; this property and ApiClient are
    /// both fixed by the constructor.
    /// </summary>
    private ModuleType ModuleType { get; }

    private ApiClient ApiClient { get; }

    public Surveys(ModuleType module, ApiClient apiClient)
    {
        ApiClient = apiClient;
        ModuleType = module;
    }
}
