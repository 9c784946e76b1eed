/*
 * Binds one settings option, with a toggle, to the base-features ShowAllFeaturesGuidance flag in
 * SettingsManagerModel; IsChecked and IsToggleEnabled both read and write that single flag, so
 * setting either one changes what the other returns.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowAllBaseFeaturesGuidanceOptionViewModel : SettingsOptionWithToggleViewModel
    {
        public ShowAllBaseFeaturesGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.BaseFeaturesGuidanceSettings.ShowAllFeaturesGuidance; }
            set
            {
                // Stored before the base setter runs, so the getter already returns the new value
                // by then.
                _config.BaseFeaturesGuidanceSettings.ShowAllFeaturesGuidance = value;
                base.IsChecked = value;
            }
        }

        public override bool IsToggleEnabled
        {
            get { return _config.BaseFeaturesGuidanceSettings.ShowAllFeaturesGuidance; }
            set
            {
                _config.BaseFeaturesGuidanceSettings.ShowAllFeaturesGuidance = value;
                base.IsToggleEnabled = value;
                OnToggleChanged(value);
            }
        }
    }
}
