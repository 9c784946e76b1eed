/*
 * Groups the sheet sets of one linked model under a node labelled with that model's title, in the
 * same way the sheet group holds sheets. Setting the group's visibility passes the value on to
 * every set it holds.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;

namespace SyvoVex.Views.Models.Export.SelectSheetsStep
{
    internal class SheetSetGroupViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<ViewSheetSetModel> _sheets;

        public string Name => $"Linked model {ParameterService.GetDocumentTitle(Doc)}";
        public Document Doc { get; }

        private System.Windows.Visibility _nodeVisibility;
        public System.Windows.Visibility NodeVisibility
        {
            get => _nodeVisibility;
            // This group raises its own change before it updates the children, so handlers of this
            // event still see the sets at their old visibility.
            set
            {
                _nodeVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NodeVisibility)));

                // Notify children
                foreach (var sheet in _sheets) sheet.NodeVisibility = value;
            }
        }

        private bool _isExpanded;

        public ObservableCollection<ViewSheetSetModel> Sheets
        {
            get { return _sheets; }
            set
            {
                _sheets = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Sheets)));
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        /// <summary>
        /// Only the document is set here; Sheets stays null until it is assigned.
        /// </summary>
        public SheetSetGroupViewModel(Document doc)
        {
            Doc = doc;
        }

        // Implementation of PropertyChangedEventHandler from INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
