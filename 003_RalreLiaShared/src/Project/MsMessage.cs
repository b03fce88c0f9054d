using System;
using System.Collections.Generic;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project
{
    /// <summary>
    /// A status message: the answer of most update calls, a notification from the server, and the
    /// alert the client shows. Header is the one-line summary and Content the detail. A message
    /// with a ClientWindowId belongs to that window; 0 means the main window.
    /// </summary>
    public class MsMessage
    {
        public string Header { get; set; }
        public string Content { get; set; }
        public MsMessageStatus Status { get; set; }
        public int ClientWindowId { get; set; }

        /// <summary>
        /// Whether the client also keeps the message in its notification side bar.
        /// </summary>
        public bool AddToSideBar { get; set; } = true;
        public bool Highlight { get; set; }
        public DateTime TimeStamp { get; set; } = DateTime.Now;

        /// <summary>
        /// Set on messages that came from the server's message store, so a client can tell which it
        /// has already shown.
        /// </summary>
        public int? ServerMessageId { get; set; }
        public int ProjectId { get; set; }
        public int? ModuleId { get; set; }

        /// <summary>
        /// The item a message is about, or the id of what a create call made.
        /// </summary>
        public int InstanceId { get; set; }

        /// <summary>
        /// A free value that a call hands back beside the text, e.g. a new project id.
        /// </summary>
        public object Tag { get; set; }
        public Dictionary<string, string> ExtData { get; set; }

        public MsMessage()
        {
        }

        public MsMessage(string header) : this(header, MsMessageStatus.Info)
        {
        }

        public MsMessage(string header, MsMessageStatus status)
        {
            Header = header;
            Status = status;
        }

        public MsMessage(string header, MsMessageStatus status, int clientWindowId) : this(header, status)
        {
            ClientWindowId = clientWindowId;
        }

        /// <summary>
        /// Header with detail text, at Info status.
        /// </summary>
        public MsMessage(string header, string content) : this(header, content, MsMessageStatus.Info)
        {
        }

        public MsMessage(string header, string content, MsMessageStatus status) : this(header, status)
        {
            Content = content;
        }

        public bool IsSuccess()
        {
            return Status == MsMessageStatus.Success;
        }

        /// <summary>
        /// The glyph (icon font) that stands for the status.
        /// </summary>
        public string FontIcon => Status switch
        {
            MsMessageStatus.Success => "\uF058",
            MsMessageStatus.Warning => "\uF071",
            MsMessageStatus.Error => "\uF057",
            MsMessageStatus.Exception => "\uF06A",
            _ => "\uF05A"
        };

        public string GetColorHex()
        {
            return Status switch
            {
                MsMessageStatus.Success => "#28A745",
                MsMessageStatus.Warning => "#FFC107",
                MsMessageStatus.Error => "#DC3545",
                MsMessageStatus.Exception => "#DC3545",
                _ => "#1E90FF"
            };
        }
    }
}
