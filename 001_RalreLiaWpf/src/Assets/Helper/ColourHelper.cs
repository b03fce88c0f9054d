using System.Windows.Media;

namespace RalreLia.Wpf.Assets.Helper;

public static class ColourHelper
{
    /// <summary>
    /// A brush of the colour given as hex (e.g. "#3d85c6"); an empty or unreadable value gives the
    /// fallback colour.
    /// </summary>
    public static SolidColorBrush GetBrushFromHex(string hex, string fallbackHex)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(hex))
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex.Trim()));
            }
        }
        catch (System.FormatException)
        {
        }

        return new SolidColorBrush((Color)ColorConverter.ConvertFromString(fallbackHex));
    }
}
