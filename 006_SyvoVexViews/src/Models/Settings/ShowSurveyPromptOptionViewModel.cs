/*
 * Binds a settings checkbox to the shared config's ShowSurveyPrompt reminder flag.
 */
using SyvoVex.Models;
namespace SyvoVex.Views.Models.Settings
{
    public class ShowSurveyPromptOptionViewModel : SettingsManagerOptionViewModel
    {
        public ShowSurveyPromptOptionViewModel(SettingsManagerModel config)
        {
            _config = config;
        }

        public override bool IsChecked
        {
            // Reads the config on every get, so a value kept by the base class is never what the
            // checkbox shows.
            get { return _config.ReminderSettings.ShowSurveyPrompt; }
            set
            {
                _config.ReminderSettings.ShowSurveyPrompt = value;
                base.IsChecked = value;
            }
        }
    }
}
