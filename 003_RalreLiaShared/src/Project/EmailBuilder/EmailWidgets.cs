/*
 * Turns each email widget into an HTML fragment for a cell of an email table. Each ToHtml reads
 * the widget's own style together with table-wide defaults from table.Style, such as the default
 * font, custom font and default font color. Button and Image also ask the table for the cell
 * holding the widget, then scale that cell's available width by their own percentage width. Text
 * and URLs from the user are HTML-encoded before they go into markup. The only exception is
 * Paragraph text when markdown is enabled. The JsonDerivedType attributes let a list of
 * EmailWidget values keep each concrete widget type through JSON.
 */
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.EmailBuilder.Enums;
using RalreLia.Shared.Project.EmailBuilder.Support;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text.Json.Serialization;

#nullable disable
namespace RalreLia.Shared.Project.EmailBuilder.EmailWidgets
    {
        /// <summary>
        /// Discriminators for polymorphic JSON; a widget type missing here serializes and
        /// deserializes only as the plain base EmailWidget.
        /// </summary>
        [JsonDerivedType(typeof(Button), "Button")]
        [JsonDerivedType(typeof(Image), "Image")]
        [JsonDerivedType(typeof(Paragraph), "Paragraph")]
        [JsonDerivedType(typeof(Spacer), "Spacer")]
        [JsonDerivedType(typeof(Divider), "Divider")]
        [JsonDerivedType(typeof(Title), "Title")]
        [JsonDerivedType(typeof(WrapperContent), "WrapperContent")]
        public class EmailWidget : IHtmlComponent
        {
            /// <summary>
            /// The base output is a non-breaking space, so a widget with no markup of its own still
            /// fills its cell with visible content.
            /// </summary>
            public virtual string ToHtml(EmailElements.Table table)
            {
                return "&nbsp;";
            }
        }
        /// <summary>
        /// Ties each widget to its style type; the new() constraint is what lets the default Style
        /// be created here.
        /// </summary>
        public abstract class EmailWidget<TStyle> : EmailWidget
            where TStyle : EmailWidgetStyles.WidgetStyle, new()
        {
            public virtual TStyle Style { get; set; } = new TStyle();
        }
        public class Button : EmailWidget<EmailWidgetStyles.ButtonStyle>
        {
            public string ButtonText { get; set; } = "";
            public string ActionUrl { get; set; } = "";
            public override EmailWidgetStyles.ButtonStyle Style { get; set; } = new EmailWidgetStyles.ButtonStyle();

            /// <summary>
            /// Emits two renderings of one button. Outlook (mso) clients get a VML rect or
            /// roundrect, sized in pixels, inside conditional comments. Every other client gets a
            /// styled block anchor. Both must be derived from the same width, height and radius so
            /// that they match.
            /// </summary>
            public override string ToHtml(EmailElements.Table table)
            {
                var border_style = Style.BorderStyle.GetStyle();
                var border_radius = $"border-radius: {Style.CornerRadius.IntValue}px; ";

                // A BorderLineStyle whose value is 0 counts as no border. Otherwise the thickest
                // side drives the single VML stroke weight, since VML has one stroke for all four
                // sides; thicknesses 1, 2, 1, 1 give 2.
                var maxBorderWidth = (int)Style.BorderStyle.BorderLineStyle == 0 ? 0 : new List<int>()
                {
                    Style.BorderStyle.BorderThickness.Top,
                    Style.BorderStyle.BorderThickness.Bottom,
                    Style.BorderStyle.BorderThickness.Left,
                    Style.BorderStyle.BorderThickness.Right
                }.Max();

                // VML needs stroke turned off explicitly, or a default outline is drawn.
                var borderParam = maxBorderWidth > 0 ? @"stroke=""t""" : @"stroke=""f""";
                var borderParam2 = maxBorderWidth > 0 ? $@"strokeweight=""{maxBorderWidth}pt""" : "";

                var backgroundColor = Style.ButtonColor.GetStyle();
                var alignment = Style.Alignment.GetAlignAsName();
                var fontStyle = Style.FontStyle.GetStyle(table.Style.DefaultFont, table.Style.CustomFont, table.Style.DefaultFontColor.GetSafeColorHex());
                var padding = $"padding-bottom:{Style.Padding.Bottom}px; padding-top:{Style.Padding.Top}px; ";
                var padding2 = $"padding-left: {Style.Padding.Left}px; padding-right: {Style.Padding.Right}px; ";

                var parentOfButton = table.GetParentCell(this);
                // Example: a parent cell with 600 available and ButtonWidth 50 gives 600 / 100.0 *
                // 50 = 300 px for the VML shape, while the HTML link uses width:50%.
                var actualWidth = (parentOfButton.GetAvailableWidth(table) / 100.0) * Style.ButtonWidth.IntValue;
                var buttonWidth = $"width:{Style.ButtonWidth.IntValue}%; ";

                // The pixel heights are 16 times the percentage noted on each line (16 × 1.5 =
                // 24). The default case uses 19.0 rather than 19.2.
                var lineHeight = Style.LineHeight.IntValue switch
                {
                    2 => 24.0,// 150%
                    3 => 28.8,// 180%
                    4 => 32.0,//200%
                    _ => 19.0,// 120% //Default Rendering
                };
                var lineHeightParam = $"line-height: {lineHeight}px;";

                // The VML shape has no content sizing, so its height is built by hand. For line
                // height 19, font 16, top and bottom borders of 1 and paddings of 5, it is max(19,
                // 16) + 1 + 1 + 5 + 5 + 2 = 33.
                var buttonHeight = Math.Max(lineHeight, Style.FontStyle.FontSize.IntValue)
                    + Style.BorderStyle.BorderThickness.Top + Style.BorderStyle.BorderThickness.Bottom + Style.Padding.Top + Style.Padding.Bottom + 2;
                // With width 300, height 33 and radius 4, the arc size is 4 / 33 × 100 ≈ 12.1
                // percent.
                var actualArcSize = GetArcSize(actualWidth, buttonHeight, Style.CornerRadius.IntValue);
                var letterSpacingParam = Style.LetterSpacing.IntValue > 0 ? $" letter-spacing: {Style.LetterSpacing.IntValue}px; " : " letter-spacing: normal; ";
                // A blank URL is replaced by a fixed default address, and the replacement is
                // stored on the widget, so ActionUrl stays changed after rendering.
                if (string.IsNullOrWhiteSpace(ActionUrl)) ActionUrl = "https://www.ralrelia.com";
                // Encoded once and used for both the VML href and the anchor href.
                var actionUrlAttr = WebUtility.HtmlEncode(ActionUrl);
                var buttonTextHtml = WebUtility.HtmlEncode(ButtonText);
                var arcsizeParam = actualArcSize > 0 ? $@"arcsize=""{actualArcSize}%""" : "";
                // Only a positive arc size uses roundrect; VML rect takes no arcsize attribute.
                var prefixType = actualArcSize > 0 ? "roundrect" : "rect";
                var fontColor = Style.FontStyle.FontColor.GetSafeColorHex();
                // A font color that resolves to empty or whitespace falls back to the table's
                // default font color.
                if (string.IsNullOrWhiteSpace(fontColor)) fontColor = table.Style.DefaultFontColor.GetSafeColorHex();

                // The VML opening tags sit inside an mso conditional comment and are closed by the
                // matching conditional comment after the anchor. The prefixType used in both must
                // stay the same so that the VML elements pair up.
                return $@"
                <div class=""alignment"" align=""{alignment}"">
                    <!--[if mso]>
                        <v:{prefixType} xmlns:v=""urn:schemas-microsoft-com:vml"" xmlns:w=""urn:schemas-microsoft-com:office:word"" href=""{actionUrlAttr}"" style=""width:{actualWidth}px;height:{buttonHeight}px;v-text-anchor:middle;"" {arcsizeParam} {borderParam} {borderParam2} strokecolor=""{Style.BorderStyle.BorderColor.GetSafeColorHex()}"" fillcolor=""{Style.ButtonColor.GetSafeColorHex()}"">
                        <w:anchorlock/>
                        <v:textbox inset=""0px,0px,0px,0px"">
                        <center dir=""false"" style=""color:{fontColor}; {Style.FontStyle.GetFontFamily(table.Style.DefaultFont, table.Style.CustomFont)} font-size:{Style.FontStyle.FontSize.IntValue}px;"">
                    <![endif]-->
                <a class=""button"" href=""{actionUrlAttr}"" target=""_blank"" style=""{backgroundColor} {border_style} {border_radius} {fontStyle} display:block; mso-border-alt:none; {padding} text-align:center;text-decoration:none; {buttonWidth} word-break:keep-all;"">
                    <span style=""word-break: break-word; {padding2} font-size: {Style.FontStyle.FontSize.IntValue}px; display: inline-block; {letterSpacingParam}"">
                        <span style=""word-break: break-word; {lineHeightParam}"">
                            {buttonTextHtml}
                        </span>
                    </span>
                </a>
                <!--[if mso]></center></v:textbox></v:{prefixType}><![endif]-->
                </div>
            ";
            }
            /// <summary>
            /// VML arcsize is the corner radius as a percentage of the shorter side, capped at 100.
            /// A radius of 20 on a 300 × 33 button gives 20 / 33 × 100 ≈ 60.6, and a radius of 50
            /// gives 151.5, capped to 100.
            /// </summary>
            public double GetArcSize(double width, double height, double cornerRadius)
            {
                var smallestSideSize = Math.Min(width, height);
                return Math.Min(100, (cornerRadius / smallestSideSize) * 100);
            }
        }
        public class Divider : EmailWidget<EmailWidgetStyles.DividerStyle>
        {
            /// <summary>
            /// The divider is a nested presentation table. The outer cell carries the padding and
            /// the inner table takes LineWidth percent of it. The inner cell's top border is the
            /// visible line, and font-size and line-height of 1px keep the cell from adding height.
            /// </summary>
            public override string ToHtml(EmailElements.Table table)
            {
                return $@"
                <table class=""divider_block block-1"" width=""100%"" border=""0"" cellpadding=""0"" cellspacing=""0"" role=""presentation"" style=""mso-table-lspace: 0pt; mso-table-rspace: 0pt;"">
                    <tbody>
                        <tr>
                            <td class=""pad"" style=""{Style.Padding.GetFourPartStyle()}"">
                                <div class=""alignment"" align=""{Style.LineAlignment.GetAlignAsName()}"">
                                    <table border=""0"" cellpadding=""0"" cellspacing=""0"" role=""presentation"" width=""{Style.LineWidth.IntValue}%"" style=""mso-table-lspace: 0pt; mso-table-rspace: 0pt;"">
                                        <tbody>
                                            <tr>
                                                <td class=""divider_inner"" style=""font-size: 1px; line-height: 1px; border-top: {Style.LineThickness.IntValue}px {Style.LineType} {Style.LineColor.GetSafeColorHex()};"">
                                                    <span style=""word-break: break-word;"">{'\u200A'}</span>
                                                </td>
                                            </tr>
                                        </tbody>
                                    </table>
                                </div>
                            </td>
                        </tr>
                    </tbody>
                </table>
";
            }
            public override EmailWidgetStyles.DividerStyle Style { get; set; } = new EmailWidgetStyles.DividerStyle();
        }
        public class Image : EmailWidget<EmailWidgetStyles.ImageStyle>
        {
            public string ImgUrl { get; set; } = "";
            public string AltText { get; set; } = "";
            public string ActionUrl { get; set; } = "";
            public override EmailWidgetStyles.ImageStyle Style { get; set; } = new EmailWidgetStyles.ImageStyle();
            /// <summary>
            /// Output is an image in a max-width wrapper. An image with a link gets the same markup
            /// inside an anchor.
            /// </summary>
            public override string ToHtml(EmailElements.Table table)
            {
                //Calculates the resulting 'computed' width of the widget based on the parent container width and this widgets width style. 
                var actualWidth = (table.GetParentCell(this).GetAvailableWidth(table) / 100.0) * Style.ImageWidth.IntValue;
                var borderRadius = "";
                // A border-radius is added only when the corner radius style reports that a radius
                // is set.
                if (Style.CornerRadius.HasRadius())
                {
                    borderRadius = Style.CornerRadius.GetStyle();
                }

                var alignment = Style.ImageAlignment.GetAlignAsName();
                var imgUrlAttr = WebUtility.HtmlEncode(ImgUrl);
                var altTextAttr = WebUtility.HtmlEncode(AltText);
                var actionUrlAttr = WebUtility.HtmlEncode(ActionUrl);
                var innerContent = "";
                // Only a null or empty ActionUrl leaves the image without a link.
                if (string.IsNullOrEmpty(ActionUrl))
                {
                    innerContent = $@"
                    <div class=""alignment"" align=""{alignment}"" style=""line-height:10px"">
                        <div class=""fullWidth"" style=""max-width: {actualWidth}px;"">
                            <img src=""{imgUrlAttr}"" style=""display: block; height: auto; border: 0; width: 100%; {borderRadius}"" width=""{actualWidth}"" alt=""{altTextAttr}"" title=""{altTextAttr}"" height=""auto"">
                        </div>
                    </div>
                    ";
                }
                else
                {
                    innerContent = $@"
                    <div class=""alignment"" align=""{alignment}"" style=""line-height:10px"">
                        <div class=""fullWidth"" style=""max-width: {actualWidth}px;"">
                            <a href=""{actionUrlAttr}"" target=""_blank"" style=""outline:none"" tabindex=""-1"">
                                <img src=""{imgUrlAttr}"" style=""display: block; height: auto; border: 0; width: 100%; {borderRadius}"" width=""{actualWidth}"" alt=""{altTextAttr}"" title=""{altTextAttr}"" height=""auto"">
                            </a>
                        </div>
                    </div>
                    ";
                }

                return innerContent;
            }
        }
        public class Paragraph : EmailWidget<EmailWidgetStyles.ParagraphStyle>
        {
            public string Text { get; set; } = "";
            public override EmailWidgetStyles.ParagraphStyle Style { get; set; } = new EmailWidgetStyles.ParagraphStyle();
            public override string ToHtml(EmailElements.Table table)
            {
                // The widget's own font, when it is not Default, overrides the table's custom or
                // global font.
                var fontFamily = EmailLookups.GetFontFamily(table.Style.DefaultFont, Style.FontStyle.FontFamily, table.Style.CustomFont);
                // Used when the weight is not in the lookup table, so unknown weights render as
                // the thinnest weight.
                var fontWeight = "font-weight: 100;";
                if (EmailLookups.FontWeights.TryGetValue(Style.FontStyle.FontWeight, out var weight))
                {
                    fontWeight = weight.Html;
                }
                
                var fontColorRaw = Style.FontStyle.FontColor.GetSafeColorHex();
                if (string.IsNullOrWhiteSpace(fontColorRaw)) fontColorRaw = table.Style.DefaultFontColor.GetSafeColorHex();

                var color = "color: " + fontColorRaw + ";";
                var fontSize = $"font-size: {Style.FontStyle.FontSize.IntValue}px;";
                var letterSpacing = $"letter-spacing: {Style.LetterSpacing.IntValue}px;";
                var textAlign = "text-align: " + WebUtility.HtmlEncode(Style.TextAlign.ToLower()) + ";";
                // The percentage sets line height for most clients. The mso-line-height-alt value
                // gives Outlook a pixel height: 16 times the percentage, for example 16 × 1.8 =
                // 28.8.
                var lineHeight = Style.LineHeight.IntValue switch
                {
                    2 => "line-height: 150%; mso-line-height-alt: 24px;",
                    3 => "line-height: 180%; mso-line-height-alt: 28.8px;",
                    4 => "line-height: 200%; mso-line-height-alt: 32px;",
                    _ => "line-height: 120%; mso-line-height-alt: 19.2px;"//default rendering
                };
                
                // Plain text is encoded and then has CR removed and LF turned into <br>, so
                // "a\r\nb" becomes "a<br>b"; markdown text is inserted exactly as stored.
                var textContent = Style.EnableMarkdown.BoolValue ? Text : WebUtility.HtmlEncode(Text).Replace("\r", "").Replace("\n", "<br>");
                return @$"
            <div style="" {color} direction:ltr; {fontFamily} {fontSize} {fontWeight} {letterSpacing} {lineHeight} {textAlign}"">
                <p style=""margin: 0;"">
                    {textContent}
                </p>
            </div>
            ";
            }
        }
        public class Spacer : EmailWidget<EmailWidgetStyles.SpacerStyle>
        {

            public new EmailWidgetStyles.SpacerStyle Style { get; set; } = new EmailWidgetStyles.SpacerStyle();
            public override string ToHtml(EmailElements.Table table)
            {
                // Height and line-height are set to the same pixel value, and the one-pixel font
                // size keeps the hair space from making the block taller than that.
                return $@"<div class=""spacer_block block-1"" style=""height:{Style.Height.IntValue}px;line-height:{Style.Height.IntValue}px;font-size:1px;"">{'\u200A'}</div>";
            }
        }
        public class Title : EmailWidget<EmailWidgetStyles.TitleStyle>
        {
            public string Text { get; set; } = string.Empty;
            public override EmailWidgetStyles.TitleStyle Style { get; set; } = new EmailWidgetStyles.TitleStyle();

            public override string ToHtml(EmailElements.Table table)
            {
                // Unlike Paragraph, this takes family, weight and color together from the font
                // style's GetStyle, passing the table defaults as fallbacks.
                var fontFamily = Style.FontStyle.GetStyle(table.Style.DefaultFont, table.Style.CustomFont, table.Style.DefaultFontColor.GetSafeColorHex());

                var titleTag = Style.TitleSize.ToLower();
                // The tag is written unencoded as an element name, so only letters and digits are
                // allowed; "H2" becomes h2, while "" or "h2 x" becomes h1.
                if (titleTag.Length == 0 || !titleTag.All(char.IsLetterOrDigit)) titleTag = "h1";
                var letterSpacing = $"letter-spacing: {Style.LetterSpacing.IntValue}px;";
                var textAlign = "text-align: " + WebUtility.HtmlEncode(Style.TextAlign.ToLower());
                // The Outlook pixel heights are 32 times the percentage, for example 32 × 1.2 =
                // 38.4.
                var lineHeight = Style.LineHeight.IntValue switch
                {
                    2 => "line-height: 150%; mso-line-height-alt: 48px;",
                    3 => "line-height: 180%; mso-line-height-alt: 57.6px;",
                    4 => "line-height: 200%; mso-line-height-alt: 64px;",
                    _ => "line-height: 120%; mso-line-height-alt: 38.4px;"//default rendering
                };
                var textContent = WebUtility.HtmlEncode(Text).Replace("\r", "").Replace("\n", "<br>");

                return @$"
            <{titleTag} style=""margin: 0; {fontFamily} direction: ltr; {letterSpacing} {lineHeight} {textAlign}; margin-top: 0; margin-bottom: 0; "">
                <span style=""word-break: break-word;"">
                    {textContent}
                </span>
            </{titleTag}> 
            ";
            }
        }

        public class WrapperContent : EmailWidget<EmailWidgetStyles.WrapperStyle>
        {
            public new EmailWidgetStyles.WrapperStyle Style { get; set; } = new EmailWidgetStyles.WrapperStyle();

            /// <summary>
            /// Returns nothing, so a wrapper adds no markup by itself.
            /// </summary>
            public override string ToHtml(EmailElements.Table table)
            {
                /*
                 * Wrappers don't have a 'ToHtml' method, as child widgets are nested html that cannot be easily shown when generating the wrapper widget html.
                 */
                return "";
            }
        }
    }
