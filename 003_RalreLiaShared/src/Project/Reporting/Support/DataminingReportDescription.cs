using System;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// The saved identity of a data-mining report: name, owner, sharing flags and the web
    /// endpoints it is published on. The WebUrl values are filled in by the server.
    /// </summary>
    public class DataminingReportDescription
    {
        public int ReportId { get; set; }
        public int ModuleId { get; set; }

        /// <summary>
        /// The report a split report runs for the rows picked in it; 0 when there is none.
        /// </summary>
        public int DetailReportId { get; set; }
        public string ReportName { get; set; }
        public string Description { get; set; }
        public string InfoTag { get; set; }

        public bool IsPublic { get; set; }
        public bool IsMyReport { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsBuiltIn { get; set; }

        public Guid CreatedById { get; set; }
        public string OwnedBy { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime? LastModifiedDate { get; set; }

        /// <summary>
        /// The portal wrapper a published report is shown in, if any.
        /// </summary>
        public int? PortalWrapperId { get; set; }

        public bool EnableWebEndpoint { get; set; }
        public bool EnableWebEndpointAnon { get; set; }
        public bool EnableJsonEndpoint { get; set; }
        public bool EnableJsonEndpointAnon { get; set; }
        public string EndpointAccessKey { get; set; }

        public string WebUrlById { get; set; }
        public string WebUrlName { get; set; }
        public string WebUrlJsonEndpoint { get; set; }
        public string WebUrlJsonEndpointAnon { get; set; }

        /// <summary>
        /// Names the client session that ran the report, for the server's logs.
        /// </summary>
        public string ApiInstanceName { get; set; }
    }
}
