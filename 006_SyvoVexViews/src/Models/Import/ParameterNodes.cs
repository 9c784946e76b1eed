/*
 * Node types for a three-level tree: a schedule node holds groups of fields, and each group holds
 * field entries carrying the Revit parameter, element and schedule field they stand for. Each node
 * implements INotifyPropertyChanged for its check, selection or expansion state, so a bound tree
 * view follows those changes. The retrieval group subclass adds a reference to one field, the one
 * meant to receive values. The nodes hold state only; whatever builds the tree fills their Revit
 * references and collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.Revit.DB;

namespace SyvoVex.Views.Models.Import
{
    /// <summary>
    /// A field of a schedule in the parameter tree of the Retrieve wizard.
    /// </summary>
    public class FieldParameterViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;
        private bool _isSelected;
        private string _fieldName;

        /// <summary>
        /// The schedule id is fixed at construction, so a field entry stays tied to one schedule;
        /// the Revit references below are set afterwards and may stay null.
        /// </summary>
        public FieldParameterViewModel(int scheduleId)
        {
            ScheduleId = scheduleId;
        }

        public int ScheduleId { get; }
        public ElementId RvtParameterId { get; set; }
        public ParameterElement RvtParameterElement { get; set; }
        public ScheduleField RvtField { get; set; }
        /// <summary>
        /// Null while RvtField has not been set, through the null-conditional access.
        /// </summary>
        public ScheduleFieldId RvtFieldFieldId => RvtField?.FieldId;
        public string TypeName { get; set; }

        public string FieldName
        {
            get => _fieldName;
            set { _fieldName = value; OnPropertyChanged(nameof(FieldName)); }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set { _isChecked = value; OnPropertyChanged(nameof(IsChecked)); }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter above raises this with its own property name, even when the new value equals
        /// the old one.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// A group of fields (visible or hidden) of one schedule.
    /// </summary>
    public class FieldFormattingNode : INotifyPropertyChanged
    {
        private bool _isExpanded;

        /// <summary>
        /// Only IsExpanded raises PropertyChanged in this class; a later change to Name or Fields
        /// sends no notification, though items added to the ObservableCollection still notify
        /// through the collection itself.
        /// </summary>
        public string Name { get; set; }
        public ObservableCollection<FieldParameterViewModel> Fields { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set { _isExpanded = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// The group that holds the field chosen to receive the retrieved values.
    /// </summary>
    public class RetrievalParameterFieldFormattingNode : FieldFormattingNode
    {
        public FieldParameterViewModel RelatedField { get; set; }
    }

    /// <summary>
    /// A schedule with its groups of fields.
    /// </summary>
    public class ScheduleParametersNode : INotifyPropertyChanged
    {
        private bool _isExpanded;

        public ViewSchedule RvtSchedule { get; set; }
        public string Name { get; set; }
        public List<FieldFormattingNode> FieldFormatting { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set { _isExpanded = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
