/*
 * Sets up the wizard step where the user names a new schedule and picks the phase and phase filter
 * for it. The constructor reads the phase filters and phases from the Revit document, stores their
 * names as choice lists and picks default selections. ScheduleName and both selection setters
 * write straight into the shared AdvRetrieveConfig and raise PropertyChanged, so the config always
 * holds the current choices. Next, Previous and Cancel are shown and the step is never skipped.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Views.AdvRetrieve;
using SyvoVex.Views.Import;
using SyvoVex.Views.Models.Import;

namespace SyvoVex.Views.Models.AdvRetrieve
{
    public class CreateNewScheduleViewModel : IAdvRetrieveStepViewModel
    {
        #region fields

        /// <summary>
        /// Shared wizard configuration. The schedule name, phase and phase filter chosen here are
        /// stored in it rather than kept only in this view model.
        /// </summary>
        private AdvRetrieveConfig _config;
        private Document _document;
        
        /// <summary>
        /// Choice lists of names, filled once in the constructor from the Revit document.
        /// </summary>
        private List<string> _phaseFilters;

        private List<string> _phases;
        private string _selectedPhaseName;
        private string _selectedPhaseFilterName;

        #endregion fields

        #region Interface
     
        /// <summary>
        /// On this step Next, Previous and Cancel are shown; Skip, Retrieve, Report, Close and the
        /// preferences check box stay hidden.
        /// </summary>
        public System.Windows.Visibility NextVisibility
        {
            get
            {
                return System.Windows.Visibility.Visible;
            }
        }
        public System.Windows.Visibility PreviousVisibility
        {
            get
            {
                return System.Windows.Visibility.Visible;
            }
        }
        public System.Windows.Visibility CancelVisibility
        {
            get
            {
                return System.Windows.Visibility.Visible;
            }
        }
        public System.Windows.Visibility SkipVisibility
        {
            get
            {
                return System.Windows.Visibility.Collapsed;
            }
        }
        public System.Windows.Visibility RetrieveVisibility
        {
            get
            {
                return System.Windows.Visibility.Collapsed;
            }

        }
        public System.Windows.Visibility ReportVisibility
        {
            get
            {
                return System.Windows.Visibility.Collapsed;
            }

        }
        public System.Windows.Visibility CloseVisibility
        {
            get
            {
                return System.Windows.Visibility.Collapsed;
            }

        }
        public System.Windows.Visibility UserPreferencesCheckBoxVisibility
        {
            get
            {
                return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Always false, so the wizard never bypasses this step.
        /// </summary>
        public bool SkipStep
        {
            get
            {
                return false;
            }
        }


        public RetrieveConfig Config
        {
            get
            {
                return _config;
            }
        }

        public bool CanNext
        {
            get
            {
                // Next is enabled once the config has a non-null Schedules collection. The name
                // and phase choices do not affect it, and a null config disables it.
                return Config?.Schedules != null;
            }
        }

        public bool CanPrevious => true;


        #endregion interface

        #region properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Has no local field: it reads and writes the config's NewScheduleName, so the value lives
        /// in the shared config.
        /// </summary>
        public string ScheduleName
        {
            get
            {
                return _config.NewScheduleName;
            }
            set
            {
                _config.NewScheduleName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ScheduleName"));
            }
        }

        public List<string> PhaseFilters
        {
            get
            {
                return _phaseFilters;
            }
            set
            {
                _phaseFilters = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PhaseFilters"));
            }
        }
        public List<string> Phases
        {
            get
            {
                return _phases;
            }
            set
            {
                _phases = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Phases"));
            }
        }

        public string SelectedPhaseName
        {
            get
            {
                return _selectedPhaseName;
            }
            set
            {
                _selectedPhaseName = value;
                // Copies the choice into the config so the bound selection and the config always
                // match.
                _config.Phase = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedPhaseName"));
            }
        }

        public string SelectedPhaseFilterName
        {
            get
            {
                return _selectedPhaseFilterName;
            }
            set
            {
                _selectedPhaseFilterName = value;
                // Keeps the config's PhaseFilter equal to the selected filter name, in the same
                // way as the phase.
                _config.PhaseFilter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedPhaseFilterName"));
            }
        }
        #endregion properties

        #region constructor
        public CreateNewScheduleViewModel(AdvRetrieveConfig config, Document document)
        {
            _config = config;
            _document = document;
  
            // Collects every PhaseFilter element in the document. The name list keeps the
            // collector's order, and the fallback default below depends on that order.
            List<PhaseFilter> phaseFilters = new FilteredElementCollector(document)
                .OfClass(typeof(PhaseFilter))
                .Cast<PhaseFilter>()
                .ToList();
            List<string> phaseFilterNameList = new List<string>();
            List<string> phaseNameList = new List<string>();
            foreach (var item in phaseFilters)
            {
                phaseFilterNameList.Add(item.Name);
            }

            // Phase names are taken from the document's phase list, in the order it returns them.
            foreach (Phase item in document.Phases)
            {
                phaseNameList.Add(item.Name);
            }

            this.Phases = phaseNameList;
            this.PhaseFilters = phaseFilterNameList;


            // Assigning through the properties rather than the fields also writes the defaults
            // into the config. The document must hold at least one phase, and at least one phase
            // filter when none is named "Show All", because Last() has nothing to return on an
            // empty list.
            this.SelectedPhaseName = Phases.Last();
            // Prefers a filter whose name is exactly "Show All". For filters [A, Show All, B] it
            // picks Show All; for [A, B] it falls back to B, the last one.
            this.SelectedPhaseFilterName = phaseFilterNameList.Any(f => f == "Show All")
                ? "Show All"
                : phaseFilterNameList.Last();
        }
        #endregion

    }
}
