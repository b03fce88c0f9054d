// Stand-in for Telerik UI for WPF, written from this program's calls: the grid's streaming
// export to an xlsx or csv file, writing the visible columns and rows as shown (xlsx through
// ClosedXML).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using ClosedXML.Excel;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView.SpreadsheetStreamingExport
{
    public enum SpreadStreamExportFormat
    {
        Xlsx,
        Csv,
    }

    /// <summary>Writes the exported cells; the stand-in writes plain values.</summary>
    public class SpreadStreamExportRenderer
    {
    }

    /// <summary>Exports what a grid shows (visible columns, rows after filter and sort) to a file.</summary>
    public class GridViewSpreadStreamExport
    {
        private readonly GridViewDataControl _grid;

        public GridViewSpreadStreamExport(GridViewDataControl grid)
        {
            _grid = grid;
        }

        public bool ShowLoadingIndicatorWhileAsyncExport { get; set; }

        public SpreadStreamExportFormat ExportFormat { get; set; }

        public event AsyncCompletedEventHandler AsyncExportCompleted;

        /// <summary>
        /// This stub ignores the renderer and never reads ShowLoadingIndicatorWhileAsyncExport;
        /// Telerik writes cells through the renderer and, when that flag is true, shows a busy
        /// indicator over the grid while exporting.
        /// </summary>
        public void RunExportAsync(string fileName, SpreadStreamExportRenderer renderer)
        {
            var table = ReadGrid();
            var format = ExportFormat;
            var dispatcher = _grid.Dispatcher;
            Task.Run(() =>
            {
                Exception error = null;
                try
                {
                    if (format == SpreadStreamExportFormat.Csv)
                    {
                        WriteCsv(fileName, table);
                    }
                    else
                    {
                        WriteXlsx(fileName, table);
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                dispatcher.BeginInvoke(new Action(() => AsyncExportCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null))));
            });
        }

        private List<string[]> ReadGrid()
        {
            var columns = _grid.Columns
                .Where(c => c.Visibility == Visibility.Visible)
                .OrderBy(c => c.DisplayIndex)
                .ToList();
            var rows = new List<string[]> { columns.Select(c => Convert.ToString(c.Header, CultureInfo.CurrentCulture) ?? string.Empty).ToArray() };
            foreach (var item in _grid.Items)
            {
                rows.Add(columns.Select(c => CellText(c, item)).ToArray());
            }

            return rows;
        }

        private static string CellText(GridViewColumn column, object item)
        {
            if (column is not GridViewBoundColumnBase bound || string.IsNullOrEmpty(bound.DataMemberPath))
            {
                return string.Empty;
            }

            var value = FilterEngine.GetValue(item, bound.DataMemberPath);
            if (value == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(bound.DataFormatString) && value is IFormattable formattable)
            {
                var format = bound.DataFormatString.StartsWith("{", StringComparison.Ordinal) ? bound.DataFormatString : "{0:" + bound.DataFormatString + "}";
                return string.Format(CultureInfo.CurrentCulture, format, formattable);
            }

            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private static void WriteCsv(string fileName, List<string[]> rows)
        {
            var text = new StringBuilder();
            foreach (var row in rows)
            {
                text.AppendLine(string.Join(",", row.Select(v => v.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + v.Replace("\"", "\"\"") + "\"" : v)));
            }

            File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
        }

        private static void WriteXlsx(string fileName, List<string[]> rows)
        {
            using var book = new XLWorkbook();
            var sheet = book.AddWorksheet("Sheet1");
            for (var r = 0; r < rows.Count; r++)
            {
                for (var c = 0; c < rows[r].Length; c++)
                {
                    sheet.Cell(r + 1, c + 1).Value = rows[r][c];
                }
            }

            book.SaveAs(fileName);
        }
    }
}
