using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    /// <summary>
    /// A step of the schedule selection window (the introduction, then the schedule choice).
    /// </summary>
    public interface ISelectScheduleStepViewModel : INotifyPropertyChanged
    {
        Visibility NextVisibility { get; }
        Visibility CancelVisibility { get; }
        Visibility DoNotShowAgainVisibility { get; }
        void Refresh();
    }

    /// <summary>
    /// The introduction shown before the schedule choice until the user asks not to see it again.
    /// </summary>
    public class ScheduleEditorIntroductionViewModel : ISelectScheduleStepViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand ScheduleEditorSettingsCommand { get; set; }

        public Visibility NextVisibility => Visibility.Visible;

        public Visibility CancelVisibility => Visibility.Visible;

        public Visibility DoNotShowAgainVisibility => Visibility.Visible;

        public void Refresh()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DoNotShowAgainVisibility)));
        }
    }
}
