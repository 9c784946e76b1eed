/*
 * Backs the wizard step shown while drawings are being sent. Every navigation, action and
 * preferences button is collapsed, and both CanNext and CanPrevious are false, so the step offers
 * no button to leave it. Title, Subtitle, BoldNotVisibility and Status raise PropertyChanged on
 * every set, even when the value is unchanged, so bound text and the log panel refresh as sending
 * proceeds. The constructor stores the export configuration and starts with an empty log view
 * model.
 */
using System.ComponentModel;
using System.Windows;
using SyvoVex.Views.Export;

namespace SyvoVex.Views.Models.Export
{
    internal class SendProcessingViewModel : ISendStepViewModel, IStepViewModel, INotifyPropertyChanged
    {
        private string _title;

        private string _subtitle;

        private SendProcessingLogsViewModel _statusViewModel;

        /// <summary>
        /// Starts as Hidden rather than Collapsed, so the element keeps its layout space while it
        /// is invisible.
        /// </summary>
        private Visibility _boldNotVisibility = Visibility.Hidden;

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Subtitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                _subtitle = value;
                OnPropertyChanged("Subtitle");
            }
        }

        public Visibility BoldNotVisibility
        {
            get
            {
                return _boldNotVisibility;
            }
            set
            {
                _boldNotVisibility = value;
                OnPropertyChanged("BoldNotVisibility");
            }
        }

        /// <summary>
        /// Replacing the whole log view model raises Status so that the view rebinds to the new
        /// instance.
        /// </summary>
        public SendProcessingLogsViewModel Status
        {
            get
            {
                return _statusViewModel;
            }
            set
            {
                _statusViewModel = value;
                OnPropertyChanged("Status");
            }
        }

        public bool CanNext => false;

        public bool CanPrevious => false;

        public Visibility NextVisibility => Visibility.Collapsed;

        public Visibility PreviousVisibility => Visibility.Collapsed;

        public Visibility CancelVisibility => Visibility.Collapsed;

        public Visibility SkipVisibility => Visibility.Collapsed;

        public Visibility SendVisibility => Visibility.Collapsed;

        public Visibility SaveVisibility => Visibility.Collapsed;

        public Visibility ReportVisibility => Visibility.Collapsed;

        public Visibility CloseVisibility => Visibility.Collapsed;

        public Visibility UserPreferencesCheckBoxVisibility => Visibility.Collapsed;

        public bool SkipStep => false;

        /// <summary>
        /// Reads through Config on every get, so Config must be non-null whenever this is read; the
        /// constructor assigns it.
        /// </summary>
        public bool IsOnline => Config.OnlineProcess;

        public ExportConfig Config { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public SendProcessingViewModel(ExportConfig config)
        {
            Config = config;
            Status = new SendProcessingLogsViewModel();
        }

        public void UpdateSelections()
        {
        }
    }
}
