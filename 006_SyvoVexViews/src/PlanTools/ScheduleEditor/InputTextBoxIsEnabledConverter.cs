/*
 * Decides whether a column header's input box is enabled. This is true only when the column is a
 * writable string column of the DataTable behind the DataGrid. From the TextBox, TextBlock or Grid
 * it is given, it takes the templated parent and climbs the visual tree to the
 * DataGridColumnHeader to get the display index. It then climbs on to the DataGrid and reads that
 * column from the grid's DataView.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace SyvoVex.Views.PlanTools.ScheduleEditor
{
    public class InputTextBoxIsEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other element type leaves parent null, so the loop below throws at once.
            DependencyObject parent = null;
            if (value is TextBox)
            {
                var tb = value as TextBox;
                parent = tb.TemplatedParent;
            }
            if (value is TextBlock)
            {
                var oTb = value as TextBlock;
                parent = oTb.TemplatedParent;
            }
            if (value is Grid)
            {
                var sg = value as Grid;
                parent = sg.TemplatedParent;
            }

            // A missing header throws instead of returning false, so this converter must only be
            // bound inside a column header template.
            while (!(parent is DataGridColumnHeader))
            {
                if (parent is null)
                {
                    throw new Exception("DataGridColumnHeader not found.");
                }
                parent = VisualTreeHelper.GetParent(parent);
            }

            // The display index doubles as the index into the DataTable's columns, so reordering
            // grid columns changes which table column is read.
            int index = (parent as DataGridColumnHeader).Column.DisplayIndex;
            while (!(parent is DataGrid))
            {
                if (parent == null)
                {
                    throw new Exception("DataGrid not found.");
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            // The cast yields null unless ItemsSource is a DataView, and the access then throws.
            var column = (((parent as DataGrid).ItemsSource)as DataView).Table.Columns[index];
            // For example, an editable double column returns false, and so does a read-only string
            // column.
            return !column.ReadOnly && column.DataType == typeof(string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
