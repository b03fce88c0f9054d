/*
 * Wraps REST endpoints under the Config route for schedules, scripts, ESM plans, UI buttons and
 * email templates, each exposed as an async method plus a synchronous twin that blocks on the
 * task's Result. Each async method builds a RestRequest with a JSON format, sends it through the
 * shared ApiClient together with the current MethodBase, and maps the reply in one of four ways:
 * RestSharp's typed Data, IsSuccessful as a bool, RawBytes, or Content parsed with JsonConvert. No
 * state is held beyond the injected ApiClient, so the calls need no particular order.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.EmailBuilder.Support;
using RalreLia.Shared.Project.History;
using RalreLia.Shared.Project.Registry;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
namespace RalreLia.Api.Projects
{
    public class Registry
    {
        /// <summary>
        /// The only dependency; every request in this class is executed through it, so its
        /// configuration decides where these relative Config paths are sent.
        /// </summary>
        private ApiClient ApiClient { get; }

        public Registry(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }      
        
        /// <summary>
        /// Blocks until the async call completes; an exception thrown inside the task surfaces
        /// wrapped in an AggregateException, as with every synchronous wrapper here.
        /// </summary>
        public List<MsSchedule> GetRegistrySchedules()
        {
            return GetRegistrySchedulesAsync().Result;
        }

        public async Task<List<MsSchedule>> GetRegistrySchedulesAsync()
        {
            // No Method is given, so RestSharp sends a GET; the same holds for every request in
            // this class not marked Method.POST.
            var request = new RestRequest($"Config/Schedules")
            {
                RequestFormat = DataFormat.Json
            };
            // The typed overload leaves deserialization to RestSharp, so the result is
            // response.Data, which stays null when the body is empty or cannot be mapped to the
            // list.
            var response = await ApiClient.ExecuteTaskAsync<List<MsSchedule>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        
        public bool UpdateRegistrySchedules(List<MsSchedule> registrySchedules)
        {
            return UpdateRegistrySchedulesAsync(registrySchedules).Result;
        }

        public async Task<bool> UpdateRegistrySchedulesAsync(List<MsSchedule> registrySchedules)
        {
            var request = new RestRequest($"Config/Schedules/Update", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            // The whole list is posted as one JSON array body.
            request.AddJsonBody(registrySchedules);
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            // Only the HTTP outcome is reported; the reply body is not read, so a server message
            // explaining a failure is lost to the caller.
            return response.IsSuccessful;
        }
        
        public MsMessage RunScheduledTask(int scheduleId)
        {
            return RunScheduledTaskAsync(scheduleId).Result;
        }
        
        public async Task<MsMessage> RunScheduledTaskAsync(int scheduleId)
        {
            // The id goes into the path, e.g. 7 gives Config/Schedules/Run/7, and the server's
            // MsMessage reply is handed back as-is.
            var request = new RestRequest($"Config/Schedules/Run/{scheduleId}")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        
        public List<MsScheduledScript> GetAgentSchedules(DateTime? atTime, string edgeTag)
        {
            return GetAgentSchedulesAsync(atTime, edgeTag).Result;
        }

        public async Task<List<MsScheduledScript>> GetAgentSchedulesAsync(DateTime? atTime, string agentTag)
        {
            var request = new RestRequest($"Config/Schedules/Agent")
            {
                RequestFormat = DataFormat.Json
            };
            // A missing atTime is sent as an empty header value rather than left out, so the
            // header is always present; otherwise the "O" round-trip format keeps fractional
            // seconds and the time's Kind or offset.
            request.AddHeader("atTime", atTime == null ? "" : ((DateTime)atTime).ToString("O"));
            // The tag travels as a header, not in the path or query; the synchronous wrapper
            // passes its edgeTag argument through as this value.
            request.AddHeader("agentTag", agentTag);
            var response = await ApiClient.ExecuteTaskAsync<List<MsScheduledScript>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        public List<MsScript> GetRegistryScripts()
        {
            return GetRegistryScriptsAsync().Result;
        }

        public async Task<List<MsScript>> GetRegistryScriptsAsync()
        {
            var request = new RestRequest($"Config/Scripts")
            {
                RequestFormat = DataFormat.Json
            };
            // Same GET-and-typed-Data pattern as the schedules call; a null list means nothing
            // could be deserialized.
            var response = await ApiClient.ExecuteTaskAsync<List<MsScript>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        
        public List<MsEsmPlan> GetRegistryEsmPlans()
        {
            return GetRegistryEsmPlansAsync().Result;
        }

        public async Task<List<MsEsmPlan>> GetRegistryEsmPlansAsync()
        {
            var request = new RestRequest($"Config/EsmPlans")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync<List<MsEsmPlan>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        

        public List<ScriptsRanHistoryView> GetScriptRunHistory(int scriptId)
        {
            return GetScriptRunHistoryAsync(scriptId).Result;
        }

        public async Task<List<ScriptsRanHistoryView>> GetScriptRunHistoryAsync(int scriptId)
        {
            // History is fetched per script, with scriptId as the last path segment.
            var request = new RestRequest($"Config/Scripts/History/{scriptId}")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync<List<ScriptsRanHistoryView>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        
              
        public byte[] GetScriptLogFilesZip(int scriptId)
        {
            return GetScriptLogFilesZipAsync(scriptId).Result;
        }

        public async Task<byte[]> GetScriptLogFilesZipAsync(int scriptId)
        {
            var request = new RestRequest($"Config/Scripts/LogsZipFile/{scriptId}")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            // Content and Data are ignored and RawBytes, the unparsed body, is returned, so the
            // zip archive arrives byte for byte.
            return response.RawBytes;
        }

       
        public bool UpdateRegistryScripts(List<MsScript> registryScripts)
        {
            return UpdateRegistryScriptsAsync(registryScripts).Result;
        }

        public async Task<bool> UpdateRegistryScriptsAsync(List<MsScript> registryScripts)
        {
            var request = new RestRequest($"Config/Scripts/Update", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            // Posts the full script list in one JSON body; the bool below reflects only whether
            // the request succeeded.
            request.AddJsonBody(registryScripts);
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            return response.IsSuccessful;
        }

        public List<MsButton> GetUIButtons(int moduleId)
        {
            return GetUIButtonsAsync(moduleId).Result;
        }


        public async Task<List<MsButton>> GetUIButtonsAsync(int moduleId)
        {
            var request = new RestRequest($"Config/Buttons/{moduleId}")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            // Here the untyped overload is used and Content is parsed by Newtonsoft instead of
            // RestSharp's own deserializer, so MsButton is read by Newtonsoft's rules; the email
            // template getters below follow the same pattern.
            return JsonConvert.DeserializeObject<List<MsButton>>(response.Content);
        }



        public bool UpdateUIButtons(List<MsButton> msButtons)
        {
            return UpdateUIButtonsAsync(msButtons).Result;
        }

        public async Task<bool> UpdateUIButtonsAsync(List<MsButton> msButtons)
        {
            var request = new RestRequest($"Config/Buttons/Update", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            // Posts the button list as one JSON array and, like the other bulk updates returning
            // bool, reads only IsSuccessful.
            request.AddJsonBody(msButtons);
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            return response.IsSuccessful;
        }

       

        public MsEmailTemplate GetEmailTemplate(int emailId)
        {
            return GetEmailTemplateAsync(emailId).Result;
        }

        public async Task<MsEmailTemplate> GetEmailTemplateAsync(int emailId)
        {
            // Fetches a single template by its id, whereas GetEmailTemplatesAsync takes a module
            // id and returns a list.
            var request = new RestRequest($"Config/EmailTemplate/{emailId}")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<MsEmailTemplate>(response.Content);
        }

        public List<MsEmailTemplate> GetEmailTemplates(int moduleId)
        {
            return GetEmailTemplatesAsync(moduleId).Result;
        }

        public async Task<List<MsEmailTemplate>> GetEmailTemplatesAsync(int moduleId)
        {
            var request = new RestRequest($"Config/EmailTemplates/{moduleId}")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<MsEmailTemplate>>(response.Content);
        }

        public List<EmailKeyword> GetEmailTemplateKeywords(int emailId)
        {
            return GetEmailTemplateKeywordsAsync(emailId).Result;
        }

        public async Task<List<EmailKeyword>> GetEmailTemplateKeywordsAsync(int emailId)
        {
            // Keywords are requested per template id, not per module.
            var request = new RestRequest($"Config/EmailTemplate/Keywords/{emailId}")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<EmailKeyword>>(response.Content);
        }
        
        public List<MsEmailTemplate> GetEmailTemplateWrappers(int moduleId)
        {
            return GetEmailTemplateWrappersAsync(moduleId).Result;
        }

        public async Task<List<MsEmailTemplate>> GetEmailTemplateWrappersAsync(int moduleId)
        {
            // Same module-scoped shape as GetEmailTemplatesAsync, but under the Wrappers segment,
            // returning the same MsEmailTemplate type.
            var request = new RestRequest($"Config/EmailTemplate/Wrappers/{moduleId}")
            {
                RequestFormat = DataFormat.Json
            };
            var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<MsEmailTemplate>>(response.Content);
        }
        

        public MsMessage UpdateEmailTemplate(MsEmailTemplate emailTemplate)
        {
            return UpdateEmailTemplateAsync(emailTemplate).Result;
        }

        public async Task<MsMessage> UpdateEmailTemplateAsync(MsEmailTemplate emailTemplate)
        {
            var request = new RestRequest($"Config/EmailTemplate/Update", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            request.AddJsonBody(emailTemplate);
            // Unlike the bool-returning updates, this reads the reply body as an MsMessage, so
            // callers get the server's message instead of a status flag.
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        
        public List<MsMessage> UpdateEmailTemplates(List<MsEmailTemplate> emailTemplates)
        {
            return UpdateEmailTemplatesAsync(emailTemplates).Result;
        }

        public async Task<List<MsMessage>> UpdateEmailTemplatesAsync(List<MsEmailTemplate> emailTemplates)
        {
            var request = new RestRequest($"Config/EmailTemplates/Update", Method.POST)
            {
                RequestFormat = DataFormat.Json
            };
            request.AddJsonBody(emailTemplates);
            // The batch is posted as one JSON array and the reply is read as a list of MsMessage;
            // Data is null if that reply could not be deserialized.
            var response = await ApiClient.ExecuteTaskAsync<List<MsMessage>>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        
        
       
    }
}
