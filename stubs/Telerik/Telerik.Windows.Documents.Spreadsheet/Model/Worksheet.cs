// Stand-in for Telerik's spreadsheet Worksheet, its cell and column indexers and CellRange
// (Telerik.Windows.Documents.Spreadsheet.Model), written from the calls of 001_RalreLiaWpf.
// Indexes are zero-based here and one-based in the ClosedXML sheet underneath.
using ClosedXML.Excel;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Worksheet
    {
        internal Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
            Cells = new WorksheetCells(sheet);
            Columns = new WorksheetColumns(sheet);
        }

        internal IXLWorksheet Sheet { get; }

        public string Name => Sheet.Name;

        public WorksheetCells Cells { get; }

        public WorksheetColumns Columns { get; }

        /// <summary>
        /// From the first to the last cell that holds a value. An empty sheet gives a range of no
        /// rows and no columns.
        /// </summary>
        public CellRange UsedCellRange
        {
            get
            {
                IXLRange used = Sheet.RangeUsed();
                if (used == null)
                    return new CellRange(0, 0, -1, -1);

                return new CellRange(used.RangeAddress.FirstAddress.RowNumber - 1, used.RangeAddress.FirstAddress.ColumnNumber - 1,
                    used.RangeAddress.LastAddress.RowNumber - 1, used.RangeAddress.LastAddress.ColumnNumber - 1);
            }
        }
    }

    public class WorksheetCells
    {
        private readonly IXLWorksheet _sheet;

        internal WorksheetCells(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public CellSelection this[int rowIndex, int columnIndex] => this[rowIndex, columnIndex, rowIndex, columnIndex];

        public CellSelection this[int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex] =>
            new CellSelection(_sheet.Range(fromRowIndex + 1, fromColumnIndex + 1, toRowIndex + 1, toColumnIndex + 1));
    }

    public class WorksheetColumns
    {
        private readonly IXLWorksheet _sheet;

        internal WorksheetColumns(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public ColumnSelection this[int columnIndex] => new ColumnSelection(_sheet.Column(columnIndex + 1));
    }

    public class CellRange
    {
        private readonly int _fromRowIndex;
        private readonly int _fromColumnIndex;
        private readonly int _toRowIndex;
        private readonly int _toColumnIndex;

        public CellRange(int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex)
        {
            _fromRowIndex = fromRowIndex;
            _fromColumnIndex = fromColumnIndex;
            _toRowIndex = toRowIndex;
            _toColumnIndex = toColumnIndex;
        }

        public int RowCount => _toRowIndex - _fromRowIndex + 1;

        public int ColumnCount => _toColumnIndex - _fromColumnIndex + 1;

        public CellIndex ToIndex => new CellIndex(_toColumnIndex);
    }

    /// <summary>A cell's place in the sheet; only the column is read.</summary>
    public class CellIndex
    {
        public CellIndex(int columnIndex)
        {
            ColumnIndex = columnIndex;
        }

        public int ColumnIndex { get; }
    }
}
