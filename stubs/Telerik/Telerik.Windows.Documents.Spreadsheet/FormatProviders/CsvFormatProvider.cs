// Stand-in for Telerik's CsvFormatProvider
// (Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv), written from the calls of
// 001_RalreLiaWpf: comma-separated text, fields optionally in double quotes, read into one sheet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ClosedXML.Excel;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv
{
    public class CsvFormatProvider
    {
        public Workbook Import(Stream input, TimeSpan timeout)
        {
            using var reader = new StreamReader(input, Encoding.UTF8, true, 4096, true);
            return Import(reader.ReadToEnd(), timeout);
        }

        /// <summary>
        /// Fills Sheet1 from the text; fields that read as numbers become numbers.
        /// </summary>
        public Workbook Import(string input, TimeSpan timeout) =>
            TimedWork.Run(() =>
            {
                var workbook = new Workbook();
                Worksheet sheet = workbook.Worksheets.Add();
                List<List<string>> rows = ReadRows(input);
                for (int r = 0; r < rows.Count; r++)
                {
                    for (int c = 0; c < rows[r].Count; c++)
                    {
                        if (rows[r][c].Length > 0)
                            sheet.Cells[r, c].SetValue(rows[r][c]);
                    }
                }
                return workbook;
            }, timeout);

        /// <summary>
        /// Splits the text into rows of fields. A quoted field may hold commas, line breaks and
        /// doubled quotes (""), which stand for one quote.
        /// </summary>
        private static List<List<string>> ReadRows(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    field.Append(c);
                }
            }

            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
