using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Notes;
using Newtonsoft.Json;
using RestSharp;

namespace RalreLia.Api.Modules.Shared
{
    /// <summary>
    /// Reads and changes the notes on items of one module.
    /// </summary>
    public class Notes
    {
        private ModuleType ModuleType { get; }
        private ApiClient ApiClient { get; }

        public Notes(ModuleType module, ApiClient apiClient)
        {
            ApiClient = apiClient;
            ModuleType = module;
        }

        /// <summary>
        /// Get Notes
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public ObservableCollection<NoteDto> GetNotes(int instanceId)
        {
            return GetNotesAsync(instanceId).Result;
        }

        /// <summary>
        /// Get Notes - Async
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<NoteDto>> GetNotesAsync(int instanceId)
        {
            // No method is given, so RestSharp's default of GET is used.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Notes/{instanceId}");
            var response = await ApiClient.ExecuteTaskAsync<List<NoteDto>>(request, MethodBase.GetCurrentMethod());
            // The constructor throws ArgumentNullException if response.Data is null, for example
            // on a failed or unreadable response, so a failure surfaces as an exception rather
            // than as an empty collection.
            return new ObservableCollection<NoteDto>(response.Data);
        }

        /// <summary>
        /// Add Note
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="noteText"></param>
        /// <param name="processId"></param>
        /// <param name="subProcessId"></param>
        /// <returns></returns>
        public MsMessage AddNote(int instanceId, string noteText, int processId, int? subProcessId)
        {
            // The sync method is named AddNote, but the async one it calls is AddAsync, an
            // overload of the NewNote version.
            return AddAsync(instanceId, noteText, processId, subProcessId).Result;
        }

        /// <summary>
        /// Add Note - Async
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="noteText"></param>
        /// <param name="processId"></param>
        /// <param name="subProcessId"></param>
        /// <returns></returns>
        public async Task<MsMessage> AddAsync(int instanceId, string noteText, int processId, int? subProcessId)
        {
            // Builds a NewNote and sends it on the single-note route; a null subProcessId is
            // passed through as it is.
            return await AddAsync(new NewNote
            {
                InstanceId = instanceId,
                NoteText = noteText,
                ProcessId = processId,
                SubProcessId = subProcessId
            });
        }

        /// <summary>
        /// Add new note
        /// </summary>
        /// <param name="note"></param>
        /// <returns></returns>
        public MsMessage AddNewNote(NewNote note)
        {
            // Sync wrapper named AddNewNote for the NewNote overload of AddAsync.
            return AddAsync(note).Result;
        }

        /// <summary>
        /// Add new note - Async
        /// </summary>
        /// <param name="note"></param>
        /// <returns></returns>
        public async Task<MsMessage> AddAsync(NewNote note)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Notes/Add", Method.POST)
            { RequestFormat = DataFormat.Json };
            request.AddJsonBody(note);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Add Many Notes
        /// </summary>
        /// <param name="notes"></param>
        /// <returns></returns>
        public MsMessage AddMany(List<NewNote> notes)
        {
            return AddManyAsync(notes).Result;
        }

        /// <summary>
        /// Add Many Notes - Async
        /// </summary>
        /// <param name="notes"></param>
        /// <returns></returns>
        public async Task<MsMessage> AddManyAsync(List<NewNote> notes)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Notes/AddMany", Method.POST)
            { RequestFormat = DataFormat.Json };

            // All the notes go in one request and come back as one MsMessage, not one per note.
            request.AddJsonBody(notes);

            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Update Note
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="noteId"></param>
        /// <param name="note"></param>
        /// <returns></returns>
        public MsMessage Update(int instanceId, int noteId, string note)
        {
            // Only the instance id, note id and text are set; any other NoteDto fields are sent
            // with their default values.
            return UpdateAsync(new NoteDto
            {
                InstanceId = instanceId,
                NoteId = noteId,
                Note = note,
            }).Result;
        }

        /// <summary>
        /// Update Note
        /// </summary>
        /// <param name="note"></param>
        /// <returns></returns>
        public MsMessage Update(NoteDto note)
        {
            return UpdateAsync(note).Result;
        }

        /// <summary>
        /// Update Note - Async
        /// </summary>
        /// <param name="note"></param>
        /// <returns></returns>
        public async Task<MsMessage> UpdateAsync(NoteDto note)
        {
            var request = new RestRequest(ModuleTypeHelper.GetModuleRouteName(ModuleType) + "/Notes/Update", Method.POST)
            { RequestFormat = DataFormat.Json };
            request.AddJsonBody(note);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }

        /// <summary>
        /// Remove Note
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public MsMessage Remove(int instanceId, int noteId)
        {
            return RemoveAsync(instanceId, noteId).Result;
        }

        /// <summary>
        /// Remove Note - Async
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public async Task<MsMessage> RemoveAsync(int instanceId, int noteId)
        {
            // Uses HTTP DELETE with both ids in the path and no body.
            var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Notes/Remove/{instanceId}/{noteId}", Method.DELETE);
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(request, MethodBase.GetCurrentMethod());
            return response.Data;
        }
    }
}
