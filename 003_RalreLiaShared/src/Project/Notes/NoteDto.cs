using System;

namespace RalreLia.Shared.Project.Notes
{
    /// <summary>
    /// A note on an item as read back from the server, or sent to edit one. AlertUserNames is a
    /// comma separated list of the users to alert about the note.
    /// </summary>
    public class NoteDto
    {
        public int NoteId { get; set; }
        public int InstanceId { get; set; }
        public string Note { get; set; }
        public int ProcessId { get; set; }
        public int SubProcessId { get; set; }
        public bool IsPublic { get; set; }
        public string AlertUserNames { get; set; }
        public Guid AddedByUserId { get; set; }
        public string AddedBy { get; set; }
        public DateTime LastModifiedDate { get; set; }

        /// <summary>
        /// An item that a note refers to, which the notes panel can open.
        /// </summary>
        public class ItemLink
        {
            public int ModuleId { get; set; }
            public int InstanceId { get; set; }
        }
    }
}
