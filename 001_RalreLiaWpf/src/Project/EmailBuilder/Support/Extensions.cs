/*
 * Extension methods that walk up the visual tree from an element, testing the start element first,
 * either to check ancestry or to find the nearest ancestor of a given type.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace RalreLia.Wpf.Project.EmailBuilder.Support;

public static class Extensions
{
    public static bool IsChildOfOrEqual(this DependencyObject suspectedParent, DependencyObject item)
    {

        if (suspectedParent == item)
        {
            return true;
        }
        while (item is not null)
        {
            // A Run is not a Visual, which VisualTreeHelper.GetParent requires, so reaching one
            // ends the walk with a negative result.
            if (item is Run)
                return false;
            
            item = VisualTreeHelper.GetParent(item);
            if (item == suspectedParent)
            {
                return true;
            }
        }
        return false;
    }

    public static T GetParentOfType<T>(this DependencyObject element) where T : DependencyObject
    {
        if (element is T t)
        {
            return t;
        }
        while (element is not null)
        {
            // Returns null at a Run, as IsChildOfOrEqual does, and also after passing the root
            // without a match.
            if (element is Run)
                return null;
            
            element = VisualTreeHelper.GetParent(element);
            if (element is T t1)
            {
                return t1;
            }
        }
        return null;
    }
}
