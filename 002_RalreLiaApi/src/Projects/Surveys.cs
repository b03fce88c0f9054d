/*
 * Client for the portal configuration of surveys and test types, reached under
 * Config/Portal/Survey and Config/Portal/TestType. Each has a matching set of operations: fetch by
 * id or by name, list per module, create, update, import from a file, export to bytes and delete.
 * Each synchronous method blocks on its Async twin through .Result, and the Async method builds a
 * RestSharp request and sends it through the shared ApiClient. Replies are deserialized from
 * Content with Newtonsoft, except exports, which return the raw body bytes, and deletes, which
 * return only whether the call succeeded. The class keeps no state beyond the client, so calls can
 * come in any order.
 */
using Newtonsoft.Json;
using RestSharp;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Project.Testing;
using RalreLia.Shared.Project;

namespace RalreLia.Api.Projects;

public class Surveys
{
	/// <summary>
	/// Set once by the constructor; every request below goes through it.
	/// </summary>
	private ApiClient ApiClient { get; }

	public Surveys(ApiClient apiClient)
	{
		ApiClient = apiClient;
	}

	#region Config

	public SurveySharedConfig GetSurveyConfig(int moduleId, int surveyId)
	{
		// Blocks until the async call completes, and task failures come back wrapped in an
		// AggregateException; every synchronous method in this class follows the same pattern.
		return GetSurveyConfigAsync(moduleId, surveyId).Result;
	}
	public async Task<SurveySharedConfig> GetSurveyConfigAsync(int moduleId, int surveyId)
	{
		// Module and survey ids form the path, e.g. module 3 and survey 12 give
		// Config/Portal/Survey/3/12.
		RestRequest apiRequest = new RestRequest($"Config/Portal/Survey/{moduleId}/{surveyId}", Method.GET) { RequestFormat = DataFormat.Json };

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		// The body is parsed by Newtonsoft into the shared config type, not by RestSharp's own
		// deserializer.
		return JsonConvert.DeserializeObject<SurveySharedConfig>(apiResponse.Content);
	}

	public SurveySharedConfig GetSurveyConfigByName(int moduleId, string surveyName, bool byInternalName)
	{
		return GetSurveyConfigByNameAsync(moduleId, surveyName, byInternalName).Result;
	}
	public async Task<SurveySharedConfig> GetSurveyConfigByNameAsync(int moduleId, string surveyName, bool byInternalName)
	{
		// Lookup by name uses POST on the same shape of path as the id lookup, with the name in
		// the place of the survey id; the name is inserted as given.
		RestRequest apiRequest = new RestRequest($"Config/Portal/Survey/{moduleId}/{surveyName}", Method.POST) { RequestFormat = DataFormat.Json };
		// The flag travels as "True" or "False", the output of bool.ToString.
		apiRequest.AddHeader("byInternalName", byInternalName.ToString());

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<SurveySharedConfig>(apiResponse.Content);
	}

	public List<SurveySharedConfig> GetListSurveyConfig(int moduleId)
	{
		return GetListSurveyConfigAsync(moduleId).Result;
	}

	public async Task<List<SurveySharedConfig>> GetListSurveyConfigAsync(int moduleId)
	{
		// The literal List segment sits where the id lookup puts the survey id, e.g.
		// Config/Portal/Survey/3/List for module 3, and the reply is parsed as a JSON array of
		// configs.
		RestRequest apiRequest = new RestRequest($"Config/Portal/Survey/{moduleId}/List", Method.GET) { RequestFormat = DataFormat.Json };

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<List<SurveySharedConfig>>(apiResponse.Content);
	}

	public SurveySharedConfig CreateNewSurvey(string surveyName, int moduleId)
	{
		return CreateNewSurveyAsync(surveyName, moduleId).Result;
	}

	public async Task<SurveySharedConfig> CreateNewSurveyAsync(string surveyName, int moduleId)
	{
		// The module id goes in the path and the new name in a surveyName header; the reply is
		// parsed as a SurveySharedConfig.
		RestRequest apiRequest = new RestRequest($"Config/Portal/Survey/{moduleId}/Create", Method.POST) { RequestFormat = DataFormat.Json };
		apiRequest.AddHeader("surveyName", surveyName);

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<SurveySharedConfig>(apiResponse.Content);
	}

