/*
 * Sync reminder guide that returns itself as both guide and step and adds no state beyond the
 * visibility flags and toggle command it inherits.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Windows.Forms;

namespace SyvoVex.Views.Models.GuideTour
{
    public class SyncReminderGuidanceViewModel : GuideTourViewModel
    {
        public GuideTourViewModel GuideTourViewModel
        {
            get
            {
                return this;
            }
        }

        public object StepViewModel
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Empty body; the base constructor still sets the initial visibility and creates the
        /// toggle command.
        /// </summary>
        public SyncReminderGuidanceViewModel()
        {
        }
    }
}
