/*
 * Lets a Spacer widget be edited; its only state is its style. The stored-model constructor
 * replaces the default style with one built from widget.Style, and GetModel wraps the current
 * style model in a new Spacer.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class SpacerWidgetViewModel : WidgetViewModel
{
    private readonly SpacerWidgetStyleViewModel _style = new();

    public override SpacerWidgetStyleViewModel Style => _style;

    public SpacerWidgetViewModel() : base(WidgetFactory.WidgetTypes.Spacer) { }
    public SpacerWidgetViewModel(Spacer widget) : this()
    {
        _style = new SpacerWidgetStyleViewModel(widget.Style);
    }

    public override Spacer GetModel()
    {
        return new Spacer()
        {
            Style = Style.GetModel()
        };
    }
}
