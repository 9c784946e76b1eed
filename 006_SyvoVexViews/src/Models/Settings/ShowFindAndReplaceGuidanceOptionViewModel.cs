/*
 * A settings checkbox that reads and writes the find-and-replace guidance flag directly on the
 * shared config's premium settings.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowFindAndReplaceGuidanceOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowFindAndReplaceGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.PremiumFeaturesGuidanceSettings.ShowFindAndReplaceGuidance; }
            set
            {
                _config.PremiumFeaturesGuidanceSettings.ShowFindAndReplaceGuidance = value;
                // The config is written first, so whatever the base setter triggers already finds
                // the new value.
                base.IsChecked = value;
            }
        }
    }
}
