/*
 * Wraps one cell of a portal page design row and holds whichever element view model is placed in
 * it, which can be null when the cell is empty.
 */
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

public class PortalPageDesignCellViewModel : PortalPageUIElementBaseViewModel<PortalPageDesignCell>
{
    private IPortalPageUIElementViewModel<IPortalPageUIElement> _uiElement = null;

    public PortalPageDesignCellViewModel(PortalPageDesignCell? model = default) : base(string.Empty, model)
    {
    }

    public IPortalPageUIElementViewModel<IPortalPageUIElement> UIElement
    {
        get => _uiElement;
        set => SetProperty(ref _uiElement, value);
    }
    /// <summary>
    /// A cell has no caption of its own, so its label is empty, just as the empty name passed to
    /// the base constructor.
    /// </summary>
    protected override string CreateControlLabel()
    {
        return string.Empty;
    }
}
