/*
 * Wraps one Revit schedule filter together with the schedule that owns it so it can be shown as a
 * checkable row, and raises PropertyChanged whenever IsChecked is assigned. DataAsString builds a
 * readable text key from the filter's field name, filter type and optional value, and that key is
 * what saved check states are matched against.
 */
using System.ComponentModel;

using SyvoVex.Services;
using SyvoVex.Services;

using Autodesk.Revit.DB;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class RevitFilterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Two spaces join the parts of DataAsString, giving "&lt;field&gt;  &lt;type&gt;" or
        /// "&lt;field&gt;  &lt;type&gt;  &lt;value&gt;".
        /// </summary>
        private const string RevitFilterFieldsDelimiter = "  ";

        #region Properties

        public ViewSchedule Schedule { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public ScheduleFilter Filter { get; set; }

        public string DataAsString
        {
            get
            {
                // Schedule and Filter must both be set before this getter runs, because the field
                // name is looked up in the schedule's definition by the filter's FieldId.
                string schedulableFieldName = Schedule.Definition.GetField(Filter.FieldId).GetName();
                string scheduleFilterTypeDisplayName = ScheduleService.GetScheduleFilterTypeAsString(Filter.FilterType);

                string dataAsString = schedulableFieldName + RevitFilterFieldsDelimiter + scheduleFilterTypeDisplayName;

                string scheduleFilterValueAsString = ScheduleService.GetScheduleFilterValueAsString(Filter, Schedule.Document);

                // The value part is appended only when the service returns non-null, so filters
                // without a value produce a two-part key.
                if (scheduleFilterValueAsString != null)
                {
                    dataAsString += RevitFilterFieldsDelimiter + scheduleFilterValueAsString;
                }

                return dataAsString;
            }
        }

        /// <summary>
        /// This is the label shown in front of the filter text, and it is assigned by the
        /// collection view model.
        /// </summary>
        public string FilterByPrefix { get; set; }

        #endregion

        #region Constructor

        public RevitFilterViewModel() { }

        #endregion

        #region EventHandlers

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
