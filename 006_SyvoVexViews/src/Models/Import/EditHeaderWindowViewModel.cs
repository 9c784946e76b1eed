/*
 * Holds a fixed parameter id and an editable heading that notifies bindings on every set.
 * ContinueCommand is assigned from outside and is not invoked here.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace SyvoVex.Views.Models.Import
{
    /// <summary>
    /// The new column heading of the chosen field.
    /// </summary>
    public class EditHeaderWindowViewModel : INotifyPropertyChanged
    {
        private string _scheduleHeadingLabel;

        public EditHeaderWindowViewModel(int? parameterId, string scheduleHeadingLabel)
        {
            ParameterId = parameterId;
            _scheduleHeadingLabel = scheduleHeadingLabel;
        }

        public int? ParameterId { get; }

        public string ScheduleHeadingLabel
        {
            get => _scheduleHeadingLabel;
            set { _scheduleHeadingLabel = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScheduleHeadingLabel))); }
        }

        public ICommand ContinueCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
