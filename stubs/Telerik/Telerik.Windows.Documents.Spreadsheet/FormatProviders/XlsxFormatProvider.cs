// Stand-in for Telerik's XlsxFormatProvider
// (Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx), written from the calls of
// 001_RalreLiaWpf. ClosedXML reads and writes the xlsx file.
using System;
using System.IO;
using ClosedXML.Excel;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    public class XlsxFormatProvider
    {
        /// <summary>
        /// Reads the whole file; the stream may be closed afterwards. A file that is no xlsx (an old
        /// .xls, say) throws.
        /// </summary>
        public Workbook Import(Stream input, TimeSpan timeout) =>
            TimedWork.Run(() => new Workbook(new XLWorkbook(input)), timeout);

        public void Export(Workbook workbook, Stream output, TimeSpan timeout) =>
            TimedWork.Run(() =>
            {
                workbook.Book.SaveAs(output);
                return output;
            }, timeout);
    }
}
