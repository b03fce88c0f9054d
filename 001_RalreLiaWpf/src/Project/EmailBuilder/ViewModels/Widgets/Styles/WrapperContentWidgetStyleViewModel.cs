/*
 * Style view model for wrapper widgets with nothing to edit: both constructors run an empty Init,
 * the passed style is not read, and GetModel returns a new WrapperStyle.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

public class WrapperContentWidgetStyleViewModel : WidgetStyleViewModel<WrapperStyle>
{
    public WrapperContentWidgetStyleViewModel()
    {
        Init();
    }

    public WrapperContentWidgetStyleViewModel(WrapperStyle style)
    {
        Init();
    }

    private void Init()
    {
    }

    public override WrapperStyle GetModel()
    {
        return new WrapperStyle();
    }
}
