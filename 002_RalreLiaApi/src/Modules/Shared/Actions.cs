/*
 * Sends button and script requests for one module to the server through an ApiClient, building
 * each route from the module's route name plus a fixed suffix such as Button/Get or
 * Script/Execute. Every call has a blocking wrapper that waits on the async version's Result.
 * Single-id overloads wrap their id in a one-element list before delegating. Buttons carry their
 * parameters as headers and send the id list as the JSON body, while scripts pack everything into
 * an ExecuteScriptCmd sent as the body. Each method returns the deserialised Data of the response.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Automation;
using RalreLia.Shared.Project.Registry;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Modules.Shared
{
    public class Actions
    {
        /// <summary>
        /// Set once at construction; it chooses the route prefix for every request this instance
        /// sends.
        /// </summary>
        private ModuleType ModuleType { get; }
        private ApiClient ApiClient { get; }
        public Actions(ModuleType module, ApiClient apiClient)
        {
            ApiClient = apiClient;
            ModuleType = module;
        }

        /// <summary>
        /// Blocks the calling thread until the async call finishes, and a failure surfaces wrapped
        /// in an AggregateException rather than as the original exception.
        /// </summary>
        public MsButton GetButton(int buttonId, Guid buttonGuid)
        {
            return GetButtonAsync(buttonId, buttonGuid).Result;
        }
        public async Task<MsButton> GetButtonAsync(int buttonId, Guid buttonGuid)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Button/Get", Method.POST, DataFormat.Json);
            // Both identifiers travel as headers, not in the body; Guid.ToString gives the
            // hyphenated 36-character form.
            request.AddHeader("buttonId", buttonId.ToString());
            request.AddHeader("buttonGuid", buttonGuid.ToString());

            var response =  await ApiClient.ExecuteTaskAsync<MsButton>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Only the list form has a blocking wrapper, so a caller with a single id builds the list
        /// itself or uses the async single-id overload.
        /// </summary>
        public List<MsMessage> ExecuteButton(int buttonId, string userInput, bool wait, List<int> ids, string overrideArgs1, string overrideArgs2, string overrideArgs3)
        {
            return ExecuteButtonAsync(buttonId, userInput, wait, ids, overrideArgs1, overrideArgs2, overrideArgs3).Result;
        }
        public async Task<List<MsMessage>> ExecuteButtonAsync(int buttonId, string userInput, bool wait, int id, string overrideArgs1 = "", string overrideArgs2 = "", string overrideArgs3 = "")
        {
            // Wraps the single id, so 7 becomes [7], and both overloads reach the same
            // Button/Execute request.
            return await ExecuteButtonAsync(buttonId, userInput, wait, new List<int>(){id}, overrideArgs1, overrideArgs2, overrideArgs3);
        }
        public async Task<List<MsMessage>> ExecuteButtonAsync(int buttonId, string userInput, bool wait, List<int> ids, string overrideArgs1 = "", string overrideArgs2 = "", string overrideArgs3 = "")
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Button/Execute", Method.POST, DataFormat.Json);
            request.AddHeader("buttonId", buttonId.ToString());
            request.AddHeader("userInput", userInput);
            // bool.ToString sends the capitalised strings "True" or "False".
            request.AddHeader("wait", wait.ToString());
            request.AddHeader("overrideArgs1", overrideArgs1);
            request.AddHeader("overrideArgs2", overrideArgs2);
            request.AddHeader("overrideArgs3", overrideArgs3);
            // The ids are the only body content, serialised as a JSON array such as [3,5].
            request.AddJsonBody(ids);

            var response =  await ApiClient.ExecuteTaskAsync<List<MsMessage>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        public MsScript GetScript(int scriptId, string scriptName, string internalName)
        {
            return GetScriptAsync(scriptId, scriptName, internalName).Result;
        }
        public async Task<MsScript> GetScriptAsync(int scriptId, string scriptName, string internalName)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Script/Get", Method.POST, DataFormat.Json);
            request.AddHeader("scriptId", scriptId.ToString());
            request.AddHeader("scriptName", scriptName);
            request.AddHeader("internalName", internalName);

            var response =  await ApiClient.ExecuteTaskAsync<MsScript>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        public List<MsMessage> ExecuteScript(int scriptId, string userInput, string callerInput, bool wait, List<int> ids,string overrideArgs1, string overrideArgs2, string overrideArgs3)
        {
            return ExecuteScriptAsync(scriptId, userInput, callerInput, wait, ids, overrideArgs1, overrideArgs2, overrideArgs3).Result;
        }
        public async Task<List<MsMessage>> ExecuteScriptAsync(int scriptId, string userInput, string callerInput, bool wait, int id, string overrideArgs1 = "", string overrideArgs2 = "", string overrideArgs3 = "")
        {
            return await ExecuteScriptAsync(scriptId, userInput, callerInput, wait, new List<int>(){id}, overrideArgs1, overrideArgs2, overrideArgs3);
        }
        public async Task<List<MsMessage>> ExecuteScriptAsync(int scriptId, string userInput, string callerInput, bool wait, List<int> ids, string overrideArgs1 = "", string overrideArgs2 = "", string overrideArgs3 = "")
        {
            // Unlike buttons, scripts send no headers: the override arguments map onto Args1 to
            // Args3 and wait maps onto WaitForComplete inside the command body.
            var scriptCmd = new ExecuteScriptCmd
            {
                ScriptId = scriptId,
                UserInput = userInput,
                CallerInput = callerInput,
                WaitForComplete = wait,
                Args1 = overrideArgs1,
                Args2 = overrideArgs2,
                Args3 = overrideArgs3,
            };
            // The ids are appended to the command's own Ids list rather than assigned to it, and
            // they reach the server only as part of the command.
            scriptCmd.Ids.AddRange(ids);

            return await ExecuteScriptAsync(scriptCmd);
        }
        /// <summary>
        /// Entry point for callers that build the command themselves; every other ExecuteScript
        /// overload ends here, posting the whole command as the JSON body.
        /// </summary>
        public async Task<List<MsMessage>> ExecuteScriptAsync(ExecuteScriptCmd scriptCmd)
        {
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Script/Execute", Method.POST, DataFormat.Json);
            request.AddJsonBody(scriptCmd);

            var response =  await ApiClient.ExecuteTaskAsync<List<MsMessage>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
    }
}
