using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SyvoVex.Views.Utilities
{
    /// <summary>
    /// Gives the index of the data grid row that holds the value (the row itself or an element in it), or -1.
    /// </summary>
    public class RowIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            for (var element = value as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
                if (element is DataGridRow row)
                    return row.GetIndex();
            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
