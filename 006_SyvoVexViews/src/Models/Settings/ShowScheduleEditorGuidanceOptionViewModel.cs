/*
 * A settings checkbox that reads and writes the schedule editor guidance flag directly on the
 * shared config's premium settings.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowScheduleEditorGuidanceOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowScheduleEditorGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.PremiumFeaturesGuidanceSettings.ShowScheduleEditorGuidance; }
            set
            {
                _config.PremiumFeaturesGuidanceSettings.ShowScheduleEditorGuidance = value;
                // The config is written first, so whatever the base setter triggers already finds
                // the new value.
                base.IsChecked = value;
            }
        }
    }
}
