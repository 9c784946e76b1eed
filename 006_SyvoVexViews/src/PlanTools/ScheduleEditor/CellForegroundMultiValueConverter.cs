/*
 * Picks the foreground brush for a schedule grid cell and, along the way, disables cells or rows
 * that must not be edited. It walks from the cell up to its DataGridRow and to the enclosing
 * ScheduleEditorGridControl. It then asks that control's ScheduleEditorGridViewModel whether the
 * backing cell is read-only or whether the row holds linked model data. Read-only cells and
 * linked-data rows get the Shade65 brush from the grid's resources, and every other cell gets
 * Shade5.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;

using SyvoVex.Services;
using SyvoVex.Views.Extensions;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.PlanTools.ScheduleEditor
{
    /// <summary>
    /// Converts a <see cref="DataGridCell"/> to the <see cref="SolidColorBrush"/> used as its foreground,
    /// read-only cells and rows with linked model data are disabled and greyed out
    /// </summary>
    public class CellForegroundMultiValueConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="DataGridCell"/> to the <see cref="SolidColorBrush"/> used as its foreground,
        /// read-only cells and rows with linked model data are disabled and greyed out
        /// </summary>
        /// <param name="value">the <see cref="DataGridCell"/></param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Find the ancestor
            var cell = value as DataGridCell;
            // The row's display position is what the view model later maps back to a data row.
            var row = DataGridRow.GetRowContainingElement(cell);
            var rowIndex = row.GetIndex();

            // Find the corresponding ScheduleEditorGridControl
            var grid = (cell as UIElement).FindAncestor<ScheduleEditorGridControl>();

            // A cell hosted outside the schedule editor grid has no view model to consult, so it
            // is drawn transparent and left enabled.
            if (grid == null)
            {
                return new SolidColorBrush(Colors.Transparent);
            }

            var vm = grid.DataContext as ScheduleEditorGridViewModel;

            var columns = vm.VisibleColumnsCache;
            // The read-only check uses the backing row's Index, while the linked-data checks below
            // pass the display index straight through.
            var backingRow = vm.GetRowByDisplayIndex(rowIndex);
            
            bool isReadOnly = vm.IsCellReadOnly(backingRow.Index, vm.PageViewData.Table.Columns[cell.Column.DisplayIndex]);

            if (isReadOnly)
            {
                // we don't want to set the focusable property for the entire row, otherwise the row becomes dysfunctional
                cell.IsEnabled = false;

                // A failure in the linked-data check is only logged, so the read-only cell still
                // gets its greyed brush.
                try
                {
                    // Checking row.IsEnabled first skips the linked-data lookup for rows that are
                    // already disabled.
                    if (row.IsEnabled && vm.Settings.ShowLinkedModelData && vm.RowContainsLinkedModelData(rowIndex))
                    {
                        row.IsEnabled = false;
                    }
                }
                catch (Exception e)
                {
                    LoggerService.LogInfo($"CellForegroundMultiValueConverter error: {e.Message}");
                }

                // TryFindResource returns null for a missing key, and the as-cast yields null for
                // a non-brush resource, so the foreground can be null.
                return grid.TryFindResource("SyvoVex.Colors.Primary.Shade65") as SolidColorBrush;
            }

            // An editable cell in a linked-data row still disables the whole row, and unlike the
            // branch above, errors here are not caught.
            if (vm.Settings.ShowLinkedModelData && vm.RowContainsLinkedModelData(rowIndex))
            {
                row.IsEnabled = false;
                return grid.TryFindResource("SyvoVex.Colors.Primary.Shade65") as SolidColorBrush;
            }

            var column = columns[cell.Column.DisplayIndex - 1];
            var type = column.Type;
            // All remaining cells get the regular Shade5 foreground.
            return grid.TryFindResource("SyvoVex.Colors.Primary.Shade5") as SolidColorBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A brush cannot be turned back into a cell, so only one-way bindings may use this
            // converter.
            throw new NotSupportedException();
        }
    }
}
