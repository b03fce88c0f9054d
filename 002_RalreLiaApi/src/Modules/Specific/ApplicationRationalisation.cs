/*
 * Client-side wrapper for the application rationalisation routes: each pair of methods builds a
 * RestSharp request under the module's route prefix, sends it through the shared ApiClient and
 * returns the deserialised response data, and the synchronous form blocks on the async one through
 * Result. State changes (supersede, accept, reject, pending, rationalise) post lists of
 * application ids, and flags travel as request headers rather than in the body. The confidence
 * engine sync chains calls between the local instance and a separate backend server and stops at
 * the first failing step. A local Levenshtein helper scores name similarity without any request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Applications.AppConfidenceEngine;
using RalreLia.Shared.Project;
using Newtonsoft.Json;
using RestSharp;

namespace RalreLia.Api.Modules.Specific
{
    public class ApplicationRationalisation(string apiModuleName, ApiClient apiClient) : Crud<ApplicationDetails, NewApplication>(apiModuleName, apiClient)
    {
        /// <summary>
        /// Route prefix for every request in this class; it is the same name passed to the base
        /// Crud class.
        /// </summary>
        private readonly string _apiModuleName = apiModuleName;

        /// <summary>
        /// Converts the id array to a list and blocks on SupersedeAsync; a null array throws in
        /// ToList before any request is made.
        /// </summary>
        public MsMessage Supersede(int[] appIds, int? toAppId, bool moveFromIdsToRationalised)
        {
            return SupersedeAsync(appIds.ToList(), toAppId, moveFromIdsToRationalised).Result;
        }
        public async Task<MsMessage> SupersedeAsync(List<int> fromAppIds, int? toAppId, bool moveFromIdsToRationalised)
        {
            // Source ids go in the JSON body, while the target id and the move flag are sent as
            // headers; the bool becomes "True" or "False" through ToString.
            var request = new RestRequest(_apiModuleName + "/Supersede", Method.POST);
            request.AddJsonBody(fromAppIds);
            request.AddHeader("toAppId", toAppId.ToString());
            request.AddHeader("moveFromIdsToRationalised", moveFromIdsToRationalised.ToString());
            return (await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public MsMessage SupersedeBulk(List<BulkSupersedeApps> apps, bool moveFromIdsToRationalised)
        {
            return SupersedeBulkAsync(apps, moveFromIdsToRationalised).Result;
        }
        public async Task<MsMessage> SupersedeBulkAsync(List<BulkSupersedeApps> apps, bool moveFromIdsToRationalised)
        {
            // Each BulkSupersedeApps item carries its own mapping, so the move flag is the only
            // header.
            var request = new RestRequest(_apiModuleName + "/SupersedeBulk", Method.POST);
            request.AddJsonBody(apps);
            request.AddHeader("moveFromIdsToRationalised", moveFromIdsToRationalised.ToString());
            return (await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod())).Data;
        }

        /// <summary>
        /// Accept, Reject, Pending and Rationalise all have one shape: the id list is the whole
        /// body and only the route suffix differs.
        /// </summary>
        public MsMessage Accept(int[] appIds)
        {
            return AcceptAsync(appIds.ToList()).Result;
        }
        public async Task<MsMessage> AcceptAsync(List<int> appIds)
        {
            var request = new RestRequest(_apiModuleName + "/Accept", Method.POST);
            request.AddJsonBody(appIds);
            return (await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public MsMessage Reject(int[] appIds)
        {
            return RejectAsync(appIds.ToList()).Result;
        }
        public async Task<MsMessage> RejectAsync(List<int> appIds)
        {
            var request = new RestRequest(_apiModuleName + "/Reject", Method.POST);
            request.AddJsonBody(appIds);
            return (await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public MsMessage Pending(int[] appIds)
        {
            return PendingAsync(appIds.ToList()).Result;
        }
        public async Task<MsMessage> PendingAsync(List<int> appIds)
        {
            var request = new RestRequest(_apiModuleName + "/Pending", Method.POST);
            request.AddJsonBody(appIds);
            return (await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public MsMessage Rationalise(int[] appIds)
        {
            return RationaliseAsync(appIds.ToList()).Result;
        }
        public async Task<MsMessage> RationaliseAsync(List<int> appIds)
        {
            var request = new RestRequest(_apiModuleName + "/Rationalise", Method.POST);
            request.AddJsonBody(appIds);
            return (await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public AceReport GetAppRatRecommendations(List<int> appIds)
        {
            return GetAppRatRecommendationsAsync(appIds).Result;
        }
        public async Task<AceReport> GetAppRatRecommendationsAsync(List<int> appIds)
        {
            // The raw response content is deserialised here rather than through the typed call,
            // and a null result is replaced with an empty AceReport, so callers get an object even
            // when the body deserialises to null.
            var request = new RestRequest(_apiModuleName + "/AppConfidenceEngine/GetRecommendations", Method.POST);
            request.AddJsonBody(appIds);
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<AceReport>(response.Content) ?? new AceReport();
        }

        public MsMessage ApproveAppRatRecommendations(List<AceApproveItem> items)
        {
            return ApproveAppRatRecommendationsAsync(items).Result;
        }
        public async Task<MsMessage> ApproveAppRatRecommendationsAsync(List<AceApproveItem> items)
        {
            var request = new RestRequest(_apiModuleName + "/AppConfidenceEngine/ApproveRecommendations", Method.POST);
            var s = JsonConvert.SerializeObject(items);
            request.AddJsonBody(s);  // Yes this SHOULDN'T be correct, but if you just serialise the object RestSharp seems to serialise it every time its deserialised.
            return (await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod())).Data;

        }

        public MsMessage SyncWithAppConfidenceEngineServer(bool isManualSync)
        {
            return SyncWithAppConfidenceEngineServerAsync(isManualSync).Result;
        }
        /// <summary>
        /// Runs the sync as a fixed chain: confirm the backend connection, ask the local instance
        /// whether sync is enabled, fetch the local upload packet, post it to the backend, request
        /// the backend's packet for the same customer, then push that packet into the local
        /// instance.
        /// </summary>
        public async Task<MsMessage> SyncWithAppConfidenceEngineServerAsync(bool isManualSync)
        {
            try
            {
                // msCloudServer is the separate backend client used for the SyncUpV2 and SyncDown
                // calls; when no connection can be made, its error text becomes the message
                // detail.
                var connected = MsBackendServer.TryGetBackendConnection(out var msCloudServer, this.ApiClient, out var errorMessage);
                if (!connected)
                {
                    return new MsMessage("Sync with RalreLia ACE Server Failed", errorMessage, MsMessageStatus.Error);
                }

                // Is this enabled
                var request = new RestRequest(_apiModuleName + "/AppConfidenceEngine/IsEnabled");
                // The enabled check sends the manual-sync flag as a header and uses the request's
                // default method; any non-success reply is returned unchanged and ends the sync.
                request.AddHeader("isManualSync", isManualSync.ToString());
                var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
                if (!response.Data.IsSuccess())
                {
                    return response.Data;
                }

                // Upload the local packet to the ACE server
                request = new RestRequest(_apiModuleName + "/AppConfidenceEngine/CloudSyncUp");
                // Holds the packet fetched from the local CloudSyncUp route; it becomes the upload
                // body and supplies the CustomerId header sent with SyncDown.
                var downloadResponseAsync = await ApiClient.ExecuteTaskAsync<UploadPacketV2>(request, MethodBase.GetCurrentMethod());
                var downloadResponse = downloadResponseAsync.Data;
                // Backend routes are relative to msCloudServer, so they carry no module prefix.
                var up = new RestRequest("/AppConfidenceEngine/1/SyncUpV2", Method.POST);
                up.AddJsonBody(downloadResponse);
                // A failed step stops the sync, with the step's error as the message's detail.
                MsMessage Failed(IRestResponse failed) => new MsMessage("Sync with RalreLia ACE Server Failed", failed.ErrorMessage ?? failed.StatusDescription, MsMessageStatus.Error);

                // A failed upload stops the sync before the download step.
                var upResponse = await msCloudServer.ExecuteAsync<DownloadStatus>(up);
                if (!upResponse.IsSuccessful)
                {
                    return Failed(upResponse);
                }

                // Download the server's packet and pass it back to the local instance
                var down = new RestRequest("/AppConfidenceEngine/1/SyncDown", Method.POST);
                down.AddHeader("customerId", downloadResponse.CustomerId);
                // A success status with no deserialised packet also counts as failure, because
                // there would be nothing to push to the local instance.
                var downResponseNew = await msCloudServer.ExecuteAsync<DownloadPacket>(down);
                if (!downResponseNew.IsSuccessful || downResponseNew.Data == null)
                {
                    return Failed(downResponseNew);
                }
                request = new RestRequest(_apiModuleName + "/AppConfidenceEngine/CloudSyncDown", Method.POST);
                request.AddJsonBody(downResponseNew.Data); 
                // A failed push of the cloud packet into the local instance is reported as an error.
                var pushResponse = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
                if (!pushResponse.IsSuccessful)
                {
                    return Failed(pushResponse);
                }

                return new MsMessage("Sync with RalreLia ACE Server complete", MsMessageStatus.Success);
            }
            catch (Exception e)
            {
                // Any exception thrown anywhere in the chain is logged under "ACE Sync" and
                // returned as an error message instead of propagating.
                ApiClient.LogError(e, "ACE Sync");
                return new MsMessage("Sync with RalreLia ACE Server Failed", e.Message, MsMessageStatus.Error);
            }
        }

        public List<AceCacheItem> GetAppConfidenceEngineCache()
        {
            return GetAppConfidenceEngineCacheAsync().Result;
        }
        public async Task<List<AceCacheItem>> GetAppConfidenceEngineCacheAsync()
        {
            var request = new RestRequest(_apiModuleName + "/AppConfidenceEngine/AppsHashCache");
            return (await ApiClient.ExecuteTaskAsync<List<AceCacheItem>>(request, MethodBase.GetCurrentMethod())).Data;
        }

        public bool GetAppConfidenceEngineCacheExists()
        {
            return GetAppConfidenceEngineCacheExistsAsync().Result;
        }
        public async Task<bool> GetAppConfidenceEngineCacheExistsAsync()
        {
            var request = new RestRequest(_apiModuleName + "/AppConfidenceEngine/AppsHashCacheExists");
            return (await ApiClient.ExecuteTaskAsync<bool>(request, MethodBase.GetCurrentMethod())).Data;
        }

        /// <summary>
        /// Returns the raw distance and a similarity score; when either input is null the pair is
        /// (-1, 0.0), so a negative distance marks missing input.
        /// </summary>
        public Tuple<int, double> GetLevenshteinDistance(string string1, string string2)
        {
            if (string1 == null || string2 == null)
            {
                return new Tuple<int, double>(-1, 0.0);
            }

            // Lowercasing and trimming first means " Word " and "word" reach the distance call as
            // the same string.
            string1 = string1.ToLower().Trim();
            string2 = string2.ToLower().Trim();

            var nLd = Levenshtein.Distance(string1, string2);

            // Normalises by the longer length: a distance of 3 between strings of 7 and 6
            // characters gives 1 - 3/7 ≈ 0.571, and a distance of 0 gives 1.0.
            var nLev = 1.0 - (double)nLd / Math.Max(string1.Length, string2.Length);

            return new Tuple<int, double>(nLd, nLev);
        }
    }
}
