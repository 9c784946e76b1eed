/*
 * Carries one static hardware schedule run from input to report. It holds the project and model,
 * whether to use an existing key schedule or options to create one, the hardware sets file and the
 * data options. It then holds counts of sets, products, failures, and schedules and parameters
 * created or updated, plus a ready flag, the creation date as a string and the user name.
 */
using System.ComponentModel;

namespace SyvoVex.Models.StaticSchedule
{
    public class StaticScheduleConfig : INotifyPropertyChanged
    {
        // Config inputs
        public long ProjectId { get; set; }
        public ProjectModel Project { get; set; }
        public bool UseExistingSchedule { get; set; }
        public KeySchedule SelectedSchedule { get; set; }
        public KeyScheduleCreationOptions ScheduleCreationOptions { get; set; }
        public BraledorFileModel HardwareSetsFile { get; set; }
        public AdvRetrieveDataOptionsSelectionModel DataOptionsSelection { get; set; }
        
        // Report metadata
        public string ModelName { get; set; }
        
        // Report data
        public int HWSetsCount { get; set; }
        public int HWSetProductsCount { get; set; }
        public int Failures { get; set; }
        public int SchedulesCreated { get; set; }
        public int SchedulesUpdated { get; set; }
        public int ParametersCreated { get; set; }
        public int ParametersUpdated { get; set; }
        public int ElecHWSetsCount { get; set; }
        public bool IsReportReady { get; set; }
        public string ReportCreationDate { get; set; }
        public string UserName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Tells the report that its data changed: every binding on the config reads it again.</summary>
        public void OnReportUpdated() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }
}
