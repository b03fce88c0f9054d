/*
 * Lets a Divider widget be edited; its only state is its style. The stored-model constructor
 * replaces the default style with one built from widget.Style, and GetModel wraps the current
 * style model in a new Divider.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class DividerWidgetViewModel : WidgetViewModel
{
    private readonly DividerWidgetStyleViewModel _style = new();

    public override DividerWidgetStyleViewModel Style => _style;

    public DividerWidgetViewModel() : base(WidgetFactory.WidgetTypes.Divider) { }
    public DividerWidgetViewModel(Divider widget) : this()
    {
        _style = new DividerWidgetStyleViewModel(widget.Style);
    }

    public override Divider GetModel()
    {
        return new Divider()
        {
            Style = Style.GetModel()
        };
    }
}
