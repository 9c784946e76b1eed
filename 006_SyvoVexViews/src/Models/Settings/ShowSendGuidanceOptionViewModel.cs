/*
 * Binds a checkbox option without a toggle to the ShowSendGuidance flag in the base-features
 * guidance settings of SettingsManagerModel.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowSendGuidanceOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowSendGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.BaseFeaturesGuidanceSettings.ShowSendGuidance; }
            set
            {
                // The getter reads this stored value, not base state.
                _config.BaseFeaturesGuidanceSettings.ShowSendGuidance = value;
                base.IsChecked = value;
            }
        }
    }
}
