// Stand-in for Telerik's spreadsheet CellSelection, ColumnSelection and ColumnWidth
// (Telerik.Windows.Documents.Spreadsheet.Model), written from the calls of 001_RalreLiaWpf.
// Values and styles go to the ClosedXML range underneath; reads take the range's first cell.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Telerik.Documents.Common.Model;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class CellSelection
    {
        private readonly IXLRange _range;

        internal CellSelection(IXLRange range)
        {
            _range = range;
        }

        public RangePropertyValue<ICellValue> GetValue() =>
            new RangePropertyValue<ICellValue>(CellValueFactory.FromCell(_range.FirstCell().Value));

        public RangePropertyValue<CellValueFormat> GetFormat() =>
            new RangePropertyValue<CellValueFormat>(new CellValueFormat(_range.FirstCell().Style.NumberFormat.Format));

        public void SetValue(ICellValue value) => _range.Value = CellValueFactory.ToCell(value);

        /// <summary>
        /// Text that reads as a number in the current culture is stored as a number.
        /// </summary>
        public void SetValue(string value) => SetValue(CellValueFactory.Parse(value));

        public void SetFormat(CellValueFormat format) => _range.Style.NumberFormat.Format = format.FormatString;

        public void SetFontFamily(ThemableFontFamily fontFamily) => _range.Style.Font.FontName = fontFamily.Name;

        public void SetFontSize(double fontSize) => _range.Style.Font.FontSize = fontSize;

        public void SetIsBold(bool isBold) => _range.Style.Font.Bold = isBold;

        public void SetForeColor(ThemableColor color) => _range.Style.Font.FontColor = color.ToXLColor();

        public void SetFill(IFill fill)
        {
            if (fill is PatternFill patternFill)
                _range.Style.Fill.BackgroundColor = patternFill.Color.ToXLColor();
        }

        public void SetIndent(int indent) => _range.Style.Alignment.Indent = indent;

        public void SetHorizontalAlignment(RadHorizontalAlignment alignment) =>
            _range.Style.Alignment.Horizontal = alignment switch
            {
                RadHorizontalAlignment.Left => XLAlignmentHorizontalValues.Left,
                RadHorizontalAlignment.Center => XLAlignmentHorizontalValues.Center,
                RadHorizontalAlignment.Right => XLAlignmentHorizontalValues.Right,
                _ => XLAlignmentHorizontalValues.Justify,
            };

        /// <summary>
        /// Center is the one vertical alignment there is.
        /// </summary>
        public void SetVerticalAlignment(RadVerticalAlignment alignment) =>
            _range.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

        /// <summary>
        /// The outer borders go round the whole selection, the inside ones between its rows and
        /// columns. A null border leaves that side as it is.
        /// </summary>
        public void SetBorders(CellBorders borders)
        {
            SetBorder(borders.Left, new[] { _range.FirstColumn() }, (b, s, c) => { b.LeftBorder = s; b.LeftBorderColor = c; });
            SetBorder(borders.Top, new[] { _range.FirstRow() }, (b, s, c) => { b.TopBorder = s; b.TopBorderColor = c; });
            SetBorder(borders.Right, new[] { _range.LastColumn() }, (b, s, c) => { b.RightBorder = s; b.RightBorderColor = c; });
            SetBorder(borders.Bottom, new[] { _range.LastRow() }, (b, s, c) => { b.BottomBorder = s; b.BottomBorderColor = c; });
            SetBorder(borders.InsideHorizontal, _range.Rows().Skip(1), (b, s, c) => { b.TopBorder = s; b.TopBorderColor = c; });
            SetBorder(borders.InsideVertical, _range.Columns().Skip(1), (b, s, c) => { b.LeftBorder = s; b.LeftBorderColor = c; });
            SetBorder(borders.DiagonalUp, new[] { _range }, (b, s, c) => { b.DiagonalUp = s != XLBorderStyleValues.None; b.DiagonalBorder = s; b.DiagonalBorderColor = c; });
            SetBorder(borders.DiagonalDown, new[] { _range }, (b, s, c) => { b.DiagonalDown = s != XLBorderStyleValues.None; b.DiagonalBorder = s; b.DiagonalBorderColor = c; });
        }

        private static void SetBorder(CellBorder border, IEnumerable<IXLRangeBase> parts, Action<IXLBorder, XLBorderStyleValues, XLColor> apply)
        {
            if (border == null)
                return;

            var style = border.Style switch
            {
                CellBorderStyle.Thin => XLBorderStyleValues.Thin,
                CellBorderStyle.Medium => XLBorderStyleValues.Medium,
                CellBorderStyle.Thick => XLBorderStyleValues.Thick,
                _ => XLBorderStyleValues.None,
            };
            foreach (var part in parts)
                apply(part.Style.Border, style, border.Color.ToXLColor());
        }
    }

    public class ColumnSelection
    {
        // Widths here are in pixels, in the xlsx file in characters of the default font: about
        // 7 pixels each plus 5 pixels of padding.
        private const double PixelsPerCharacter = 7;
        private const double Padding = 5;

        private readonly IXLColumn _column;

        internal ColumnSelection(IXLColumn column)
        {
            _column = column;
        }

        public void AutoFitWidth() => _column.AdjustToContents();

        public RangePropertyValue<ColumnWidth> GetWidth() =>
            new RangePropertyValue<ColumnWidth>(new ColumnWidth(_column.Width * PixelsPerCharacter + Padding, true));

        public void SetWidth(ColumnWidth width) =>
            _column.Width = Math.Max(0, (width.Value - Padding) / PixelsPerCharacter);
    }

    public class ColumnWidth
    {
        /// <summary>
        /// isCustom tells a width set by hand from a default one; the xlsx file marks every width
        /// set on a column as custom, so it is not kept.
        /// </summary>
        public ColumnWidth(double value, bool isCustom)
        {
            Value = value;
        }

        public double Value { get; }
    }
}
