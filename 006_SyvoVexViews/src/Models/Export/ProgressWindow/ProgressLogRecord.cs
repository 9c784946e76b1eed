/*
 * One stage of the send as the processing log shows it: its caption, where it stands, the last
 * message it reported and how long it took.
 */
using System;
using System.ComponentModel;

namespace SyvoVex.Views.Models.Export.ProgressWindow
{
    public enum ProgressLogState
    {
        Running,
        Done,
        Failed,
        Canceled
    }

    public class ProgressLogRecord : INotifyPropertyChanged
    {
        private ProgressLogState _state;
        private string _message;

        public string Caption { get; set; }

        public ProgressLogState State
        {
            get => _state;
            set { _state = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State))); }
        }

        public string Message
        {
            get => _message;
            set { _message = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Message))); }
        }

        public TimeSpan Elapsed { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
