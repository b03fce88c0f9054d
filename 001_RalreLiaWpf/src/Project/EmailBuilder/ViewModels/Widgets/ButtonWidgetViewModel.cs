/*
 * Lets a Button widget be edited. The button's text and link are stored inside
 * ButtonWidgetStyleViewModel, and ButtonText and ActionUrl read and write those style values. A
 * handler on the style re-raises its notifications under this class's names. One constructor
 * starts from defaults and the other from a stored Button, and GetModel turns the current state
 * into a new Button.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class ButtonWidgetViewModel : WidgetViewModel
{
    private readonly ButtonWidgetStyleViewModel _style;
    public string ButtonText
    {
        get => Style.ButtonText.Value;
        set => Style.ButtonText.Value = value;
    }
    public string ActionUrl {
        get => Style.ActionUrl.Value;
        set => Style.ActionUrl.Value = value;
    }

    public override ButtonWidgetStyleViewModel Style => _style;

    public ButtonWidgetViewModel() : base(WidgetFactory.WidgetTypes.Button)
    {
        _style = new ButtonWidgetStyleViewModel();

        // Re-raises the style's ButtonText and ActionUrl notifications under this class's own
        // property names, so bindings to ButtonText and ActionUrl refresh. Notifications for any
        // other style property are ignored.
        Style.PropertyChanged += (s, e) =>
        {
            switch (e.PropertyName)
            {
                case nameof(ButtonWidgetStyleViewModel.ButtonText):
                    OnPropertyChanged(nameof(ButtonText));
                    break;
                case nameof(ButtonWidgetStyleViewModel.ActionUrl):
                    OnPropertyChanged(nameof(ActionUrl));
                    break;
            }
        };

        ButtonText = "Click here";
        ActionUrl = "";
    }

    /// <summary>
    /// this() runs first, and then _style is replaced by one built from widget.Style. The relay is
    /// hooked onto the replacement before the text and link are copied, so the loaded values are
    /// written into the new style.
    /// </summary>
    public ButtonWidgetViewModel(Button widget) : this()
    {
        _style = new ButtonWidgetStyleViewModel(widget.Style);

        Style.PropertyChanged += (s, e) =>
        {
            switch (e.PropertyName)
            {
                case nameof(ButtonWidgetStyleViewModel.ButtonText):
                    OnPropertyChanged(nameof(ButtonText));
                    break;
                case nameof(ButtonWidgetStyleViewModel.ActionUrl):
                    OnPropertyChanged(nameof(ActionUrl));
                    break;
            }
        };

        ButtonText = widget.ButtonText;
        ActionUrl = widget.ActionUrl;
    }

    public override Button GetModel()
    {
        return new Button()
        {
            Style = Style.GetModel(),
            ButtonText = ButtonText,
            ActionUrl = ActionUrl
        };
    }
}
