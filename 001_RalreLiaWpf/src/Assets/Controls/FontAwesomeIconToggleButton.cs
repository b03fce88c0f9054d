using System.Windows.Controls.Primitives;

namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// An on/off button with an icon, used to show or hide option lists in the report tier panels.
/// </summary>
public class FontAwesomeIconToggleButton : ToggleButton
{
}
