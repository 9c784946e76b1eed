/*
 * A settings checkbox that reads and writes the reminder flag for the data exchange options view
 * on the shared config.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowDataExchangeViewOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowDataExchangeViewOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.ReminderSettings.ShowDataExchangeOptionsView; }
            set
            {
                _config.ReminderSettings.ShowDataExchangeOptionsView = value;
                // The base setter runs after the config is written, so it sees the stored value.
                base.IsChecked = value;
            }
        }
    }
}
