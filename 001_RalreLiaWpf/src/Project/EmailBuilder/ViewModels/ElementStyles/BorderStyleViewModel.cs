/*
 * Edits a border as three child view models, one each for thickness, line style and color, and
 * turns them back into a BorderStyle model. Each child is filled from a model through its own Load
 * and read out through its own GetModel, or for the line style through its BorderLineStyle value.
 * The parent holds no border values of its own, only the three children. Replacing a whole child
 * through a setter raises a change notification for that property.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Enums;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class BorderStyleViewModel: StyleViewModel<BorderStyle>
{
    private ThicknessStyleViewModel _borderThickness = new("BorderThickness");
    /// <summary>
    /// A new instance reports Solid as its line style until a model is loaded.
    /// </summary>
    private BorderStyleStyleViewModel _borderLineStyle = new()
    {
        BorderLineStyle = BorderStyles.Solid
    };
    /// <summary>
    /// Passes false as the isBackground flag, which ColorStyleViewModel puts into every ColorStyle
    /// it builds.
    /// </summary>
    private ColorStyleViewModel _borderColor = new(false);
    
    [Display(Order = 1)]
    [DisplayName("Border Thickness")]
    [Description("Defines the width of the border in pixels.")]
    public ThicknessStyleViewModel BorderThickness
    {
        get => _borderThickness;
        set => SetProperty(ref _borderThickness, value);
    }
    
    [Display(Order = 2)]
    [DisplayName("Border Style")]
    [Description("Specifies the styles of the border, such as solid, dashed, or dotted etc.")]
    public BorderStyleStyleViewModel BorderLineStyle
    {
        get => _borderLineStyle;
        set => SetProperty(ref _borderLineStyle, value);
    }

    [Display(Order = 3)]
    [DisplayName("Border Color")]
    [Description("Sets the color of the border.")]
    public ColorStyleViewModel BorderColor
    {
        get => _borderColor;
        set => SetProperty(ref _borderColor, value);
    }


    public BorderStyleViewModel()
    {
        
    }
    public BorderStyleViewModel(BorderStyle style)
    {
        BorderThickness.Load(style.BorderThickness);
        BorderLineStyle.Load(style.BorderLineStyle);
        BorderColor.Load(style.BorderColor);
    }

    /// <summary>
    /// Copies the same three parts as the style constructor. The children hold separate state, so
    /// the different load order does not change the result.
    /// </summary>
    public void Load(BorderStyle borderStyle)
    {
        BorderThickness.Load(borderStyle.BorderThickness);
        BorderColor.Load(borderStyle.BorderColor);
        BorderLineStyle.Load(borderStyle.BorderLineStyle);
    }

    /// <summary>
    /// Builds a new BorderStyle on each call from the children's current values.
    /// </summary>
    public override BorderStyle GetModel()
    {
        return new BorderStyle
        {
            BorderLineStyle = BorderLineStyle.BorderLineStyle,
            BorderColor = BorderColor.GetModel(),
            BorderThickness = BorderThickness.GetModel()
        };
    }
}
