/*
 * Welcome guide for the Send view that returns itself as both guide and step, so bindings to
 * either property resolve to this instance.
 */
namespace SyvoVex.Views.Models.GuideTour.Send
{
    public class SendWelcomeWorkflowGuidanceViewModel : GuideTourViewModel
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
                // Backed by the Send-view flag in the default settings instance rather than by a
                // field, so the value is shared by every instance.
                return GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnSendView;
            }
            set
            {
                GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnSendView = value;
                OnPropertyChanged(nameof(ShowGuideOnCurrentView));
            }
        }
    }
}
