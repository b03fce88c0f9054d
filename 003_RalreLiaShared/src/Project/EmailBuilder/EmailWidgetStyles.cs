/*
 * Style settings for each email widget, stored as nested style objects that the widgets in
 * EmailWidgets read one by one while building their HTML. Every setting starts from a default
 * instance, so a widget's style is never null after construction or after deserializing JSON that
 * omits a setting. The JsonDerivedType attributes on the base class record which concrete style a
 * serialized entry is. The base GetStyle deliberately emits nothing, so widget CSS is always
 * composed inside each widget's ToHtml.
 */
using RalreLia.Shared.Project.EmailBuilder.Enums;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Border = RalreLia.Shared.Project.EmailBuilder.EmailElementStyles.BorderStyle;
using FontStyle = RalreLia.Shared.Project.EmailBuilder.EmailElementStyles.FontStyle;
namespace RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles
    {
        /// <summary>
        /// Each attribute maps a concrete style to its type discriminator, so a WidgetStyle-typed
        /// value serialized with System.Text.Json round-trips as the right subclass; a new style
        /// class needs its own line here to deserialize as itself.
        /// </summary>
        [JsonDerivedType(typeof(ButtonStyle), "ButtonStyle")]
        [JsonDerivedType(typeof(DividerStyle), "DividerStyle")]
        [JsonDerivedType(typeof(ImageStyle), "ImageStyle")]
        [JsonDerivedType(typeof(ParagraphStyle), "ParagraphStyle")]
        [JsonDerivedType(typeof(SpacerStyle), "SpacerStyle")]
        [JsonDerivedType(typeof(TableWidgetStyle), "TableWidgetStyle")]
        [JsonDerivedType(typeof(TitleStyle), "TitleStyle")]
        [JsonDerivedType(typeof(WrapperStyle), "WrapperStyle")]
        public abstract class WidgetStyle : EmailElementStyles.EmailStyle
        {
            /// <summary>
            /// Returns an empty string for every widget style, because widgets build their CSS from
            /// the individual sub-styles rather than from one style string.
            /// </summary>
            public override string GetStyle()
            {
                return "";
            }
        }
        /// <summary>
        /// Has no settings; it gives the table widget a concrete style type and a discriminator.
        /// </summary>
        public class TableWidgetStyle : WidgetStyle
        {
        }
        public class ButtonStyle : WidgetStyle
        {
            /// <summary>
            /// Read by Button as a percentage of the parent cell's available width, not as pixels.
            /// </summary>
            public EmailElementStyles.IntValueStyle ButtonWidth { get; set; } = new EmailElementStyles.IntValueStyle();
            public EmailElementStyles.AlignmentStyle Alignment { get; set; } = new EmailElementStyles.AlignmentStyle();
            public FontStyle FontStyle { get; set; } = new FontStyle();
            public EmailElementStyles.ColorStyle ButtonColor { get; set; } = new EmailElementStyles.ColorStyle();
            /// <summary>
            /// Button treats this as a code: 2, 3 and 4 pick taller line heights, and any other
            /// value gives the default.
            /// </summary>
            public EmailElementStyles.IntValueStyle LineHeight { get; set; } = new EmailElementStyles.IntValueStyle();
            public EmailElementStyles.IntValueStyle LetterSpacing { get; set; } = new EmailElementStyles.IntValueStyle();
            public Border BorderStyle { get; set; } = new Border();

            public EmailElementStyles.IntValueStyle CornerRadius { get; set; } = new EmailElementStyles.IntValueStyle();

            /// <summary>
            /// Button reads the four sides separately, using top and bottom on the link and left
            /// and right on the inner span.
            /// </summary>
            public EmailElementStyles.UniformIntPxStyle Padding { get; set; } = new EmailElementStyles.UniformIntPxStyle("padding");
        }
        public class DividerStyle : WidgetStyle
        {
            /// <summary>
            /// Divider writes this enum's member name, unchanged, as the CSS border-top style
            /// keyword.
            /// </summary>
            public DividerLineTypes LineType { get; set; }
            public EmailElementStyles.IntValueStyle LineThickness { get; set; } = new EmailElementStyles.IntValueStyle();
            public EmailElementStyles.ColorStyle LineColor { get; set; } = new EmailElementStyles.ColorStyle();
            public EmailElementStyles.IntValueStyle LineWidth { get; set; } = new EmailElementStyles.IntValueStyle();
            public EmailElementStyles.AlignmentStyle LineAlignment { get; set; } = new EmailElementStyles.AlignmentStyle();
            public EmailElementStyles.UniformIntPxStyle Padding { get; set; } = new EmailElementStyles.UniformIntPxStyle("padding");
        }
        public class ImageStyle : WidgetStyle
        {
            public EmailElementStyles.IntValueStyle ImageWidth { get; set; } = new EmailElementStyles.IntValueStyle();
            public EmailElementStyles.AlignmentStyle ImageAlignment { get; set; } = new EmailElementStyles.AlignmentStyle();
            public EmailElementStyles.CornerRadiusStyle CornerRadius { get; set; } = new EmailElementStyles.CornerRadiusStyle();
        }
        public class ParagraphStyle : WidgetStyle
        {
            /// <summary>
            /// When true, Paragraph outputs Text without HTML encoding or newline conversion.
            /// </summary>
            public EmailElementStyles.BoolValueStyle EnableMarkdown { get; set; } = new EmailElementStyles.BoolValueStyle(false);
            public FontStyle FontStyle { get; set; } = new FontStyle();
            /// <summary>
            /// Lowercased and HTML-encoded by the widget before being used as the CSS text-align
            /// value.
            /// </summary>
            public string TextAlign { get; set; } = "Left";
            public EmailElementStyles.IntValueStyle LineHeight { get; set; } = new EmailElementStyles.IntValueStyle();
            public EmailElementStyles.IntValueStyle LetterSpacing { get; set; } = new EmailElementStyles.IntValueStyle();
        }
        public class SpacerStyle : WidgetStyle
        {
            public EmailElementStyles.IntValueStyle Height { get; set; } = new EmailElementStyles.IntValueStyle();
        }
        public class TitleStyle : WidgetStyle
        {
            /// <summary>
            /// Lowercased and used as the heading element name; Title falls back to h1 when it is
            /// empty or holds anything other than letters and digits.
            /// </summary>
            public string TitleSize { get; set; } = "H1";
            public FontStyle FontStyle { get; set; } = new FontStyle();
            public string TextAlign { get; set; } = "Left";
            public EmailElementStyles.IntValueStyle LineHeight { get; set; } = new EmailElementStyles.IntValueStyle();
            public EmailElementStyles.IntValueStyle LetterSpacing { get; set; } = new EmailElementStyles.IntValueStyle();
        }
        public class WrapperStyle : WidgetStyle
        {
        }
    }
