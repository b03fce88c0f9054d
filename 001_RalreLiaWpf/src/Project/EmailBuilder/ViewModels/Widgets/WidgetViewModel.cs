/*
 * Abstract base for concrete widgets that only passes the widget type on to WidgetViewModelBase.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public abstract class WidgetViewModel(WidgetFactory.WidgetTypes widgetType)
    : WidgetViewModelBase(widgetType);
