/*
 * Client for link endpoints: tag edits, link searches at three levels of detail, and imports
 * either from a JSON contract or from an uploaded file. Each async method builds one RestSharp
 * request and sends it through the ApiClient given to the constructor, and each has a synchronous
 * twin that blocks on Result. File import has a single implementation, ImportFromFileAsync. The
 * three older Import methods funnel into it after turning their contract object, JSON text or JSON
 * file into an ImportLinksContract. Contract validation follows the same pattern: the object and
 * string overloads both end in ValidateLinksImportContractAsync.
 */
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Import;
using RalreLia.Shared.Project.Links;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Projects
{
    public class Links
    {
        #region Http Communications

        private ApiClient ApiClient { get; }

        public Links(ApiClient apiClient)
        {
            this.ApiClient = apiClient;
        }

        #endregion

        public LinkImportLog ImportUserAppDeviceLinks(ImportUserAppDeviceLinkContract importContract)
        {
            return this.ImportUserAppDeviceLinksAsync(importContract).Result;
        }

        /// <summary>
        /// The contract is first turned into a JSON string by Newtonsoft, so its attributes and
        /// settings decide the body text. The reply is then parsed from the raw content as a
        /// LinkImportLog.
        /// </summary>
        public async Task<LinkImportLog> ImportUserAppDeviceLinksAsync(ImportUserAppDeviceLinkContract importContract)
        {
            var request = new RestRequest($"Links/Import/UserAppDevice", Method.POST);
            request.AddJsonBody(JsonConvert.SerializeObject(importContract));

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<LinkImportLog>(response.Content);
        }

        public MsMessage AddLinkTags(UpdateLinkTagsDto tags)
        {
            return this.AddLinkTagsAsync(tags).Result;
        }

        /// <summary>
        /// Passes the DTO object itself to AddJsonBody, so RestSharp's serializer writes the body.
        /// The search and import calls instead pre-serialize with Newtonsoft.
        /// </summary>
        public async Task<MsMessage> AddLinkTagsAsync(UpdateLinkTagsDto tags)
        {
            var request = new RestRequest($"Links/AddTags", Method.POST);
            request.AddJsonBody(tags);

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public MsMessage RemoveLinkTags(UpdateLinkTagsDto tags)
        {
            return this.RemoveLinkTagsAsync(tags).Result;
        }

        public async Task<MsMessage> RemoveLinkTagsAsync(UpdateLinkTagsDto tags)
        {
            var request = new RestRequest($"Links/RemoveTags", Method.POST);
            request.AddJsonBody(tags);

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public List<LinkToTags> GetLinkTags(List<int> linkIds)
        {
            return this.GetLinkTagsAsync(linkIds).Result;
        }

        /// <summary>
        /// Although it only reads, this is a POST, and the ids travel as a JSON array body, for
        /// example [3,8] for two links.
        /// </summary>
        public async Task<List<LinkToTags>> GetLinkTagsAsync(List<int> linkIds)
        {
            var request = new RestRequest($"Links/GetTags", Method.POST);
            request.AddJsonBody(linkIds);

            var response = await this.ApiClient.ExecuteTaskAsync<List<LinkToTags>>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }

        public List<FullModuleLink> SearchFullLinks(LinkSearcher searcher)
        {
            return this.SearchFullLinksAsync(searcher).Result;
        }

        /// <summary>
        /// The three searches post the same LinkSearcher to different Search paths and differ only
        /// in reply shape. This one returns full link objects, Lite returns FastModuleLink objects,
        /// and IdsOnly returns bare ints.
        /// </summary>
        public async Task<List<FullModuleLink>> SearchFullLinksAsync(LinkSearcher searcher)
        {
            var request = new RestRequest($"Links/Search/Full", Method.POST);
            request.AddJsonBody(JsonConvert.SerializeObject(searcher));

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<List<FullModuleLink>>(response.Content);
        }

        public List<FastModuleLink> SearchLiteLinks(LinkSearcher searcher)
        {
            return this.SearchLiteLinksAsync(searcher).Result;
        }

        public async Task<List<FastModuleLink>> SearchLiteLinksAsync(LinkSearcher searcher)
        {
            var request = new RestRequest($"Links/Search/Lite", Method.POST);
            request.AddJsonBody(JsonConvert.SerializeObject(searcher));

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<List<FastModuleLink>>(response.Content);
        }

        public List<int> SearchLinksIdsOnly(LinkSearcher searcher)
        {
            return this.SearchLinksIdsOnlyAsync(searcher).Result;
        }

        public async Task<List<int>> SearchLinksIdsOnlyAsync(LinkSearcher searcher)
        {
            var request = new RestRequest($"Links/Search/IdsOnly", Method.POST);
            request.AddJsonBody(JsonConvert.SerializeObject(searcher));

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<List<int>>(response.Content);
        }

        public LinkImportLog ImportFromFile(string filePath, ImportLinksContract importDataContract, bool previewImport)
        {
            return this.ImportFromFileAsync(filePath, importDataContract, previewImport).Result;
        }

        /// <summary>
        /// Sends a multipart request with three parts. The file is a part named after its file
        /// name, the contract is a form field of Newtonsoft JSON, and previewImport is a header
        /// carrying bool.ToString text, "True" or "False".
        /// </summary>
        public async Task<LinkImportLog> ImportFromFileAsync(string filePath, ImportLinksContract importDataContract, bool previewImport)
        {
            var request = new RestRequest($"Links/Import/FromFile", Method.POST);

            var fileInfo = new FileInfo(filePath);

            request.AddFile(fileInfo.Name, filePath,  null);

            request.AddHeader("previewImport", previewImport.ToString());

            request.AddParameter("ImportContract", JsonConvert.SerializeObject(importDataContract));

            // Forces multipart form data for this request, so the ImportContract parameter is
            // written as a form field next to the file part.
            request.AlwaysMultipartFormData = true;
            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return JsonConvert.DeserializeObject<LinkImportLog>(response.Content);
        }

        #region Depreciated Import Methods

        public LinkImportLog ImportDataByContractObject(string filePath, ImportLinksContract importDataContract, bool previewImport)
        {
            return this.ImportFromFileAsync(filePath, importDataContract, previewImport).Result;
        }

        /// <summary>
        /// Parses the contract text with Newtonsoft before the upload, so malformed JSON throws
        /// here and no request is sent.
        /// </summary>
        public LinkImportLog ImportDataByContractString(string filePath, string contractText, bool previewImport)
        {
            var importDataContract = JsonConvert.DeserializeObject<ImportLinksContract>(contractText);

            return this.ImportFromFileAsync(filePath, importDataContract, previewImport).Result;
        }

        /// <summary>
        /// Reads the whole contract file as text first. A missing or unreadable contract path
        /// throws from File.ReadAllText before the data file is touched.
        /// </summary>
        public LinkImportLog ImportDataByContractFilePath(string filePath, string contractPath, bool previewImport)
        {
            var contractText = File.ReadAllText(contractPath);

            var importDataContract = JsonConvert.DeserializeObject<ImportLinksContract>(contractText);

            return this.ImportFromFileAsync(filePath, importDataContract, previewImport).Result;
        }

        #endregion

        #region Import Contract Validation

        public MsMessage ValidateLinksImportContractObject(ImportLinksContract importDataContract, string headerRow)
        {
            return this.ValidateLinksImportContractAsync(importDataContract, headerRow).Result;
        }

        /// <summary>
        /// Behaves like the object overload once the text is parsed. A parse error is thrown before
        /// any request is made.
        /// </summary>
        public MsMessage ValidateLinksImportContractString(string importDataContractText, string headerRow)
        {
            var importDataContract = JsonConvert.DeserializeObject<ImportLinksContract>(importDataContractText);

            return this.ValidateLinksImportContractAsync(importDataContract, headerRow).Result;
        }

        /// <summary>
        /// The header row of the data file goes as a header and the contract as a parameter. With
        /// no file or JSON body set, RestSharp sends that parameter in the POST form body.
        /// </summary>
        public async Task<MsMessage> ValidateLinksImportContractAsync(ImportLinksContract importDataContract, string headerRow)
        {
            var request = new RestRequest($"Links/Import/ValidateContract", Method.POST);

            request.AddHeader("HeaderRow", headerRow);
            request.AddParameter("ImportContract", JsonConvert.SerializeObject(importDataContract));

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }
        #endregion
    }
}
