/*
 * The schedule editor's operations on a schedule's rows: the elements a body row shows, the
 * parameter a field reads for an element, its value as text, and a value typed in the editor
 * written to the parameter.
 */
using Autodesk.Revit.DB;
using SyvoVex.Services.Common;

namespace SyvoVex.Services.ScheduleEditor.ScheduleOperationsStrategies
{
    public static class ScheduleOperationsCore
    {
        /// <summary>Number of heading rows (headings and the blank row) above the first element row of the body.</summary>
        public const int BodyRowsOffset = 2;

        /// <summary>The elements shown on each element row of the schedule, in row order.</summary>
        public static List<List<Element>> GetRowsElements(ViewSchedule schedule)
        {
            var rows = new List<List<Element>>();
            int numberOfRows = schedule.GetTableData().GetSectionData(SectionType.Body).NumberOfRows;
            for (int row = BodyRowsOffset; row < numberOfRows; row++)
            {
                rows.Add(ScheduleService.GetElementsOnScheduleRow(schedule, row) ?? new List<Element>());
            }
            return rows;
        }

        /// <summary>The parameter the field reads for the element: the type's parameter for type fields.</summary>
        public static Parameter GetParameter(Element element, ScheduleField field)
        {
            return field == null ? null : GetParameter(element, field.FieldType, field.ParameterId);
        }

        public static Parameter GetParameter(Element element, ScheduleFieldType fieldType, ElementId parameterId)
        {
            if (element == null || parameterId == null || parameterId.GetIntValue() == -1)
                return null;

            Element owner = fieldType == ScheduleFieldType.ElementType
                ? element.Document.GetElement(element.GetTypeId())
                : element;

            return owner?.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Id == parameterId);
        }

        public static string GetValueAsText(Parameter parameter)
        {
            if (parameter == null)
                return string.Empty;

            return (parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString()) ?? string.Empty;
        }

        /// <summary>Writes the text to the parameter. Returns false when the parameter is read-only or the text does not fit its storage type.</summary>
        public static bool SetValueFromText(Parameter parameter, object value)
        {
            if (parameter == null || parameter.IsReadOnly)
                return false;

            string text = value as string ?? value?.ToString() ?? string.Empty;
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    return parameter.Set(text);
                case StorageType.Integer:
                    if (ParameterService.IsYesNoParameter(parameter.Definition))
                        return parameter.Set(value is bool b ? (b ? 1 : 0) : text.Trim() == "Yes" || text.Trim() == "True" ? 1 : 0);
                    return int.TryParse(text, out int i) && parameter.Set(i);
                case StorageType.Double:
                    return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) && parameter.Set(d);
                default:
                    return false;
            }
        }
    }
}
