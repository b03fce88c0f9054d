namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Asks for the change history of one kind (details, custom forms, links...) of the items a
    /// data source selects.
    /// </summary>
    public class HistoryReportRequest
    {
        public int ModuleId { get; set; }
        public HistoryReportType ReportType { get; set; } = HistoryReportType.Details;
        public ReportDataSource DataSource { get; set; } = new ReportDataSource();

        public HistoryReportRequest()
        {
        }

        public HistoryReportRequest(int moduleId)
        {
            ModuleId = moduleId;
        }
    }
}
