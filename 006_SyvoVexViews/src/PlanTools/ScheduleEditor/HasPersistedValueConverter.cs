/*
 * Tells whether a column's Revit parameter appears among the input records of a
 * MultilineInputModel. It expects the grid view model at values[1] and the column index at
 * values[2]. A missing view model or an index of -1 gives false. Shared parameters are matched by
 * GUID and others by definition name.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Autodesk.Revit.DB;

using SyvoVex.Views.Models.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.PlanTools.ScheduleEditor
{
    internal class HasPersistedValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var vm = values[1] as ScheduleEditorGridViewModel;
            // The unboxing cast throws if values[2] is not a boxed int.
            var columnIndex = (int)values[2];

            if (vm == null || columnIndex == -1)
            {
                return false;
            }

            MultilineInputModel model = new MultilineInputModel("");

            // compare the input records with the parameter by its Guid if shared, otherwise by its name:
            Parameter p = vm.VisibleColumnsCache[columnIndex-1].RvtParameter;
            

            bool hasParameter = false;
            // A column with no Revit parameter reports false.
            if (p != null)
            {
                hasParameter =  p.IsShared ? 
                    model.InputRecords.Any(i => i.GUID == p.GUID) : 
                    model.InputRecords.Any(i => i.Name == p.Definition.Name);
            }

            return hasParameter;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
