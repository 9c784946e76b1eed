/*
 * Backs a reminder dialog whose continue button closes the window and whose check box holds a
 * don't-show-again flag.
 */
using System.Windows.Input;

using SyvoVex.Services.Abstract;
using SyvoVex.Views.Models.Common;

using RelayCommand = SyvoVex.Views.Models.Common.Command;
using System.ComponentModel;
using System.Windows;


namespace SyvoVex.Views.Models.Export
{
    public class ShareDrawingsReminderViewModel : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Expects the window as the command parameter; any other value, or null, leaves the dialog
        /// open and raises no error.
        /// </summary>
        public ICommand ContinueCommand { get; set; } = new RelayCommand((o) =>
        {
            Window window = o as Window;
            window?.Close();
        });

        private bool _doNotShowThisOptionAgain;
        public bool DoNotShowThisOptionAgain
        {
            get { return _doNotShowThisOptionAgain; }
            set
            {
                _doNotShowThisOptionAgain = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DoNotShowThisOptionAgain"));
            }
        }
        #endregion
    }
}
