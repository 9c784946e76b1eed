/*
 * Describes one schedule editor column tied to a Revit parameter and turns cell text into the
 * value to store for it. It also supplies a text filter that hands matching to one of two inner
 * filters, picked by a case-sensitivity flag. A column's parameter and display state are fixed
 * when it is built, and its other settings are assigned afterwards.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;
using SyvoVex.Services;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class ZenvatroRvtScheduleEditorColumn : INotifyPropertyChanged
    {
        public double DisplayWidth { get; set; }

        public string[] ValuesToExclude { get; set; }

        public ZenvatroRvtScheduleEditorTextFilter Filter { get; set; }

        public ZenvatroRvtScheduleEditorColumnType Type { get; set; }

        public bool PartlyReadonly { get; set; }

        public Parameter RvtParameter { get; }
        public RvtParameterDisplayState RvtDisplayState { get; }

        public bool IsFrozen { get; set; }

        public bool IsVisible { get; set; }

        public int VisibleIndex { get; set; }

        public ScheduleFieldId FieldId { get; set; }

        public SchedulableField SchedulableField { get; set; }

        public ZenvatroRvtScheduleEditorTableModel TableModel { get; set; }

        public bool IsCalculatedField { get; set; }

        public bool IsCombinedParameterField { get; set; }

        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only the parameter and display state are set once here; every other column setting keeps
        /// its default until it is assigned.
        /// </summary>
        public ZenvatroRvtScheduleEditorColumn(Parameter rvtParameter, RvtParameterDisplayState rvtDisplayState, ZenvatroRvtScheduleEditorTableModel tableModel)
        {
            RvtParameter = rvtParameter;
            RvtDisplayState = rvtDisplayState;
            TableModel = tableModel;
        }
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public static object GetColumnCellValueFromText(ZenvatroRvtScheduleEditorColumn column, string textValue)
        {
            // Yes/no parameters stored as integers become booleans: " Yes " trims to "Yes" and
            // gives true, while "yes", "No" or null give false, because the comparison is exact
            // and null?.Trim() stays null. Any other column, including one with no parameter, gets
            // the text back unchanged.
            if (column.RvtParameter != null && column.RvtParameter.StorageType == StorageType.Integer && 
                ParameterService.IsYesNoParameter(column.RvtParameter.Definition))
            {
                return textValue?.Trim() == "Yes";
            }

            return textValue;
        }
    }

    public class ZenvatroRvtScheduleEditorTextFilter: SyvoVex.Services.Classes.IZenvatroTextFilter
    {
        private bool _searchCaseSensitivity;
        private SyvoVex.Services.Classes.IZenvatroTextFilter _zenvatroTextFilter;
        public string FilterExpression { get; }
        public bool SearchCaseSensitivity
        {
            get => _searchCaseSensitivity;
            set
            {
                // Skipping equal values keeps the current inner filter instead of building a new
                // one on every assignment.
                if (_searchCaseSensitivity != value)
                {
                    _searchCaseSensitivity = value;

                    if (_searchCaseSensitivity)
                    {
                        _zenvatroTextFilter = new SyvoVex.Services.Classes.ZenvatroTextFilter(FilterExpression);
                    }
                    else
                    {
                        _zenvatroTextFilter = new SyvoVex.Services.Classes.ZenvatroTextFilterNotCaseSensitive(FilterExpression);
                    }
                }
            }
        }

        public ZenvatroRvtScheduleEditorTextFilter(string expression)
        {
            FilterExpression = expression;
            // The flag starts false, so assigning true here counts as a change and builds the
            // inner filter; assigning false would leave it null, and Passes would then throw.
            SearchCaseSensitivity = true;
        }

        public bool Passes(string value)
        {
            return _zenvatroTextFilter.Passes(value);
        }

        public bool Passes(string value, bool searchCaseSensitivity)
        {
            // Because the property is set first, the inner filter is rebuilt only when this flag
            // differs from the one used on the previous call.
            SearchCaseSensitivity = searchCaseSensitivity;
            return _zenvatroTextFilter.Passes(value);
        }
    }
}
