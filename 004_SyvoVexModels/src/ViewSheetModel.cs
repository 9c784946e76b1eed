/*
 * A checkable list item for one Revit sheet that caches the sheet's id, document path, linked
 * state and a display name when Sheet is assigned. IsChecked and NodeVisibility raise
 * PropertyChanged on every set, even when the value is unchanged, so bound views refresh.
 * IsExportSuccessful starts true.
 */
using System.ComponentModel;
using System.Windows;
using Autodesk.Revit.DB;

namespace SyvoVex.Models
{
    public class ViewSheetModel : IListItem, INotifyPropertyChanged
    {
        private string _name;

        private Visibility _nodeVisibility;

        public string Name => _name;

        public Visibility NodeVisibility
        {
            get => _nodeVisibility;
            set
            {
                _nodeVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NodeVisibility"));
            }
        }

        private ViewSheet _sheet;
        private ElementId _sheetId;
        private string _documentPath;
        private bool _isLinked;

        public ViewSheet Sheet
        {
            get => _sheet;
            set
            {
                _sheet = value;
                _sheetId = value.Id;
                _documentPath = value.Document.PathName;
                _isLinked = value.Document.IsLinked;
                // Name is built only here: sheet A101 named Level 1 gives "Sheet: A101 - Level 1".
                // Name stays null until Sheet is set and raises no change notice.
                _name = "Sheet: " + Sheet.SheetNumber + " - " + Sheet.Name;
            }
        }

        public ElementId SheetId => _sheetId;

        public string DocumentPath => _documentPath;

        public bool IsLinked => _isLinked;

        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsExportSuccessful { get; set; } = true;
    }
}
