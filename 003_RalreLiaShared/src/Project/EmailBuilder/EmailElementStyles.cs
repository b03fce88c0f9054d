/*
 * Builds fragments of inline CSS for an email builder, one style class per concern, and
 * round-trips them through System.Text.Json as EmailStyle values with a type discriminator.
 * Composite styles such as BorderStyle, TableRowStyle, TableStyle and FontStyle hold smaller
 * styles; BorderStyle reads its UniformIntPxStyle thickness and ColorStyle colour to write its
 * declaration. Several GetStyle overrides return an empty string, so callers read those styles
 * through their members or other methods instead. ColorStyle rewrites its stored hex in place on
 * every read, so reading a colour also changes its state.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.Json.Serialization;
using RalreLia.Shared.Project.EmailBuilder.Enums;
using RalreLia.Shared.Project.EmailBuilder.Support;

namespace RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;

    /// <summary>
    /// Each attribute maps a subclass to the discriminator string written with its properties, so a
    /// value held as EmailStyle deserializes back into that subclass.
    /// </summary>
    [JsonDerivedType(typeof(AlignmentStyle), "AlignmentStyle")]
    [JsonDerivedType(typeof(BorderStyle), "BorderStyle")]
    [JsonDerivedType(typeof(ColorStyle), "ColorStyle")]
    [JsonDerivedType(typeof(CornerRadiusStyle), "CornerRadiusStyle")]
    [JsonDerivedType(typeof(FontStyle), "FontStyle")]
    [JsonDerivedType(typeof(TableStyle), "TableStyle")]
    [JsonDerivedType(typeof(TableRowStyle), "TableRowStyle")]
    [JsonDerivedType(typeof(TableCellStyle), "TableCellStyle")]
    [JsonDerivedType(typeof(VerticalAlignmentStyle), "VerticalAlignmentStyle")]

    public abstract class EmailStyle
    {
        /// <summary>
        /// Implementations return CSS declaration text; an empty string means the style contributes
        /// nothing through this method.
        /// </summary>
        public abstract string GetStyle();
    }

    public class AlignmentStyle : EmailStyle
    {
        public HorizontalAlignments Alignment { get; set; }

        public AlignmentStyle(HorizontalAlignments alignment)
        {
            Alignment = alignment;
        }

        public AlignmentStyle()
        {
        }

        /// <summary>
        /// Any value outside the three known members falls back to "left", the same as Left.
        /// </summary>
        public string GetAlignAsName()
        {
            switch (Alignment)
            {
                case HorizontalAlignments.Left:
                    return "left";
                case HorizontalAlignments.Center:
                    return "center";
                case HorizontalAlignments.Right:
                    return "right";
                default:
                    return "left";
            }
        }

        public override string GetStyle()
        {
            // The alignment is written as its lower-case CSS keyword.
            return $"text-align: {GetAlignAsName()};";
        }
    }

    /// <summary>
    /// Carries only a flag; GetStyle yields an empty string, so it adds no CSS itself.
    /// </summary>
    public class BoolValueStyle : EmailStyle
    {
        public bool BoolValue { get; set; }

        public BoolValueStyle(bool boolValue)
        {
            BoolValue = boolValue;
        }

        public override string GetStyle()
        {
            return "";
        }
    }

    public class BorderStyle : EmailStyle
    {
        public BorderStyles BorderLineStyle { get; set; }
        public UniformIntPxStyle BorderThickness { get; set; } = new("border-width");
        public ColorStyle BorderColor { get; set; } = new();

        /// <summary>
        /// Sets all four thickness sides to the given value; the line style stays at its enum
        /// default and the colour stays empty.
        /// </summary>
        public BorderStyle(int thickness, int radius)
        {
            BorderThickness.SetUniform(thickness);
        }

        public BorderStyle()
        {
        }

        /// <summary>
        /// The line style is the enum member name lower-cased, and the colour is normalized through
        /// GetSafeColorHex before use.
        /// </summary>
        public override string GetStyle()
        {
            var lookupName = BorderLineStyle.ToString().ToLower();
            var borderColor = BorderColor.GetSafeColorHex();

            if (BorderThickness.IsUniform())
            {
                // A uniform thickness with Left at zero means every side is zero, so no border is
                // emitted; for example, uniform 2 gives "border: 2px <style> <colour>; ".
                if (BorderThickness.Left != 0)
                    return $"border: {BorderThickness.Left}px {lookupName} {borderColor}; ";

                return "";
            }

            // Non-uniform thickness writes one declaration per side, skipping sides that are zero
            // or negative; with no positive side the result is ";" alone.
            var start = "";
            if (BorderThickness.Left > 0)
                start += $"border-left: {BorderThickness.Left}px {lookupName} {borderColor}; ";
            if (BorderThickness.Top > 0)
                start += $"border-top: {BorderThickness.Top}px {lookupName} {borderColor};";
            if (BorderThickness.Right > 0)
                start += $"border-right: {BorderThickness.Right}px {lookupName} {borderColor};";
            if (BorderThickness.Bottom > 0)
                start += $"border-bottom: {BorderThickness.Bottom}px {lookupName} {borderColor};";
            start +=";";
            return start;
        }
    }

    /// <summary>
    /// Holds one colour as a private hex string; IsBackground decides whether GetStyle writes
    /// background-color or color.
    /// </summary>
    public class ColorStyle : EmailStyle
    {
        public bool IsBackground { get; set; }

        /// <summary>
        /// The argument, not IsBackground, picks the property, and an empty colour gives an empty
        /// string, whereas GetStyle still writes the property name with an empty value.
        /// </summary>
        public string GetSafeColorStyle(bool asBackground)
        {
            RepairColorHex();

            if (string.IsNullOrWhiteSpace(ColorHex)) return "";

            if (!asBackground) return "color: " + ColorHex + ";";

            return "background-color: " + ColorHex + ";";
        }

        public string GetSafeColorHex()
        {
            RepairColorHex();

            return ColorHex;
        }

        /// <summary>
        /// Normalizes ColorHex to "#RRGGBB" or "". For example, "#abc" becomes "abc", then
        /// "aabbcc", then "#aabbcc"; "#FF112233" loses "#", then its first two characters, giving
        /// "#112233". Running it again on the result gives the same value, which is why every read
        /// can call it.
        /// </summary>
        void RepairColorHex()
        {
            if (string.IsNullOrWhiteSpace(ColorHex))
            {
                ColorHex = "";
                return;
            }

            ColorHex = ColorHex.Replace("#", string.Empty);
            // Longer values drop their first two characters; anything still over six is cut to six
            // below.
            if (ColorHex.Length > 6) ColorHex = ColorHex.Substring(2);
            if (ColorHex.Length == 3)
                ColorHex = string.Join("",
                    new[]
                    {
                        ColorHex[0], ColorHex[0], ColorHex[1], ColorHex[1], ColorHex[2], ColorHex[2]
                    });

            if (ColorHex.Length > 6) ColorHex = ColorHex.Substring(0, 6);

            ColorHex = "#" + ColorHex;
        }

        /// <summary>
        /// JsonInclude makes the private hex part of the serialized form.
        /// </summary>
        [JsonInclude]
        string ColorHex { get; set; } = "";

        public ColorStyle()
        {
        }

        /// <summary>
        /// Only Color.Transparent yields an empty colour; any other colour keeps its red, green and
        /// blue as two-digit upper-case hex, and alpha is dropped, so Color.White gives "#FFFFFF".
        /// </summary>
        public ColorStyle(Color color, bool isBackGround = false)
        {
            IsBackground = isBackGround;
            if (color == Color.Transparent)
            {
                ColorHex = "";
                return;
            }

            ColorHex = $"#{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        public override string GetStyle()
        {
            return (IsBackground ? "background-color" : "color") + ": " + GetSafeColorHex() + ";";
        }
    }

    /// <summary>
    /// Four corner radii in pixels; all zero means no radius at all.
    /// </summary>
    public class CornerRadiusStyle : EmailStyle
    {
        public int TopLeft { get; set; }
        public int BottomRight { get; set; }
        public int BottomLeft { get; set; }
        public int TopRight { get; set; }

        public override string GetStyle()
        {
            if (!HasRadius()) return "";

            // When EmailBuilderHelper.AreEqual reports the four corners equal, one value is
            // written, for example "border-radius: 4px;"; otherwise the order is top-left,
            // top-right, bottom-right, bottom-left.
            var radiusValue = EmailBuilderHelper.AreEqual(TopLeft, TopRight, BottomLeft, BottomRight)
                ? $"{TopLeft}px"
                : $"{TopLeft}px {TopRight}px {BottomRight}px {BottomLeft}px";

            return "border-radius: " + radiusValue + ";";
        }

        public bool HasRadius()
        {
            return TopLeft != 0 || BottomRight != 0 || BottomLeft != 0 || TopRight != 0;
        }

        public void SetUniform(int value)
        {
            TopLeft = value;
            TopRight = value;
            BottomRight = value;
            BottomLeft = value;
        }
    }

    /// <summary>
    /// Font settings whose real output comes from the overload taking defaults; the parameterless
    /// override returns an empty string.
    /// </summary>
    public class FontStyle : EmailStyle
    {
        public IntValueStyle FontSize { get; set; } = new(16);
        public ColorStyle FontColor { get; set; } = new(Color.Black);
        public FontFamilies FontFamily { get; set; }
        public FontWeights FontWeight { get; set; }

        public override string GetStyle()
        {
            return "";
        }

        /// <summary>
        /// The family comes from EmailLookups, with defaultFont and customFont passed through. A
        /// weight missing from EmailLookups.FontWeights falls back to "font-weight: 100;". An empty
        /// font colour is replaced by defaultColor, so with both empty the result holds "color: ;".
        /// The size is always written in px, whatever FontSize.SizeType says. The result starts
        /// with a space.
        /// </summary>
        public string GetStyle(FontFamilies defaultFont, string customFont, string defaultColor = "")
        {
            var fontFamilyString = EmailLookups.GetFontFamily(defaultFont, FontFamily, customFont);

            var fontWeightString = "font-weight: 100;";
            if (EmailLookups.FontWeights.TryGetValue(FontWeight, out var fontWeightPair))
                fontWeightString = fontWeightPair.Html;

            var fontColorString = FontColor.GetSafeColorHex();
            if (string.IsNullOrWhiteSpace(fontColorString)) fontColorString = defaultColor;
            fontColorString = "color: " + fontColorString + ";";

            var fontSizeString = $"font-size: {FontSize.IntValue}px;";

            return
                $" {fontFamilyString} {fontWeightString} {fontColorString} {fontSizeString}";
        }

        public string GetFontFamily(FontFamilies defaultFont, string customFont)
        {
            return EmailLookups.GetFontFamily(defaultFont, FontFamily, customFont);
        }
    }

    /// <summary>
    /// An integer with a unit kind and clamping bounds. Min and Max are not serialized, and
    /// clamping happens only when IntValue is set, so bounds must be assigned before the value;
    /// changing them later does not re-clamp a stored value.
    /// </summary>
    public class IntValueStyle : EmailStyle
    {
        public enum SizeTypes
        {
            Percent,
            Pixel,
            Value
        }

        private int _intValue = 1;
        [JsonIgnore] public int Max { get; set; } = int.MaxValue;
        [JsonIgnore] public int Min { get; set; } = int.MinValue;

        public SizeTypes SizeType { get; set; } = SizeTypes.Value;

        public int IntValue
        {
            get => _intValue;
            set
            {
                // With Max 100, setting 150 stores 100. The Min check runs second, so if Min
                // exceeds Max, Min wins.
                if (value >= Max) value = Max;
                if (value <= Min) value = Min;
                _intValue = value;
            }
        }

        public IntValueStyle()
        {
        }

        public IntValueStyle(int intValue)
        {
            IntValue = intValue;
        }

        public IntValueStyle(int intValue, SizeTypes sizeType)
        {
            IntValue = intValue;
            SizeType = sizeType;
        }

        public override string GetStyle()
        {
            return "";
        }
    }

    /// <summary>
    /// Width counts twelfths of the row rather than pixels.
    /// </summary>
    public class TableCellStyle : EmailStyle
    {
        public UniformIntPxStyle Padding { get; set; } = new("padding");
        public ColorStyle BackgroundColor { get; set; } = new();
        public int Width { get; set; }

        /// <summary>
        /// The 12.0 / 12.0 factor is 1, so the result is just Width times one twelfth of 100; Width
        /// 6 gives 50 and Width 12 gives about 100.
        /// </summary>
        public double GetWidthAsPercent()
        {
            // width=9 gets a 75% width.
            // (9)*8.333333333333333% = 75%
            return (12.0 / 12.0) * 8.333333333333333 * Width;
        }

        public override string GetStyle()
        {
            return "";
        }
    }

    /// <summary>
    /// Groups a row's background, border, spacing, corners and vertical alignment; the background
    /// starts transparent, so its hex is empty until a colour is set.
    /// </summary>
    public class TableRowStyle : EmailStyle
    {
        public ColorStyle BackgroundColor { get; set; } = new(Color.Transparent, true);
        public BorderStyle BorderStyle { get; set; } = new();
        public UniformIntPxStyle Padding { get; set; } = new("padding");
        public UniformIntPxStyle Margin { get; set; } = new("margin");
        public CornerRadiusStyle CornerRadius { get; set; } = new();
        public VerticalAlignmentStyle VerticalAlign { get; set; } = new();

        public override string GetStyle()
        {
            return "";
        }
    }

    /// <summary>
    /// Email-wide defaults: content width, horizontal placement, the two background colours and the
    /// default font and colour used when elements leave theirs unset.
    /// </summary>
    public class TableStyle : EmailStyle
    {
        public IntValueStyle Width { get; set; } = new();

        public AlignmentStyle HorizontalAlignment { get; set; } =
            new(HorizontalAlignments.Center);

        public ColorStyle EmailBackground { get; set; } = new(Color.White, true);
        public ColorStyle ContentBackground { get; set; } = new(Color.White, true);
        public string CustomFont { get; set; } = "";
        public ColorStyle DefaultFontColor { get; set; } = new(Color.Black);
        public FontFamilies DefaultFont { get; set; }

        public override string GetStyle()
        {
            return "";
        }
    }

    /// <summary>
    /// Four side values in pixels for the CSS property named by CssProperty, such as padding or
    /// margin.
    /// </summary>
    public class UniformIntPxStyle : EmailStyle
    {
        public UniformIntPxStyle(string cssProperty)
        {
            CssProperty = cssProperty;
        }

        public string CssProperty { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Left { get; set; }

        public void SetUniform(int value)
        {
            Top = value;
            Right = value;
            Bottom = value;
            Left = value;
        }

        /// <summary>
        /// True only when all four sides are equal.
        /// </summary>
        public bool IsUniform()
        {
            return Left == Right && Top == Bottom && Left == Top;
        }

        /// <summary>
        /// Always writes all four sides and normalizes CssProperty in place, so " Padding " is
        /// stored afterwards as "padding".
        /// </summary>
        public string GetFourPartStyle()
        {
            CssProperty = CssProperty.ToLower().Trim();

            return $"{CssProperty}-bottom:{Bottom}px;{CssProperty}-left:{Left}px;{CssProperty}-right:{Right}px;{CssProperty}-top:{Top}px;";
        }

        /// <summary>
        /// A uniform value collapses to the shorthand, for example uniform 8 on padding gives
        /// "padding:8px;"; otherwise the output matches GetFourPartStyle, in bottom, left, right,
        /// top order.
        /// </summary>
        public override string GetStyle()
        {
            CssProperty = CssProperty.ToLower().Trim();

            if (!IsUniform())
                return
                    $"{CssProperty}-bottom:{Bottom}px;{CssProperty}-left:{Left}px;{CssProperty}-right:{Right}px;{CssProperty}-top:{Top}px;";

            return $"{CssProperty}:{Left}px;";
        }
    }

    public class VerticalAlignmentStyle : EmailStyle
    {
        public VerticalAlignmentStyle()
        {
        }

        public VerticalAlignmentStyle(VerticalAlignments alignment)
        {
            Alignment = alignment;
        }

        public VerticalAlignments Alignment { get; set; }

        /// <summary>
        /// The enum name is written exactly as declared, without the lower-casing BorderStyle
        /// applies; CSS keywords are case-insensitive.
        /// </summary>
        public override string GetStyle()
        {
            return $"vertical-align: {Alignment};";
        }
    }
