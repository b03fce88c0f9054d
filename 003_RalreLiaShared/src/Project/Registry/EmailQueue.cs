using System;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// One email in the send queue, sent or waiting.
    /// </summary>
    public class EmailQueue
    {
        public int EmailCentreId { get; set; }
        public int ModuleId { get; set; }
        public int InstanceId { get; set; }
        public string EmailTo { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime? ScheduleSendAt { get; set; }
        public DateTime? SentDate { get; set; }
        public bool IsSent { get; set; }
    }
}
