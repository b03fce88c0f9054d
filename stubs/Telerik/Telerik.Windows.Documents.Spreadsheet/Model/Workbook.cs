// Stand-in for Telerik's spreadsheet Workbook (Telerik.Windows.Documents.Spreadsheet.Model),
// written from the calls of 001_RalreLiaWpf. The sheets live in a ClosedXML workbook.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Workbook
    {
        public Workbook()
            : this(new XLWorkbook())
        {
        }

        internal Workbook(XLWorkbook book)
        {
            Book = book;
            Worksheets = new WorksheetCollection(this);
        }

        internal XLWorkbook Book { get; }

        public WorksheetCollection Worksheets { get; }

        /// <summary>
        /// The sheet whose tab the file marks active, else the first sheet.
        /// </summary>
        public Worksheet ActiveWorksheet =>
            Worksheets.FirstOrDefault(w => w.Sheet.TabActive) ?? Worksheets.FirstOrDefault();

        public WorkbookHistory History { get; } = new WorkbookHistory();

        /// <summary>
        /// The model keeps no layout of its own, so there is nothing to hold back or redo.
        /// </summary>
        public void SuspendLayoutUpdate()
        {
        }

        public void ResumeLayoutUpdate()
        {
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly XLWorkbook _book;
        private readonly List<Worksheet> _sheets;

        internal WorksheetCollection(Workbook workbook)
        {
            _book = workbook.Book;
            _sheets = _book.Worksheets.Select(s => new Worksheet(s)).ToList();
        }

        /// <summary>
        /// Adds a sheet named SheetN with the first free N.
        /// </summary>
        public Worksheet Add()
        {
            int n = _sheets.Count + 1;
            while (_book.Worksheets.Contains("Sheet" + n))
                n++;

            var sheet = new Worksheet(_book.Worksheets.Add("Sheet" + n));
            _sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator<Worksheet> GetEnumerator() => _sheets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Undo history switch. The stand-in records no undo steps either way.
    /// </summary>
    public class WorkbookHistory
    {
        public bool IsEnabled { get; set; } = true;
    }
}
