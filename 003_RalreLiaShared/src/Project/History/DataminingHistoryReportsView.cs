/*
 * Record of one saved version of a report, with its stored JSON and who changed it when.
 */
using System;

namespace RalreLia.Shared.Project.History
{
    public class DataminingHistoryReportsView
    {
        public int ReportId { get; set; }
        public int HistoryId { get; set; }
        public int ProjectId { get; set; }
        public int ModuleId { get; set; }
        public bool IsPublic { get; set; }
        public string ReportName { get; set; }
        public string Description { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
        public Guid ModifiedById { get; set; }
        public string ReportJson { get; set; }

        /// <summary>
        /// Formats ModifiedDate with the "G" pattern (the current culture's short date plus long
        /// time) and appends " - " and ModifiedBy; a null ModifiedBy leaves the text ending in " -
        /// ".
        /// </summary>
        public string ModifiedTitle
        {
            get
            {
                return $"{ModifiedDate:G} - {ModifiedBy}";
            }
        }

        public DataminingHistoryReportsView()
        {
        }
    }
}
