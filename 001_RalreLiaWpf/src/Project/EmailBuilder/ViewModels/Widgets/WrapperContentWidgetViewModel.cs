/*
 * Lets a wrapper content row be edited; its only state is its style, and GetModel builds a
 * WrapperContent from that style.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class WrapperContentWidgetViewModel : WidgetViewModel
{
    private readonly WrapperContentWidgetStyleViewModel _style = new();

    public override WrapperContentWidgetStyleViewModel Style => _style;

    /// <summary>
    /// Replaces WidgetTypeName, which would otherwise be the enum name, with a longer label. The
    /// stored-model constructor sets the label again after this() and swaps in a style built from
    /// wrapper.Style.
    /// </summary>
    public WrapperContentWidgetViewModel() 
        : base(WidgetFactory.WidgetTypes.Wrapper) { WidgetTypeName = "Wrapper Content Row"; }
    public WrapperContentWidgetViewModel(WrapperContent wrapper)
        : this()
    {
        WidgetTypeName = "Wrapper Content Row";
        _style = new WrapperContentWidgetStyleViewModel(wrapper.Style);
    }
    public override WrapperContent GetModel()
    {
        return new WrapperContent()
        {
            Style = Style.GetModel()
        };
    }
}
