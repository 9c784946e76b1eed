/*
 * Code-behind for a control that shows category and parameter rows in a data grid, backed by a
 * CategoryParameterControlViewModel in its DataContext. The two combo box handlers read a row
 * index from the sender's Tag, find the matching item in the view model, copy the chosen value
 * into its text, and then ask the view model to refresh its lists. The wheel handler passes
 * scrolling from the grid to an enclosing ScrollViewer when the grid cannot scroll itself. Two
 * recursive visual-tree searches serve these handlers, and a hover handler tags buttons by which
 * half the pointer enters.
 */
namespace SyvoVex.Views.OtherTools
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Models.OtherTools;
    using Services;
    using System.Linq;
    using System;

    public partial class CategoryParameterControl
    {
        public delegate void ApplyDelegate();

        public CategoryParameterControl()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Depth-first search for the first TextBox under the grid; the null-conditional call
            // skips focusing when none exists yet.
            var textBox = this.GetFirstChildByType<TextBox>(categoryParameterDataGrid);
            textBox?.Focus();
        }

        private void CategoryComboBox_SelectionChanged(object sender,
          System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var combobox = sender as ComboBox;
            // The Tag must hold the row's Index as a number or numeric text, or int.Parse throws.
            var index = int.Parse(combobox.Tag.ToString());

            var viewModel = DataContext as CategoryParameterControlViewModel;
            // Rows are matched by their Index property, not by their position in the collection.
            var cp = viewModel.CategoryParameterItems.FirstOrDefault(c => c.Index == index);
            // Skips both a missing row and a cleared selection.
            if (cp?.SelectedCategory != null)
            {
                // The text is set before the view model calls, and both lists are then refreshed
                // with an empty string as the filter text.
                cp.SelectedCategoryText = cp.SelectedCategory.Name;

                viewModel.CategorySelected(index);
                viewModel.UpdateCategoriesList(index, string.Empty);
                viewModel.UpdateParametersList(index, string.Empty);
            }


        }

        private void ParameterComboBox_SelectionChanged(object sender,
          System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var combobox = sender as ComboBox;
            var index = int.Parse(combobox.Tag.ToString());

            var viewModel = DataContext as CategoryParameterControlViewModel;
            var cp = viewModel.CategoryParameterItems.FirstOrDefault(c => c.Index == index);
            if (cp?.SelectedParameter != null)
            {
                cp.SelectedParameterText = cp.SelectedParameter;
                // Only the parameter list is refreshed here; the category list is left as it is.
                viewModel.UpdateParametersList(index, string.Empty);
            }
        }

        private void Datagrid_Wheel(object sender, MouseWheelEventArgs e)
        {
            // A copy is built so it can be re-raised on another element with its own RoutedEvent
            // and Source.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            if (!(e.OriginalSource is DependencyObject dependencyObject))
            {
                LoggerService.LogInfo($"{nameof(Datagrid_Wheel)}: dependencyObject is null.");
                return;
            }

            var datagrid = sender as DependencyObject;
            var scrollbar = GetFirstChildByType<ScrollViewer>(datagrid);
            if (scrollbar == null)
            {
                LoggerService.LogInfo($"{nameof(Datagrid_Wheel)}: scrollview is null.");
                return;
            }

            var verticalScrollbarVisibility = scrollbar.ComputedVerticalScrollBarVisibility;
            // Walks up from the element under the pointer, so inside an open ComboBox list this
            // finds the list's own ScrollViewer.
            var parentScrollview = GetFirstParentByType<ScrollViewer>(dependencyObject);
            if (parentScrollview == null)
            {
                LoggerService.LogInfo($"{nameof(Datagrid_Wheel)}: parentScrollview is null.");
                return;
            }

            var isDropdown = parentScrollview.Name == "DropDownScrollViewer";


            // Forwards only when the grid's scrollbar is Collapsed or Hidden and the pointer is
            // not over a dropdown list.
            if (verticalScrollbarVisibility != Visibility.Visible && !isDropdown)
            {

                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                // Looks for the ScrollViewer that encloses the grid's own one, so the outer
                // container scrolls instead.
                var eventScrollview = GetFirstParentByType<ScrollViewer>(scrollbar);
                eventScrollview.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Starts at the parent, so prop itself is never returned, and returns null at the root of
        /// the visual tree.
        /// </summary>
        private T GetFirstParentByType<T>(DependencyObject prop) where T : DependencyObject
        {
            var parent = System.Windows.Media.VisualTreeHelper.GetParent(prop);
            if (parent == null) return null;

            if (parent is T typed)
            {
                return typed;
            }

            return GetFirstParentByType<T>(parent);
        }

        /// <summary>
        /// Pre-order depth-first search: a match deep in an earlier child's subtree wins over a
        /// later sibling, and prop itself is not tested.
        /// </summary>
        private T GetFirstChildByType<T>(DependencyObject prop) where T : DependencyObject
        {
            for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(prop); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(prop, i) as DependencyObject;
                if (child == null) continue;

                if (child is T typedChild)
                {
                    return typedChild;
                }

                var maybeTyped = GetFirstChildByType<T>(child);
                if (maybeTyped != null)
                {
                    return maybeTyped;
                }

            }

            return null;
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            var button = (Button)sender;
            var p = e.GetPosition(button);
            var h = button.ActualHeight;
            // With an ActualHeight of 30, a pointer at Y 10 sets Tag to 1, while Y 15 or Y 20 sets
            // Tag to 3.
            if (p.Y < h / 2)
            {
                button.Tag = 1;
            }
            else
            {
                button.Tag = 3;
            }
        }
    }
}
