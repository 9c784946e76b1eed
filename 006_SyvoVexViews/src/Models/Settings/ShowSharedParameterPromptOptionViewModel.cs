/*
 * A settings checkbox that reads and writes the shared parameter prompt reminder directly on the
 * shared config object.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowSharedParameterPromptOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowSharedParameterPromptOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            get { return _config.ReminderSettings.ShowSharedParameterPrompt; }
            set
            {
                _config.ReminderSettings.ShowSharedParameterPrompt = value;
                // The base setter runs after the config is written, so it sees the stored value.
                base.IsChecked = value;
            }
        }
    }
}
