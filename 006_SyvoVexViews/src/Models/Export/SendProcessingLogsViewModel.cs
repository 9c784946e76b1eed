/*
 * The log of the send shown under the processing step: a record per stage (schedules, sheets,
 * sending), the progress the running stage reports, and how each stage ended.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using SyvoVex.Services;
using SyvoVex.Views.Models.Export.ProgressWindow;

namespace SyvoVex.Views.Models.Export
{
    public class SendProcessingLogsViewModel : INotifyPropertyChanged
    {
        private readonly Stopwatch _stageWatch = new Stopwatch();
        private string _message;
        private int _value;
        private int _maximum;

        public ObservableCollection<ProgressLogRecord> Records { get; } = new ObservableCollection<ProgressLogRecord>();

        public ProgressLogRecord Current { get; private set; }

        public string Message
        {
            get => _message;
            set { _message = value; OnPropertyChanged(nameof(Message)); }
        }

        public int Value
        {
            get => _value;
            set { _value = value; OnPropertyChanged(nameof(Value)); }
        }

        public int Maximum
        {
            get => _maximum;
            set { _maximum = value; OnPropertyChanged(nameof(Maximum)); }
        }

        /// <summary>Opens the record of a new stage; it runs until Finish.</summary>
        public void Start(string caption)
        {
            Current = new ProgressLogRecord { Caption = caption, State = ProgressLogState.Running };
            Records.Add(Current);
            _stageWatch.Restart();
            Message = caption;
            Value = 0;
            Maximum = 0;
        }

        /// <summary>Takes a progress report of the running stage.</summary>
        public void Report(object sender, ProcessingEventArgs e)
        {
            Message = e.Message;
            if (e.Total > 0)
            {
                Maximum = e.Total;
                Value = e.Current;
            }

            if (Current != null)
            {
                Current.Message = e.Message;
            }
        }

        /// <summary>Closes the running stage with the way it ended.</summary>
        public void Finish(ProgressLogState state, string message = null)
        {
            if (Current == null)
            {
                return;
            }

            Current.State = state;
            Current.Elapsed = _stageWatch.Elapsed;
            if (message != null)
            {
                Current.Message = message;
            }

            LoggerService.LogInfo($"SEND: stage [{Current.Caption}] {state}{(message != null ? ": " + message : string.Empty)}");
            Current = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
