/*
 * Holds the table name typed in the save dialog and tells bindings whether that name can be used.
 */
using System.ComponentModel;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    /// <summary>
    /// The name under which the editor's current layout is saved as a table.
    /// </summary>
    public class ScheduleEditorSaveTableViewModel : INotifyPropertyChanged
    {
        private string _tableName = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string TableName
        {
            get => _tableName;
            set
            {
                _tableName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TableName)));
                // IsNameValid is derived from TableName, so it is re-announced on each set;
                // otherwise bindings to it would keep the old state.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNameValid)));
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only names are all invalid.
        /// </summary>
        public bool IsNameValid => !string.IsNullOrWhiteSpace(TableName);
    }
}
