/*
 * Narrows StyleViewModel to WidgetStyle models; neither constructor does any work and the style
 * argument goes unread, so each derived class sets defaults and loads its own values.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

public abstract class WidgetStyleViewModel<TWidgetStyle> : StyleViewModel<TWidgetStyle>
where TWidgetStyle : WidgetStyle
{
    protected WidgetStyleViewModel()
    {
    }
    protected WidgetStyleViewModel(TWidgetStyle widgetStyle)
    {
    }
}
