/*
 * Mirrors the base-features option but is bound to PremiumFeaturesGuidanceSettings, so the checked
 * state and the toggle state both map onto the premium ShowAllFeaturesGuidance flag.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowAllPremiumFeaturesGuidanceOptionViewModel : SettingsOptionWithToggleViewModel
    {
        public ShowAllPremiumFeaturesGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance; }
            set
            {
                _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance = value;
                base.IsChecked = value;
            }
        }

        public override bool IsToggleEnabled
        {
            get { return _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance; }
            set
            {
                _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance = value;
                base.IsToggleEnabled = value;
                // Called only from the toggle setter, after the stored flag and base state hold
                // the new value; setting IsChecked does not call it.
                OnToggleChanged(value);
            }
        }
    }

}
