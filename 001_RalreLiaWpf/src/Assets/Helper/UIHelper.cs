using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RalreLia.Wpf.Assets.Helper;

/// <summary>
/// Visual-tree look-ups and the shared layout of blueprint menu items.
/// </summary>
public static class UIHelper
{
    /// <summary>
    /// The visual tree for a menu item of a BlueprintTreeItem: its name. Given a module id, the
    /// blueprints and folders flagged "Hide in" that module (flag bit n for module id n, 1 to 6)
    /// are hidden.
    /// </summary>
    public static FrameworkElementFactory GetBlueprintMenuTemplate(int? moduleId = null)
    {
        var text = new FrameworkElementFactory(typeof(TextBlock));
        text.SetBinding(TextBlock.TextProperty, new Binding("ItemName"));
        if (moduleId is >= 1 and <= 6)
        {
            text.SetBinding(UIElement.VisibilityProperty, new Binding("Flags") { Converter = new HiddenInModuleConverter(moduleId.Value) });
        }

        return text;
    }

    /// <summary>
    /// The first descendant of the given type and name, or null.
    /// </summary>
    public static T FindChild<T>(DependencyObject parent, string childName) where T : FrameworkElement
    {
        if (parent == null) return null;

        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T element && element.Name == childName)
            {
                return element;
            }

            var found = FindChild<T>(child, childName);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// The nearest ancestor of the given type, or null.
    /// </summary>
    public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        var parent = child == null ? null : VisualTreeHelper.GetParent(child);
        while (parent != null && parent is not T)
        {
            parent = VisualTreeHelper.GetParent(parent);
        }

        return parent as T;
    }

    private class HiddenInModuleConverter(int moduleId) : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is long flags && (flags & (1L << moduleId)) != 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
