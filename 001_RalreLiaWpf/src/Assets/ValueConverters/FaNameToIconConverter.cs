using System;
using System.Globalization;
using System.Windows.Data;
using RalreLia.Wpf.Assets.Helper;

namespace RalreLia.Wpf.Assets.ValueConverters;

/// <summary>
/// Turns a Font Awesome icon name into its glyph (FontIcons.GetIcon), for text shown in the Font
/// Awesome family.
/// </summary>
public class FaNameToIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return FontIcons.GetIcon(value as string);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
