/*
 * Common base for widget view models. Each one exposes a style and a GetModel that converts it to
 * an EmailWidget, and records its type both as the enum value and as a display name.
 */
using RalreLia.Wpf.Project.EmailBuilder.Support;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable;
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public abstract class WidgetViewModelBase(
    WidgetFactory.WidgetTypes widgetType)
    : ElementViewModelBase, IHasStyle
{
    public abstract StyleViewModelBase Style { get; }

    public abstract EmailWidget GetModel();
    internal bool IsConstructionWidget { get; set; }

    public string WidgetTypeName { get; set; } = widgetType.ToString();

    public WidgetFactory.WidgetTypes WidgetType { get; set; } = widgetType;
}
