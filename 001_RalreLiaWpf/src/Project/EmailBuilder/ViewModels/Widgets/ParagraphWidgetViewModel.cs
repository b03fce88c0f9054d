/*
 * Lets a Paragraph widget be edited. The text is kept in this view model's own field, starting
 * from a placeholder sentence, while the formatting lives in ParagraphWidgetStyleViewModel.
 * GetModel combines the two into a new Paragraph.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class ParagraphWidgetViewModel : WidgetViewModel
{
    public string Text
    {
        get => _text;
        set => SetProperty(ref _text, value);
    }

    private string _text = "I'm a new paragraph block.";

    private readonly ParagraphWidgetStyleViewModel _style = new();

    public override ParagraphWidgetStyleViewModel Style => _style;

    public ParagraphWidgetViewModel() : base(WidgetFactory.WidgetTypes.Paragraph) { }
    /// <summary>
    /// Copies the stored text, then replaces the default style from the field initializer with one
    /// built from widget.Style.
    /// </summary>
    public ParagraphWidgetViewModel(Paragraph widget) : this()
    {
        Text = widget.Text;
        _style = new ParagraphWidgetStyleViewModel(widget.Style);
    }

    public override Paragraph GetModel()
    {
        return new Paragraph()
        {
            Style = Style.GetModel(),
            Text = Text
        };
    }
}
