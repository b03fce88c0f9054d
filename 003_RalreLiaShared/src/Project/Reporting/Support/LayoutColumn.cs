namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Layout of one report column, matched by its prefixed name: the header group it sits under
    /// and its display format.
    /// </summary>
    public class LayoutColumn
    {
        public string PrefixedName { get; set; }
        public string ColumnGroupName { get; set; }
        public string DataFormatString { get; set; }

        public LayoutColumn()
        {
        }

        public LayoutColumn(LayoutColumn column)
        {
            PrefixedName = column.PrefixedName;
            ColumnGroupName = column.ColumnGroupName;
            DataFormatString = column.DataFormatString;
        }
    }
}
