/*
 * Checks the exact HTML that two builders produce from in-memory designs, with no server or I/O
 * involved. The email tests place each widget in one standard table, so its width, default font
 * and default colour are fixed and known. The portal tests build page elements, rows and designs
 * directly and compare their ToHtml output, either whole or by fragment. They also round-trip a
 * design through PortalPageDesignTools and check that Deserialize returns an empty design for bad
 * or foreign JSON.
 */
using System.Drawing;
using RalreLia.Shared.Project.EmailBuilder;
using RalreLia.Shared.Project.EmailBuilder.EmailElements;
using RalreLia.Shared.Project.EmailBuilder.Enums;
using EmailElementStyles = RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using EmailWidgets = RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Shared.Project.Portal;
using Xunit;

namespace RalreLia.Tests.Shared
{
    /// <summary>
    /// HTML the email template builder and the portal page designer produce from their designs.
    /// </summary>
    public class HtmlBuildingTests
    {
        // ---------- Email builder ----------

        /// <summary>A 600px table with one row holding the widget in a 9-of-12 cell padded 10px each side (430px free).</summary>
        private static Table EmailTable(EmailWidgets.EmailWidget widget)
        {
            // The widget must sit inside a table row cell, because widgets read their free width,
            // font and colour from this table, not from themselves.
            var table = new Table();
            table.Style.Width = new EmailElementStyles.IntValueStyle(600);
            // Red shows up as #FF0000 in later assertions, which proves that a widget with no
            // colour of its own takes the table's colour.
            table.Style.DefaultFontColor = new EmailElementStyles.ColorStyle(Color.Red);
            table.Style.DefaultFont = FontFamilies.Georgia;
            var cell = new TableCell { Content = widget };
            // This cell width is in twelfths of the table, so 9 gives 600 * 9 / 12 = 450px. The
            // 10px padding on each side leaves 430px.
            cell.Style.Width = 9;
            cell.Style.Padding.Left = 10;
            cell.Style.Padding.Right = 10;
            var row = new TableRow();
            row.Cells.Add(cell);
            table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// An empty ActionUrl must give an image with no link. A non-empty one wraps the image in
        /// an anchor, with its ampersands encoded.
        /// </summary>
        [Theory]
        [InlineData("", false)]
        [InlineData("https://go/?a=1&b=2", true)]
        public void EmailImage_SizesFromItsCell_EncodesAttributes_AndLinksOnlyWithAnActionUrl(string actionUrl, bool linked)
        {
            var image = new EmailWidgets.Image { ImgUrl = "https://x/a.png?s=1&t=2", AltText = "A \"b\"", ActionUrl = actionUrl };
            // With a width of 50, the image's max-width becomes half of the cell's 430px free
            // width, so the next assertion expects 215px.
            image.Style.ImageWidth.IntValue = 50;

            var html = image.ToHtml(EmailTable(image));

            Assert.Contains("max-width: 215px;", html);
            // The ampersand in the query string must come out as &amp; inside the attribute. The
            // quotes in AltText likewise become &quot;.
            Assert.Contains("src=\"https://x/a.png?s=1&amp;t=2\"", html);
            Assert.Contains("alt=\"A &quot;b&quot;\"", html);
            Assert.Equal(linked, html.Contains("<a href=\"https://go/?a=1&amp;b=2\""));
        }

        /// <summary>
        /// Without markdown, the text is HTML-encoded and CRLF turns into a br tag. With markdown,
        /// the same text passes through raw.
        /// </summary>
        [Theory]
        [InlineData(false, "&lt;b&gt;hi&lt;/b&gt;<br>next")]
        [InlineData(true, "<b>hi</b>\r\nnext")]
        public void EmailParagraph_EncodesTextUnlessMarkdown_AndFallsBackToTableFontAndColour(bool markdown, string content)
        {
            var paragraph = new EmailWidgets.Paragraph { Text = "<b>hi</b>\r\nnext" };
            paragraph.Style.EnableMarkdown.BoolValue = markdown;
            // A transparent font colour counts as unset, so the red table colour (#FF0000) is
            // expected instead.
            paragraph.Style.FontStyle.FontColor = new EmailElementStyles.ColorStyle(Color.Transparent);
            paragraph.Style.FontStyle.FontWeight = FontWeights.Bold;
            // The test expects line-height level 3 to render as 180%.
            paragraph.Style.LineHeight.IntValue = 3;
            paragraph.Style.TextAlign = "Center";

            var html = paragraph.ToHtml(EmailTable(paragraph));

            Assert.Contains(content, html);
            Assert.Contains("color: #FF0000;", html);
            Assert.Contains("font-family:Georgia,", html);
            Assert.Contains("font-weight: 700;", html);
            Assert.Contains("line-height: 180%;", html);
            Assert.Contains("text-align: center;", html);
        }

        /// <summary>
        /// A lowercased TitleSize is the tag only if it is a bare tag name. "H2" becomes h2, while
        /// "h2 onclick=x" and empty both fall back to h1, so attribute text cannot enter the tag.
        /// </summary>
        [Theory]
        [InlineData("H2", "h2")]
        [InlineData("h2 onclick=x", "h1")]
        [InlineData("", "h1")]
        public void EmailTitle_UsesTheSizeAsTag_OnlyWhenItIsAPlainTagName(string size, string tag)
        {
            var title = new EmailWidgets.Title { Text = "A&B" };
            title.Style.TitleSize = size;

            var html = title.ToHtml(EmailTable(title)).Trim();

            Assert.StartsWith("<" + tag + " ", html);
            Assert.EndsWith("</" + tag + ">", html);
            // The title text is HTML-encoded, so "A&B" must appear as A&amp;B.
            Assert.Contains("A&amp;B", html);
        }

        /// <summary>
        /// For the Outlook VML shape, radius 0 gives v:rect with no arcsize and radius 5 gives
        /// v:roundrect with an arcsize. A solid 2px border gives stroke "t" at 2pt, and style None
        /// gives stroke "f".
        /// </summary>
        [Theory]
        [InlineData(0, BorderStyles.Solid, "v:rect ", "stroke=\"t\" strokeweight=\"2pt\"")]
        [InlineData(5, BorderStyles.None, "v:roundrect ", "stroke=\"f\"")]
        public void EmailButton_OutlookShapeFollowsRadiusAndBorder_AndBlankUrlGetsTheDefaultLink(int radius, BorderStyles border, string shape, string stroke)
        {
            var button = new EmailWidgets.Button { ButtonText = "Go & see" };
            button.Style.CornerRadius.IntValue = radius;
            button.Style.BorderStyle.BorderLineStyle = border;
            button.Style.BorderStyle.BorderThickness.SetUniform(2);

            var html = button.ToHtml(EmailTable(button));

            Assert.Contains(shape, html);
            Assert.Equal(radius > 0, html.Contains(" arcsize=\""));
            Assert.Contains(stroke, html);
            // No action URL was set, so the button must fall back to the builder's default href,
            // not an empty one.
            Assert.Contains("href=\"https://www.ralrelia.com\"", html);
            Assert.Contains("Go &amp; see", html);
        }

        /// <summary>
        /// The stored hex is normalised as follows: three-digit shorthand doubles each digit, an
        /// eight-digit value drops its leading alpha pair, and blank text gives an empty string,
        /// with no background-color declaration at all.
        /// </summary>
        [Theory]
        [InlineData("abc", "#aabbcc")]
        [InlineData("#FF112233", "#112233")]
        [InlineData("#112233", "#112233")]
        [InlineData("  ", "")]
        public void EmailColour_LoadedFromJson_IsRepairedToSixDigitHex(string stored, string expected)
        {
            // The value goes through JSON on purpose, because the repair has to happen on a colour
            // loaded from storage, not only on one built from a Color.
            var colour = System.Text.Json.JsonSerializer.Deserialize<EmailElementStyles.ColorStyle>("{\"ColorHex\":\"" + stored + "\"}");

            Assert.Equal(expected, colour.GetSafeColorHex());
            Assert.Equal(expected == "" ? "" : "background-color: " + expected + ";", colour.GetSafeColorStyle(true));
        }

        /// <summary>
        /// Four equal sides give one border shorthand. Otherwise only sides above zero are written,
        /// left before top, and all zeros give an empty string. The expected strings are compared
        /// character for character.
        /// </summary>
        [Theory]
        [InlineData(2, 2, 2, 2, "border: 2px solid #FF0000; ")]
        [InlineData(0, 0, 0, 0, "")]
        [InlineData(1, 3, 0, 0, "border-left: 1px solid #FF0000; border-top: 3px solid #FF0000;;")]
        public void EmailBorder_UsesShorthandWhenUniform_ElseOnlyPositiveSides(int left, int top, int right, int bottom, string expected)
        {
            var border = new EmailElementStyles.BorderStyle { BorderLineStyle = BorderStyles.Solid, BorderColor = new EmailElementStyles.ColorStyle(Color.Red) };
            border.BorderThickness.Left = left;
            border.BorderThickness.Top = top;
            border.BorderThickness.Right = right;
            border.BorderThickness.Bottom = bottom;

            Assert.Equal(expected, border.GetStyle());
        }

        /// <summary>
        /// If all four corners are equal, one value is written. Otherwise the values follow CSS
        /// order: top-left, top-right, bottom-right, bottom-left. All zeros write nothing.
        /// </summary>
        [Theory]
        [InlineData(4, 4, 4, 4, "border-radius: 4px;")]
        [InlineData(1, 2, 3, 4, "border-radius: 1px 2px 3px 4px;")]
        [InlineData(0, 0, 0, 0, "")]
        public void EmailCornerRadius_OneValueWhenEqual_ElseCssCornerOrder(int topLeft, int topRight, int bottomRight, int bottomLeft, string expected)
        {
            var radius = new EmailElementStyles.CornerRadiusStyle { TopLeft = topLeft, TopRight = topRight, BottomRight = bottomRight, BottomLeft = bottomLeft };

            Assert.Equal(expected, radius.GetStyle());
        }

        /// <summary>
        /// The name " PADDING " is trimmed and lowercased before use. Equal sides give one padding
        /// declaration, and mixed sides give one declaration per side, in bottom, left, right, top
        /// order.
        /// </summary>
        [Theory]
        [InlineData(5, 5, "padding:5px;")]
        [InlineData(5, 1, "padding-bottom:5px;padding-left:1px;padding-right:5px;padding-top:5px;")]
        public void EmailSpacing_UniformSidesGiveOneDeclaration(int others, int left, string expected)
        {
            var spacing = new EmailElementStyles.UniformIntPxStyle(" PADDING ");
            spacing.SetUniform(others);
            spacing.Left = left;

            Assert.Equal(expected, spacing.GetStyle());
        }

        /// <summary>
        /// These rows check precedence. A non-Default local font wins even over a custom font. A
        /// bare custom name gets quoted, a custom list or "font-family:" prefix is kept with a
        /// single trailing semicolon, and an empty custom font falls back to the table's Arial
        /// stack.
        /// </summary>
        [Theory]
        [InlineData(FontFamilies.Default, "", "font-family:Arial, 'Helvetica Neue', Helvetica, sans-serif;")]
        [InlineData(FontFamilies.Default, "Roboto", "font-family:'Roboto';")]
        [InlineData(FontFamilies.Default, "'Open Sans', Arial;", "font-family:'Open Sans', Arial;")]
        [InlineData(FontFamilies.Default, "font-family:Roboto", "font-family:Roboto;")]
        [InlineData(FontFamilies.Georgia, "Roboto", "font-family:Georgia, Times, 'Times New Roman', serif;")]
        public void EmailFontFamily_LocalFontBeatsCustomFontBeatsTableFont(FontFamilies local, string custom, string expected)
        {
            // The first argument is the table-level font passed as the fallback.
            Assert.Equal(expected, EmailLookups.GetFontFamily(FontFamilies.Arial, local, custom));
        }

        // ---------- Portal page designer ----------

        [Theory]
        [InlineData(" ", null, "<p>")]
        [InlineData("$x -eq 1 -and $y -ne 2", null, "#if($x == 1 && $y != 2) \r\n \t<p> \r\n#endif")]
        [InlineData("$a -ge 1 -or -not $b", " ", "#if($a >= 1 || ! $b) \r\n \t<p> \r\n#endif")]
        [InlineData("$a -lt 1", "<q>", "#if($a < 1) \r\n \t<p> \r\n#else \r\n\t<q> \r\n#endif")]
        [InlineData("$a -notlike 'b'", null, "#if($a != 'b') \r\n \t<p> \r\n#endif")]
        public void WrapIfTest_TranslatesPowerShellOperators_AndAddsElseOnlyForRealFalseHtml(string test, string falseHtml, string expected)
        {
            Assert.Equal(expected, PortalPageDesignTools.WrapIfTest("<p>", falseHtml, test));
        }

        [Fact]
        public void PageDesign_RendersRowsInOrder_OnlyTheirShownCells_WithRowTestOutside()
        {
            // The expected HTML shows Cell1's line and an empty second cell, while Cell3's line is
            // not rendered. The row's test wraps the whole row div, not each cell.
            var row = new PortalPageDesignRow(2) { RenderIfTest = "$ok -eq 1" };
            row.Cell1.UIElement = new PortalPageUILine();
            row.Cell3.UIElement = new PortalPageUILine { DivId = "hidden" };
            var design = new PortalPageDesign();
            design.Rows.Add(row);
            // A row built with 0 renders as an empty row div, which confirms that rows come out in
            // insertion order.
            design.Rows.Add(new PortalPageDesignRow(0));

            var expectedRow = "#if($ok == 1) \r\n \t<div class=\"row mb-3\">\r\n\t<div class=\"col-md\">\r\n\t<div ><hr></div></div>"
                + "\t<div class=\"col-md\">\r\n\t\t</div></div> \r\n#endif";
            Assert.Equal(expectedRow + "\r\n<div class=\"row mb-3\">\r\n</div>\r\n", design.ToHtml());
        }

        /// <summary>
        /// The id is trimmed. Alignment matching ignores case: "Left" gives float-start and
        /// "center" gives mx-auto d-block. Rounded counts only together with border. Padding and
        /// margin give p-N or m-N only for 1 to 5, so 0 and 6 add nothing (the row with margin 6
        /// gets no m-6). A null id leaves two spaces before class.
        /// </summary>
        [Theory]
        [InlineData(" main ", "Left", true, true, 3, 6, "<div id=\"main\" class=\"float-start border rounded p-3\"><hr></div>")]
        [InlineData(null, "center", false, true, 0, 5, "<div  class=\"mx-auto d-block m-5\"><hr></div>")]
        [InlineData(null, null, false, false, 6, 0, "<div ><hr></div>")]
        public void ElementWrapper_AddsIdAlignBorderAndBootstrapSpacingClasses(string id, string align, bool border, bool rounded, int padding, int margin, string expected)
        {
            var line = new PortalPageUILine { DivId = id, Align = align, Border = border, RoundedBorder = rounded, DivPadding = padding, DivMargin = margin };

            Assert.Equal(expected, line.ToHtml());
        }

        /// <summary>
        /// Heading with size 0 maps to h1, Lead with size 3 gives "lead fs-3", and emphasis None
        /// adds no text class. RawHtml skips the p wrapper and all classes. Center alignment adds
        /// mx-auto d-block on the outer div and text-center inside.
        /// </summary>
        [Theory]
        [InlineData("Heading", 0, "Danger", "<p class=\"h1 text-danger text-center\">\r\nHi\r\n</p>")]
        [InlineData("Lead", 3, "None", "<p class=\"lead fs-3 text-center\">\r\nHi\r\n</p>")]
        [InlineData("RawHtml", 3, "Danger", "Hi")]
        public void PortalText_BuildsSizeEmphasisAndAlignClasses_RawHtmlIsLeftAsIs(string displayAs, int size, string emphasis, string inner)
        {
            var text = new PortalPageUIText { Text = "Hi", DisplayAs = displayAs, TextSize = size, Emphasis = emphasis, Align = "Center" };

            Assert.Equal("<div  class=\"mx-auto d-block\">" + inner + "</div>", text.ToHtml());
        }

        /// <summary>
        /// ButtonType matching ignores case, as "portalform" shows. Survey and Dashboard tokens
        /// take TargetName, while Page, ReportPage and ExecScript take Target, so ReportPage
        /// ignores its name. ExecScript appends -NA- and the three args. The return link joins with
        /// &amp; after the survey token but with ? after the SelfSchedule token.
        /// </summary>
        [Theory]
        [InlineData("PortalPage", "5", null, false, "[MS-Url-Page-5]")]
        [InlineData("portalform", null, "Survey1", true, "[MS-Url-Survey-Survey1]&rturl=[ReturnToThisPortalPage]")]
        [InlineData("SelfSchedule", null, null, true, "[MS-Url-SS]?rturl=[ReturnToThisPortalPage]")]
        [InlineData("ReportPage", "9", "Ignored", false, "[MS-Url-DMR-9]")]
        [InlineData("Dashboard", null, "Main", false, "[MS-Url-Dash-Main]")]
        [InlineData("ExecScript", "7", null, false, "[MS-Url-Script-7-NA-a-b-c]")]
        [InlineData("Url", "https://x/", null, false, "https://x/")]
        public void PortalButton_BuildsTheLinkTokenForItsType(string type, string target, string targetName, bool returnHere, string href)
        {
            var button = new PortalPageUIButton { ButtonType = type, Target = target, TargetName = targetName, ReturnToThisPage = returnHere, Text = "Go", Emphasis = "Primary", Args1 = "a", Args2 = "b", Args3 = "c" };

            Assert.Equal("<div ><div class=\"d-flex justify-content-center\"><a href=\"" + href + "\" class=\"btn btn-primary  \" type=\"button\" target=\"_self\">Go</a></div></div>", button.ToHtml());
        }

        /// <summary>
        /// An unrecognised ButtonType yields an empty string even when emphasis is set. A button
        /// with no emphasis keeps the "btn" class with empty slots after it.
        /// </summary>
        [Fact]
        public void PortalButton_UnknownTypeRendersNothing_AndNoEmphasisGivesNoEmphasisClass()
        {
            Assert.Equal("", new PortalPageUIButton { ButtonType = "Other", Emphasis = "Primary" }.ToHtml());
            Assert.Contains("class=\"btn  \"", new PortalPageUIButton { ButtonType = "Url", Target = "https://x/", Text = "Go" }.ToHtml());
        }

        /// <summary>
        /// The src is taken from the resource id first, then from a non-blank resource name, then
        /// from the URL. A whitespace name counts as unset.
        /// </summary>
        [Theory]
        [InlineData(4, "Logo", "https://x/a.png", "src=\"[Project-Url-Resource-4]\"")]
        [InlineData(null, "Logo", "https://x/a.png", "src=\"[Project-Url-Resource-Logo]\"")]
        [InlineData(null, " ", "https://x/a.png", "src=\"https://x/a.png\"")]
        public void PortalImage_PrefersResourceIdThenResourceNameThenUrl(int? id, string name, string url, string src)
        {
            var image = new PortalPageUIImage { ImgSrcResourceId = id, ImgSrcResourceName = name, ImgSrcUrl = url, Rounded = true, MaxWidth = 100 };

            var html = image.ToHtml();

            Assert.Contains(src, html);
            // Rounded adds the rounded class to the thumbnail classes, and MaxWidth 100 becomes an
            // inline max-width in pixels.
            Assert.Contains("class=\"img-thumbnail border border-0 rounded\"", html);
            Assert.Contains("style=\"max-width:100px;\"", html);
        }

        /// <summary>
        /// DisplayAs matching ignores case. Emphasis " Warning " is trimmed and lowercased into
        /// alert-warning or ms-callout-warning. A null title drops the h5. Any other DisplayAs,
        /// including null, renders an empty wrapper.
        /// </summary>
        [Theory]
        [InlineData("Alert", "T", "<div class=\"alert alert-warning \" role=\"alert\">\r\n<h5>T</h5>X\r\n</div>")]
        [InlineData("alert", null, "<div class=\"alert alert-warning \" role=\"alert\">\r\nX\r\n</div>")]
        [InlineData("Callout", "T", "<div class=\"ms-callout ms-callout-warning \">\r\n<h5>T</h5>\r\n<p>X</p>\r\n</div>")]
        [InlineData("Badge", "T", "")]
        [InlineData(null, "T", "")]
        public void PortalAlertOrCallout_ChoosesMarkupByDisplayAs(string displayAs, string title, string inner)
        {
            var alert = new PortalPageUIAlertOrCallOut { DisplayAs = displayAs, Title = title, Text = "X", Emphasis = " Warning " };

            Assert.Equal("<div >" + inner + "</div>", alert.ToHtml());
        }

        /// <summary>
        /// The card's Action is rendered with its own button HTML inside the footer. With no image
        /// set, no img tag is emitted.
        /// </summary>
        [Fact]
        public void PortalCard_HasHeaderBodyWithMinHeightAndTheActionInItsFooter()
        {
            var card = new PortalPageUICard
            {
                Title = "T", Text = "Body", MinHeight = 50,
                Action = new PortalPageUIButton { ButtonType = "Url", Target = "https://x/", Text = "Go", Emphasis = "Primary" }
            };

            var html = card.ToHtml();

            Assert.Contains("<h5 class=\"card-header\">T</h5>", html);
            Assert.Contains("<p style=\"min-height:50px;\" class=\"card-text\">Body</p>", html);
            Assert.Contains("<small class=\"text-body-secondary\"><div ><div class=\"d-flex justify-content-center\"><a href=\"https://x/\"", html);
            Assert.DoesNotContain("<img", html);
        }

        /// <summary>
        /// Compact and AsJsTable together give "table-sm asJsTable", and the columns, filter and
        /// top-row count follow in the Args block. Id 0 with a blank name counts as no report and
        /// yields a warning instead of a token.
        /// </summary>
        [Theory]
        [InlineData(12, null, "[MS-DMR-12-All-AsTable-Args{TableStyle:table-sm asJsTable;Columns:A,B;Filter:X=1;TopRows:5;}]")]
        [InlineData(null, "Sales", "[MS-DMR-Sales-All-AsTable-Args{TableStyle:table-sm asJsTable;Columns:A,B;Filter:X=1;TopRows:5;}]")]
        [InlineData(0, " ", "DMR: No Report Id / Name has been set")]
        public void PortalReport_EmbedsTheReportTokenWithItsArgs_OrWarnsWithoutAReport(int? id, string name, string expected)
        {
            var report = new PortalPageUIDataminingReport { ReportId = id, ReportName = name, Scope = "All", Compact = true, AsJsTable = true, Columns = "A,B", Filter = "X=1", SelectTopXRows = 5 };

            Assert.Contains(expected, report.ToHtml());
        }

        /// <summary>
        /// "h-bar" maps to bar and "pie" to pie. "V-Bar" writes no type line at all. With no
        /// CategoryColumn set, the token still carries an empty CategoryColumn entry.
        /// </summary>
        [Theory]
        [InlineData("h-bar", "type: \"bar\",")]
        [InlineData("pie", "type: \"pie\",")]
        [InlineData("V-Bar", null)]
        public void PortalChart_MapsChartTypeToKendoSeriesType(string chartType, string typeLine)
        {
            var chart = new PortalPageUIPieBarChart { ChartType = chartType, ReportId = 3, Scope = "My", Title = "T", LegendVisible = true };

            var html = chart.ToHtml();

            Assert.Contains("[MS-DMR-3-My-AsChartData-Args{CategoryColumn:;", html);
            Assert.Contains("visible: true", html);
            Assert.Equal(typeLine != null, html.Contains("type: "));
            if (typeLine != null) Assert.Contains(typeLine, html);
        }

        [Fact]
        public void PortalChart_WithoutReport_RendersAWarning()
        {
            Assert.Contains("Chart: No Report Id / Name has been set", new PortalPageUIPieBarChart { ChartType = "pie" }.ToHtml());
        }

        /// <summary>
        /// The auth-redirect false branch is expected to add no #else branch, so only the true
        /// element sits inside the test. A plain false element does produce an #else.
        /// </summary>
        [Fact]
        public void PortalIfElse_WrapsBothBranchesInItsTest()
        {
            var ifElse = new PortalPageUIIfElse { RenderIfTest = "$a -eq 1", TrueUIElement = new PortalPageUILine(), FalseUIElement = new PortalPageAuthRedirect { WrapperId = 1 } };
            var withFalse = new PortalPageUIIfElse { RenderIfTest = "$a -eq 1", TrueUIElement = new PortalPageUILine(), FalseUIElement = new PortalPageUILine { DivId = "f" } };

            Assert.Equal("#if($a == 1) \r\n \t<div ><hr></div> \r\n#endif", ifElse.ToHtml());
            Assert.EndsWith("#else \r\n\t<div id=\"f\"><hr></div> \r\n#endif", withFalse.ToHtml());
        }

        /// <summary>
        /// A round trip must restore the concrete element type, not only its data, and render the
        /// same HTML as the original.
        /// </summary>
        [Fact]
        public void PageDesign_SerializeDeserialize_KeepsElementTypesAndRendering()
        {
            var row = new PortalPageDesignRow(1);
            row.Cell1.UIElement = new PortalPageUIText { Text = "Hi", DisplayAs = "Text", TextSize = 2 };
            var design = new PortalPageDesign();
            design.Rows.Add(row);

            var loaded = PortalPageDesignTools.Deserialize(PortalPageDesignTools.Serialize(design));

            Assert.IsType<PortalPageUIText>(loaded.Rows[0].Cell1.UIElement);
            Assert.Equal(design.ToHtml(), loaded.ToHtml());
        }

        /// <summary>
        /// In every case Deserialize returns an empty, non-null design instead of throwing. The
        /// cases are null, malformed JSON, a $type outside the portal library, the abstract element
        /// base, and a portal type that is not a UI element.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("{ not json")]
        [InlineData("{\"Rows\":[{\"Cell1\":{\"UIElement\":{\"$type\":\"System.Diagnostics.Process, System\"}}}]}")]
        [InlineData("{\"Rows\":[{\"Cell1\":{\"UIElement\":{\"$type\":\"RalreLia.Shared.Project.Portal.PortalPageUIElementBase, RalreLia.Shared\"}}}]}")]
        [InlineData("{\"Rows\":[{\"Cell1\":{\"UIElement\":{\"$type\":\"RalreLia.Shared.Project.Portal.PortalPage, RalreLia.Shared\"}}}]}")]
        public void PageDesign_Deserialize_RefusesBadInputAndForeignTypes_WithAnEmptyDesign(string json)
        {
            var design = PortalPageDesignTools.Deserialize(json);

            Assert.NotNull(design);
            Assert.Empty(design.Rows);
        }

        /// <summary>
        /// A known element type yields a new instance of the same type. Anything else, such as a
        /// row, yields a text element.
        /// </summary>
        [Fact]
        public void NewFromType_GivesAFreshElementOfTheSameKind_OrTextForOthers()
        {
            Assert.IsType<PortalPageUIButton>(PortalPageDesignTools.NewFromType(new PortalPageUIButton { Text = "x" }));
            Assert.IsType<PortalPageUIText>(PortalPageDesignTools.NewFromType(new PortalPageDesignRow()));
        }
    }
}
