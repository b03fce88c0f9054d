/*
 * Holds the settings that apply to the whole email table: its width and alignment, the email and
 * content background colours, and the default font, font colour and custom font. Init sets the
 * starting values, and the constructor that takes a stored TableStyle runs Init before copying the
 * stored values over them. GetModel builds a new TableStyle. DefaultFont and CustomFont are plain
 * properties held here, while the other settings come from sub view models.
 */
using System.ComponentModel;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Enums;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class TableStyleViewModel : StyleViewModel<TableStyle>
{
    /// <summary>
    /// Starts as an empty string rather than null, so CustomFont returns a string before anything
    /// is assigned.
    /// </summary>
    private string _customFont = "";

    [System.ComponentModel.DataAnnotations.Display(Order = 1)]
    [DisplayName("Table Width (px)")]
    [Description("Determines the table's size in Px or %")]
    public IntValueStyleViewModel Width { get; set; } = new();

    [System.ComponentModel.DataAnnotations.Display(Order = 2)]
    [DisplayName("Alignment")]
    [Description("Positions the table within its container.")]
    public HorizontalAlignmentStyleViewModel HorizontalAlignment { get; set; } = new();

    [System.ComponentModel.DataAnnotations.Display(Order = 3)]
    [DisplayName("Email Background")]
    [Description("Adds background color whole Email")]
    public ColorStyleViewModel EmailBackground { get; set; } = new(true);
    
    [System.ComponentModel.DataAnnotations.Display(Order = 4)]
    [DisplayName("Content Background")]
    [Description("Adds background color Content Area")]
    public ColorStyleViewModel ContentBackground { get; set; } = new(true);

    [System.ComponentModel.DataAnnotations.Display(Order = 4)]
    [DisplayName("Default Font Color")]
    [Description("Sets the default Font color")]
    public ColorStyleViewModel DefaultFontColor { get; set; } = new(false);


    private FontFamilies _defaultFont;

    [System.ComponentModel.DataAnnotations.Display(Order = 5)]
    [DisplayName("Default Font")]
    public FontFamilies DefaultFont
    {
        get => _defaultFont;
        set => SetProperty(ref _defaultFont, value);
    }

    [System.ComponentModel.DataAnnotations.Display(Order = 6)]
    [DisplayName("Custom Font")]
    [Description("Enter the name of the custom font to use followed by a list of back fonts. Any text elements (Tile, Paragraph, Button) that have their Font set to Default will use this custom font instead. e.g. ‘Tahoma, Verdana, Segoe, sans-serif’")]
    public string CustomFont
    {
        get => _customFont;
        set => SetProperty(ref _customFont, value);
    }

    public TableStyleViewModel()
    {
        Init();
    }

    /// <summary>
    /// This constructor does not chain to the parameterless one, so it calls Init itself, and the
    /// copied values then replace Init's defaults. Width receives only IntValue from the stored
    /// style; the other arguments that Init passed to Width.Load are not reloaded here.
    /// </summary>
    public TableStyleViewModel(TableStyle style)
    {
        Init();

        Width.IntValue = style.Width.IntValue;
        HorizontalAlignment.Alignment = style.HorizontalAlignment.Alignment;
        EmailBackground.ColorHex = style.EmailBackground.GetSafeColorHex();
        ContentBackground.ColorHex = style.ContentBackground.GetSafeColorHex();
        DefaultFont = style.DefaultFont;
        CustomFont = style.CustomFont;
        DefaultFontColor.ColorHex = style.DefaultFontColor.GetSafeColorHex();
    }
    
    /// <summary>
    /// Runs before any stored values are applied, so these values act as the defaults for a new
    /// table. The fonts and the default font colour are not set here.
    /// </summary>
    private void Init()
    {
        //Set defaults
        Width.Load(700, 480, 900, 10);
        EmailBackground.ColorHex = "#F4F4F4";
        ContentBackground.ColorHex = "#FFFFFF";
        HorizontalAlignment.Alignment = HorizontalAlignments.Center;
    }

    public override TableStyle GetModel()
    {
        return new TableStyle()
        {
            Width = Width.GetModel(),
            EmailBackground = EmailBackground.GetModel(),
            ContentBackground = ContentBackground.GetModel(),
            HorizontalAlignment = HorizontalAlignment.GetModel(),
            DefaultFont = DefaultFont,
            CustomFont = CustomFont,
            DefaultFontColor = DefaultFontColor.GetModel()
        };
    }
}
