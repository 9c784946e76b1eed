using System.Windows;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Warnings
{
    /// <summary>
    /// Warns that several type parameters are edited at once: the values change every element of
    /// those types. CONTINUE goes on, CANCEL stops the edit.
    /// </summary>
    public sealed class EditingMultipleTypeParametersWarningViewModel : ZenvatroMessageWindowViewModel
    {
        public bool ContinueAfterClose { get; set; }

        public EditingMultipleTypeParametersWarningViewModel()
        {
            Header = "Editing Type Parameters";
            Message = "The values of type parameters change\nevery element of the same type.";
            IsRightButtonEnabled = true;
            LeftButtonText = "CANCEL";
            RightButtonText = "CONTINUE";
            LeftButtonCommand = new Command(o => (o as Window)?.Close());
            RightButtonCommand = new Command(o =>
            {
                ContinueAfterClose = true;
                (o as Window)?.Close();
            });
        }
    }
}
