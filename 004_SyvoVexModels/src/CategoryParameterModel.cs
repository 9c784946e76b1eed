/*
 * Backs a WPF category and parameter picker row. It holds the category list, two parameter lists,
 * the current selections with their display texts, and whether each drop-down is open. Every
 * settable property except AllParameters raises PropertyChanged with its own name, so bound
 * controls refresh. The constructor starts all three lists empty rather than null, and the
 * selection texts start as "Select category" and "All parameters".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;

namespace SyvoVex.Models
{
    public class CategoryParameterModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field of IsSelected.
        /// </summary>
        private bool _active = false;
        private List<CategoryViewModel> _categories;
        private List<string> _parameters;
        private List<string> _allParameters;
        private int _index;
        private bool _isCategoryDropDownOpen = false;
        private bool _isParameterDropDownOpen = false;

        private CategoryViewModel _selectedCategory;
        private string _selectedCategoryText = "Select category";
        private string _selectedParameterText = "All parameters";
        private string _selectedParameter = "All parameters";
        /// <summary>
        /// The lists start empty so bindings and callers can enumerate them before any data is
        /// loaded.
        /// </summary>
        public CategoryParameterModel()
        {
            Categories = new List<CategoryViewModel>();
            Parameters = new List<string>();
            AllParameters = new List<string>();
        }

        /// <summary>
        /// These setters notify on every assignment, even when the new value equals the old one.
        /// </summary>
        public bool IsSelected
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public List<CategoryViewModel> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }
        public List<string> Parameters
        {
            get { return _parameters; }
            set
            {
                _parameters = value;
                OnPropertyChanged("Parameters");
            }
        }

        /// <summary>
        /// Unlike Parameters, raises no change notification when replaced, so bindings keep showing
        /// the old list.
        /// </summary>
        public List<string> AllParameters
        {
            get { return _allParameters; }
            set
            {
                _allParameters = value;
            }
        }
        public CategoryViewModel SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                OnPropertyChanged("SelectedCategory");
            }
        }
        public string SelectedCategoryText
        {
            get { return _selectedCategoryText; }
            set
            {
                _selectedCategoryText = value;
                OnPropertyChanged("SelectedCategoryText");
            }
        }
        public string SelectedParameterText
        {
            get { return _selectedParameterText; }
            set
            {
                _selectedParameterText = value;
                OnPropertyChanged("SelectedParameterText");
            }
        }
        public string SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                _selectedParameter = value;
                OnPropertyChanged("SelectedParameter");
            }
        }

        /// <summary>
        /// An integer position stored for the caller that starts at 0 and is not range-checked.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
            }
        }
        public bool IsCategoryDropDownOpen
        {
            get
            {
                return _isCategoryDropDownOpen;
            }
            set
            {
                _isCategoryDropDownOpen = value;
                OnPropertyChanged("IsCategoryDropDownOpen");
            }
        }
        public bool IsParameterDropDownOpen
        {
            get
            {
                return _isParameterDropDownOpen;
            }
            set
            {
                _isParameterDropDownOpen = value;
                OnPropertyChanged("IsParameterDropDownOpen");
            }
        }
        // Create the OnPropertyChanged method to raise the event
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Property names are passed as strings, so renaming a property also needs its string
            // changed, or bound controls stop updating.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangedEventHandler SelectedStatusChanged;
    }
}
