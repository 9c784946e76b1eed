/*
 * Builds a bindable list from Revit documents by wrapping each one in a LinkedDocumentViewModel,
 * which starts checked, next to a message string.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SyvoVex.Views.Models.Export
{
    public class ReferenceLinkedModelViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<LinkedDocumentViewModel> _linkedDocuments;

        public ReferenceLinkedModelViewModel(IList<Document> documents)
        {
            // Keeps input order; an empty list gives an empty collection, and a null list throws.
            LinkedDocuments = new ObservableCollection<LinkedDocumentViewModel>(
                documents.Select(d => new LinkedDocumentViewModel(d)).ToList()
            );
        }

        /// <summary>
        /// This has no change notification, so it must be set before the view binds to it.
        /// </summary>
        public string Message { get; set; }

        public ObservableCollection<LinkedDocumentViewModel> LinkedDocuments
        {
            get { return _linkedDocuments; }
            set
            {
                // Replacing the whole collection notifies; changes to items are tracked by the
                // collection and by each item.
                _linkedDocuments = value;
                OnPropertyChanged(nameof(LinkedDocuments));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
