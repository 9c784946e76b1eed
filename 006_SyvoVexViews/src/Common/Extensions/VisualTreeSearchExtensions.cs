using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SyvoVex.Views.Common;

/// <summary>
/// Searches of the visual tree below an element.
/// </summary>
public static class VisualTreeSearchExtensions
{
    /// <summary>Every descendant of the given type, depth first.</summary>
    public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
    {
        if (parent == null)
            yield break;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T found)
                yield return found;

            foreach (var descendant in FindVisualChildren<T>(child))
                yield return descendant;
        }
    }

    /// <summary>The first descendant of the given type and name.</summary>
    public static T GetFirstChildByName<T>(this DependencyObject parent, string childName) where T : FrameworkElement
    {
        foreach (var child in parent.FindVisualChildren<T>())
        {
            if (child.Name == childName)
                return child;
        }

        return null;
    }
}
