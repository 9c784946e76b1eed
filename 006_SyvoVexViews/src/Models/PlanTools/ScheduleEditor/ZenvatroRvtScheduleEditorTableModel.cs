/*
 * The editor's table for the main schedule. Its rows are the element rows of the unfiltered copies
 * (filters cleared, headers and totals off) of the main schedule and then of each other chosen
 * schedule, each row with its schedule's wrapper, so every element of each schedule has a row; Rows
 * holds the rows shown now. Its columns are the main schedule's fields (shown or hidden) followed by
 * the parameters it does not hold. Cell values are read from the rows' elements (calculated fields
 * from the main unfiltered copy exported as text) and kept in a cache until ResetRowsCache.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Services.Classes.ScheduleEditor;
using SyvoVex.Services.ScheduleEditor.ScheduleOperationsStrategies;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class ZenvatroRvtScheduleEditorTableModel
    {
        /// <summary>
        /// This is the unfiltered copy when there is one, otherwise the copy. Field definitions and
        /// exported calculated values come from it, not from Schedule.
        /// </summary>
        private readonly ViewSchedule _source;
        /// <summary>
        /// Entry i holds the elements of the row whose Index is i, across all the chosen schedules.
        /// </summary>
        private readonly List<List<Element>> _rowsElements = new List<List<Element>>();
        /// <summary>
        /// Cell texts are keyed by row index, then by column. A row's entries stay until
        /// ResetRowsCache drops that row's whole dictionary.
        /// </summary>
        private readonly Dictionary<int, Dictionary<ZenvatroRvtScheduleEditorColumn, string>> _cache = new Dictionary<int, Dictionary<ZenvatroRvtScheduleEditorColumn, string>>();

        public ZenvatroRvtScheduleEditorTableModel(ViewScheduleWrapper wrapper, IEnumerable<ViewScheduleWrapper> wrappers = null)
        {
            ScheduleWrapper = wrapper;
            Schedule = wrapper.Copy;
            _source = wrapper.UnfilteredCopy ?? wrapper.Copy;
            AllRows = new List<ZenvatroRvtScheduleEditorRow>();
            // The main wrapper comes first, and Distinct drops any repeat of a wrapper so its rows
            // are not added twice. Row indexes run on across schedules, e.g. 3 main rows and 2
            // rows of another schedule give indexes 0 to 4.
            foreach (var rowsWrapper in new[] { wrapper }.Concat(wrappers ?? Enumerable.Empty<ViewScheduleWrapper>()).Distinct())
            {
                foreach (var elements in ScheduleOperationsCore.GetRowsElements(rowsWrapper.UnfilteredCopy ?? rowsWrapper.Copy))
                {
                    // The index is taken before the Add below, so it equals the position these
                    // elements get in _rowsElements.
                    AllRows.Add(new ZenvatroRvtScheduleEditorRow(rowsWrapper.Copy, _rowsElements.Count) { ScheduleWrapper = rowsWrapper });
                    _rowsElements.Add(elements);
                }
            }
            // Rows starts as a separate list holding every row.
            Rows = AllRows.ToList();
            Columns = CreateColumns();
        }

        public ViewScheduleWrapper ScheduleWrapper { get; }

        public ViewSchedule Schedule { get; }

        public IList<ZenvatroRvtScheduleEditorRow> AllRows { get; }

        public IList<ZenvatroRvtScheduleEditorRow> Rows { get; private set; }

        public List<ZenvatroRvtScheduleEditorColumn> Columns { get; }

        /// <summary>
        /// Hidden and non-scheduled columns are left out, and the order follows VisibleIndex, not
        /// position in Columns.
        /// </summary>
        public IEnumerable<ZenvatroRvtScheduleEditorColumn> VisibleColumns => Columns.Where(c => c.IsVisible).OrderBy(c => c.VisibleIndex);

        /// <summary>
        /// The List indexer throws for an index outside 0 to AllRows.Count - 1.
        /// </summary>
        public IList<Element> GetElements(int rowIndex) => _rowsElements[rowIndex];

        /// <summary>
        /// Rows keep the AllRows order whatever the order of rowsIds. Ids with no row are ignored,
        /// and duplicates count once.
        /// </summary>
        public void SetRowsToShow(List<int> rowsIds)
        {
            var ids = new HashSet<int>(rowsIds);
            Rows = AllRows.Where(row => ids.Contains(row.Index)).ToList();
        }

        /// <summary>
        /// A null argument does nothing. The next GetValue for a dropped row reads fresh values.
        /// </summary>
        public void ResetRowsCache(IEnumerable<ZenvatroRvtScheduleEditorRow> rows)
        {
            foreach (var row in rows ?? Enumerable.Empty<ZenvatroRvtScheduleEditorRow>())
                _cache.Remove(row.Index);
        }

        /// <summary>The parameter of the element the column edits (the type's for type columns).</summary>
        public Parameter GetParameter(Element element, ZenvatroRvtScheduleEditorColumn column)
        {
            // A column with no schedulable field has no parameter. Scheduled fields are resolved
            // through the source's field; the other columns are resolved by field type and
            // parameter id.
            if (column.SchedulableField == null)
                return null;
            if (column.FieldId != null)
                return ScheduleOperationsCore.GetParameter(element, _source.Definition.GetField(column.FieldId));
            return ScheduleOperationsCore.GetParameter(element, column.SchedulableField.FieldType, column.SchedulableField.ParameterId);
        }

        /// <summary>The cell text: the common value of the row's elements, blank when they differ.</summary>
        public string GetValue(int rowIndex, ZenvatroRvtScheduleEditorColumn column)
        {
            // The row's dictionary is created on first use, so the row's other columns reuse it.
            if (!_cache.TryGetValue(rowIndex, out var values))
                _cache[rowIndex] = values = new Dictionary<ZenvatroRvtScheduleEditorColumn, string>();
            if (values.TryGetValue(column, out var cached))
                return cached;

            string value;
            // Field columns that are calculated, or that have no valid parameter id, take their
            // value from the exported table. All other columns read the elements.
            var field = column.FieldId != null ? _source.Definition.GetField(column.FieldId) : null;
            if (field != null && (column.IsCalculatedField || field.ParameterId == null || field.ParameterId == ElementId.InvalidElementId))
            {
                // The position counts only shown fields, in field order, e.g. fields A, hidden B,
                // C put C at table column 1. A hidden field gets -1 and therefore a blank value.
                int tableColumn = field.IsHidden ? -1 : _source.Definition.GetFieldOrder()
                    .Select(_source.Definition.GetField).Where(f => !f.IsHidden).ToList().IndexOf(field);
                // The export runs at most once per wrapper, and only when a shown field needs it;
                // ??= keeps the parsed data already stored on the wrapper.
                if (tableColumn >= 0)
                    ScheduleWrapper.UnfilteredCopyDataModel ??= ScheduleParsedDataModel.GetParsedData(new ScheduleEditorExporter().ExportToTxt(_source));
                // The exported text holds the headings line, then one line per element row.
                // Rows of the other chosen schedules are not in that text.
                value = tableColumn < 0 || AllRows[rowIndex].ScheduleWrapper != ScheduleWrapper ? string.Empty : ScheduleWrapper.UnfilteredCopyDataModel.GetValue(rowIndex + 1, tableColumn);
            }
            else
            {
                // These are the distinct texts of the row's elements. Exactly one text becomes the
                // value; several, or none for a row with no elements, give a blank.
                var texts = GetElements(rowIndex).Select(e => ScheduleOperationsCore.GetValueAsText(GetParameter(e, column))).Distinct().ToList();
                value = texts.Count == 1 ? texts[0] : string.Empty;
            }

            // Blank results are cached too, so a row whose values differ is not read again.
            values[column] = value;
            return value;
        }

        public bool IsReadOnly(ZenvatroRvtScheduleEditorColumn column)
        {
            // A column is editable only when it is an instance or type column backed by a found,
            // writable parameter.
            return column.IsCalculatedField || column.Type == ZenvatroRvtScheduleEditorColumnType.Other
                   || column.RvtParameter == null || column.RvtParameter.IsReadOnly;
        }

        public string GetColumnName(ZenvatroRvtScheduleEditorColumn column)
        {
            // Scheduled columns use the schedule's column heading; the other columns use the
            // parameter's name.
            return column.FieldId != null
                ? _source.Definition.GetField(column.FieldId).ColumnHeading
                : column.SchedulableField.GetName(Schedule.Document);
        }

        public DataTable GetRowsAsDataTable(IList<ZenvatroRvtScheduleEditorRow> rows, IList<ZenvatroRvtScheduleEditorColumn> columns, GenericProcessingViewModel progress)
        {
            var table = new DataTable();
            // The first column holds each row's checked state.
            table.Columns.Add(new DataColumn(Paging.RowCheckedColumnName, typeof(bool)));
            foreach (var column in columns)
            {
                string name = GetColumnName(column);
                // DataTable column names must be unique, so repeated headings get trailing spaces,
                // e.g. a second "Mark" becomes "Mark " and a third becomes "Mark  ".
                while (table.Columns.Contains(name))
                    name += " ";
                table.Columns.Add(new DataColumn(name, typeof(string)) { ReadOnly = IsReadOnly(column) });
            }

            foreach (var row in rows)
            {
                var values = new List<object> { row.IsChecked };
                // The values follow the given column order after the check flag, matching the
                // DataTable's columns.
                values.AddRange(columns.Select(column => GetValue(row.Index, column)));
                var dataRow = table.NewRow();
                dataRow.ItemArray = values.ToArray();
                table.Rows.Add(dataRow);
            }

            // AcceptChanges marks every row unchanged, so only later edits show up as changes.
            table.AcceptChanges();
            return table;
        }

        public string[] GetColumnValuesAsText(ZenvatroRvtScheduleEditorColumn column, bool onlyShownRows)
        {
            // Each value comes through GetValue, so this call also fills the cache.
            return (onlyShownRows ? Rows : AllRows).Select(row => GetValue(row.Index, column)).ToArray();
        }

        private List<ZenvatroRvtScheduleEditorColumn> CreateColumns()
        {
            var columns = new List<ZenvatroRvtScheduleEditorColumn>();
            var definition = _source.Definition;
            // All elements of all rows are used to find a sample parameter for each column. If no
            // element has the parameter, the column's parameter is null, and IsReadOnly treats the
            // column as read-only.
            var elements = _rowsElements.SelectMany(e => e).ToList();

            Parameter FindParameter(ScheduleFieldType type, ElementId parameterId) => elements
                .Select(e => ScheduleOperationsCore.GetParameter(e, type, parameterId)).FirstOrDefault(p => p != null);

            int visibleIndex = 0;
            // Fields come in the schedule's order. VisibleIndex counts every field, hidden ones
            // included, so shown columns keep their relative order.
            foreach (var field in definition.GetFieldOrder().Select(definition.GetField))
            {
                var column = new ZenvatroRvtScheduleEditorColumn(FindParameter(field.FieldType, field.ParameterId),
                    field.IsHidden ? RvtParameterDisplayState.Hidden : RvtParameterDisplayState.Scheduled, this)
                {
                    FieldId = field.FieldId,
                    SchedulableField = field.GetSchedulableField(),
                    Type = field.GetColumnType(),
                    IsCalculatedField = field.IsCalculatedField,
                    IsCombinedParameterField = field.IsCombinedParameterField,
                    IsVisible = !field.IsHidden,
                    VisibleIndex = visibleIndex++
                };
                columns.Add(column);
            }

            foreach (var schedulableField in definition.GetSchedulableFields())
            {
                // Count fields, and parameters already present as fields, are skipped so each
                // parameter gets one column. The rest are added hidden, after all the fields.
                if (schedulableField.FieldType == ScheduleFieldType.Count
                    || columns.Any(c => c.SchedulableField.FieldType == schedulableField.FieldType && c.SchedulableField.ParameterId == schedulableField.ParameterId))
                    continue;

                columns.Add(new ZenvatroRvtScheduleEditorColumn(FindParameter(schedulableField.FieldType, schedulableField.ParameterId),
                    RvtParameterDisplayState.NonScheduled, this)
                {
                    SchedulableField = schedulableField,
                    Type = schedulableField.GetColumnType(),
                    IsVisible = false,
                    VisibleIndex = visibleIndex++
                });
            }

            return columns;
        }
    }
}
