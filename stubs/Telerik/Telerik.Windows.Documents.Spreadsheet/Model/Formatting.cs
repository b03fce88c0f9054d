// Stand-in for Telerik's spreadsheet fills, borders and alignments (IFill, PatternFill, CellBorder,
// CellBorders, CellBorderStyle, RadHorizontalAlignment, RadVerticalAlignment in
// Telerik.Windows.Documents.Spreadsheet.Model), written from the calls of 001_RalreLiaWpf.
using System.Windows.Media;
using Telerik.Documents.Common.Model;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>
    /// Only four of Telerik's border styles are defined here, while Telerik's CellBorderStyle also
    /// has dashed, dotted, double and hair styles.
    /// </summary>
    public interface IFill
    {
    }

    public class PatternFill : IFill
    {
        private PatternFill(ThemableColor color)
        {
            Color = color;
        }

        internal ThemableColor Color { get; }

        public static PatternFill CreateSolidFill(Color color) => new PatternFill(new ThemableColor(color));
    }

    public enum CellBorderStyle
    {
        None,
        Thin,
        Medium,
        Thick,
    }

    public class CellBorder
    {
        public CellBorder(CellBorderStyle style, ThemableColor color)
        {
            Style = style;
            Color = color;
        }

        internal CellBorderStyle Style { get; }

        internal ThemableColor Color { get; }
    }

    public class CellBorders
    {
        public CellBorders(CellBorder left, CellBorder top, CellBorder right, CellBorder bottom,
            CellBorder diagonalUp, CellBorder diagonalDown, CellBorder insideHorizontal, CellBorder insideVertical)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            DiagonalUp = diagonalUp;
            DiagonalDown = diagonalDown;
            InsideHorizontal = insideHorizontal;
            InsideVertical = insideVertical;
        }

        internal CellBorder Left { get; }
        internal CellBorder Top { get; }
        internal CellBorder Right { get; }
        internal CellBorder Bottom { get; }
        internal CellBorder DiagonalUp { get; }
        internal CellBorder DiagonalDown { get; }
        internal CellBorder InsideHorizontal { get; }
        internal CellBorder InsideVertical { get; }
    }

    public enum RadHorizontalAlignment
    {
        Left,
        Center,
        Right,
        Justify,
    }

    /// <summary>
    /// Telerik's RadVerticalAlignment also has Top, Bottom and Justify, but this stub has only
    /// Center, so no other vertical alignment can be written.
    /// </summary>
    public enum RadVerticalAlignment
    {
        Center,
    }
}
