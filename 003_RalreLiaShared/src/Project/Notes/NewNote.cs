/*
 * Holds the values needed to create a note: the target instance, text, process and optional
 * sub-process, date, user, visibility and alert names. Each of the three constructors sets
 * InstanceIds to a new empty list, so callers can add to it without a null check. The
 * parameterless one leaves every other member at its default.
 */
using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Notes
{
    public class NewNote
    {
        public int InstanceId { get; set; }
        public List<int> InstanceIds { get; set; }
        public string NoteText { get; set; }
        public bool IsPublic { get; set; }

        public int ProcessId { get; set; }
        
        public int? SubProcessId { get; set; }
        
        public DateTime? NoteDate { get; set; }
        
        public Guid? UserId { get; set; }
        
        public string AlertUserNames { get; set; }

        public string ImpersonateUser { get; set; }

        public NewNote()
        {
            InstanceIds = [];
        }

        public NewNote(int instanceId, string noteText, int processId, int? subProcessId, DateTime? noteDate, Guid? userId)
        {
            InstanceIds = [];
            InstanceId = instanceId;
            NoteText = noteText;
            ProcessId = processId;
            SubProcessId = subProcessId;
            NoteDate = noteDate;
            UserId = userId;
        }

        /// <summary>
        /// Copies from an existing NoteDto: Note becomes NoteText, LastModifiedDate becomes
        /// NoteDate and AddedByUserId becomes UserId. IsPublic, AlertUserNames and ImpersonateUser
        /// keep their defaults, and a null argument throws NullReferenceException at the first
        /// read.
        /// </summary>
        public NewNote(NoteDto oldNoteDto)
        {
            InstanceIds = [];
            InstanceId = oldNoteDto.InstanceId;
            NoteText = oldNoteDto.Note;
            ProcessId = oldNoteDto.ProcessId;
            SubProcessId = oldNoteDto.SubProcessId;
            NoteDate = oldNoteDto.LastModifiedDate;
            UserId = oldNoteDto.AddedByUserId;
        }
    }
}
