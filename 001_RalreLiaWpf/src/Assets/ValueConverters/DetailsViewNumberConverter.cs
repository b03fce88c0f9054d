using System;
using System.Globalization;
using System.Windows.Data;

namespace RalreLia.Wpf.Assets.ValueConverters;

/// <summary>
/// Joins a details field of any number type (int, long, decimal, nullable or not) to the
/// double value of a RadNumericUpDown, and turns the edited value back into the field's type.
/// </summary>
public class DetailsViewNumberConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value == null ? null : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
        if (value == null)
        {
            // An emptied box clears a nullable field; a field that can't hold null keeps its value.
            return type == targetType ? Binding.DoNothing : null;
        }

        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
