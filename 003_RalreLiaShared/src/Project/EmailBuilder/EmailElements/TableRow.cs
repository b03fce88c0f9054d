namespace RalreLia.Shared.Project.EmailBuilder.EmailElements
{
    /// <summary>
    /// One row of an email table; its cells share the twelve-column width between them.
    /// </summary>
    public class TableRow
    {
        public EmailElementStyles.TableRowStyle Style { get; set; } = new EmailElementStyles.TableRowStyle();
        public CellCollection Cells { get; set; } = new CellCollection();
    }
}
