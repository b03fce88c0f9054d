/*
 * Loads a CSV or XLSX file into Telerik worksheets and turns one worksheet into column
 * descriptors. Each descriptor holds a header name, two sample values and a column index.
 * PreviewExcelFile and ReloadExcelFile both return the workbook's sheets and its active sheet
 * through out parameters. Any path ending in "csv", in any letter case, goes to the CSV provider,
 * and every other path goes to the XLSX provider. PreviewExcelSheetHeaders then reads the names
 * and samples from whichever Worksheet it is given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace RalreLia.Wpf.ViewModel.Import;

public class ExcelImportHelper
{


    public static ObservableCollection<ImportDescriptor> PreviewExcelFile(string filepath,
        out ObservableCollection<Worksheet> workSheets, out Worksheet worksheet)
    {
        // A missing file raises FileNotFoundException before any parsing, so neither out parameter
        // is assigned on that path.
        if (!File.Exists(filepath))
            throw new FileNotFoundException("File not found", filepath);

        // The collection is returned as it is created here, so the sheets come back only through
        // the out parameters.
        var importDescriptors = new ObservableCollection<ImportDescriptor>();

        if (filepath.EndsWith("csv", StringComparison.OrdinalIgnoreCase))
        {
            var csvFormatProvider = new CsvFormatProvider();

            var lineNumber = 4; //only the first 4 lines are read for sampling
            string firstLines = "";
            using (var sr = new StreamReader(filepath))
            {
                while (sr.Peek() >= 0)
                {
                    // Every sampled line gets a newline, so the CSV provider sees separate rows.
                    firstLines += sr.ReadLine() + Environment.NewLine;
                    lineNumber--;
                    if (lineNumber == 0) break;
                }
            }

            // Only the sampled text is imported, so these worksheets hold at most four rows. The
            // import is allowed up to ten minutes.
            var wb = csvFormatProvider.Import(firstLines, TimeSpan.FromMinutes(10));
            workSheets = new ObservableCollection<Worksheet>(wb.Worksheets);
            worksheet  = wb.ActiveWorksheet;
        }
        else
        {
            var xlsxFormatProvider = new XlsxFormatProvider();

            using (Stream input = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                var workbook = xlsxFormatProvider.Import(input, TimeSpan.FromMinutes(10));
                workSheets = new ObservableCollection<Worksheet>(workbook.Worksheets);
                worksheet  = workbook.ActiveWorksheet;
            }
        }

        return importDescriptors;
    }
    
    public static IList<ImportDescriptor> ReloadExcelFile(string filepath, IList<ImportDescriptor> importDescriptors,
        out ObservableCollection<Worksheet> workSheets, out Worksheet worksheet)
    {
        if (!File.Exists(filepath))
            throw new FileNotFoundException("File not found", filepath);

       // The new list holds the same descriptor objects as the input, so changes made through
       // either list affect both.
       List<ImportDescriptor> resImportDescriptors = new List<ImportDescriptor>();
        foreach (var importDescriptor in importDescriptors)
        {
            resImportDescriptors.Add(importDescriptor);
        }

        if (filepath.EndsWith("csv", StringComparison.OrdinalIgnoreCase))
        {
            var csvFormatProvider = new CsvFormatProvider();
            // Unlike the preview, the whole CSV file is imported here through a stream.
            using (Stream input = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                var         workbook = csvFormatProvider.Import(input, TimeSpan.FromMinutes(10));
                workSheets = new ObservableCollection<Worksheet>(workbook.Worksheets);
                worksheet  = workbook.ActiveWorksheet;
            }
        }
        else
        {
            var xlsxFormatProvider = new XlsxFormatProvider();
            using (Stream input = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                var workbook = xlsxFormatProvider.Import(input, TimeSpan.FromMinutes(10));
                workSheets = new ObservableCollection<Worksheet>(workbook.Worksheets);
                worksheet  = workbook.ActiveWorksheet;
            }
        }

        // For each position i, if any input descriptor shares that entry's ColumnIndex, the name
        // and both samples at input position i are copied into entry i.
        for (int i = 0; i < resImportDescriptors.Count; i++)
        {
            foreach (var importDescriptor in importDescriptors)
            {
                if (importDescriptor.ColumnIndex == resImportDescriptors[i].ColumnIndex)
                {
                    resImportDescriptors[i].ImportColumnName = importDescriptors[i].ImportColumnName;
                    resImportDescriptors[i].SampleData1 = importDescriptors[i].SampleData1;
                    resImportDescriptors[i].SampleData2 = importDescriptors[i].SampleData2;
                }
            }
        }
        
        // The caller's list is returned, not the copied list.
        return importDescriptors;
    }

    public static ObservableCollection<ImportDescriptor> PreviewExcelSheetHeaders(Worksheet worksheet,
        bool skipFirstRow)
    {
        var importDescriptors = new ObservableCollection<ImportDescriptor>();

        // A null sheet gives an empty collection rather than an exception.
        if (worksheet == null)
            return importDescriptors;

        // With skipFirstRow true, the name comes from row 1 and the samples from rows 2 and 3.
        // With false, they come from rows 0, 1 and 2.
        var startRow = skipFirstRow ? 1 : 0;

        // The loop runs from column 0 to the used range's last column, so data that starts to the
        // right of the first column is covered. Empty cells give a null name or sample.
        for (var columnIndex = 0; columnIndex <= worksheet.UsedCellRange.ToIndex.ColumnIndex; columnIndex++)
        {
            // If the used range ends at column index 3, this runs four times and builds
            // descriptors with ColumnIndex 0 to 3 in order.
            importDescriptors.Add(new ImportDescriptor
            {
                ImportColumnName = worksheet
                    .Cells[startRow, columnIndex].GetValue()?.Value
                    .GetResultValueAsString(CellValueFormat.GeneralFormat),
                SampleData1 = worksheet.Cells[startRow + 1, columnIndex].GetValue()?.Value.GetResultValueAsString(CellValueFormat.GeneralFormat),
                SampleData2 = worksheet.Cells[startRow + 2, columnIndex].GetValue()?.Value.GetResultValueAsString(CellValueFormat.GeneralFormat),
                ColumnIndex = columnIndex
            });
        }

        return importDescriptors;
    }
}
