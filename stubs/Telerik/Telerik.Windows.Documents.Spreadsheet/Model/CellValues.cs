// Stand-in for Telerik's spreadsheet cell values and value formats (ICellValue, NumberCellValue,
// CellValueFactory, CellValueFormat in Telerik.Windows.Documents.Spreadsheet.Model), written from
// the calls of 001_RalreLiaWpf. Numbers are formatted by ExcelNumberFormat (ClosedXML's own).
using System.Globalization;
using ClosedXML.Excel;
using ExcelNumberFormat;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public interface ICellValue
    {
        string RawValue { get; }

        string GetResultValueAsString(CellValueFormat format);
    }

    /// <summary>
    /// A number, dates included (as OLE Automation dates).
    /// </summary>
    public class NumberCellValue : ICellValue
    {
        internal NumberCellValue(double value)
        {
            Value = value;
        }

        internal double Value { get; }

        public string RawValue => Value.ToString(CultureInfo.CurrentCulture);

        public string GetResultValueAsString(CellValueFormat format) =>
            new NumberFormat(format.IsGeneral ? "General" : format.FormatString).Format(Value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Text; booleans and error values read from a file come as their text too.
    /// </summary>
    internal class TextCellValue : ICellValue
    {
        internal TextCellValue(string value)
        {
            RawValue = value;
        }

        public string RawValue { get; }

        public string GetResultValueAsString(CellValueFormat format) => RawValue;
    }

    internal class EmptyCellValue : ICellValue
    {
        public string RawValue => string.Empty;

        public string GetResultValueAsString(CellValueFormat format) => string.Empty;
    }

    public static class CellValueFactory
    {
        public static ICellValue ToTextCellValue(string value) => new TextCellValue(value);

        /// <summary>
        /// Text that reads as a finite number in the current culture gives a number, empty text
        /// an empty value, any other text stays text.
        /// </summary>
        internal static ICellValue Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
                return new EmptyCellValue();

            if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double number) && double.IsFinite(number))
                return new NumberCellValue(number);

            return new TextCellValue(value);
        }

        internal static ICellValue FromCell(XLCellValue value)
        {
            if (value.IsBlank)
                return new EmptyCellValue();

            if (value.IsUnifiedNumber)
                return new NumberCellValue(value.GetUnifiedNumber());

            return new TextCellValue(value.IsText ? value.GetText() : value.ToString(CultureInfo.CurrentCulture));
        }

        internal static XLCellValue ToCell(ICellValue value) => value switch
        {
            NumberCellValue number => number.Value,
            TextCellValue text => text.RawValue,
            _ => Blank.Value,
        };
    }

    public class CellValueFormat
    {
        public static readonly CellValueFormat GeneralFormat = new CellValueFormat("General");

        public CellValueFormat(string formatString)
        {
            FormatString = formatString ?? string.Empty;
        }

        public string FormatString { get; }

        internal bool IsGeneral => FormatString.Length == 0 || FormatString == "General";
    }
}
