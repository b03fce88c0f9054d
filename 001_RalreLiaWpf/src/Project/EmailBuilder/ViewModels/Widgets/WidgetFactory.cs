/*
 * Creates the widget view model for a WidgetTypes value, optionally seeded from an existing widget
 * view model. The enum also supplies the type tag that each widget passes to its base class.
 */
using System;
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class WidgetFactory
{
    public enum WidgetTypes
    {
        Button,
        Divider,
        Image,
        Paragraph,
        Spacer,
        Title,
        Wrapper,
        Empty
    }

    /// <summary>
    /// The source is first converted to its model, and that model seeds the new view model only if
    /// its type matches widgetType. For example, asking for Button with a ParagraphWidgetViewModel
    /// source gives a Paragraph model, which fails the Button check, so a default
    /// ButtonWidgetViewModel is returned. A null source also gives the default. Empty ignores the
    /// source, and a value outside the enum throws.
    /// </summary>
    public static WidgetViewModelBase NewWidgetViewModel(WidgetTypes widgetType,
        WidgetViewModelBase source = null)
    {
        var model = source?.GetModel();

        switch (widgetType)
        {
            case WidgetTypes.Button:
                return model is Button buttonModel ? new ButtonWidgetViewModel(buttonModel) : new ButtonWidgetViewModel();
            case WidgetTypes.Divider:
                return model is Divider dividerModel ? new DividerWidgetViewModel(dividerModel) : new DividerWidgetViewModel();
            case WidgetTypes.Image:
                return model is Image imageModel ? new ImageWidgetViewModel(imageModel) : new ImageWidgetViewModel();
            case WidgetTypes.Paragraph:
                return model is Paragraph paragraphModel ? new ParagraphWidgetViewModel(paragraphModel) : new ParagraphWidgetViewModel();
            case WidgetTypes.Spacer:
                return model is Spacer spacerModel ? new SpacerWidgetViewModel(spacerModel) : new SpacerWidgetViewModel();
            case WidgetTypes.Wrapper:
                return model is WrapperContent wrapperModel ? new WrapperContentWidgetViewModel(wrapperModel) : new WrapperContentWidgetViewModel();
            case WidgetTypes.Title:
                return model is Title headerModel ? new TitleWidgetViewModel(headerModel) : new TitleWidgetViewModel();
            case WidgetTypes.Empty:
                return new EmptyWidgetViewModel();
            default:
                throw new ArgumentOutOfRangeException(nameof(widgetType), widgetType, null);
        }
    }
}
