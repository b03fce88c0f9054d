using System;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// One email sent (or queued) for an item, as listed by the email reporting tier of a
    /// data-mining report; EmailId is the template it was built from.
    /// </summary>
    public class EmailSendReportItem
    {
        public int Id { get; set; }
        public int ModuleId { get; set; }
        public int InstanceId { get; set; }
        public int EmailId { get; set; }
        public string TemplateName { get; set; }
        public string EmailTo { get; set; }
        public string Subject { get; set; }
        public DateTime? ScheduleSendAt { get; set; }
        public DateTime? SentDate { get; set; }
        public bool IsSent { get; set; }
    }
}
