/*
 * Models an action card: a title, a text, an optional minimum height, an image cap and a nested
 * button view model for its action. It gets both child view models ready when the card is created.
 */
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

public class PortalPageUICardViewModel : PortalPageUIElementBaseViewModel<PortalPageUICard>
{
    private string _title;
    private string _text;
    /// <summary>
    /// The image cap is built with the base class "card-img-top".
    /// </summary>
    private PortalPageUIImageViewModel _imageCap = new PortalPageUIImageViewModel { BaseClass = "card-img-top" };
    private int? _minHeight;
    /// <summary>
    /// A card starts with a button that has the button defaults, for example "Click Here" as its
    /// text.
    /// </summary>
    private PortalPageUIButtonViewModel _action = new PortalPageUIButtonViewModel();


    public PortalPageUICardViewModel(PortalPageUICard model = null) : base("Action Card", model)
    {
    }

    public string Title { get => _title; set => SetProperty(ref _title, value); }
    public string Text { get => _text; set => SetProperty(ref _text, value); }
    public int? MinHeight { get => _minHeight; set => SetProperty(ref _minHeight, value); }
    public PortalPageUIImageViewModel ImageCap { get => _imageCap; set => SetProperty(ref _imageCap, value); }
    public PortalPageUIButtonViewModel Action { get => _action; set => SetProperty(ref _action, value); }

    protected override string CreateControlLabel()
    {
        // Truncates to 25 characters plus "..." the same way as the call-out label.
        return Title.TrimSafe()[..Math.Min(25, Title.TrimSafe().Length)] + "...";
    }
}
