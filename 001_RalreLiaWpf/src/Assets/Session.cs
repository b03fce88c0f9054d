using RalreLia.Shared.Settings;

namespace RalreLia.Wpf.Assets;

/// <summary>
/// The project config of the current login, published by MainViewModel when it is loaded, for code
/// that has no view model to ask.
/// </summary>
public static class Session
{
    public static ProjectSettings Config { get; set; }

    public static int ProjectId { get; set; }
}
