/*
 * Lets an Image widget be edited. The image URL, alt text and link are stored in
 * ImageWidgetStyleViewModel, and the three public properties read and write those style values.
 * OnStylePropertyChanged re-raises the style's notifications under the public names, and GetModel
 * copies the current style and values into a new Image.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class ImageWidgetViewModel : WidgetViewModel
{
    private readonly ImageWidgetStyleViewModel _style;
    public string ImgUrl
    {
        get => Style.ImageUrl.Value;
        set => Style.ImageUrl.Value = value;
    }
    public string AltText
    {
        get => Style.AltText.Value;
        set => Style.AltText.Value = value;
    }
    public string ActionUrl
    {
        get => Style.OpenUrl.Value;
        set => Style.OpenUrl.Value = value;
    }

    public override ImageWidgetStyleViewModel Style => _style;

    public ImageWidgetViewModel() : base(WidgetFactory.WidgetTypes.Image)
    {
        _style = new ImageWidgetStyleViewModel();

        Style.PropertyChanged += OnStylePropertyChanged;
    }

    /// <summary>
    /// Translates style property names into this class's names: ImageUrl becomes ImgUrl, OpenUrl
    /// becomes ActionUrl, and AltText keeps its name. Any other property name is ignored.
    /// </summary>
    private void OnStylePropertyChanged(object? s, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(ImageWidgetStyleViewModel.ImageUrl):
                OnPropertyChanged(nameof(ImgUrl));
                break;
            case nameof(ImageWidgetStyleViewModel.AltText):
                OnPropertyChanged(nameof(AltText));
                break;
            case nameof(ImageWidgetStyleViewModel.OpenUrl):
                OnPropertyChanged(nameof(ActionUrl));
                break;
        }
    }

    /// <summary>
    /// After this() has created and subscribed a default style, _style is replaced from
    /// widget.Style and subscribed again. The copied URL, alt text and link are then written into
    /// the replacement, and later changes to it are relayed.
    /// </summary>
    public ImageWidgetViewModel(Image widget) : this()
    {
        _style = new ImageWidgetStyleViewModel(widget.Style);
        _style.PropertyChanged += OnStylePropertyChanged;

        ImgUrl = widget.ImgUrl;
        AltText = widget.AltText;
        ActionUrl = widget.ActionUrl;
    }

    public override Image GetModel()
    {
        return new Image()
        {
            Style = Style.GetModel(),
            ImgUrl = ImgUrl,
            AltText = AltText,
            ActionUrl = ActionUrl
        };
    }
}
