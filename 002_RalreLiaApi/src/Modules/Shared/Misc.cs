using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Common;
using Newtonsoft.Json;
using RestSharp;

namespace RalreLia.Api.Modules.Shared
{
    /// <summary>
    /// Asks the server to fill in placeholders in text for items of one module.
    /// </summary>
    public class Misc
    {
        private ModuleType ModuleType { get; }
        private ApiClient ApiClient { get; }

        public Misc(ModuleType module, ApiClient apiClient)
        {
            ApiClient = apiClient;
            ModuleType = module;
        }

        /// <summary>
        /// Parse Text Block
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="text"></param>
        /// <param name="useMarkdown"></param>
        /// <returns></returns>
        public string ParseTextBlock(int instanceId, string text, bool useMarkdown)
        {
            return ParseTextBlockAsync(instanceId, text, useMarkdown).Result;
        }

        /// <summary>
        /// Parse Text Block - Async
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="text"></param>
        /// <param name="useMarkdown"></param>
        /// <returns></returns>
        public async Task<string> ParseTextBlockAsync(int instanceId, string text, bool useMarkdown)
        {
            // useMarkdown goes into the path as "True" or "False", and the text is the JSON body.
            // The same route serves the sign-off version below.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/ParseText/{useMarkdown}/{instanceId}", Method.POST, DataFormat.Json);

            request.AddJsonBody(text);

            // The reply is read as a JSON string; a body that isn't valid JSON gives a null
            // result.
            var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Parse Test Sign Off Block
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="testSignOffId"></param>
        /// <param name="text"></param>
        /// <param name="useMarkdown"></param>
        /// <returns></returns>
        public string ParseTestSignOffBlock(int instanceId, int testSignOffId, string text, bool useMarkdown)
        {
            return ParseTestSignOffBlockAsync(instanceId, testSignOffId, text, useMarkdown).Result;
        }

        /// <summary>
        /// Parse Test Sign Off Block - Async
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="testSignOffId"></param>
        /// <param name="text"></param>
        /// <param name="useMarkdown"></param>
        /// <returns></returns>
        public async Task<string> ParseTestSignOffBlockAsync(int instanceId, int testSignOffId, string text, bool useMarkdown)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/ParseText/{useMarkdown}/{instanceId}", Method.POST, DataFormat.Json);

            // Only this header separates a sign-off parse from a plain text-block parse on the
            // shared route.
            request.AddHeader("TestSignOff-Id", testSignOffId.ToString());

            request.AddJsonBody(text);

            var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Bulk Method To Parsing Masks - Returns InstanceId with Parsed Text String
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public Dictionary<int, string> ParseTextBlockBulk(List<ParseTextBulkItem> items)
        {
            return ParseTextBlockBulkAsync(items).Result;
        }

        /// <summary>
        /// Bulk Method To Parsing Masks - Returns InstanceId with Parsed Text String - Async
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public async Task<Dictionary<int, string>> ParseTextBlockBulkAsync(List<ParseTextBulkItem> items)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/ParseTextBulk", Method.POST, DataFormat.Json);

            // The list is sent as a pre-serialised JSON string, not as an array.
            request.AddJsonBody(JsonConvert.SerializeObject(items));

            var response = await ApiClient.ExecuteTaskAsync<Dictionary<int, string>>(request, MethodBase.GetCurrentMethod());
            // The keys are instance ids. The result is null if the body can't be read into the
            // dictionary.
            return response.Data;
        }
    }
}
