namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// The available types for the FontButton.
/// </summary>
public enum FontButtonStyle
{
    /// <summary>
    /// The style representing primary settings.
    /// </summary>
    Primary,

    /// <summary>
    /// The style representing warning settings.
    /// </summary>
    Warning,

    /// <summary>
    /// The style representing delete settings.
    /// </summary>
    Delete,

    /// <summary>
    /// The style representing basic settings.
    /// </summary>
    Basic
}
