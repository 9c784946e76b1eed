/*
 * Holds an original schedule, its working copy, and a third copy that is built on demand. The
 * third copy has its filters cleared and its sorting and grouping ignored, so it can supply the
 * full, ungrouped row set. The static linked-files option is shared by every wrapper and is
 * applied whenever such a copy is created.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using SyvoVex.Services;
using SyvoVex.Services.Classes.ScheduleEditor;
using SyvoVex.Services.ScheduleEditor.ScheduleOperationsStrategies;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class ViewScheduleWrapper
    {
        private ViewSchedule _unfilteredCopy;
        public ViewSchedule OriginalSchedule { get; set; }
        public ViewSchedule Copy { get; set; }

        /// <summary>
        /// Created from Copy the first time it is read, so Copy must be set before then. If
        /// creation returns null, the field stays null and each later read tries again.
        /// </summary>
        public ViewSchedule UnfilteredCopy
        {
            get
            {
                if(_unfilteredCopy == null)
                {
                    _unfilteredCopy = CreateUnfilteredCopy(Copy);
                }
                return _unfilteredCopy;
            }
        }

        internal ScheduleParsedDataModel UnfilteredCopyDataModel { get; set; }

        /// <summary>
        /// When CopySchedule returns null, no transaction is opened and null is returned.
        /// </summary>
        public static ViewSchedule CreateUnfilteredCopy(ViewSchedule schedule)
        {
            var unfilteredCopy = ScheduleService.CopySchedule(schedule);
            if (unfilteredCopy != null)
            {
                // The Revit API only allows changes to the definition inside an open transaction.
                // The using block disposes the transaction even if a step throws before Commit.
                using (Transaction transaction = new Transaction(unfilteredCopy.Document,
                    "Ignore sorting and grouping in schedule copy transaction"))
                {
                    transaction.Start();
                    unfilteredCopy.Definition.ClearFilters();
                    // Linked files are assigned only when the definition supports them, and the
                    // current session option is used for that.
                    if (unfilteredCopy.Definition.CanIncludeLinkedFiles())
                    {
                        unfilteredCopy.Definition.IncludeLinkedFiles = CurrentSessionIncludeLinkedFilesOption;
                    }
                    ScheduleService.IgnoreSortingAndGrouping(unfilteredCopy);
                    transaction.Commit();
                }
            }
            return unfilteredCopy;
        }

        /// <summary>
        /// Static, so one value applies to every copy created afterwards in the session. Defaults
        /// to including linked files.
        /// </summary>
        public static bool CurrentSessionIncludeLinkedFilesOption { get; set; } = true;
    }
}
