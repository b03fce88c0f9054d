using System.Data;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// The history rows a history report returned.
    /// </summary>
    public class HistoryReportResult
    {
        public DataTable Data { get; set; }
    }
}
