/*
 * Wraps the server's reporting endpoints for blueprint readiness, datamining, projection, history
 * and Excel creation as paired sync and async calls over one shared ApiClient. Each async method
 * builds a RestSharp request on a fixed route, places its arguments in the path, in headers or in
 * a JSON body, and awaits ApiClient.ExecuteTaskAsync. It then turns the response into the result
 * type, either by parsing the raw content with JsonConvert or by reading the response's Data. The
 * datamining run also rewrites the result's headers into a requested format before returning. Each
 * sync method blocks on its async twin through Task.Result, so a failure reaches the caller
 * wrapped in an AggregateException. Nothing is kept between calls except the ApiClient given to
 * the constructor.
 */
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.History;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace RalreLia.Api.Modules.Shared;

public class Reporting
{
    public BlueprintReadinessReportResult RunBlueprintReadinessReport(BlueprintReadinessReportRequest report)
    {
        return RunBlueprintReadinessReportAsync(report).Result;
    }

    public async Task<BlueprintReadinessReportResult> RunBlueprintReadinessReportAsync(BlueprintReadinessReportRequest report)
    {
        var request = new RestRequest("Reporting/BlueprintReadiness/Run", Method.POST);
        // The request object becomes JSON text through Newtonsoft.Json before it is attached as
        // the body, the same pattern the other POST calls here use.
        request.AddJsonBody(JsonConvert.SerializeObject(report));
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        // The raw response content is parsed with JsonConvert instead of being read from a typed
        // response, so Newtonsoft's rules and attributes decide how BlueprintReadinessReportResult
        // is filled.
        return JsonConvert.DeserializeObject<BlueprintReadinessReportResult>(response.Content);
    }

    public DataminingReportResult RunDataminingReport(DataMiningReport report, string headerFormat)
    {
        return RunDataminingReportAsync(report, headerFormat).Result;
    }

    /// <summary>
    /// Changes the caller's report before sending it: a ReportDescription is created when none is
    /// set and stamped with this client's instance name. After the call, DataminingHelper rewrites
    /// the deserialized result's headers into headerFormat.
    /// </summary>
    public async Task<DataminingReportResult> RunDataminingReportAsync(DataMiningReport report, string headerFormat)
    {
        // ??= assigns only when ReportDescription is null, so an existing description keeps its
        // other fields and only ApiInstanceName is overwritten.
        report.ReportDescription ??= new DataminingReportDescription();
        report.ReportDescription.ApiInstanceName = ApiClient.InstanceName;
        var request = new RestRequest("Reporting/Datamining/Run", Method.POST);
        request.AddJsonBody(JsonConvert.SerializeObject(report));
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return DataminingHelper.ConvertDataminingHeadersTo(JsonConvert.DeserializeObject<DataminingReportResult>(response.Content), headerFormat, true);
    }

