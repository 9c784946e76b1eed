using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyvoVex.Views.Common.Report
{
    /// <summary>
    /// Defines a style based on the hierarchy lvel of its container
    /// </summary>
    class LevelBasedTreeViewItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Styles to apply. Each style is selected based on the item hierarchy level
        /// </summary>
        public Style[] Styles { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            TreeViewItem treeViewItem = container as TreeViewItem;

            // Return style if initialized and container was succesfully casted
            if (treeViewItem != null && Styles.Any())
            {
                int Level = GetLevel(treeViewItem);
                return Styles[Level];
            }

            return base.SelectStyle(item, container);
        }

        /// <summary>
        /// Get item parents count to determine hierarchy level
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private int GetLevel(TreeViewItem item)
        {
            int level = 0;
            for (DependencyObject parent = VisualTreeHelper.GetParent(item); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent.GetType() == typeof(TreeView))
                    break;

                // Stop once the hierarchy level reaches the last available style
                if (level == Styles.Length - 1)
                    break;

                if (parent is TreeViewItem)
                {
                    level++;
                }
            }

            return level;
        }
    }
}
