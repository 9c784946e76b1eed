/*
 * Drives the wizard step where the user either keeps an existing schedule or names a new key
 * schedule and its parameter. The constructor replaces the shared config's creation options with a
 * new KeyScheduleCreationOptions object, so names entered on an earlier instance of this step are
 * dropped. ScheduleName and ParameterName read and write those options directly and raise change
 * notifications.
 */
using SyvoVex.Models.StaticSchedule;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Import;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SyvoVex.Views.Models.StaticSchedule
{
    internal class SelectScheduleViewModel : IStaticScheduleStepViewModel
    {
        readonly StaticScheduleConfig _config;

        public SelectScheduleViewModel(StaticScheduleConfig config)
        {
            _config = config;
            _config.ScheduleCreationOptions = new KeyScheduleCreationOptions();
        }

        /// <summary>
        /// Next is always allowed when an existing schedule is used. Otherwise both names must be
        /// non-empty: with UseExistingSchedule false, ScheduleName "A" and ParameterName "", the
        /// result is false.
        /// </summary>
        public bool CanNext => _config.UseExistingSchedule || (!_config.UseExistingSchedule && _config.ScheduleCreationOptions != null && !string.IsNullOrEmpty(_config.ScheduleCreationOptions.ParameterName) && !string.IsNullOrEmpty(_config.ScheduleCreationOptions.ScheduleName));

        public bool CanPrevious => true;

        public Visibility NextVisibility => Visibility.Visible;

        public Visibility PreviousVisibility => Visibility.Visible;

        public Visibility CancelVisibility => Visibility.Visible;

        public Visibility RetrieveVisibility => Visibility.Collapsed;

        public Visibility CloseVisibility => Visibility.Collapsed;

        public Visibility ReportVisibility => Visibility.Collapsed;

        public StaticScheduleConfig Config => _config;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ScheduleName
        {
            get { return _config.ScheduleCreationOptions.ScheduleName; }
            set 
            { 
                _config.ScheduleCreationOptions.ScheduleName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScheduleName)));
            }
        }

        /// <summary>
        /// Recomputed on every read, so the suggested name carries the current local date in
        /// MM/dd/yyyy form.
        /// </summary>
        public string ScheduleNameDefault => "OVT Hardware Set from " + System.DateTime.Now.ToString("MM/dd/yyyy");

        public string ParameterName
        {
            get { return _config.ScheduleCreationOptions.ParameterName; }
            set
            {
                _config.ScheduleCreationOptions.ParameterName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParameterName)));
            }
        }
    }
}
