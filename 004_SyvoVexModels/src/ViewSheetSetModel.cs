/*
 * A checkable list item for a Revit sheet set. Its name is read live from SheetSet, so reading
 * Name before SheetSet is set throws. IsChecked and NodeVisibility raise PropertyChanged on every
 * set.
 */
using System.ComponentModel;
using System.Windows;
using Autodesk.Revit.DB;

namespace SyvoVex.Models
{
    public class ViewSheetSetModel : IListItem, INotifyPropertyChanged
    {
        public string Name => SheetSet.Name;

        private Visibility _nodeVisibility;

        public Visibility NodeVisibility
        {
            get => _nodeVisibility;
            set
            {
                _nodeVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NodeVisibility"));
            }
        }

        public ViewSheetSet SheetSet { get; set; }

        public ViewSet GetViewSet()
        {
            var viewSet = new ViewSet();
            // Any exception while reading Views, such as SheetSet being null, leaves the empty
            // ViewSet created above as the result.
            try
            {
                viewSet = SheetSet.Views;
            }
            catch
            {
                // ignored
            }

            return viewSet;
        }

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
    }
}
