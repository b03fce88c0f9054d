/*
 * Wraps the custom form admin endpoints of a REST service, plus one endpoint that writes form
 * values. Each operation comes as an async method and a blocking twin that waits on its Result.
 * Each async method builds a RestRequest, hands it and the current MethodInfo to the shared
 * ApiClient.ExecuteTaskAsync, then either parses the response content with Json.NET or returns
 * only the success flag. Parameters travel in the URL path, in request headers or in a JSON body,
 * depending on the endpoint. Both update paths that send whole sections call Tidy on every field
 * before serializing.
 */
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Projects
{
    /// <summary>
    /// Holds no state of its own besides the client, so one instance can serve any number of calls;
    /// everything about the connection comes from the ApiClient.
    /// </summary>
    public class CustomForms
    {
        /// <summary>
        /// Every request in this class goes through this client, together with the MethodInfo of
        /// the calling method.
        /// </summary>
        private ApiClient ApiClient { get; }

        /// <summary>
        /// The client is stored as given; nothing here checks it for null, so a null client fails
        /// only at the first request.
        /// </summary>
        public CustomForms(ApiClient apiClient)
        {
            this.ApiClient = apiClient;
        }

        /// <summary>
        /// Blocks until the async call finishes; any exception from it, including the
        /// ArgumentException for a bad id, arrives wrapped in an AggregateException because Result
        /// is used.
        /// </summary>
        public List<CustomClientSection> GetCustomFormById(int customFormId)
        {
            return GetCustomFormByIdAsync(customFormId).Result;
        }

        public async Task<List<CustomClientSection>> GetCustomFormByIdAsync(int customFormId)
        {
            // The id is checked locally before any network traffic, so an id that CustomFormTypes
            // rejects never reaches the server.
            if (!CustomFormTypes.IsCustomFormIdValid(customFormId))
            {
                throw new ArgumentException($"Invalid Custom Form Id: {customFormId}");
            }

            var request = new RestRequest($"Config/CustomFormAdmin/FormType/{customFormId}");
            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            // The content is parsed without looking at the response status, so the result is
            // whatever the returned body deserializes to.
            return JsonConvert.DeserializeObject<List<CustomClientSection>>(response.Content);
        }

        public bool UpdateCustomForm(List<CustomClientSection> sections)
        {
            return UpdateCustomFormAsync(sections).Result;
        }

        public async Task<bool> UpdateCustomFormAsync(List<CustomClientSection> sections)
        {
            // SelectMany flattens the fields of all sections into one sequence, so, for example,
            // two sections with three and two fields give five Tidy calls.
            foreach (var field in sections.SelectMany(section => section.CustomFormFields))
            {
                // Tidy runs on the caller's own field objects, so whatever it changes stays on
                // them after this method returns.
                field.Tidy();
            }

            // The JSON format is set so the list below is serialized as the POST body.
            var request = new RestRequest("Config/CustomFormAdmin/FormType/Update", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(sections);

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            // Only the success flag is reported; the body of the reply is not read.
            return response.IsSuccessful;
        }

        public bool UpdateFields(int sectionId, List<CustomFormApiUpdateFieldConfig> fieldUpdates)
        {
            return UpdateFieldsAsync(sectionId, fieldUpdates).Result;
        }

        public async Task<bool> UpdateFieldsAsync(int sectionId, List<CustomFormApiUpdateFieldConfig> fieldUpdates)
        {
            // The section id goes in the path while the field changes go in the body.
            var request = new RestRequest($"Config/CustomFormAdmin/Section/{sectionId}/Fields/Update", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(fieldUpdates);

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            return response.IsSuccessful;
        }

        public CustomClientSection GetSectionById(int sectionId)
        {
            return GetSectionByIdAsync(sectionId).Result;
        }

        public async Task<CustomClientSection> GetSectionByIdAsync(int sectionId)
        {
            var request = new RestRequest($"Config/CustomFormAdmin/Section/{sectionId}");
            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            // As with the other lookups, the body is parsed whatever the status of the response.
            return JsonConvert.DeserializeObject<CustomClientSection>(response.Content);
        }

        public CustomClientSection GetSectionByInternalName(string internalName, string module)
        {
            return GetSectionByInternalNameAsync(internalName, module).Result;
        }

        public async Task<CustomClientSection> GetSectionByInternalNameAsync(string internalName, string module)
        {
            // Uses the same route shape as the lookup by numeric id, but with the internal name in
            // the path segment.
            var request = new RestRequest($"Config/CustomFormAdmin/Section/{internalName}");
            // This lookup sends the module under the header name module, while the field lookups
            // below use validModule.
            request.AddHeader("module", module);
            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            return JsonConvert.DeserializeObject<CustomClientSection>(response.Content);
        }

        public List<CustomFormsSectionLookup> GetSectionList()
        {
            return GetSectionListAsync().Result;
        }

        public async Task<List<CustomFormsSectionLookup>> GetSectionListAsync()
        {
            var request = new RestRequest("Config/CustomFormAdmin/Section/List");
            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            return JsonConvert.DeserializeObject<List<CustomFormsSectionLookup>>(response.Content);
        }

        public CustomClientSection UpdateSection(CustomClientSection clientSection)
        {
            return UpdateSectionAsync(clientSection).Result;
        }

        public async Task<CustomClientSection> UpdateSectionAsync(CustomClientSection clientSection)
        {
            // Only this one section's fields are tidied, unlike the list update above, which walks
            // every section.
            foreach (var field in clientSection.CustomFormFields)
            {
                field.Tidy();
            }

            var request = new RestRequest("Config/CustomFormAdmin/Section/Update", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(clientSection);

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            // Returns the section as the server sends it back, not the object that was passed in.
            return JsonConvert.DeserializeObject<CustomClientSection>(response.Content);
        }

        public int UpdateSectionV2(CustomFormApiUpdateSectionConfig clientSection)
        {
            return UpdateSectionV2Async(clientSection).Result;
        }

        public async Task<int> UpdateSectionV2Async(CustomFormApiUpdateSectionConfig clientSection)
        {
            var request = new RestRequest("Config/CustomFormAdmin/Section/UpdateV2", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(clientSection);

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            // The reply body must be a JSON number, since it is read straight into an int.
            return JsonConvert.DeserializeObject<int>(response.Content);
        }

        public CustomFormApiUpdateFieldConfig GetFieldById(int fieldId, string module)
        {
            return GetFieldByIdAsync(fieldId, module).Result;
        }

        public async Task<CustomFormApiUpdateFieldConfig> GetFieldByIdAsync(int fieldId, string module)
        {
            var request = new RestRequest($"Config/CustomFormAdmin/Field/{fieldId}");
            // The module restriction travels as a header, not in the path.
            request.AddHeader("validModule", module);
            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            return JsonConvert.DeserializeObject<CustomFormApiUpdateFieldConfig>(response.Content);
        }

        public CustomFormApiUpdateFieldConfig GetFieldByPath(string fieldPath, string module)
        {
            return GetFieldByPathAsync(fieldPath, module).Result;
        }

        public async Task<CustomFormApiUpdateFieldConfig> GetFieldByPathAsync(string fieldPath, string module)
        {
            // The field is addressed by path through a header, so the URL stays fixed whatever the
            // path text.
            var request = new RestRequest("Config/CustomFormAdmin/Field/Path");
            request.AddHeader("fieldPath", fieldPath);
            request.AddHeader("validModule", module);
            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            return JsonConvert.DeserializeObject<CustomFormApiUpdateFieldConfig>(response.Content);

        }

        public List<CustomFormApiUpdateFieldConfig> GetFieldsBySectionId(int sectionId, string module)
        {
            return GetFieldsBySectionIdAsync(sectionId, module).Result;
        }

        public async Task<List<CustomFormApiUpdateFieldConfig>> GetFieldsBySectionIdAsync(int sectionId, string module)
        {
            var request = new RestRequest($"Config/CustomFormAdmin/Field/Section/{sectionId}");
            request.AddHeader("validModule", module);

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            return JsonConvert.DeserializeObject<List<CustomFormApiUpdateFieldConfig>>(response.Content);
        }

        public List<CustomFormApiUpdateFieldConfig> GetFieldsBySectionPath(string sectionPath, string module)
        {
            return GetFieldsBySectionPathAsync(sectionPath, module).Result;
        }

        public async Task<List<CustomFormApiUpdateFieldConfig>> GetFieldsBySectionPathAsync(string sectionPath, string module)
        {
            // Same pattern as the field lookup by path: a fixed URL, with the section path and
            // module in headers.
            var request = new RestRequest("Config/CustomFormAdmin/Field/Section/Path");
            request.AddHeader("sectionPath", sectionPath);
            request.AddHeader("validModule", module);

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            return JsonConvert.DeserializeObject<List<CustomFormApiUpdateFieldConfig>>(response.Content);
        }

        public MsMessage CopyCustomFormFieldsTo(List<int> fieldIds, int sectionId)
        {
            return CopyCustomFormFieldsToAsync(fieldIds, sectionId).Result;
        }

        public async Task<MsMessage> CopyCustomFormFieldsToAsync(List<int> fieldIds, int sectionId)
        {
            // This POST carries no body; both inputs go in headers.
            var request = new RestRequest("Config/CustomFormAdmin/Fields/Copy", Method.POST);
            // The id list is turned into a JSON array string for the header, so ids 3 and 7 are
            // sent as "[3,7]".
            request.AddHeader("fieldIds", Newtonsoft.Json.JsonConvert.SerializeObject(fieldIds));
            request.AddHeader("copyToSectionId", sectionId.ToString());

            // The generic overload lets RestSharp deserialize the reply into MsMessage, which Data
            // then exposes.
            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodInfo.GetCurrentMethod());

            return response.Data;
        }

        public MsMessage MoveCustomFormFieldsTo(List<int> fieldIds, int sectionId)
        {
            return MoveCustomFormFieldsToAsync(fieldIds, sectionId).Result;
        }

        public async Task<MsMessage> MoveCustomFormFieldsToAsync(List<int> fieldIds, int sectionId)
        {
            // Differs from the copy call only in the route and in the header name for the target
            // section.
            var request = new RestRequest("Config/CustomFormAdmin/Fields/Move", Method.POST);
            request.AddHeader("fieldIds", Newtonsoft.Json.JsonConvert.SerializeObject(fieldIds));
            request.AddHeader("moveToSectionId", sectionId.ToString());

            var response = await this.ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodInfo.GetCurrentMethod());

            return response.Data;
        }

        public bool DeleteCustomFormFieldsHistory(List<int> fieldIds)
        {
            return DeleteCustomFormFieldsHistoryAsync(fieldIds).Result;
        }

        public async Task<bool> DeleteCustomFormFieldsHistoryAsync(List<int> fieldIds)
        {
            var request = new RestRequest("Config/CustomFormAdmin/Fields/History/Delete", Method.POST);
            // The ids use the same JSON array header format as copy and move.
            request.AddHeader("fieldIds", Newtonsoft.Json.JsonConvert.SerializeObject(fieldIds));

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            return response.IsSuccessful;
        }

        /// <summary>
        /// Blocking twin of the value update; the flags are passed through unchanged.
        /// </summary>
        public bool UpdateValuesViaApiJson(string updateJson, bool updateReadOnly, bool updateInvisible, bool updateLocked, bool append)
        {
            return UpdateValuesViaApiJsonAsync(updateJson, updateReadOnly, updateInvisible, updateLocked, append).Result;
        }

        public async Task<bool> UpdateValuesViaApiJsonAsync(string updateJson, bool updateReadOnly, bool updateInvisible, bool updateLocked, bool append)
        {
            // Unlike the other calls, this route sits under Common rather than
            // Config/CustomFormAdmin and writes form values rather than form layout.
            var request = new RestRequest("Common/CustomForm/Update", Method.POST);
            // Each flag is sent with bool.ToString, so the header values read True or False.
            request.AddHeader("updateReadOnly", updateReadOnly.ToString());
            request.AddHeader("updateInvisible", updateInvisible.ToString());
            request.AddHeader("updateLocked", updateLocked.ToString());
            request.AddHeader("append", append.ToString());

            // The caller's JSON text is handed to AddJsonBody as is; it is not parsed or checked
            // here.
            request.AddJsonBody(updateJson);

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodInfo.GetCurrentMethod());

            // Reports only whether the request succeeded; nothing in the reply is read.
            return response.IsSuccessful;
        }
    }
}
