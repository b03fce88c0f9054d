/*
 * Wraps the API's common REST endpoints on top of a shared ApiClient: global search, downloading a
 * session file, and reading, rescheduling and removing queued emails. Every operation comes as a
 * pair. The synchronous method blocks on its Async twin through .Result, and the Async method
 * builds a RestSharp request, sends it through ApiClient.ExecuteTaskAsync and converts the reply.
 * Single values travel as HTTP headers rather than query strings, while lists of ids go as JSON
 * bodies. Replies are read either from RestSharp's typed Data or by deserializing Content with
 * Newtonsoft.
 */
using RalreLia.Shared.Project.Registry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using Newtonsoft.Json;
using RestSharp;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project;

namespace RalreLia.Api.Modules;

/// <summary>
/// Common API Module
/// </summary>
public class Common
{
    private const string ApiModuleName = "Common";

    /// <summary>
    /// Set once by the constructor and used for every request; the class holds no other state, so
    /// calls do not depend on each other's order.
    /// </summary>
    private ApiClient ApiClient { get; }

    public Common(ApiClient apiClient)
    {
        ApiClient = apiClient;
    }

    #region RalreLia

    public GlobalSearchResult GlobalSearch(string searchTerm, int otherProjectId = 0)
    {
        // Blocks the calling thread until the async search finishes; a failure inside the task
        // surfaces wrapped in an AggregateException, and every synchronous wrapper below behaves
        // the same way.
        return GlobalSearchAsync(searchTerm, otherProjectId).Result;
    }
    public async Task<GlobalSearchResult> GlobalSearchAsync(string searchTerm, int otherProjectId = 0)
    {
        // No method is given, so RestSharp's default GET is used; the search term and project id
        // go as headers, and the default otherProjectId of 0 is sent as the text "0".
        RestRequest apiRequest = new RestRequest("Common/GlobalSearch") {};
        apiRequest.AddHeader("searchTerm", searchTerm);
        apiRequest.AddHeader("projectId", otherProjectId.ToString());

        // The generic overload lets RestSharp deserialize the body into GlobalSearchResult, so the
        // caller receives its Data rather than the raw text.
        IRestResponse<GlobalSearchResult> result = await ApiClient.ExecuteTaskAsync<GlobalSearchResult>(apiRequest, MethodBase.GetCurrentMethod(), false);
        return result.Data;
    }

    #endregion

    #region Venue Sessions

    public Tuple<string, byte[]> DownloadSessionFile(string sessionId)
    {
        return DownloadSessionFileAsync(sessionId).Result;
    }
    public async Task<Tuple<string, byte[]>> DownloadSessionFileAsync(string sessionId)
    {

        RestRequest apiRequest = new RestRequest($"Common/Session/Download/{sessionId}", Method.GET);
        IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);

        // The body is taken as raw bytes with no text decoding, so binary files pass through
        // unchanged.
        byte[] result = apiResponse.RawBytes;
        // The file name comes only from the Content-Disposition response header, matched by exact
        // name; a missing header gives null, which Convert.ToString turns into an empty string
        // before it is parsed.
        Parameter contentDisposition = apiResponse.Headers.FirstOrDefault(x => x.Name == "Content-Disposition");
        ContentDisposition cd = new ContentDisposition(Convert.ToString(contentDisposition?.Value));

