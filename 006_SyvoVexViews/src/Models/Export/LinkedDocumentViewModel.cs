/*
 * Wraps a Revit document as a checkbox entry: the document title serves as its name, and a checked
 * flag, true by default, raises change notification.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace SyvoVex.Views.Models.Export
{
    public class LinkedDocumentViewModel : INotifyPropertyChanged
    {
        private Document _document;
        private bool _isChecked = true;

        public Document GetDoc() => _document;

        public string Name
        {
            // The title is read on every access, so a null document throws here.
            get { return _document.Title; }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public LinkedDocumentViewModel(Document document)
        {
            _document = document;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
