using System.Linq;

namespace RalreLia.Shared.Project.EmailBuilder.EmailElements
{
    /// <summary>
    /// An email table: rows of cells, each cell holding one widget. Style.Width is the table width
    /// in pixels.
    /// </summary>
    public class Table
    {
        public EmailElementStyles.TableStyle Style { get; set; } = new EmailElementStyles.TableStyle();
        public RowCollection Rows { get; set; } = new RowCollection();

        /// <summary>
        /// The cell that holds the widget, or null when the widget is not in this table.
        /// </summary>
        public TableCell GetParentCell(EmailWidgets.EmailWidget widget)
        {
            return Rows?
                .Where(row => row?.Cells != null)
                .SelectMany(row => row.Cells)
                .FirstOrDefault(cell => ReferenceEquals(cell?.Content, widget));
        }
    }
}
