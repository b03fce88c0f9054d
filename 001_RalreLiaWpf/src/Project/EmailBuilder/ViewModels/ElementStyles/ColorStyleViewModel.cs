using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

/// <summary>
/// Holds a colour as a "#RRGGBB" string and converts it to a ColorStyle, which remembers whether it
/// is a background colour.
/// </summary>
public class ColorStyleViewModel : StyleViewModel<ColorStyle>
{ 
    private readonly bool _isBackground;
    private string _colorHex = "";

    [Browsable(false)]
    public string ColorHex
    {
        get => _colorHex;
        set
        {
            _colorHex = CheckColorHexValue(value);
            OnPropertyChanged(nameof(ColorHex));
        }
    }

    /// <summary>
    /// Strips every '#', doubles each digit of a three-digit value, then truncates or right-pads with
    /// '0' to six digits and adds one '#'. For example "abc" becomes "#aabbcc", "abcd" becomes
    /// "#abcd00" and "1234567" becomes "#123456". Empty or whitespace-only
    /// input comes back without a '#'. A null value throws on Replace.
    /// </summary>
    private string CheckColorHexValue(string colorHex)
    {
        var trimmedHex = colorHex.Replace("#", string.Empty);
        
        if (string.IsNullOrWhiteSpace(trimmedHex))
            return trimmedHex;
        
        if (trimmedHex.Length == 3)
            trimmedHex = string.Concat(trimmedHex.Select(c => new string(c, 2)));

        if (trimmedHex.Length != 6)
        {
            trimmedHex = trimmedHex.Length > 6 
                ? trimmedHex.Substring(0, 6) 
                : new string(trimmedHex.ToArray().Concat(Enumerable.Range(0, 6 - trimmedHex.Length).Select(_ => '0')).ToArray());
        }

        return "#" + trimmedHex;
    }
    
    public ColorStyleViewModel(bool isBackground)
    {
        _isBackground = isBackground;
    }
    /// <summary>
    /// Converts a WPF colour into a System.Drawing colour so it can go through the model's
    /// GetSafeColorHex.
    /// </summary>
    public ColorStyleViewModel(Color color, bool isBackground)
    {
        var colorModel = new ColorStyle(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), isBackground);
        _isBackground = isBackground;
        ColorHex = colorModel.GetSafeColorHex();
    }

    public void Load(ColorStyle colorStyle)
    {
        ColorHex = colorStyle.GetSafeColorHex();
    }

    public ColorStyleViewModel(System.Drawing.Color color, bool isBackground): this(isBackground)
    {
        // The model writes the components as "#RRGGBB", so named colours keep their value.
        ColorHex = new ColorStyle(color, isBackground).GetSafeColorHex();
    }

    /// <summary>
    /// Returns Transparent whenever ColorHex is empty or neither parse step succeeds.
    /// </summary>
    public override ColorStyle GetModel()
    {
        var color = new ColorStyle(System.Drawing.Color.Transparent, _isBackground);

        if (TryParse(ColorHex, out var systemColor))
        {
            color = new ColorStyle(systemColor, _isBackground);
        }
        
        return color;
    }
    
    private bool TryParse(string value, out System.Drawing.Color color)
    {
        color = default;

        if (string.IsNullOrWhiteSpace(value))
            return false;

        try
        {
            // Try to parse HTML color (#RGB or #RRGGBB)
            color = System.Drawing.ColorTranslator.FromHtml(value);
            return true;
        }
        catch
        {
            // Ignore and try HTML color name
        }

        // FromName does not throw for an unknown name; it returns a colour with all components
        // zero, so this branch returns true for any text.
        try
        {
            color = System.Drawing.Color.FromName(value.Replace("#", string.Empty));
            return true;
        }
        catch
        {
            // ignored
        }

        return false;
    }
}
