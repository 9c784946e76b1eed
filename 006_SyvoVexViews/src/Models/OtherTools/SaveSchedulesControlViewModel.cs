/*
 * Drives the save step of the schedule export flow. It shows the schedules and keeps a text choice
 * of how to save them in step with the three boolean options of a shared settings view model.
 * Changes to those options become a pending text value. Before the settings command runs, the
 * confirmed text choice is written back to the options.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.OtherTools
{
    public class SaveSchedulesControlViewModel : IExportSchedulesStepViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared with whoever owns the settings command; the change handler reads it and
        /// ResetSettingsSelectedValue writes to it.
        /// </summary>
        private readonly ExportSchedulesSettingsViewModel _settingsVM;

        public SaveSchedulesControlViewModel(
            ICommand settingsCommand,
            IEnumerable<ExportScheduleViewModel> schedules,
            ExportSchedulesSettingsViewModel settingsVM)
        {
            _settingsVM = settingsVM;
            
            // Wrapping the given command puts the options back to match SelectedSettings before
            // that command runs.
            SettingsCommand = new Command(o =>
            {
                ResetSettingsSelectedValue();
                settingsCommand.Execute(o); 
                
            });
            Schedules = schedules;
            // This handler is registered before Combined is set below, so that assignment can
            // reach it. The strings set here must match the ones tested in
            // ResetSettingsSelectedValue.
            settingsVM.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(ExportSchedulesSettingsViewModel.Separately))
                {
                    PreSelectedSettings = "Separate";
                }
                else if (args.PropertyName == nameof(ExportSchedulesSettingsViewModel.ByCategory))
                {
                    PreSelectedSettings = "By Category";
                }
                else if (args.PropertyName == nameof(ExportSchedulesSettingsViewModel.Combined))
                {
                    PreSelectedSettings = "Combined";
                }

                // Runs for every property change. Names not matched above leave
                // PreSelectedSettings as it was.
                Refresh();
            };
            settingsVM.Combined = true;
            SelectedSettings = "Combined";
        }

        public ICommand SettingsCommand { get; set; }

        public IEnumerable<ExportScheduleViewModel> Schedules { get; set; }

        public string SelectedSettings { get; set; }
        public string PreSelectedSettings { get; set; }

        /// <summary>
        /// This is the last step of the flow: Previous, Save and Cancel are shown, while Next and
        /// Back are hidden.
        /// </summary>
        public Visibility PreviousVisibility => Visibility.Visible;

        public Visibility SaveVisibility => Visibility.Visible;

        public Visibility NextVisibility => Visibility.Collapsed;

        public Visibility CancelVisibility => Visibility.Visible;

        public Visibility BackVisibility => Visibility.Collapsed;

        public bool PreviousButtonEnabled => true;


        public void Refresh()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Schedules)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedSettings)));
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each string sets one option and stops. Null or any other text leaves the options
        /// untouched. For example, "By Category" sets ByCategory to true.
        /// </summary>
        private void ResetSettingsSelectedValue()
        {
            if (SelectedSettings == "Separate")
            {
                _settingsVM.Separately = true;
                return;
            }

            if (SelectedSettings == "By Category")
            {
                _settingsVM.ByCategory = true;
                return;
            }

            if (SelectedSettings == "Combined")
            {
                _settingsVM.Combined = true;
            }
        }
    }
}
