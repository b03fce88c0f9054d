using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.Assets.GuidedTours;

/// <summary>
/// One step of a guided tour: the control it points at (by x:Name), what it says, and any action
/// needed to bring the control on screen first.
/// </summary>
public class GuidedTourStep
{
    public string FocusControl { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public GuidedTourSpecialAction SpecialAction { get; set; } = GuidedTourSpecialAction.None;
    public PlacementMode Placement { get; set; } = PlacementMode.Bottom;

    public GuidedTourStep(string focusControl, string title, string text, GuidedTourSpecialAction specialAction = GuidedTourSpecialAction.None)
    {
        FocusControl = focusControl;
        Title = title;
        Text = text;
        SpecialAction = specialAction;
    }

    public CalloutPopupSettings GetCalloutPopupSettings()
    {
        return new CalloutPopupSettings { Placement = Placement };
    }
}
