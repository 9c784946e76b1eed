/*
 * Holds one row of a Revit view schedule for the editor: the schedule and row index are fixed at
 * construction, while the check state and wrapper stay settable.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class ZenvatroRvtScheduleEditorRow
    {
        public ViewScheduleWrapper ScheduleWrapper { get; set; }
        public ViewSchedule Schedule { get; }

        public int Index { get; }

        public bool IsChecked { get; set; }
        public ZenvatroRvtScheduleEditorRow(ViewSchedule schedule, int rowIndex)
        {
            Schedule = schedule;
            Index = rowIndex;
        }
    }
}
