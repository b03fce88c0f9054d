using System.Windows;

namespace RalreLia.Wpf.ViewModel.Common;

/// <summary>
/// Reads the application's resources (the theme dictionary merged into App.xaml).
/// </summary>
public static class Core
{
    /// <summary>
    /// The application resource under the key, or null when there is none of that type.
    /// </summary>
    public static T GetResource<T>(string key) where T : class
    {
        return Application.Current?.TryFindResource(key) as T;
    }
}