        // Item1 is the parsed file name and Item2 the file contents.
        return new Tuple<string, byte[]>(cd.FileName, result);
    }

    #endregion
    #region Email Queue

    /// <summary>
    /// Returns a specific email
    /// </summary>
    /// <param name="emailMessageId">Email message's ID</param>
    /// <returns>Sent email message or null</returns>
    public EmailQueue GetSentEmail(int emailMessageId)
    {
        return GetSentEmailAsync(emailMessageId).Result;
    }
    public async Task<EmailQueue> GetSentEmailAsync(int emailMessageId)
    {
        RestRequest apiRequest = new RestRequest("Common/EmailQueue", Method.GET);
        // This call and GetEmailQueueAsync use the same GET Common/EmailQueue path and differ only
        // in the headers sent; here it is the single emailMessageId.
        apiRequest.AddHeader("emailMessageId", emailMessageId.ToString());

        IRestResponse apiResponse = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
        // Unlike the typed calls, this one parses Content with Newtonsoft directly into one
        // EmailQueue.
        return JsonConvert.DeserializeObject<EmailQueue>(apiResponse.Content);
    }

    /// <summary>
    /// Returns all sent emails in current RalreLia project
    /// </summary>
    /// <returns>List of sent emails</returns>
    public List<EmailQueue> GetEmailQueue(DateTime rangeStart, DateTime rangeEnd)
    {
        return GetEmailQueueAsync(rangeStart, rangeEnd).Result;
    }
    public async Task<List<EmailQueue>> GetEmailQueueAsync(DateTime rangeStart, DateTime rangeEnd)
    {
        RestRequest apiRequest = new RestRequest("Common/EmailQueue", Method.GET);
        // Both bounds are formatted with the same shared format string, so the server receives
        // them as text in one fixed layout.
        apiRequest.AddHeader("rangeStart", rangeStart.ToString(StaticStrings.UniversalDateFormat));
        apiRequest.AddHeader("rangeEnd", rangeEnd.ToString(StaticStrings.UniversalDateFormat));

        IRestResponse<List<EmailQueue>> result = await ApiClient.ExecuteTaskAsync<List<EmailQueue>>(apiRequest, MethodBase.GetCurrentMethod(), false);
        return result.Data;
    }

    /// <summary>
    /// Reschedule sending of emails
    /// </summary>
    /// <param name="emailIds">Ids of email records</param>
    /// <param name="scheduleSendAt">DateTime when first email should be sent</param>
    /// <param name="spreadOverHours">Number of hours notification sending should be spread</param>
    /// <returns>Whether operation was successful</returns>
    public MsMessage RescheduleEmails(List<int> emailIds, DateTime scheduleSendAt, int spreadOverHours)
    {
        // The non-nullable DateTime converts implicitly to the DateTime? taken by the async
        // method, so this wrapper always sends a date.
        return RescheduleEmailsAsync(emailIds, scheduleSendAt, spreadOverHours).Result;
    }
    public async Task<MsMessage> RescheduleEmailsAsync(List<int> emailIds, DateTime? scheduleSendAt, int spreadOverHours)
    {
        RestRequest apiRequest = new RestRequest("Common/EmailQueue/Reschedule", Method.POST) { RequestFormat = DataFormat.Json };
        // A null scheduleSendAt is sent as an empty header value rather than left out.
        apiRequest.AddHeader("scheduleSendAt", scheduleSendAt?.ToString(StaticStrings.UniversalDateFormat) ?? "");
        apiRequest.AddHeader("spreadOverHours", spreadOverHours.ToString());
        // The id list is the whole JSON body, e.g. [4, 9] for two emails, while the schedule
        // settings ride in headers.
        apiRequest.AddJsonBody(emailIds);

        IRestResponse<MsMessage> result = await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod(), false);
        return result.Data;
    }

    /// <summary>
    /// Remove Emails From Queue
    /// </summary>
    /// <param name="emailIds">Email Ids</param>
    /// <returns>Whether operation was successful</returns>
    public MsMessage RemoveEmailsFromQueue(List<int> emailIds)
    {
        return RemoveEmailsFromQueueAsync(emailIds).Result;
    }
    public async Task<MsMessage> RemoveEmailsFromQueueAsync(List<int> emailIds)
    {
        RestRequest apiRequest = new RestRequest("Common/EmailQueue/Remove", Method.POST) { RequestFormat = DataFormat.Json };
        // Only the ids are sent; the outcome is read from the MsMessage in the reply.
        apiRequest.AddJsonBody(emailIds);

        IRestResponse<MsMessage> result = await ApiClient.ExecuteTaskAsync<MsMessage>(apiRequest, MethodBase.GetCurrentMethod(), false);
        return result.Data;
    }

    #endregion
}
