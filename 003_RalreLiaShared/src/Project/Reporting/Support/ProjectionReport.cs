namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Projects, week by week, when the items of a module become ready at a given rate, using a
    /// readiness tier. PreviousResult lets the server carry the last run forward.
    /// </summary>
    public class ProjectionReport
    {
        public int ModuleId { get; set; }
        public ReadinessTier ReadinessTier { get; set; } = new ReadinessTier();
        public ReportDataSource DataSource { get; set; } = new ReportDataSource();
        public int ItemsPerWeek { get; set; }
        public int LookAheadWeeks { get; set; }
        public ProjectionReportResult PreviousResult { get; set; }
    }
}
