/*
 * Option row for the overall workflow guidance switch. Its checked state reads and writes
 * ShowAllWorkflowGuidance on the shared model, while the base setter still raises PropertyChanged.
 */
using SyvoVex.Models;

namespace SyvoVex.Views.Models.Settings
{
    public class ShowWorkflowGuidanceOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowWorkflowGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get
            {
                return _config.ShowAllWorkflowGuidance;
            }
            set
            {
                _config.ShowAllWorkflowGuidance = value;
                base.IsChecked = value;
            }
        }
    }

}
