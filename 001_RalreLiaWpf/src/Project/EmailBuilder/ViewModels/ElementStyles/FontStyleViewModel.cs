/*
 * Edits a text style made of font family, weight, size and color, and builds a FontStyle from
 * them. Size is an IntValueStyleViewModel that Init sets to 16, within 1 to 100 in steps of 1.
 * Color starts as black. Both constructors run Init, so a style loaded through the constructor
 * keeps that range.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Enums;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class FontStyleViewModel: StyleViewModel<FontStyle>
{
    private FontFamilies _fontFamily;
    
    [Display(Order = 1)]
    [DisplayName("Font Family")]
    [Description("Choose a font style for your text to match your brand or design.")]
    public FontFamilies FontFamily
    {
        get => _fontFamily;
        set => SetProperty(ref _fontFamily, value);
    }
     
    private FontWeights _fontWeight = FontWeights.Regular;
    
    [Display(Order = 2)]
    [DisplayName("Font Weight")]
    [Description("Adjust the thickness of your text, from light to bold.")]
    public FontWeights FontWeight
    {
        get => _fontWeight;
        set => SetProperty(ref _fontWeight, value);
    }
    
    [Display(Order = 3)]
    [DisplayName("Font Size")]
    [Description("Set the size of your text for better readability and emphasis.")]
    public IntValueStyleViewModel FontSize { get; set; } = new();
    
    [Display(Order = 4)]
    [DisplayName("Text Color")]
    [Description("Change the color of your text.")]
    public ColorStyleViewModel FontColor { get; set; } = new(false)
    {
        ColorHex = "#000000"
    };
    
    public FontStyleViewModel()
    {
        Init();
    }
    
    public FontStyleViewModel(FontStyle style)
    {
        Init();
        
        FontFamily = style.FontFamily;
        FontWeight = style.FontWeight;
        // Only the number is copied, so the Min, Max and Step set by Init stay in place.
        FontSize.IntValue = style.FontSize.IntValue;
        
        FontColor.ColorHex = style.FontColor.GetSafeColorHex();
    }

    private void Init()
    {
        FontSize.Load(16, 1, 100, 1);
    }
    
    /// <summary>
    /// Copies all four values from the model. As in the style constructor, only the size number
    /// changes, not its range.
    /// </summary>
    public void Load(FontStyle fontStyle)
    {
        FontFamily = fontStyle.FontFamily;
        FontWeight = fontStyle.FontWeight;
        FontColor.ColorHex = fontStyle.FontColor.GetSafeColorHex();
        FontSize.IntValue = fontStyle.FontSize.IntValue;
    }

    /// <summary>
    /// Leaves font size untouched. The color text goes through ColorHex normalisation, so "fff" is
    /// stored as "#ffffff".
    /// </summary>
    public void Load(FontFamilies defaultFontFamily, FontWeights defaultFontWeight, string defaultFontColor)
    {
        FontFamily = defaultFontFamily;
        FontWeight = defaultFontWeight;
        FontColor.ColorHex = defaultFontColor;
    }
    
    /// <summary>
    /// FontSize and FontColor build new model objects through their own GetModel. An empty or
    /// unparseable color becomes Transparent.
    /// </summary>
    public override FontStyle GetModel()
    {
        return new FontStyle
        {
            FontFamily = FontFamily,
            FontWeight = FontWeight,
            FontSize = FontSize.GetModel(),
            FontColor = FontColor.GetModel()
        };
    }
}
