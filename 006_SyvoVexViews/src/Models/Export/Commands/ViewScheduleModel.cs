/*
 * Wraps a Revit schedule view and, on each assignment, copies its element id, document path and
 * linked flag into fields that the read-only properties return. The constructor goes through the
 * same setter, so these values always match the schedule that was last assigned.
 */
namespace SyvoVex.Views.Models.Export.Commands
{
    /// <summary>
    /// Модель спецификации
    /// </summary>
    internal class ViewScheduleModel 
    {
        private Autodesk.Revit.DB.ViewSchedule _schedule;
        private Autodesk.Revit.DB.ElementId _scheduleId;
        private string _scheduleDocPath;
        private bool _isLinked;

        public ViewScheduleModel(Autodesk.Revit.DB.ViewSchedule schedule)
        {
            Schedule = schedule;
        }

        public Autodesk.Revit.DB.ViewSchedule Schedule 
        {
            get { return _schedule; }
            set 
            {
                // The value must be non-null and have a Document; the following reads would
                // otherwise throw.
                _schedule = value;
                _scheduleId = value.Id;
                // The path is read once here, so a later change to the document's path is not
                // reflected until Schedule is assigned again.
                _scheduleDocPath = value.Document.PathName;
                _isLinked = value.Document.IsLinked;
            }
        }

        public Autodesk.Revit.DB.ElementId ScheduleId
        {
            get { return _scheduleId; }
        }

        public string DocumentPath
        {
            get { return _scheduleDocPath; }
        }

        public bool IsLinked
        {
            get { return _isLinked; }
        }
    }
}
