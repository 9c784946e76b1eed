/*
 * Supplies the filter text shown in a column header's TextBox. It climbs from the box's templated
 * parent to the DataGridColumnHeader and passes that column's display index to the static
 * GetFilterByColumnIndexFunc on ScheduleEditorGridControl. A value that is not a TextBox, no
 * enclosing header, or no delegate set all yield an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace SyvoVex.Views.PlanTools.ScheduleEditor
{
    internal class ScheduleEditorFilterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is TextBox textBox))
            {
                return string.Empty;
            }

            // DataGridColumnHeader
            DependencyObject parent = textBox.TemplatedParent;

            // Unlike the enabled-state converter, a missing header gives empty text instead of
            // throwing.
            while (!(parent is DataGridColumnHeader))
            {
                if (parent == null)
                {
                    return string.Empty;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }

            int index = (parent as DataGridColumnHeader).Column.DisplayIndex;

            return ScheduleEditorGridControl.GetFilterByColumnIndexFunc?.Invoke(index) ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The typed text is handed back unchanged to the binding source.
            return value;
        }
    }
}
