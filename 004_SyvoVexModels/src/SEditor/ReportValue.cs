/*
 * One reported value, located by schedule id, Revit schedule field id, parameter id and element
 * id.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Models.SEditor
{
    public class ReportValue
    {
        public int ScheduleId { get; set; }

        public ScheduleFieldId FieldId { get; set; }

        public ElementId ParameterId { get; set; }

        public int ElementId { get; set; }

        public string Value { get; set; }
    }
}
