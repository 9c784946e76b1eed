/*
 * Holds the schedule editor's assistance tour as a fixed, ordered list of eight step view models,
 * starting at the first, and exposes the current step and the name of the window element to
 * highlight for it. Setting StepViewModel raises change notices for itself, HighlightElementsName
 * and IsLastStep, so bindings on all three refresh together. NextCommand and Next move forward
 * through the list, passing over steps that ask to be skipped, while SkipCommand and DoneCommand
 * are assigned from outside. UpdatePopupPosition only relays PopupPositionUpdated so a listener
 * can place the popup again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    /// <summary>
    /// The schedule editor's assistance tour: its steps, the current one and the names of the
    /// window elements it highlights.
    /// </summary>
    public class PopupControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by step type. Several steps share "checkBoxCellGrid", and a step type missing here
        /// makes HighlightElementsName return an empty string.
        /// </summary>
        private static readonly Dictionary<Type, string> HighlightNames = new Dictionary<Type, string>
        {
            { typeof(ItemizationsViewModel), "pagingPanel" },
            { typeof(MenuOptionsViewModel), "menuButton" },
            { typeof(FiltersViewModel), "FilterTextBox" },
            { typeof(ClearFiltersViewModel), "clearFiltersButton" },
            { typeof(SelectRowsViewModel), "checkBoxCellGrid" },
            { typeof(MultiEditRowViewModel), "TogglePopupButton" },
            { typeof(EditMultipleViewModel), "checkBoxCellGrid" },
            { typeof(EditValueViewModel), "checkBoxCellGrid" },
        };

        private readonly List<ISEAssistanceStepViewModel> _steps;
        private ISEAssistanceStepViewModel _stepViewModel;
        private bool _doNotShowAgain;

        public PopupControlViewModel()
        {
            // The order of this list is the tour order. IsLastStep and Next both work from indices
            // into it.
            _steps = new List<ISEAssistanceStepViewModel>
            {
                new ItemizationsViewModel(), new MenuOptionsViewModel(), new FiltersViewModel(), new ClearFiltersViewModel(),
                new SelectRowsViewModel(), new MultiEditRowViewModel(), new EditMultipleViewModel(), new EditValueViewModel()
            };
            _stepViewModel = _steps.First();
            // The command can run only while the current step allows moving on and the tour is not
            // on its final step.
            NextCommand = new Command(o => Next(), o => StepViewModel.CanNext && !IsLastStep);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the popup's content changed its size, so the window places it again.</summary>
        public event EventHandler PopupPositionUpdated;

        public IList<ISEAssistanceStepViewModel> Steps => _steps;

        public ISEAssistanceStepViewModel StepViewModel
        {
            get => _stepViewModel;
            set
            {
                _stepViewModel = value;
                OnPropertyChanged(nameof(StepViewModel));
                OnPropertyChanged(nameof(HighlightElementsName));
                OnPropertyChanged(nameof(IsLastStep));
            }
        }

        /// <summary>
        /// The lookup uses the step's runtime type, so two steps of the same type would highlight
        /// the same element.
        /// </summary>
        public string HighlightElementsName => HighlightNames.TryGetValue(StepViewModel.GetType(), out var name) ? name : string.Empty;

        /// <summary>
        /// IndexOf gives -1 for a step that is not in the list, so such a step never counts as
        /// last.
        /// </summary>
        public bool IsLastStep => _steps.IndexOf(StepViewModel) == _steps.Count - 1;

        public bool DoNotShowAgain
        {
            get => _doNotShowAgain;
            set
            {
                _doNotShowAgain = value;
                OnPropertyChanged(nameof(DoNotShowAgain));
            }
        }

        public ICommand NextCommand { get; }

        public ICommand SkipCommand { get; set; }

        public ICommand DoneCommand { get; set; }

        /// <summary>Moves to the next step, passing over steps that ask to be skipped.</summary>
        public void Next()
        {
            // A current step missing from the list gives IndexOf -1, so the tour restarts at index
            // 0.
            int index = _steps.IndexOf(StepViewModel) + 1;
            // The loop stops at Count - 1, so the final step is always reachable even if it asks
            // to be skipped. Example with 8 steps: from index 4, with steps 5 and 6 skipping, the
            // index goes 5, 6, 7 and stops at 7.
            while (index < _steps.Count - 1 && _steps[index].SkipStep)
                index++;
            // On the final step the index becomes Count, so the step stays unchanged.
            if (index < _steps.Count)
                StepViewModel = _steps[index];
        }

        public void UpdatePopupPosition()
        {
            PopupPositionUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
