/*
 * A settings checkbox that reads and writes the spell check guidance flag directly on the shared
 * config's premium settings.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowSpellCheckGuidanceOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowSpellCheckGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.PremiumFeaturesGuidanceSettings.ShowSpellCheckGuidance; }
            set
            {
                _config.PremiumFeaturesGuidanceSettings.ShowSpellCheckGuidance = value;
                // The config is updated before the base setter runs, so the base setter sees the
                // new value.
                base.IsChecked = value;
            }
        }
    }
}
