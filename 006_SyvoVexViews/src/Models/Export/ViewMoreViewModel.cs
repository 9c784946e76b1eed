/*
 * Backs a simple text viewer window. The constructor fills Text and wires CloseCommand, while
 * ButtonName and ViewSizeToContent start with defaults that can be overridden at any time. Each of
 * these setters raises PropertyChanged.
 */
using System.ComponentModel;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.Export
{
    public class ViewMoreViewModel : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public ViewMoreViewModel(string text)
        {
            // Assigns the field directly, so no change notification is raised during construction.
            _text = text;
            CloseCommand = new Command((o) =>
            {
                // The parameter must be the window itself; any other object makes the cast throw,
                // and null makes the Close call throw.
                System.Windows.Window window = (System.Windows.Window)o;
                window.Close();
            });
        }

        private string _text;
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        private string _buttonName = "CLOSE";
        public string ButtonName
        {
            get
            {
                return _buttonName;
            }
            set
            {
                _buttonName = value;
                OnPropertyChanged("ButtonName");
            }
        }

        /// <summary>
        /// Height means the window's height follows the text while its width stays as set.
        /// </summary>
        private System.Windows.SizeToContent _viewSizeToContent = System.Windows.SizeToContent.Height;
        public System.Windows.SizeToContent ViewSizeToContent
        {
            get
            {
                return _viewSizeToContent;
            }
            set
            {
                _viewSizeToContent = value;
                OnPropertyChanged("ViewSizeToContent");
            }
        }

        public System.Windows.Input.ICommand CloseCommand { get; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
