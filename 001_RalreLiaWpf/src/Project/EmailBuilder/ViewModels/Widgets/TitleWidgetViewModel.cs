/*
 * Lets a Title widget be edited. The heading text is kept in this view model's own field with a
 * starter value, and the formatting lives in TitleWidgetStyleViewModel. GetModel combines the two
 * into a new Title.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class TitleWidgetViewModel : WidgetViewModel
{
    public string Text
    {
        get => _text;
        set => SetProperty(ref _text, value);
    }

    private string _text = "I'm a new title block";

    private readonly TitleWidgetStyleViewModel _style = new();

    public override TitleWidgetStyleViewModel Style => _style;

    public TitleWidgetViewModel() : base(WidgetFactory.WidgetTypes.Title) { }
    /// <summary>
    /// Copies the stored text, then replaces the default style from the field initializer with one
    /// built from widget.Style.
    /// </summary>
    public TitleWidgetViewModel(Title widget) : this()
    {
        Text = widget.Text;
        _style = new TitleWidgetStyleViewModel(widget.Style);
    }

    public override Title GetModel()
    {
        return new Title()
        {
            Style = Style.GetModel(),
            Text = Text
        };
    }
}
