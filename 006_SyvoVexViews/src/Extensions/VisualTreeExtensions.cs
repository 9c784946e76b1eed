using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Common.Extensions;

namespace SyvoVex.Views.Extensions
{
    /// <summary>
    /// Walks the visual tree: the nearest ancestor of a type, the descendants of a type, a data grid column's header.
    /// </summary>
    public static class VisualTreeExtensions
    {
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            return element as T ?? element?.GetFirstParentByType<T>();
        }

        public static List<T> GetVisualChildCollection<T>(this DependencyObject parent) where T : Visual
        {
            return parent.FindVisualChildren<T>().ToList();
        }

        public static DataGridColumnHeader GetColumnHeaderFromColumn(this DataGridColumn column, DataGrid dataGrid)
        {
            return dataGrid.GetVisualChildCollection<DataGridColumnHeader>().FirstOrDefault(header => header.Column == column);
        }

        /// <summary>
        /// Fits the texts of a retrieve tree view's items to its width, less the padding and each text's indent,
        /// so that long names end with an ellipsis instead of widening the tree.
        /// </summary>
        public static void ResizeRetrieveTreeViewControl(this object treeViewControl, int padding, string controlName)
        {
            if (treeViewControl is not TreeView treeView)
            {
                LoggerService.LogInfo($"{controlName}: no tree view to resize.");
                return;
            }

            foreach (var text in treeView.GetVisualChildCollection<TextBlock>())
            {
                text.TextTrimming = TextTrimming.CharacterEllipsis;
                text.Width = Math.Max(0, treeView.ActualWidth - text.TransformToAncestor(treeView).Transform(new Point()).X - padding);
            }
        }

        /// <summary>
        /// Fits the header presenters of a retrieve tree view's items to its width, less the padding and their indent.
        /// </summary>
        public static void ResizeRetrieveTreeViewHeaders(this object treeViewControl, int padding)
        {
            if (treeViewControl is not TreeView treeView)
                return;

            foreach (var header in treeView.GetVisualChildCollection<ContentPresenter>().Where(p => p.Name == "PART_Header"))
                header.Width = Math.Max(0, treeView.ActualWidth - header.TransformToAncestor(treeView).Transform(new Point()).X - padding);
        }
    }
}
