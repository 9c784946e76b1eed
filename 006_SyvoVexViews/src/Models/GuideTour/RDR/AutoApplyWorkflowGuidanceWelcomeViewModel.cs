/*
 * Wraps an RDN view model and either presents itself as the current guide and step or forwards the
 * wrapped model's guide and step, depending on ShowAutoApply. The constructor relays the wrapped
 * model's change notifications under this object's own property names, so bindings follow
 * whichever source is active.
 */
using SyvoVex.Services;
using RDN;
using SyvoVex.Views.Models.PlanTools;

namespace SyvoVex.Views.Models.GuideTour.RDR
{
    public class AutoApplyWorkflowGuidanceWelcomeViewModel : GuideTourViewModel
    {
        RDNViewModel _rdrViewModel;

        private bool _showAutoApply;
        public AutoApplyWorkflowGuidanceWelcomeViewModel(RDNViewModel vm)
        {
            _rdrViewModel = vm;
            // Relays only changes to StepViewModel and GuideTourViewModel on vm; other property
            // changes on vm are not passed on.
            vm.PropertyChanged += (_, args) =>
            {
                if (args.PropertyName == nameof(_rdrViewModel.StepViewModel))
                {
                    OnPropertyChanged(nameof(StepViewModel));
                }
                if (args.PropertyName == nameof(_rdrViewModel.GuideTourViewModel))
                {
                    OnPropertyChanged(nameof(GuideTourViewModel));
                }
            };
        }

        public bool ShowGuideOnCurrentView
        {
            get
            {
                // Shares the RDR-view flag in the default settings instance with
                // RDRWorkflowGuidanceWelcomeViewModel, so a change made through either one shows
                // on the other's next read.
                return GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnRDRView;
            }
            set
            {
                GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnRDRView = value;
                OnPropertyChanged(nameof(ShowGuideOnCurrentView));
            }
        }
        public bool ShowAutoApply
        {
            get { return _showAutoApply; }
            // Notifies StepViewModel and GuideTourViewModel rather than ShowAutoApply itself,
            // because both getters switch their source on this flag.
            set { _showAutoApply = value; OnPropertyChanged(nameof(StepViewModel)); OnPropertyChanged(nameof(GuideTourViewModel)); }
        }
        public GuideTourViewModel GuideTourViewModel
        {
            get
            {
                // When the flag is true, this object stands in for the wrapped model's guide; when
                // it is false, the wrapped model's current value is returned.
                if(ShowAutoApply)
                {
                    return this;
                }
                return _rdrViewModel.GuideTourViewModel;
            }
        }

        public object StepViewModel
        {
            get
            {
                if (ShowAutoApply)
                {
                    return this;
                }
                return _rdrViewModel.StepViewModel;
            }
        }
    }
}
