// Stand-in for Telerik UI for WPF, written from this program's calls: the grid's streaming
// export to an xlsx or csv file, writing the visible columns and rows as shown.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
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
            using var stream = File.Create(fileName);
            using var zip = new ZipArchive(stream, ZipArchiveMode.Create);
            Write(zip, "[Content_Types].xml",
                "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
            Write(zip, "_rels/.rels",
                "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            Write(zip, "xl/workbook.xml",
                "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                + "<sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
            Write(zip, "xl/_rels/workbook.xml.rels",
                "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
            var sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            foreach (var row in rows)
            {
                sheet.Append("<row>");
                foreach (var value in row)
                {
                    sheet.Append("<c t=\"inlineStr\"><is><t xml:space=\"preserve\">").Append(SecurityElement.Escape(value)).Append("</t></is></c>");
                }

                sheet.Append("</row>");
            }

            sheet.Append("</sheetData></worksheet>");
            Write(zip, "xl/worksheets/sheet1.xml", sheet.ToString());
        }

        private static void Write(ZipArchive zip, string name, string content)
        {
            using var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false));
            writer.Write(content);
        }
    }
}
