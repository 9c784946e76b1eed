/*
 * Holds what a message window binds to: a header, a message or arbitrary content, a logo, and
 * text, tooltip and command for two buttons. Header, Message, Content and IsRightButtonEnabled
 * raise change notifications, so they can be changed while the window is open; the other
 * properties are not observed after the window reads them. CloseCommand closes whatever Window it
 * receives as its parameter.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SyvoVex.Views.Models.Common
{
    /// <summary>
    /// The model of <see cref="SyvoVex.Views.Common.ZenvatroMessageWindow"/>: a header, a message or content, and up to two
    /// buttons whose commands get the window as their parameter. A button without text is not shown.
    /// </summary>
    public class ZenvatroMessageWindowViewModel : INotifyPropertyChanged
    {
        private string _header;
        private string _message;
        private object _content;
        /// <summary>
        /// Starts true, so the right button is usable unless a caller turns it off.
        /// </summary>
        private bool _isRightButtonEnabled = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Header
        {
            get => _header;
            set { _header = value; OnPropertyChanged(nameof(Header)); }
        }

        public string Message
        {
            get => _message;
            set { _message = value; OnPropertyChanged(nameof(Message)); }
        }

        public object Content
        {
            get => _content;
            set { _content = value; OnPropertyChanged(nameof(Content)); }
        }

        public object ContentViewModel { get; set; }
        public ImageSource Logo { get; set; }
        public string LeftButtonText { get; set; }
        public string RightButtonText { get; set; }
        public string RightButtonTooltipText { get; set; }
        public ICommand LeftButtonCommand { get; set; }
        public ICommand RightButtonCommand { get; set; }
        /// <summary>
        /// Defaults to true; a caller sets it to false to turn the outline off.
        /// </summary>
        public bool IsLeftButtonOutlineEnabled { get; set; } = true;

        public bool IsRightButtonEnabled
        {
            get => _isRightButtonEnabled;
            set { _isRightButtonEnabled = value; OnPropertyChanged(nameof(IsRightButtonEnabled)); }
        }

        /// <summary>
        /// A new command is built on each read, and a parameter that is not a Window is ignored.
        /// </summary>
        public ICommand CloseCommand => new Command(o => (o as Window)?.Close());

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
