namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// A computed report column: Expression is evaluated per row and shown under ColumnName.
    /// </summary>
    public class ExpressionColumn
    {
        public string ColumnName { get; set; }
        public string Expression { get; set; }
    }
}
