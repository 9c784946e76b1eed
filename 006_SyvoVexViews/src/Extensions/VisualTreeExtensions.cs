using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SyvoVex.Views.Extensions
{
    /// <summary>
    /// Walks the visual tree: the nearest ancestor of a type, the descendants of a type, a data grid column's header.
    /// </summary>
    public static class VisualTreeExtensions
    {
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var current = element; current != null; current = VisualTreeHelper.GetParent(current))
                if (current is T found)
                    return found;
            return null;
        }

        public static List<T> GetVisualChildCollection<T>(this DependencyObject parent) where T : Visual
        {
            var children = new List<T>();
            for (var i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    children.Add(found);
                children.AddRange(child.GetVisualChildCollection<T>());
            }
            return children;
        }

        public static DataGridColumnHeader GetColumnHeaderFromColumn(this DataGridColumn column, DataGrid dataGrid)
        {
            return dataGrid.GetVisualChildCollection<DataGridColumnHeader>().FirstOrDefault(header => header.Column == column);
        }
    }
}
