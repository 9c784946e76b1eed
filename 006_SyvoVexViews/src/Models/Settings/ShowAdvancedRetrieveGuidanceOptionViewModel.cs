/*
 * A settings checkbox that reads and writes the advanced retrieve guidance flag directly on the
 * shared config.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowAdvancedRetrieveGuidanceOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowAdvancedRetrieveGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.PremiumFeaturesGuidanceSettings.ShowAdvancedRetrieveGuidance; }
            set
            {
                _config.PremiumFeaturesGuidanceSettings.ShowAdvancedRetrieveGuidance = value;
                // The config is written first, so whatever the base setter triggers finds the new
                // value.
                base.IsChecked = value;
            }
        }
    }
}
