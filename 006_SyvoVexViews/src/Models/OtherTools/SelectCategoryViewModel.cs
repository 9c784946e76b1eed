/*
 * Holds the categories to pick from and the one that is picked, and raises a change notice when
 * the pick is set. Both commands close the window passed to them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SyvoVex.Models;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.OtherTools
{
    public class SelectCategoryViewModel : INotifyPropertyChanged
    {
        private CategoryViewModel _currentCategory;

        public ICommand CloseCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public List<CategoryViewModel> Categories { get; set; }

        public CategoryViewModel CurrentCategory
        {
            get => _currentCategory;
            set
            {
                _currentCategory = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentCategory)));
            }
        }

        public SelectCategoryViewModel()
        {
            // A parameter that is not a Window is ignored, so nothing closes.
            CloseCommand = new Command(obj =>
            {
                (obj as Window)?.Close();
            });
            // Cancel also clears the pick through the field rather than the property. No change
            // notice is raised, so listeners keep the old value until they read CurrentCategory
            // again.
            CancelCommand = new Command(obj =>
            {
                (obj as Window)?.Close();
                _currentCategory = null;
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
