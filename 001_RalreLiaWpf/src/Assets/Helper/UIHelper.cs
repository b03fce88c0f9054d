using System;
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
    /// The visual tree for a menu item of a BlueprintTreeItem: its name. The menus hide the items
    /// flagged "Hide in" their module through the item style's BlueprintTreeItem.IsVisible binding,
    /// so the module id the callers pass changes nothing here.
    /// </summary>
    public static FrameworkElementFactory GetBlueprintMenuTemplate(int? moduleId = null)
    {
        var text = new FrameworkElementFactory(typeof(TextBlock));
        text.SetBinding(TextBlock.TextProperty, new Binding("ItemName"));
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
}