	public SurveySharedConfig UpdateSurveyConfig(SurveySharedConfig surveySharedConfig)
	{
		return UpdateSurveyConfigAsync(surveySharedConfig).Result;
	}

	public async Task<SurveySharedConfig> UpdateSurveyConfigAsync(SurveySharedConfig surveySharedConfig)
	{
		RestRequest apiRequest = new RestRequest("Config/Portal/Survey/Update", Method.POST) { RequestFormat = DataFormat.Json };
		// No ids appear in the route; the whole config object is serialized as the JSON body, and
		// the reply is parsed back into a config.
		apiRequest.AddJsonBody(surveySharedConfig);

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<SurveySharedConfig>(apiResponse.Content);
	}

	public MsMessage ImportSurveyConfig(string surveyConfigFile)
	{
		return ImportSurveyConfigAsync(surveyConfigFile).Result;
	}

	public async Task<MsMessage> ImportSurveyConfigAsync(string surveyConfigFile)
	{
		RestRequest apiRequest = new RestRequest("Config/Portal/Survey/Import", Method.POST) { RequestFormat = DataFormat.Json };
		// FileInfo is used only to take the bare file name, e.g. C:\cfg\survey.json gives
		// survey.json, which becomes the upload's parameter name; the file itself is read from the
		// full path.
		FileInfo fi = new FileInfo(surveyConfigFile);
		apiRequest.AddFile(fi.Name, surveyConfigFile);

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<MsMessage>(apiResponse.Content);
	}

	public byte[] ExportSurveyConfig(int surveyId)
	{
		return ExportSurveyConfigAsync(surveyId).Result;
	}

	public async Task<byte[]> ExportSurveyConfigAsync(int surveyId)
	{
		// DataFormat.None and RawBytes keep the export as untouched bytes, leaving the caller to
		// save or parse them.
		RestRequest apiRequest = new RestRequest($"Config/Portal/Survey/Export/{surveyId}", Method.GET) { RequestFormat = DataFormat.None };

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return apiResponse.RawBytes;
	}

	public bool DeleteSurveyConfig(int moduleId, int surveyId)
	{
		return DeleteSurveyConfigAsync(moduleId, surveyId).Result;
	}
	public async Task<bool> DeleteSurveyConfigAsync(int moduleId, int surveyId)
	{
		// Both the module id and the survey id are part of the DELETE path.
		RestRequest apiRequest = new RestRequest($"Config/Portal/Survey/{moduleId}/Remove/{surveyId}", Method.DELETE) { RequestFormat = DataFormat.Json };

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		// RestSharp's IsSuccessful is true only for a completed request with a 2xx status; the
		// response body is not read.
		return apiResponse.IsSuccessful;
	}

	public TestTypeConfig GetTestTypeConfig(int moduleId, int surveyId)
	{
		return GetTestTypeConfigAsync(moduleId, surveyId).Result;
	}
	public async Task<TestTypeConfig> GetTestTypeConfigAsync(int moduleId, int surveyId)
	{
		// Test-type calls mirror the survey ones under TestType, e.g. module 3 and id 12 give
		// Config/Portal/TestType/3/12; the second id keeps the name surveyId.
		RestRequest apiRequest = new RestRequest($"Config/Portal/TestType/{moduleId}/{surveyId}", Method.GET) { RequestFormat = DataFormat.Json };

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<TestTypeConfig>(apiResponse.Content);
	}

	public TestTypeConfig GetTestTypeConfigByName(int moduleId, string testSignOffName, bool byInternalName)
	{
		return GetTestTypeConfigByNameAsync(moduleId, testSignOffName, byInternalName).Result;
	}
	public async Task<TestTypeConfig> GetTestTypeConfigByNameAsync(int moduleId, string testSignOffName, bool byInternalName)
	{
		// testSignOffName fills the path segment that the id lookup uses for the id, and
		// byInternalName is again sent as a header.
		RestRequest apiRequest = new RestRequest($"Config/Portal/TestType/{moduleId}/{testSignOffName}", Method.POST) { RequestFormat = DataFormat.Json };
		apiRequest.AddHeader("byInternalName", byInternalName.ToString());

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<TestTypeConfig>(apiResponse.Content);
	}

