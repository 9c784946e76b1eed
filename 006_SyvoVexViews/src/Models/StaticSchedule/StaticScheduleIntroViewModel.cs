/*
 * Backs the intro window shown before the static schedule workflow. FeaturesIncluded supplies the
 * bullet text. Next and Close both close the window passed as the command parameter and record the
 * user's choice in NextStep. The do-not-show-again command loads the reminder config file, updates
 * the acknowledgment flag and saves it back.
 */
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Views.Common;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Import.Children;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.StaticSchedule
{
    public class StaticScheduleIntroViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Builds a new list on every read.
        /// </summary>
        public List<string> FeaturesIncluded {
            get {
                return new List<string> { "Create a new hardware set schedule.",
                "Update previously created hardware set schedule.",
                "Select the level of detail for retrieved hardware sets (Full\nDetail, Descriptive Detail, User Defined).",
                "Generate a status report for retrieved information.",
                "Receive various information alerts."}; }
        }

        /// <summary>
        /// The parameter must be the CheckBox. The stored flag is the inverse of its state, so a
        /// ticked box saves StaticScheduleAcknowledgment as false. The whole config is loaded,
        /// changed and saved again on each toggle.
        /// </summary>
        public ICommand DoNotShowAgainCommand => new Command(o =>
        {
            var reminderConfigModel = ReminderConfigFile.LoadConfig(Constants.ReminderConfig);
            var checkBox = o as CheckBox;
            //Check - Yes        Uncheck -No
            reminderConfigModel.StaticScheduleAcknowledgment = !checkBox.IsChecked.Value;

            ReminderConfigFile.SaveConfig(reminderConfigModel, Constants.ReminderConfig);
        });

        /// <summary>
        /// Both commands set this before closing the window, so it already holds the user's choice
        /// once the window has closed.
        /// </summary>
        public bool NextStep { get; set; }

        public Command CloseCommand
        {
            get
            {
                return new Command(
                (parentWindow) =>
                {
                    NextStep = false;
                    ((Window)parentWindow).Close();
                    LoggerService.LogInfo("StaticScheduleIntro: Close");
                },
                (args) => { return true; }
                );
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public Command NextCommand
        {
            get
            {
                return new Command(
                (parentWindow) =>
                {
                    NextStep = true;
                    ((Window)parentWindow).Close();
                    LoggerService.LogInfo("StaticScheduleIntro: Next");

                },
                (args) => { return true; }
                );
            }
        }
    }
}
