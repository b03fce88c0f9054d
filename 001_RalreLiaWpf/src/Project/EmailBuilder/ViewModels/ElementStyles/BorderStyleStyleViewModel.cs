/*
 * Holds one border line style and turns it into a UniformIntPxStyle named "border-styles". The
 * value can come from the constructor or from Load. GetModel reads it again on each call.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Enums;
using System.ComponentModel;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class BorderStyleStyleViewModel : StyleViewModel<UniformIntPxStyle>
{
    private BorderStyles _borderLineStyle;
    [BrowsableAttribute(false)]
    public BorderStyles BorderLineStyle
    {
        get => _borderLineStyle;
        set => SetProperty(ref _borderLineStyle, value);
    }

    public BorderStyleStyleViewModel()
    {
    }

    public BorderStyleStyleViewModel(BorderStyles lineStyle)
    {
        BorderLineStyle = lineStyle;
    }

    public void Load(BorderStyles borderStyles)
    {
        BorderLineStyle = borderStyles;
    }

    public override UniformIntPxStyle GetModel()
    {
        // All four sides get the same integer cast of the enum. For example, a member whose
        // underlying value is 2 yields Top, Bottom, Left and Right all equal to 2.
        return new UniformIntPxStyle("border-styles")
        {
            Bottom = (int)BorderLineStyle,
            Top = (int)BorderLineStyle,  
            Left = (int)BorderLineStyle, 
            Right = (int)BorderLineStyle
        };
    }
}
