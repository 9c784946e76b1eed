/*
 * Wraps a Revit schedule and caches its element id, document path and linked state. The setter,
 * which the constructor also uses, reads these when a schedule is assigned, so they reflect the
 * latest one; assigning null throws when Id is read.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Models
{
    public class ViewScheduleModel
    {
        private ViewSchedule _schedule;
        private ElementId _scheduleId;
        private string _scheduleDocPath;
        private bool _isLinked;

        public ViewScheduleModel(ViewSchedule schedule)
        {
            Schedule = schedule;
        }

        public ViewSchedule Schedule
        {
            get => _schedule;
            set
            {
                _schedule = value;
                _scheduleId = value.Id;
                _scheduleDocPath = value.Document.PathName;
                _isLinked = value.Document.IsLinked;
            }
        }


        public ElementId ScheduleId => _scheduleId;

        public string DocumentPath => _scheduleDocPath;

        public bool IsLinked => _isLinked;
    }
}