    /// <summary>
    /// Follows the same steps as the overload above, but also passes the token to
    /// ApiClient.ExecuteTaskAsync; a change to one overload has to be copied to the other.
    /// </summary>
    public async Task<DataminingReportResult> RunDataminingReportAsync(DataMiningReport report, string headerFormat, CancellationToken cancellationToken)
    {
        report.ReportDescription ??= new DataminingReportDescription();
        report.ReportDescription.ApiInstanceName = ApiClient.InstanceName;
        var request = new RestRequest("Reporting/Datamining/Run", Method.POST);
        request.AddJsonBody(JsonConvert.SerializeObject(report));
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), cancellationToken, false);
        return DataminingHelper.ConvertDataminingHeadersTo(JsonConvert.DeserializeObject<DataminingReportResult>(response.Content), headerFormat, true);
    }

    public ProjectionReportResult RunProjectionReport(ProjectionReport report, ProjectionReportResult previousResult)
    {
        return RunProjectionReportAsync(report, previousResult).Result;
    }

    public async Task<ProjectionReportResult> RunProjectionReportAsync(ProjectionReport report, ProjectionReportResult previousResult)
    {
        var request = new RestRequest("Reporting/Projection/Run", Method.POST);
        // The previous result is attached to the report itself, so it travels inside the
        // serialized body. Passing null clears any PreviousResult the report held, and the
        // caller's report stays changed after the call.
        report.PreviousResult = previousResult;
        request.AddJsonBody(JsonConvert.SerializeObject(report));
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<ProjectionReportResult>(response.Content);
    }

    public HistoryReportResult RunHistoryReport(HistoryReportRequest reportRequest)
    {
        return RunHistoryReportAsync(reportRequest).Result;
    }

    public async Task<HistoryReportResult> RunHistoryReportAsync(HistoryReportRequest reportRequest)
    {
        var request = new RestRequest("Reporting/History/Run", Method.POST);
        request.AddJsonBody(JsonConvert.SerializeObject(reportRequest));
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<HistoryReportResult>(response.Content);
    }

    public ExcelFromPowerShellResult CreateExcelReport(ExcelFromPowerShellRequest reportRequest)
    {
        return CreateExcelReportAsync(reportRequest).Result;
    }

    public async Task<ExcelFromPowerShellResult> CreateExcelReportAsync(ExcelFromPowerShellRequest reportRequest)
    {
        var request = new RestRequest("Reporting/Excel/Create", Method.POST);
        request.AddJsonBody(JsonConvert.SerializeObject(reportRequest));
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<ExcelFromPowerShellResult>(response.Content);
    }    

    public List<DataminingReportDescription> AdminDataminingReportsList()
    {
        return AdminDataminingReportsListAsync().Result;
    }

    public async Task<List<DataminingReportDescription>> AdminDataminingReportsListAsync()
    {
        var request = new RestRequest("Reporting/Datamining/AdminList", Method.GET);
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<List<DataminingReportDescription>>(response.Content);
    }

    public DataMiningReport ChangeDataminingReportOwner(int reportId, Guid ownerId)
    {
        return ChangeDataminingReportOwnerAsync(reportId, ownerId).Result;
    }

    public async Task<DataMiningReport> ChangeDataminingReportOwnerAsync(int reportId, Guid ownerId)
    {
        var request = new RestRequest("Reporting/Datamining/NewOwner", Method.POST);
        // Both ids are sent as HTTP headers rather than in the URL or body. The Guid uses its
        // default ToString form, 32 hex digits in hyphenated groups.
        request.AddHeader("reportId", reportId.ToString());
        request.AddHeader("ownerId", ownerId.ToString());
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<DataMiningReport>(response.Content);
    }

    public List<DataMiningReport> ListDataminingReports(int moduleId)
    {
        return ListDataminingReportsAsync(moduleId).Result;
    }

    public async Task<List<DataMiningReport>> ListDataminingReportsAsync(int moduleId)
    {
        // The module id is the last path segment; for example, moduleId 5 requests
        // Reporting/Datamining/List/5.
        var request = new RestRequest($"Reporting/Datamining/List/{moduleId}", Method.GET);
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<List<DataMiningReport>>(response.Content);
    }

    public List<DataminingHistoryReportsView> ListPreviousDataminingReportVersions(int reportId)
    {
        return ListPreviousDataminingReportVersionsAsync(reportId).Result;
    }

    public async Task<List<DataminingHistoryReportsView>> ListPreviousDataminingReportVersionsAsync(int reportId)
    {
        // The report id selects which report's earlier versions are listed; reportId 12 requests
        // Reporting/Datamining/List/History/12.
        var request = new RestRequest($"Reporting/Datamining/List/History/{reportId}", Method.GET);
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<List<DataminingHistoryReportsView>>(response.Content);
    }

    public List<DataminingReportDescription> ListFavoriteDataminingReports()
    {
        return ListFavoriteDataminingReportsAsync().Result;
    }

    public async Task<List<DataminingReportDescription>> ListFavoriteDataminingReportsAsync()
    {
        var request = new RestRequest("Reporting/Datamining/List/Favorite", Method.GET);
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<List<DataminingReportDescription>>(response.Content);
    }

    public DataMiningReport GetDataminingReport(int reportId)
    {
        return GetDataminingReportAsync(reportId).Result;
    }

    public async Task<DataMiningReport> GetDataminingReportAsync(int reportId)
    {
        var request = new RestRequest($"Reporting/Datamining/Get/{reportId}", Method.GET);
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<DataMiningReport>(response.Content);
    }

    public DataMiningReport GetDataminingReportByInternalName(string reportName)
    {
        return GetDataminingReportByInternalNameAsync(reportName).Result;
    }

    public async Task<DataMiningReport> GetDataminingReportByInternalNameAsync(string reportName)
    {
        var request = new RestRequest("Reporting/Datamining/Search/InternalName", Method.GET);
        // The internal name is sent in a reportName header rather than in the path of this GET.
        request.AddHeader("reportName", reportName);
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);
        return JsonConvert.DeserializeObject<DataMiningReport>(response.Content);
    }    

    public MsMessage SaveDataminingReportSchema(DataMiningReport report, bool isPublic)
    {
        return SaveDataminingReportSchemaAsync(report,isPublic).Result;
    }

    public async Task<MsMessage> SaveDataminingReportSchemaAsync(DataMiningReport report, bool isPublic)
    {
        var request = new RestRequest("Reporting/Datamining/Save", Method.POST);
        // bool.ToString produces "True" or "False", and that text is what the server receives in
        // the isPublic header.
        request.AddHeader("isPublic", isPublic.ToString());
        request.AddJsonBody(JsonConvert.SerializeObject(report));
        // Unlike the calls above, this one uses the generic ExecuteTaskAsync and returns the
        // response's Data. The MsMessage therefore comes from the deserialization ApiClient and
        // RestSharp apply, not from JsonConvert.
        var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);
        return response.Data;
    }    

    public bool DeleteDataminingReportSchema(int moduleId, int reportId)
    {
        return DeleteDataminingReportSchemaAsync(moduleId,reportId).Result;
    }

    public async Task<bool> DeleteDataminingReportSchemaAsync(int moduleId, int reportId)
    {
        var request = new RestRequest($"Reporting/Datamining/Delete/{moduleId}/{reportId}", Method.DELETE);
        // The bool result is whatever the typed response's Data holds after RestSharp reads the
        // body.
        var response = await ApiClient.ExecuteTaskAsync<bool>(request, MethodBase.GetCurrentMethod(), false);
        return response.Data;
    }    

    public int FavoriteDataminingReportSchema(int moduleId, int reportId, bool favorite)
    {
        return FavoriteDataminingReportSchemaAsync(moduleId, reportId, favorite).Result;
    }

    public async Task<int> FavoriteDataminingReportSchemaAsync(int moduleId, int reportId, bool favorite)
    {
        // The flag picks the route: favorite true with moduleId 3 and reportId 42 posts to
        // Reporting/Datamining/Favorite/3/42, while false posts to
        // Reporting/Datamining/Unfavorite/3/42. No body is sent.
        var request = new RestRequest($"Reporting/Datamining/{(favorite ? "Favorite" : "Unfavorite")}/{moduleId}/{reportId}", Method.POST);        
        var response = await ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod(), false);
        return response.Data;
    }    
    /// <summary>
    /// Set once by the constructor and used by every request method in this class.
    /// </summary>
    private ApiClient ApiClient { get; }

    public Reporting(ApiClient apiClient)
    {
        ApiClient = apiClient;
    }
}
