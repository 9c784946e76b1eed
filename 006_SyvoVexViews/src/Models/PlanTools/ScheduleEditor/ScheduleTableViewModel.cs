/*
 * Wraps one saved table layout as a row in the saved-tables list. Name, category and date are read
 * straight from the layout. Selection and removal are passed to the owning
 * SelectScheduleViewModel: a row that becomes selected reports itself through OnTableSelected, and
 * RemoveCommand hands the row and its window to ConfirmAndRemoveSavedTable.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Services.ScheduleEditor.ScheduleOperationsStrategies;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.Warnings;
using SyvoVex.Views.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class ScheduleTableViewModel : INotifyPropertyChanged
    {
        private readonly SelectScheduleViewModel _mainViewModel;
        private bool _isSelected;

        public ScheduleTableViewModel(SelectScheduleViewModel mainViewModel, ScheduleEditorLayout layout)
        {
            _mainViewModel = mainViewModel;
            Layout = layout;
            // The command parameter is cast with `as`, so a parameter that is not a Window reaches
            // ConfirmAndRemoveSavedTable as null.
            RemoveCommand = new Command(o =>
            {
                _mainViewModel.ConfirmAndRemoveSavedTable(this, o as Window);
            });
        }

        public ScheduleEditorLayout Layout { get; }

        public string Name => Layout.Name;

        public string CategoryName => Layout.CategoryName;
        
        public string DateString => Layout.DateString;

        public ICommand RemoveCommand { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The equality guard means that setting the current value again raises no
                // notification and does not report the row a second time.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                    // Only a change to true is reported to the main view model, and a change to
                    // false only updates this row.
                    if (_isSelected)
                    {
                        _mainViewModel.OnTableSelected(this);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the main view model's SelectedTable but leaves this row's own _isSelected flag as
        /// it is.
        /// </summary>
        public void Deselect()
        {
            _mainViewModel.SelectedTable = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
    }
}
