/*
 * Groups the sheets of one linked model under a tree node labelled with that model's title.
 * Expansion state and visibility can be bound, and changing the group's visibility also pushes the
 * same value to every sheet it holds.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;

namespace SyvoVex.Views.Models.Export.SelectSheetsStep
{
    internal class SheetGroupViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<ViewSheetModel> _sheets;

        /// <summary>
        /// Computed from the document title on every read, so it raises no change event; Doc is
        /// fixed at construction.
        /// </summary>
        public string Name => $"Linked model {ParameterService.GetDocumentTitle(Doc)}";
        public Document Doc { get; }

        private bool _isExpanded;

        public ObservableCollection<ViewSheetModel> Sheets
        {
            get { return _sheets;}
            set
            {
                _sheets = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Sheets)));
            }
        }

        private System.Windows.Visibility _nodeVisibility;
        public System.Windows.Visibility NodeVisibility
        {
            get { return _nodeVisibility; }
            set
            {
                _nodeVisibility = value;
                // Notify children
                foreach (var s in _sheets) s.NodeVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NodeVisibility)));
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

        public SheetGroupViewModel(Document doc)
        {
            Doc = doc;
        }

        // Implementation of PropertyChangedEventHandler from INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
