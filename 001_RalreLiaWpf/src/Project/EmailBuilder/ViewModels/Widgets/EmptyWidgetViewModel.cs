/*
 * Placeholder widget view model tagged as Empty. It derives directly from WidgetViewModelBase, and
 * GetModel returns a bare EmailWidget with nothing set on it.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class EmptyWidgetViewModel : WidgetViewModelBase
{
    public EmptyWidgetViewModel() : base(WidgetFactory.WidgetTypes.Empty)
    {
    }

    public override StyleViewModelBase Style { get; }

    public override EmailWidget GetModel()
    {
        return new EmailWidget();
    }
}
