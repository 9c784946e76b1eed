/*
 * Welcome guide for the RDR view that serves as its own guide and step, so bindings to
 * GuideTourViewModel or StepViewModel resolve to this instance.
 */
namespace SyvoVex.Views.Models.GuideTour.RDR
{
    public class RDRWorkflowGuidanceWelcomeViewModel : GuideTourViewModel
    {
        public GuideTourViewModel GuideTourViewModel
        {
            get
            {
                return this;
            }
        }
        public object StepViewModel
        {
            get
            {
                return this;
            }
        }
        public bool ShowGuideOnCurrentView
        {
            get
            {
                // Reads the same RDR-view setting flag as
                // AutoApplyWorkflowGuidanceWelcomeViewModel, so a change made through either one
                // is seen by the other.
                return GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnRDRView;
            }
            set
            {
                GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnRDRView = value;
                OnPropertyChanged(nameof(ShowGuideOnCurrentView));
            }
        }
    }
}
