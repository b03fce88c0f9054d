/*
 * Walks the WPF visual tree through VisualTreeHelper, downward to list or pick descendants of a
 * type and upward to find the nearest ancestor by type, or by type and name. The downward searches
 * are lazy iterators, so nothing is visited until a caller enumerates them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RalreLia.Wpf.Extensions;

public static class DependencyObjectExt
{
    /// <summary>
    /// Depth-first: each matching child is yielded before its own descendants, and a null root
    /// yields nothing.
    /// </summary>
    public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
    {
        if (depObj is null)
            yield break;

        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
        {
            var child = VisualTreeHelper.GetChild(depObj, i);

            if (child is not null && child is T tChild)
                yield return tChild;

            foreach (var childOfChild in child!.FindVisualChildren<T>())
                yield return childOfChild;
        }
    }

    public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
    {
        var parentDepObj = VisualTreeHelper.GetParent(child);

        if (parentDepObj is null)
            return null;

        if (parentDepObj is T parent)
            return parent;

        return parentDepObj.FindParent<T>();
    }

    public static T FindParent<T>(this DependencyObject child, string parentName)
        where T : DependencyObject
    {

        if (child is null)
            return null;
        T parent = null;
        var parentObject = VisualTreeHelper.GetParent(child);

        while (parentObject is not null)
        {
            // Only named FrameworkElements can match, and the search goes on past elements whose
            // name matches but whose type does not, returning null at the root.
            if (parentObject is FrameworkElement fe)
                if (fe.Name == parentName && fe is T)
                {
                    parent = parentObject as T;
                    break;
                }

            parentObject = VisualTreeHelper.GetParent(parentObject);
        }

        return parent;
    }



    public static T GetChild<T>(this DependencyObject parent) where T : DependencyObject
    {
        // GetChildren yields descendants before their parent, so for a child A that holds B, a B
        // of type T is returned ahead of A.
        return parent is null ? null : parent.GetChildren().Where(c => c is T).Select(c => c as T).FirstOrDefault();
    }


    public static IEnumerable<DependencyObject> GetChildren(this DependencyObject parent)
    {

        var numberOfChildren = VisualTreeHelper.GetChildrenCount(parent);

        if (numberOfChildren == 0)
            yield break;

        var children = Enumerable.Range(0, numberOfChildren).Select(i => VisualTreeHelper.GetChild(parent, i));
        foreach (var child in children)
        {
            foreach (var grandChild in child.GetChildren())
                yield return grandChild;
            yield return child;
        }

    }
}
