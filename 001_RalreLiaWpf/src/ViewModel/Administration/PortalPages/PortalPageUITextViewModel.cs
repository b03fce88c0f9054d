using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

public class PortalPageUITextViewModel : PortalPageUIElementBaseViewModel<PortalPageUIText>
{
    private string _text;
    private int _textSize = 1;
    private string _displayAs = "Text";
    private string _emphasis = "None";

    public PortalPageUITextViewModel(PortalPageUIText model = null) : base("Text", model) { }

    public string Text { get => _text; set => SetProperty(ref _text, value); }
    public int TextSize { get => _textSize; set => SetProperty(ref _textSize, value); }
    public string DisplayAs { get => _displayAs; set => SetProperty(ref _displayAs, value); }
    public string Emphasis { get => _emphasis; set => SetProperty(ref _emphasis, value); }

    protected override string CreateControlLabel()
    {
        // Same rule as the chart label: at most 25 trimmed characters plus "...". An empty trimmed
        // text gives just "...".
        return Text.TrimSafe()[..Math.Min(25, Text.TrimSafe().Length)] + "...";
    }
}
