namespace RalreLia.Shared.Project.EmailBuilder.EmailElements
{
    /// <summary>
    /// One cell of a row, holding a single widget.
    /// </summary>
    public class TableCell
    {
        public EmailElementStyles.TableCellStyle Style { get; set; } = new EmailElementStyles.TableCellStyle();
        public EmailWidgets.EmailWidget Content { get; set; }

        /// <summary>
        /// The pixel width left for the cell's content: the cell's share of the table width, less
        /// the cell's left and right padding, never below zero.
        /// </summary>
        public double GetAvailableWidth(Table table)
        {
            var tableWidth = table?.Style?.Width?.IntValue ?? 0;
            var width = tableWidth * Style.GetWidthAsPercent() / 100.0;
            width -= Style.Padding.Left + Style.Padding.Right;
            return width < 0 ? 0 : width;
        }
    }
}
