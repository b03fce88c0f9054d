/*
 * Holds one row of a settings table with up to ten text columns, and joins the first columns of
 * the row into one pipe-separated string.
 */
using RalreLia.Shared.Extensions;

namespace RalreLia.Shared.Project.CustomForms;
    public class SettingTableRow
    {
        public int RowId { get; set; }
        public string Col1 { get; set; }
        public string Col2 { get; set; }
        public string Col3 { get; set; }
        public string Col4 { get; set; }
        public string Col5 { get; set; }
        public string Col6 { get; set; }
        public string Col7 { get; set; }
        public string Col8 { get; set; }
        public string Col9 { get; set; }
        public string Col10 { get; set; }

        public SettingTableRow(int rowId)
        {
            RowId = rowId;
        }

        public string GetDelimitedData(int columnCount)
        {
            // Zero or negative counts give an empty string instead of a row.
            if (columnCount <= 0) return "";

            // Every count above 9 uses all ten columns. Null columns become empty text, so Col1
            // "a", Col2 null and Col3 "c" with count 3 give "a||c".
            var row = columnCount switch
            {
                1 => Col1 ?? "",
                2 => $"{Col1}|{Col2}",
                3 => $"{Col1}|{Col2}|{Col3}",
                4 => $"{Col1}|{Col2}|{Col3}|{Col4}",
                5 => $"{Col1}|{Col2}|{Col3}|{Col4}|{Col5}",
                6 => $"{Col1}|{Col2}|{Col3}|{Col4}|{Col5}|{Col6}",
                7 => $"{Col1}|{Col2}|{Col3}|{Col4}|{Col5}|{Col6}|{Col7}",
                8 => $"{Col1}|{Col2}|{Col3}|{Col4}|{Col5}|{Col6}|{Col7}|{Col8}",
                9 => $"{Col1}|{Col2}|{Col3}|{Col4}|{Col5}|{Col6}|{Col7}|{Col8}|{Col9}",
                _ => $"{Col1}|{Col2}|{Col3}|{Col4}|{Col5}|{Col6}|{Col7}|{Col8}|{Col9}|{Col10}"
            };

            // There was no real content in this row
            if (string.IsNullOrWhiteSpace(row.Replace("|", "").TrimSafe())) return "";

            // Reached only when some column holds non-blank text. A row such as "| |" for three
            // blank columns has already returned "" above.
            return row;
        }
    }
