namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// A report column rendered as a button on the web views; the url may hold field masks filled
    /// in per row.
    /// </summary>
    public class WebButtonColumn
    {
        public string ColumnName { get; set; }
        public string ButtonLabel { get; set; }
        public string Url { get; set; }
    }
}
