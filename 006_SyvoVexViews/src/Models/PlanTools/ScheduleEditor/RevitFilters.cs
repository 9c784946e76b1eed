/*
 * Changes a schedule's filter list inside Revit transactions. Each method opens its own
 * transaction and clears the definition's filters, optionally adds a list back in order, then
 * commits with a LoggingMessagePreprocessor set on the failure handling options. The filters
 * passed to the constructor are kept for RestoreRvtFilters, so a caller can apply custom filters
 * and later put the initial ones back.
 */
using Autodesk.Revit.DB;
using SyvoVex.Services.Classes;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    class RevitFilters
    {
        #region Fields

        List<ScheduleFilter> _rvtInitialScheduleFilters;

        #endregion Fields

        #region Constructors

        public RevitFilters(List<ScheduleFilter> rvtInitialScheduleFilters)
        {
            _rvtInitialScheduleFilters = rvtInitialScheduleFilters;
        }

        #endregion Constructors

        #region Methods

        public void ClearRvtFilters(ViewSchedule schedule)
        {
            // Each call must run where the Revit API allows a transaction to start on the
            // schedule's document.
            using (var t = new Transaction(schedule.Document, " Clear Revit Filters "))
            {
                t.Start();

                schedule.Definition.ClearFilters();

                t.Commit(t.GetFailureHandlingOptions().SetFailuresPreprocessor(new LoggingMessagePreprocessor()));
            }
        }

        /// <summary>
        /// Replaces the filters with the given ones, in order. A null argument is treated as an
        /// empty list, so the call then only clears the filters.
        /// </summary>
        public void ApplyRvtFilters(ViewSchedule schedule, IEnumerable<ScheduleFilter> rvtCustomScheduleFilters)
        {
            if (rvtCustomScheduleFilters == null)
                rvtCustomScheduleFilters = new List<ScheduleFilter>();

            using (var t = new Transaction(schedule.Document, " Apply Revit Filters "))
            {
                t.Start();

                schedule.Definition.ClearFilters();

                foreach (var filter in rvtCustomScheduleFilters)
                {
                    schedule.Definition.AddFilter(filter);
                }

                t.Commit(t.GetFailureHandlingOptions().SetFailuresPreprocessor(new LoggingMessagePreprocessor()));
            }
        }

        /// <summary>
        /// Recovering revit filters to their initial state.
        /// </summary>
        public void RestoreRvtFilters(ViewSchedule schedule)
        {
            // A null initial list restores the schedule to no filters.
            if (_rvtInitialScheduleFilters == null)
                _rvtInitialScheduleFilters = new List<ScheduleFilter>();

            using (var t = new Transaction(schedule.Document, " Restore Revit Filters "))
            {
                t.Start();

                schedule.Definition.ClearFilters();

                foreach (var filter in _rvtInitialScheduleFilters)
                {
                    schedule.Definition.AddFilter(filter);
                }

                t.Commit(t.GetFailureHandlingOptions().SetFailuresPreprocessor(new LoggingMessagePreprocessor()));
            }
        }
        #endregion Methods
    }
}
