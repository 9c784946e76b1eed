/*
 * A settings checkbox that reads and writes the RDR guidance flag directly on the shared config's
 * base-feature settings.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowRdrGuidanceOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowRdrGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.BaseFeaturesGuidanceSettings.ShowRdrGuidance; }
            set
            {
                _config.BaseFeaturesGuidanceSettings.ShowRdrGuidance = value;
                // The base setter runs after the config is written, so it sees the stored value.
                base.IsChecked = value;
            }
        }
    }
}
