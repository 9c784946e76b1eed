/*
 * Sets up a single-button message dialog that tells the user a parameter will temporarily be
 * switched to 'Vary by group instance'. The ACCEPT button closes the dialog, and the outline style
 * of the left button is turned off.
 */
using SyvoVex.Services;
using SyvoVex.Views.Models.Common;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ScheduleOperationsCore = SyvoVex.Services.ScheduleEditor.ScheduleOperationsStrategies.ScheduleOperationsCore;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Warnings
{
    public sealed class ValuesAreAlignedPerGroupTypeWarningViewModel : ZenvatroMessageWindowViewModel
    {
        /// <summary>
        /// Starts as true and is not changed by anything in this class.
        /// </summary>
        public bool ContinueAfterClose { get; set; } = true;

        public ValuesAreAlignedPerGroupTypeWarningViewModel(Document document, ZenvatroRvtScheduleEditorColumn scheduleEditorColumn)
        {
            Header = "Temporary Update";
            IsRightButtonEnabled = true;
            IsLeftButtonOutlineEnabled = false;

            // The right button receives the dialog window as its parameter and closes it.
            // Accepting has no other effect here.
            RightButtonCommand = new Command(o =>
            {
                (o as Window).Close();
            });

            Message = "The parameter will be temporarily\nchanged to 'Vary by group instance'.";
            RightButtonText = "ACCEPT";
        }
    }
}
