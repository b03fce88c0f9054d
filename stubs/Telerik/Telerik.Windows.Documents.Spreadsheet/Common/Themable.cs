// Stand-in for Telerik's themable colour and font family (Telerik.Documents.Common.Model), written
// from the calls of 001_RalreLiaWpf: a fixed WPF colour or font, no theme.
using System.Linq;
using System.Windows.Media;
using ClosedXML.Excel;

namespace Telerik.Documents.Common.Model
{
    public class ThemableColor
    {
        private readonly Color _color;

        public ThemableColor(Color color)
        {
            _color = color;
        }

        internal XLColor ToXLColor() => XLColor.FromArgb(_color.A, _color.R, _color.G, _color.B);
    }

    public class ThemableFontFamily
    {
        /// <summary>
        /// Keeps the first family name of the WPF source, e.g. "Segoe UI" of "Segoe UI, Arial" or
        /// of "pack://application:,,,/#Segoe UI".
        /// </summary>
        public ThemableFontFamily(FontFamily fontFamily)
        {
            Name = fontFamily.Source.Split('#').Last().Split(',')[0].Trim();
        }

        internal string Name { get; }
    }
}
