using System.Windows;

namespace RalreLia.Wpf.Extensions;

public static class ThicknessExtensions
{
    private static readonly ThicknessConverter Converter = new();

    /// <summary>
    /// Parses a thickness written as in XAML: "4", "4,2" or "4,2,4,2". On failure the result is
    /// the current thickness and false is returned.
    /// </summary>
    public static bool TryParse(Thickness current, string text, out Thickness result)
    {
        result = current;
        try
        {
            if (Converter.ConvertFromInvariantString(text.Trim()) is not Thickness parsed)
                return false;

            result = parsed;
            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }
}