	public List<TestTypeConfig> GetListTestTypeConfig(int moduleId)
	{
		return GetListTestTypeConfigAsync(moduleId).Result;
	}

	public async Task<List<TestTypeConfig>> GetListTestTypeConfigAsync(int moduleId)
	{
		// As with surveys, List in place of an id requests the module's collection, which is
		// parsed as a list.
		RestRequest apiRequest = new RestRequest($"Config/Portal/TestType/{moduleId}/List", Method.GET) { RequestFormat = DataFormat.Json };

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<List<TestTypeConfig>>(apiResponse.Content);
	}

	public TestTypeConfig CreateNewTestType(string testTypeName, int moduleId)
	{
		return CreateNewTestTypeAsync(testTypeName, moduleId).Result;
	}

	public async Task<TestTypeConfig> CreateNewTestTypeAsync(string testTypeName, int moduleId)
	{
		RestRequest apiRequest = new RestRequest($"Config/Portal/TestType/{moduleId}/Create", Method.POST) { RequestFormat = DataFormat.Json };
		// The name travels in a testTypeName header, not in the body.
		apiRequest.AddHeader("testTypeName", testTypeName);

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<TestTypeConfig>(apiResponse.Content);
	}

	public TestTypeConfig UpdateTestTypeConfig(TestTypeConfig testTypeConfig)
	{
		return UpdateTestTypeConfigAsync(testTypeConfig).Result;
	}

	public async Task<TestTypeConfig> UpdateTestTypeConfigAsync(TestTypeConfig testTypeConfig)
	{
		RestRequest apiRequest = new RestRequest("Config/Portal/TestType/Update", Method.POST) { RequestFormat = DataFormat.Json };
		// The object is serialized whole as the JSON body, like the survey update.
		apiRequest.AddJsonBody(testTypeConfig);

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<TestTypeConfig>(apiResponse.Content);
	}

	public MsMessage ImportTestTypeConfig(string testTypeConfigFile)
	{
		return ImportTestTypeConfigAsync(testTypeConfigFile).Result;
	}

	public async Task<MsMessage> ImportTestTypeConfigAsync(string testTypeConfigFile)
	{
		RestRequest apiRequest = new RestRequest("Config/Portal/TestType/Import", Method.POST) { RequestFormat = DataFormat.Json };
		FileInfo fi = new FileInfo(testTypeConfigFile);
		// Same upload as the survey import: the bare file name names the parameter, and the file
		// is read from the given path.
		apiRequest.AddFile(fi.Name, testTypeConfigFile);

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return JsonConvert.DeserializeObject<MsMessage>(apiResponse.Content);
	}

	public byte[] ExportTestTypeConfig(int surveyId)
	{
		return ExportTestTypeConfigAsync(surveyId).Result;
	}

	public async Task<byte[]> ExportTestTypeConfigAsync(int surveyId)
	{
		// The id passed here, named surveyId, is placed in the TestType export path, and the body
		// is returned as raw bytes.
		RestRequest apiRequest = new RestRequest($"Config/Portal/TestType/Export/{surveyId}", Method.GET) { RequestFormat = DataFormat.None };

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return apiResponse.RawBytes;
	}

	public bool DeleteTestTypeConfig(int moduleId, int surveyId)
	{
		return DeleteTestTypeConfigAsync(moduleId, surveyId).Result;
	}
	public async Task<bool> DeleteTestTypeConfigAsync(int moduleId, int surveyId)
	{
		// Success is judged the same way as for the survey delete: only by IsSuccessful, with the
		// body ignored.
		RestRequest apiRequest = new RestRequest($"Config/Portal/TestType/{moduleId}/Remove/{surveyId}", Method.DELETE) { RequestFormat = DataFormat.Json };

		IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
		return apiResponse.IsSuccessful;
	}
	#endregion
}
