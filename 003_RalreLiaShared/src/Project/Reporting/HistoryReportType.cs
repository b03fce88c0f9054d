namespace RalreLia.Shared.Project.Reporting
{
    /// <summary>
    /// Lists history report types, numbered from 1, so 0 matches no member.
    /// </summary>
    public enum HistoryReportType
    {
        Details = 1,
        CustomForm = 2,
        TestSignOff = 3,
        Links = 4,
        Survey = 5,
    }
}
