using System.Windows.Input;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    /// <summary>
    /// A command of the schedule editor's menu: its text, the title of the window it opens and the
    /// resource key of its icon. The command parameter is the editor window.
    /// </summary>
    public interface IScheduleEditorMenuCommand : ICommand
    {
        string Text { get; }

        string WindowTitle { get; }

        string IconResourceKey { get; }
    }
}
