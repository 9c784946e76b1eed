/*
 * Backs the premium-activation notice: it supplies a fixed thank-you message and a command that
 * opens a feedback page in the browser. It also holds a checkbox state that is persisted in the
 * reminder config file.
 */
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Common;
using System;
using System.ComponentModel;


namespace SyvoVex.Views.Models.Common
{
    /// <summary>
    /// Viewmodel, using INotifyPropertyChanged for update controls
    /// </summary>
    public class PremiumActivatedViewModel : INotifyPropertyChanged
    {
        private ReminderConfigModel _config;

        private const string LearnMoreLink = "https://support.example/hc/en-us/community/topics/feature-requests";

        //Event fro notifying toe controls
        public event PropertyChangedEventHandler PropertyChanged;

        public PremiumActivatedViewModel()
        {
            // Loaded here so the setter has a config object even if the getter has not run yet.
            _config = ReminderConfigFile.LoadConfig(Constants.ReminderConfig);  
        }

        /// <summary>
        /// A new Command is built on every access; it has no CanExecute predicate, so it is always
        /// enabled.
        /// </summary>
        public Command LearnMoreCommand => new Command(o =>
        {
            ProcessHelper.NavigateByUrl(LearnMoreLink);
        });

        public string Message => "Thank you for signing up for the" + Environment.NewLine +
                                 "Premium features in the Braledor for" + Environment.NewLine +
                                 "Revit Plugin. We hope these features" + Environment.NewLine +
                                 "provide easy solutions to every day" + Environment.NewLine +
                                 "concerns, including putting hardware" + Environment.NewLine +
                                 "sets on plans, spell checking, find and" + Environment.NewLine +
                                 "replace, and schedule editing directly" + Environment.NewLine +
                                 "in Revit. We appreciate your continued" + Environment.NewLine +
                                 "interest in Braledor." + Environment.NewLine + Environment.NewLine +
                                 Environment.NewLine + "Your feedback on the tools is" + Environment.NewLine +
                                 "welcome at:";

        /// <summary>
        /// The stored flag is inverted, so Acknowledged is true when PremiumAcknowledgment is
        /// false. Each read reloads the file, and each write saves the file immediately.
        /// </summary>
        public bool Acknowledged
        {
            get {
                _config = ReminderConfigFile.LoadConfig(Constants.ReminderConfig);
                return !_config.PremiumAcknowledgment;
            }
            set
            {
                // For example, checking the box sets value to true, which stores
                // PremiumAcknowledgment as false.
                _config.PremiumAcknowledgment = !value;
                ReminderConfigFile.SaveConfig(_config, Constants.ReminderConfig);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Acknowledged)));
            }
        }
    }
}
