/*
 * Returns the nearest element of type T on the visual parent chain, counting the start element
 * itself, or null when the chain ends without one.
 */
using System.Windows;
using System.Windows.Media;

namespace RalreLia.Wpf.Project.EmailBuilder.Support;

public static class UIHelper
{
    public static T FindAncestor<T>(DependencyObject current)
        where T : DependencyObject
    {
        while (current != null)
        {
            if (current is T)
            {
                return (T)current;
            }
            current = VisualTreeHelper.GetParent(current);
        }
        return null;
    }
}
