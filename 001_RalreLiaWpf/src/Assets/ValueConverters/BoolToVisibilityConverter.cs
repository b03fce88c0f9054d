using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RalreLia.Wpf.Assets.ValueConverters;

/// <summary>
/// True shows the element and false collapses it. The parameter "NOT" turns the rule around.
/// </summary>
public class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var isVisible = value is bool b && b;
        if (string.Equals(parameter as string, "NOT", StringComparison.OrdinalIgnoreCase))
        {
            isVisible = !isVisible;
        }

        return isVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var isVisible = value is Visibility visibility && visibility == Visibility.Visible;
        return string.Equals(parameter as string, "NOT", StringComparison.OrdinalIgnoreCase) ? !isVisible : isVisible;
    }
}
