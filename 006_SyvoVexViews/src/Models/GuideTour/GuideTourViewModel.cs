/*
 * Holds two visibility flags for a guide panel that stay opposite to each other, plus a command
 * that swaps them. Every setter raises PropertyChanged so bound views refresh, and the guide view
 * models derived from this class reuse this state and notification.
 */
using SyvoVex.Views.Models.Common;
using System.ComponentModel;
using System.Windows.Input;

namespace SyvoVex.Views.Models.GuideTour
{
    public class GuideTourViewModel : INotifyPropertyChanged
    {
        private bool _gridVisibility;
        private bool _hiddenViewVisibility;

        public GuideTourViewModel()
        {
            // Starts collapsed, with the hidden view shown and the grid not shown because the
            // field defaults to false, so the first command call expands the grid.
            HiddenViewVisibility = true;
            DecreaseWindowCommand = new Command((o) =>
            {
                // The command parameter is ignored; a shown grid collapses back to the hidden
                // view, and otherwise the grid expands and the hidden view goes away.
                if(GridVisibility)
                {
                    GridVisibility = false;
                    HiddenViewVisibility = true;
                }
                else
                {
                    GridVisibility = true;
                    HiddenViewVisibility = false;
                }
            });
        }

        public bool GridVisibility
        {
            get
            {
                return _gridVisibility;
            }

            set
            {
                // Notifies even when the new value equals the old one, so bindings refresh on
                // every assignment.
                _gridVisibility = value;
                OnPropertyChanged(nameof(GridVisibility));
            }
        }
        public bool HiddenViewVisibility
        {
            get
            {
                return _hiddenViewVisibility;
            }

            set
            {
                _hiddenViewVisibility = value;
                OnPropertyChanged(nameof(HiddenViewVisibility));
            }
        }

        public ICommand DecreaseWindowCommand { get; set; }

        public event PropertyChangedEventHandler? PropertyChanged;

        // Metodo genérico para notificar cambios
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
