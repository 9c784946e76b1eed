/*
 * Two recursive searches over the WPF visual tree: one goes down for the first descendant of type
 * T, the other climbs to the nearest ancestor of type T. Neither tests the starting element
 * itself, and both return null when nothing matches.
 */
using System.Windows;
using System.Windows.Media;

namespace SyvoVex.Views.Common.Extensions;

public static class VisualHelperExtensions
{
    /// <summary>
    /// Returns first child element
    /// </summary>
    /// <typeparam name="T">Child element type</typeparam>
    /// <param name="prop"></param>
    /// <returns>Child element</returns>

    public static T GetFirstChildByType<T>(this DependencyObject prop) where T : DependencyObject
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(prop); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(prop, i);

            if (child == null)
            {
                continue;
            }

            if (child is T dependencyObject)
            {
                return dependencyObject;
            }

            // The search is depth-first, so a child's whole subtree is searched before its later
            // siblings: a deep match under child 0 wins over a direct match at child 1.
            T childItem = child.GetFirstChildByType<T>();

            if (childItem != null)
            {
                return childItem;
            }
        }

        return default;
    }

    /// <summary>
    /// Returns first parent element
    /// </summary>
    /// <typeparam name="T">Parent element type</typeparam>
    /// <param name="prop"></param>
    /// <returns>Parent element</returns>
    public static T GetFirstParentByType<T>(this DependencyObject prop) where T : DependencyObject
    {
        DependencyObject parent = VisualTreeHelper.GetParent(prop);

        if (parent == null)
        {
            return default;
        }

        if (parent is T dependencyObject)
        {
            return dependencyObject;
        }
        else
        {
            // This recurses once per ancestor and ends at the root, where GetParent yields null.
            return GetFirstParentByType<T>(parent);
        }
    }
}
