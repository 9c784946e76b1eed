/*
 * Binds a settings checkbox to the shared config's ShowSyncReminder reminder flag.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class SyncToCentralOptionViewModel : SettingsManagerOptionViewModel
    {
        public SyncToCentralOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.ReminderSettings.ShowSyncReminder; }
            set
            {
                // The model changes before the base setter runs, so whatever that setter triggers
                // already reads the new value.
                _config.ReminderSettings.ShowSyncReminder = value;
                base.IsChecked = value;
            }
        }
    }
}
