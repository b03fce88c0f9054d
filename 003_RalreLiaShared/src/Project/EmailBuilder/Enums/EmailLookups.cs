/*
 * Lookup tables that pair each font family and font weight enum value with a CSS declaration and a
 * matching WPF name. They also contain the rule for choosing which font family CSS an email
 * element gets. Widgets read the Html half of a pair when building markup. The font family choice
 * combines a global font, an optional custom font string and an element-level font, in that order
 * of increasing priority.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Enums
{
    public class EmailLookups
    {
        /// <summary>
        /// Html holds a complete CSS declaration ending in a semicolon, ready to go into a style
        /// attribute. Wpf holds the family or weight name for the matching WPF setting.
        /// </summary>
        public struct HtmlToWpfPair
        {
            public string Html;
            public string Wpf;

            public HtmlToWpfPair(string html, string wpf)
            {
                Html = html;
                Wpf = wpf;
            }
        }

        /// <summary>
        /// Default and Tahoma map to the same stack, so the two are indistinguishable in output.
        /// </summary>
        public static Dictionary<FontFamilies, HtmlToWpfPair> FontList = new()
        {
            { FontFamilies.Default, new HtmlToWpfPair(html: "font-family:Tahoma, Verdana, Segoe, sans-serif;", wpf: "Tahoma") },
            { FontFamilies.Arial, new HtmlToWpfPair(html: "font-family:Arial, 'Helvetica Neue', Helvetica, sans-serif;", wpf: "Arial") },
            { FontFamilies.Verdana, new HtmlToWpfPair(html: "font-family:Verdana, Geneva, sans-serif;", wpf: "Verdana") },
            { FontFamilies.Tahoma, new HtmlToWpfPair(html: "font-family:Tahoma, Verdana, Segoe, sans-serif;", wpf: "Tahoma") },
            { FontFamilies.TrebuchetMS, new HtmlToWpfPair(html: "font-family:'Trebuchet MS', 'Lucida Grande', 'Lucida Sans Unicode', 'Lucida Sans', Tahoma, sans-serif;", wpf: "Trebuchet MS") },
            { FontFamilies.Helvetica, new HtmlToWpfPair(html: "font-family:'Helvetica Neue', Helvetica, Arial, sans-serif;", wpf: "Helvetica") },
            { FontFamilies.TimesNewRoman, new HtmlToWpfPair(html: "font-family:TimesNewRoman, 'Times New Roman', Times, Baskerville, Georgia, serif;", wpf: "Times New Roman") },
            { FontFamilies.Georgia, new HtmlToWpfPair(html: "font-family:Georgia, Times, 'Times New Roman', serif;", wpf: "Georgia") },
            { FontFamilies.CourierNew, new HtmlToWpfPair(html: "font-family:'Courier New', Courier, 'Lucida Sans Typewriter', 'Lucida Typewriter', monospace;", wpf: "Courier New") },
            { FontFamilies.Lucida, new HtmlToWpfPair(html: "font-family:'Lucida Sans Unicode', 'Lucida Grande', 'Lucida Sans', Geneva, Verdana, sans-serif;", wpf: "Lucida Sans Unicode") }
        };
        /// <summary>
        /// Keys are the enum values, and each Html value is the matching numeric CSS weight.
        /// </summary>
        public static Dictionary<FontWeights, HtmlToWpfPair> FontWeights = new()
        {
            { Enums.FontWeights.Thin, new HtmlToWpfPair(html: "font-weight: 100;", wpf: "Thin") },
            { Enums.FontWeights.Light, new HtmlToWpfPair(html: "font-weight: 300;", wpf: "Light") },
            { Enums.FontWeights.Regular, new HtmlToWpfPair(html: "font-weight: 400;", wpf: "Regular") },
            { Enums.FontWeights.Bold, new HtmlToWpfPair(html: "font-weight: 700;", wpf: "Bold") },
            { Enums.FontWeights.Black, new HtmlToWpfPair(html: "font-weight: 900;", wpf: "Black") },
        };

        /// <summary>
        /// Always returns a full "font-family:...;" declaration. A non-Default localFont wins. Next
        /// comes a non-blank customFont, and last the globalFont entry.
        /// </summary>
        public static string GetFontFamily(FontFamilies globalFont, FontFamilies localFont, string customFont)
        {
            string fontFamily;

            if (string.IsNullOrWhiteSpace(customFont))
            {
                // A globalFont missing from the table falls back to the Default entry instead of
                // throwing.
                fontFamily = FontList.TryGetValue(globalFont, out var val) ? val.Html : FontList[FontFamilies.Default].Html;
            }
            else
            {
                // Every semicolon is removed and one is added back at the end. A bare name such as
                // Open Sans, with no trailing semicolon, is quoted and becomes "font-family:'Open
                // Sans';". An input ending in a semicolon, such as "Foo, serif;", is treated as a
                // list and stays unquoted, giving "font-family:Foo, serif;".
                fontFamily = customFont.Replace(";", string.Empty).Trim();
                if (!customFont.TrimEnd().EndsWith(";") && !fontFamily.StartsWith("font-family")) fontFamily = $"'{fontFamily}'";
                if (!fontFamily.StartsWith("font-family")) fontFamily = "font-family:" + fontFamily;
                fontFamily += ";";
            }

            // Checked last, so an element-level font overrides even a custom font set on the
            // table.
            if (localFont != FontFamilies.Default && FontList.TryGetValue(localFont, out var localFontVal))
            {
                fontFamily = localFontVal.Html;
            }

            return fontFamily;
        }

    }
}
