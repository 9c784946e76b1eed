/*
 * A settings checkbox that reads and writes the export guidance flag directly on the shared
 * config's base-feature settings.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowExportGuidanceOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowExportGuidanceOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.BaseFeaturesGuidanceSettings.ShowExportGuidance; }
            set
            {
                _config.BaseFeaturesGuidanceSettings.ShowExportGuidance = value;
                // The config is updated before the base setter runs, so the base setter sees the
                // new value.
                base.IsChecked = value;
            }
        }
    }
}
