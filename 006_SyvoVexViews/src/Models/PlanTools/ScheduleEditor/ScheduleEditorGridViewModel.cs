/*
 * The editor's grid: the rows of the chosen schedules' table in pages, the visible columns, the
 * column filters and each schedule's Revit filters that choose the shown rows, the row check boxes,
 * sorting of the page, the editing of values (written to the elements in a transaction and kept in
 * Changes and in ScheduleEditorChangesManager) and the saved table layouts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes.ScheduleEditor;
using SyvoVex.Services.Common;
using SyvoVex.Services.ScheduleEditor.ScheduleOperationsStrategies;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    /// <summary>
    /// Lets the user stop an edit: ContinueAfterClose stays false unless the warning is accepted.
    /// </summary>
    public class ScheduleEditorContinueEventArgs : EventArgs
    {
        /// <summary>
        /// Defaults to false, so a handler that leaves it untouched stops the edit.
        /// </summary>
        public bool ContinueAfterClose { get; set; }
    }

    /// <summary>
    /// Sorting of the shown page by one column: ascending, then descending, then unsorted.
    /// </summary>
    public class ScheduleEditorSorting
    {
        private readonly ScheduleEditorGridViewModel _grid;

        public ScheduleEditorSorting(ScheduleEditorGridViewModel grid)
        {
            _grid = grid;
        }

        public void ResetSorting()
        {
            if (_grid.PageViewData != null)
                _grid.PageViewData.Sort = string.Empty;
        }

        public void Sort(int displayIndex)
        {
            var view = _grid.PageViewData;
            // Display index 0 is the check box column, so it never sorts. An index past the
            // table's columns is ignored.
            if (view == null || displayIndex <= 0 || displayIndex >= view.Table.Columns.Count)
                return;

            // Brackets let a column name with spaces or symbols be used in the sort expression.
            string column = $"[{view.Table.Columns[displayIndex].ColumnName}]";
            // Cycles on the view's sort string. Example for column Mark: "" gives "[Mark] ASC",
            // then "[Mark] DESC", then "". A sort on another column is replaced by this column's
            // ascending sort.
            view.Sort = view.Sort == $"{column} ASC" ? $"{column} DESC" : view.Sort == $"{column} DESC" ? string.Empty : $"{column} ASC";
        }
    }

    public class ScheduleEditorGridViewModel : IScheduleEditorGridViewModel
    {
        private readonly IList<ViewScheduleWrapper> _wrappers;
        private DataView _pageViewData;
        private bool _anyMultiEditInput;
        private IList<ZenvatroRvtScheduleEditorRow> _pageRows = new List<ZenvatroRvtScheduleEditorRow>();
        private Dictionary<ViewScheduleWrapper, HashSet<ElementId>> _shownElementIds;

        public ScheduleEditorGridViewModel(ViewScheduleWrapper mainWrapper, IList<ViewScheduleWrapper> wrappers, IFailuresPreprocessor failuresPreprocessor = null)
        {
            MainWrapper = mainWrapper;
            // A null list means the grid shows only the main schedule.
            _wrappers = wrappers ?? new List<ViewScheduleWrapper> { mainWrapper };
            FailuresPreprocessor = failuresPreprocessor;
            Settings = ScheduleEditorPersistanceSchema.Load(Document);
            TableModel = new ZenvatroRvtScheduleEditorTableModel(mainWrapper, _wrappers);
            Changes = new ScheduleEditorChanges(mainWrapper.OriginalSchedule.Name);
            Paging = new Paging(TableModel);
            PagingViewModel = new PagingViewModel(Paging, null);
            PagingViewModel.Init();
            // All four paging events lead to OnPageOpened, so _pageRows and PageViewData follow
            // every page the paging opens.
            Paging.FirstOpened += OnPageOpened;
            Paging.NextOpened += OnPageOpened;
            Paging.PreviousOpened += OnPageOpened;
            Paging.RecordsPerPageChanged += OnPageOpened;
            Sorting = new ScheduleEditorSorting(this);
            ClearFiltersCommand = new Command(o => ClearFilters());

            // Saved Revit filters must reach the working copies first: RefreshParametersVisibility
            // ends in ReloadRows, which collects the element ids those copies show.
            ApplySavedRevitFilters();
            RefreshParametersVisibility();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler BeforeDataReload;

        public event EventHandler AfterLayoutApplied;

        public event EventHandler<ScheduleEditorContinueEventArgs> MultipleTypeParameterEditing;

        public ViewScheduleWrapper MainWrapper { get; }

        public Document Document => MainWrapper.OriginalSchedule.Document;

        public IFailuresPreprocessor FailuresPreprocessor { get; set; }

        public ScheduleEditorSettings Settings { get; private set; }

        public ZenvatroRvtScheduleEditorTableModel TableModel { get; }

        public Paging Paging { get; }

        public PagingViewModel PagingViewModel { get; }

        public ScheduleEditorSorting Sorting { get; }

        public ScheduleEditorChanges Changes { get; }

        public ScheduleEditorLayout CurrentLoadedTable { get; set; }

        public ICommand ClearFiltersCommand { get; }

        public Dictionary<int, double> ColumnsWidth { get; private set; }

        public int ColumnsMadeVisibleCount { get; private set; }

        public List<ZenvatroRvtScheduleEditorColumn> Columns => TableModel.Columns;

        public ZenvatroRvtScheduleEditorColumn[] VisibleColumnsCache { get; private set; } = new ZenvatroRvtScheduleEditorColumn[0];

        public string MainScheduleName => MainWrapper.OriginalSchedule.Name;

        public int MainScheduleCategoryId => MainWrapper.OriginalSchedule.Definition.CategoryId.GetIntValue();

        public IEnumerable<int> SourceScheduleIds => _wrappers.Select(w => w.OriginalSchedule.Id.GetIntValue()).Distinct();

        /// <summary>Number of element rows of the chosen schedules.</summary>
        public int GrandTotal => TableModel.AllRows.Count;

        public DataView PageViewData
        {
            get => _pageViewData;
            private set
            {
                _pageViewData = value;
                OnPropertyChanged(nameof(PageViewData));
                OnPropertyChanged(nameof(AllRowsChecked));
            }
        }

        /// <summary>True when every shown row is checked, false when none is, null otherwise.</summary>
        public bool? AllRowsChecked
        {
            get
            {
                // The checks run over Paging.RowsList rather than only the rows of the open page.
                // An empty list gives false.
                var rows = Paging.RowsList;
                if (rows.Count > 0 && rows.All(r => r.IsChecked)) return true;
                if (rows.Any(r => r.IsChecked)) return null;
                return false;
            }
        }

        public bool AnyMultiEditInput
        {
            get => _anyMultiEditInput;
            set
            {
                _anyMultiEditInput = value;
                OnPropertyChanged(nameof(AnyMultiEditInput));
            }
        }

        public List<ZenvatroRvtScheduleEditorColumn> GetVisibleColumns() => TableModel.VisibleColumns.ToList();

        #region Rows

        public ZenvatroRvtScheduleEditorRow GetRowByDisplayIndex(int displayIndex)
        {
            if (PageViewData == null || displayIndex < 0 || displayIndex >= PageViewData.Count)
                return null;
            // A sorted view changes display order but not table order. The row's position in the
            // page table matches its position in _pageRows, because OnPageOpened slices the same
            // page. Example: after a descending sort, display index 0 may be table row 9, which
            // gives _pageRows[9].
            return _pageRows[PageViewData.Table.Rows.IndexOf(PageViewData[displayIndex].Row)];
        }

        public void CheckRow(int displayIndex) => SetRowChecked(displayIndex, true);

        public void UncheckRow(int displayIndex) => SetRowChecked(displayIndex, false);

        public void SetRowsSelection(bool isChecked)
        {
            foreach (var row in Paging.RowsList)
                row.IsChecked = isChecked;
            // The page is rebuilt so every shown check box takes the new state.
            ReloadPage();
        }

        private void SetRowChecked(int displayIndex, bool isChecked)
        {
            var row = GetRowByDisplayIndex(displayIndex);
            if (row == null) return;
            row.IsChecked = isChecked;
            // The shown DataRow is also updated, so its check box matches without rebuilding the
            // page.
            PageViewData[displayIndex].Row[Paging.RowCheckedColumnName] = isChecked;
            OnPropertyChanged(nameof(AllRowsChecked));
        }

        public bool RowContainsLinkedModelData(int displayIndex)
        {
            var row = GetRowByDisplayIndex(displayIndex);
            // A row holds linked model data when any of its elements belongs to another document
            // than the schedule's.
            return row != null && TableModel.GetElements(row.Index).Any(e => e.Document != Document);
        }

        /// <summary>Whether the cell of a partly read-only column is read-only on this row; null when the row is unknown.</summary>
        public bool? IsReadOnlyInPartlyReadonlyColumn(ZenvatroRvtScheduleEditorColumn column, int displayIndex)
        {
            var row = GetRowByDisplayIndex(displayIndex);
            if (row == null) return null;
            // A missing parameter counts as read-only, so one element without it makes the cell
            // read-only.
            return TableModel.GetElements(row.Index).Select(e => TableModel.GetParameter(e, column)).Any(p => p == null || p.IsReadOnly);
        }

        public bool IsCellReadOnly(int rowIndex, DataColumn dataColumn)
        {
            // Ordinal 0 is the check box column, which stays editable. Ordinal n maps to
            // VisibleColumnsCache[n - 1].
            if (dataColumn.Ordinal == 0) return false;
            if (dataColumn.ReadOnly) return true;
            var column = VisibleColumnsCache[dataColumn.Ordinal - 1];
            return column.PartlyReadonly && TableModel.GetElements(rowIndex).Select(e => TableModel.GetParameter(e, column)).Any(p => p == null || p.IsReadOnly);
        }

        /// <summary>
        /// Display column n maps to VisibleColumnsCache[n - 1]. A column without a parameter gives
        /// an empty name.
        /// </summary>
        public string GetColumnParameterName(int columnIndex) => VisibleColumnsCache[columnIndex - 1].RvtParameter?.Definition?.Name ?? string.Empty;

        #endregion

        #region Filters and visibility

        /// <summary>Filters the shown rows by the text typed in a column's filter box.</summary>
        public void ApplyFilter(int displayIndex, string filterExpression)
        {
            // Valid display indices run from 1 to VisibleColumnsCache.Length, since 0 is the check
            // box column.
            if (displayIndex < 1 || displayIndex > VisibleColumnsCache.Length)
                return;
            // Empty or null text removes the column's filter. Otherwise the filter takes the
            // current case sensitivity setting.
            VisibleColumnsCache[displayIndex - 1].Filter = string.IsNullOrEmpty(filterExpression) ? null
                : new ZenvatroRvtScheduleEditorTextFilter(filterExpression) { SearchCaseSensitivity = Settings.SearchCaseSensitivity };
            ReloadRows();
        }

        public void ClearFilters()
        {
            foreach (var column in Columns)
                column.Filter = null;
            ReloadRows();
        }

        /// <summary>Applies the checked Revit filters of each chosen schedule to its working copy.</summary>
        public void RefreshFilters(List<RevitFilterViewModel> filters)
        {
            foreach (var wrapper in _wrappers)
                new RevitFilters(null).ApplyRvtFilters(wrapper.Copy, filters.Where(f => f.Schedule.Id == wrapper.OriginalSchedule.Id).Select(f => f.Filter));
            // The cached shown ids are dropped so that ReloadRows collects them again from the
            // newly filtered copies.
            _shownElementIds = null;
            ReloadRows();
        }

        public void ApplySettingChanges()
        {
            // Settings are saved to the document, then the case sensitivity is pushed into the
            // filters already in use before the rows are chosen again.
            ScheduleEditorPersistanceSchema.Save(Document, Settings, FailuresPreprocessor);
            foreach (var column in Columns.Where(c => c.Filter != null))
                column.Filter.SearchCaseSensitivity = Settings.SearchCaseSensitivity;
            ReloadRows();
        }

        /// <summary>Shows the columns the document's settings keep for this schedule, or the schedule's own fields.</summary>
        public void RefreshParametersVisibility()
        {
            // The infos are read again from the document, so the latest saved column choice is
            // used.
            Settings.ScheduleSettingInfos = ScheduleEditorPersistanceSchema.Load(Document).ScheduleSettingInfos;
            Settings.ScheduleSettingInfos.TryGetValue(MainWrapper.OriginalSchedule.Id.GetIntValue(), out var info);
            // A stored entry without checked fields is treated as no entry, and the defaults below
            // apply.
            bool hasInfo = info != null && info.CheckedFieldIds.Any();

            foreach (var column in Columns)
            {
                bool wasVisible = column.IsVisible;
                if (hasInfo)
                {
                    column.IsVisible = Contains(info.CheckedFieldIds, column);
                    column.IsFrozen = Contains(info.FrozenFieldIds, column);
                }
                else
                {
                    // Without stored info, schedule fields are shown. Other columns keep their
                    // current visibility unless they are NonScheduled, which are hidden.
                    column.IsVisible = column.RvtDisplayState == RvtParameterDisplayState.Scheduled || column.IsVisible && column.RvtDisplayState != RvtParameterDisplayState.NonScheduled;
                }

                bool isMark = column.RvtParameter?.Definition?.Name == "Mark";
                // Mark is shown before the freeze check, so a Mark column made visible here can
                // also be frozen.
                if (isMark && Settings.AutoShowMark) column.IsVisible = true;
                if (isMark && Settings.FreezeMark && column.IsVisible) column.IsFrozen = true;
                // Hiding type parameters does not apply to Mark.
                if (column.Type == ZenvatroRvtScheduleEditorColumnType.Type && !Settings.ShowTypeParameters && !isMark) column.IsVisible = false;
                // Counts only columns newly shown here that are not fields of the schedule.
                if (column.IsVisible && !wasVisible && column.RvtDisplayState != RvtParameterDisplayState.Scheduled) ColumnsMadeVisibleCount++;
            }

            ReloadRows();
        }

        /// <summary>Applies a saved table: its visible and frozen columns and its column filters.</summary>
        public void ApplyLayout(ScheduleEditorLayout layout)
        {
            if (layout == null) return;
            CurrentLoadedTable = layout;
            var settings = layout.ColumnSettings ?? new ScheduleEditorScheduleSettingInfo();
            foreach (var column in Columns)
            {
                column.IsVisible = Contains(settings.CheckedFieldIds, column);
                column.IsFrozen = Contains(settings.FrozenFieldIds, column);
                // A filter matches a column by the same field id and scheduled flag that Contains
                // uses.
                var filter = settings.FilterSettings.FirstOrDefault(f => f.FieldId == GetLayoutFieldId(column) && f.IsScheduled == IsScheduled(column));
                column.Filter = filter == null ? null
                    : new ZenvatroRvtScheduleEditorTextFilter(filter.FilterExpression) { SearchCaseSensitivity = Settings.SearchCaseSensitivity };
            }

            ReloadRows();
            AfterLayoutApplied?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The field id a saved table keeps for a column (as ScheduleEditorLayoutCommandHelper writes it).</summary>
        public static int GetLayoutFieldId(ZenvatroRvtScheduleEditorColumn column)
        {
            // Falls back from the schedule field id to the schedulable field's parameter id, then
            // to the parameter's id, else -1.
            return column.FieldId?.IntegerValue ?? column.SchedulableField?.ParameterId?.GetIntValue() ?? column.RvtParameter?.Id?.GetIntValue() ?? -1;
        }

        private static bool IsScheduled(ZenvatroRvtScheduleEditorColumn column) => column.RvtDisplayState != RvtParameterDisplayState.NonScheduled;

        private static bool Contains(IEnumerable<ScheduleEditorSettingFieldInfo> infos, ZenvatroRvtScheduleEditorColumn column)
        {
            int fieldId = GetLayoutFieldId(column);
            // The scheduled flag separates a column of a schedule field from another column that
            // has the same id.
            return infos.Any(i => i.FieldId == fieldId && i.IsScheduled == IsScheduled(column));
        }

        private void ApplySavedRevitFilters()
        {
            // Only schedules with saved filters are touched. Of those, only the checked filters
            // are applied to the working copy.
            foreach (var wrapper in _wrappers.Where(w => Settings.Filters.ContainsKey(w.OriginalSchedule.Id.GetIntValue())))
            {
                var filters = new RevitFiltersViewModel(new[] { wrapper.OriginalSchedule }, Settings.Filters);
                new RevitFilters(null).ApplyRvtFilters(wrapper.Copy, filters.FilterViewModels.Where(f => f.IsChecked).Select(f => f.Filter));
            }
        }

        /// <summary>Chooses the shown rows: rows whose elements their schedule's working copy shows and whose values pass the column filters.</summary>
        private void ReloadRows()
        {
            BeforeDataReload?.Invoke(this, EventArgs.Empty);
            VisibleColumnsCache = GetVisibleColumns().ToArray();
            // Computed once, then reused until RefreshFilters clears it. A
            // FilteredElementCollector on the copy's view id collects the elements that view
            // shows, so the copy's Revit filters decide which elements count.
            _shownElementIds ??= TableModel.AllRows.Select(row => row.ScheduleWrapper).Distinct()
                .ToDictionary(w => w, w => new HashSet<ElementId>(new FilteredElementCollector(Document, w.Copy.Id).ToElementIds()));

            var filtered = Columns.Where(c => c.Filter != null).ToList();
            // A row stays when any of its elements is shown by its schedule's copy and its value
            // passes every column filter.
            var rowIds = TableModel.AllRows
                .Where(row => TableModel.GetElements(row.Index).Any(e => _shownElementIds[row.ScheduleWrapper].Contains(e.Id)))
                .Where(row => filtered.All(c => c.Filter.Passes(TableModel.GetValue(row.Index, c))))
                .Select(row => row.Index)
                .ToList();

            Paging.SetScheduleRowsToShow(rowIds);
            // The current item is assigned again, so its setter runs once more with the new row
            // set.
            PagingViewModel.NumberOfRecordsSelectedItem = PagingViewModel.NumberOfRecordsSelectedItem;
        }

        private void ReloadPage()
        {
            // The cache is cleared first, so the page is rebuilt from the rows' current values and
            // check states.
            Paging.ResetCurrentPageRowsCache();
            PagingViewModel.CurrentPageNumberSelectedItem = PagingViewModel.CurrentPageNumberSelectedItem;
        }

        private void OnPageOpened(object sender, DataTable table)
        {
            int perPage = PagingViewModel.NumberOfRecordsSelectedItem;
            // Takes the open page's slice of RowsList. Example: with 50 per page and PageIndex 2,
            // rows 100 to 149.
            _pageRows = Paging.RowsList.Skip(Paging.PageIndex * perPage).Take(perPage).ToList();
            PageViewData = table.DefaultView;
        }

        #endregion

        #region Editing

        public void OnSaveColumnsWidthValues(object sender, Dictionary<int, double> columnsWidth)
        {
            ColumnsWidth = columnsWidth;
        }

        /// <summary>A value typed in a cell: written to the elements of the cell's row.</summary>
        public void OnUpdateCellValue(object sender, Views.PlanTools.ScheduleEditor.ScheduleEditorGridCellUpdateEventArgs args)
        {
            var (displayColumn, displayRow, value) = args.NewValue;
            // Column 0 is the check box column, which writes nothing to elements.
            if (displayColumn == 0)
                return;

            var row = GetRowByDisplayIndex(displayRow);
            if (row == null || displayColumn > VisibleColumnsCache.Length)
            {
                args.Cancel = true;
                return;
            }

            // The edit is cancelled when no parameter took the value, for example because the
            // column is read-only or the text was refused.
            args.Cancel = ApplyValues(new[] { row }, new[] { Tuple.Create(VisibleColumnsCache[displayColumn - 1], value) }) == 0;
        }

        /// <summary>Values of the multi-edit row: written to every checked row.</summary>
        public void OnUpdateColumnsValues(List<Tuple<int, object>> columnsValueUpdate)
        {
            // Takes the checked rows of Paging.RowsList, not only those of the open page.
            var rows = Paging.RowsList.Where(r => r.IsChecked).ToList();
            // Values for the check box column or for columns outside the cache are dropped.
            var values = columnsValueUpdate.Where(v => v.Item1 >= 1 && v.Item1 <= VisibleColumnsCache.Length)
                .Select(v => Tuple.Create(VisibleColumnsCache[v.Item1 - 1], v.Item2)).ToList();
            if (!rows.Any() || !values.Any())
                return;

            // The warning is asked only when a type parameter column is written to more than one
            // row. Without a handler, the edit goes ahead.
            if (rows.Count > 1 && values.Any(v => v.Item1.Type == ZenvatroRvtScheduleEditorColumnType.Type) && MultipleTypeParameterEditing != null)
            {
                var args = new ScheduleEditorContinueEventArgs();
                MultipleTypeParameterEditing(this, args);
                if (!args.ContinueAfterClose)
                    return;
            }

            ApplyValues(rows, values);
        }

        /// <summary>Writes the values to the rows' elements in one transaction; returns the number of parameters changed.</summary>
        public int ApplyValues(IList<ZenvatroRvtScheduleEditorRow> rows, IList<Tuple<ZenvatroRvtScheduleEditorColumn, object>> values)
        {
            int changed = 0;
            using (var transaction = new Transaction(Document, "Schedule Editor: edit values"))
            {
                // The failures preprocessor has to be set before Start.
                if (FailuresPreprocessor != null)
                    transaction.SetFailureHandlingOptions(transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(FailuresPreprocessor));
                transaction.Start();
                foreach (var row in rows)
                {
                    foreach (var (column, value) in values)
                    {
                        // Read-only columns are skipped for every row.
                        if (TableModel.IsReadOnly(column))
                            continue;

                        string columnKey = TableModel.GetColumnName(column);
                        // The row's shown value before the edit is kept for the change report.
                        string oldRowValue = TableModel.GetValue(row.Index, column);
                        bool rowChanged = false;
                        foreach (var element in TableModel.GetElements(row.Index))
                        {
                            var parameter = TableModel.GetParameter(element, column);
                            string oldValue = ScheduleOperationsCore.GetValueAsText(parameter);
                            // An element whose parameter refuses the value is skipped, while the
                            // row's other elements still change.
                            if (!ScheduleOperationsCore.SetValueFromText(parameter, value))
                                continue;
                            string newValue = ScheduleOperationsCore.GetValueAsText(parameter);
                            // Without a changes manager, the change is still written but not
                            // recorded there.
                            ScheduleEditorChangesManager.Instance?.AddChange(row.ScheduleWrapper.OriginalSchedule.Id.GetIntValue(), element.Id.GetIntValue(), parameter.Id.GetIntValue(), oldValue, newValue);
                            rowChanged = true;
                            changed++;
                        }

                        if (rowChanged)
                        {
                            // Changes keys rows as index + 1, because key 0 holds the column names
                            // set by PrepareReport. The row cache is reset before the new value is
                            // read, so the value reflects the written parameters.
                            Changes.SetInitialValue(row.Index + 1, columnKey, oldRowValue);
                            TableModel.ResetRowsCache(new[] { row });
                            Changes.SetChange(row.Index + 1, columnKey, TableModel.GetValue(row.Index, column));
                        }
                    }
                }

                // Commits only when some parameter changed, otherwise rolls back.
                if (changed > 0)
                    transaction.Commit();
                else
                    transaction.RollBack();
            }

            if (changed > 0)
            {
                // After a change, the main wrapper's cached data model is cleared and the page is
                // rebuilt.
                MainWrapper.UnfilteredCopyDataModel = null;
                ReloadPage();
            }
            LoggerService.LogInfo($"ScheduleEditor: {changed} parameter values changed");
            return changed;
        }

        /// <summary>Completes Changes for its report: the column names (row 0) and every value of the changed rows.</summary>
        public void PrepareReport()
        {
            // Takes the visible columns, plus any hidden column that holds a change.
            var columns = Columns.Where(c => c.IsVisible || Changes.ChangeColumnKeys.Contains(TableModel.GetColumnName(c))).ToList();
            foreach (var column in columns)
            {
                string columnKey = TableModel.GetColumnName(column);
                Changes.SetInitialValue(0, columnKey, columnKey);
                // Keys above 0 are edited rows, and rowKey - 1 turns each key back into a row
                // index.
                foreach (int rowKey in Changes.InitialValueRowKeys.Where(k => k > 0))
                    Changes.SetInitialValue(rowKey, columnKey, TableModel.GetValue(rowKey - 1, column));
            }
        }

        /// <summary>Hands the values of the edited rows to ScheduleEditorChangesManager for fields its report cannot read from parameters.</summary>
        public void PrepareEditsReport()
        {
            var manager = ScheduleEditorChangesManager.Instance;
            if (manager == null) return;
            int scheduleId = MainWrapper.OriginalSchedule.Id.GetIntValue();
            foreach (var row in TableModel.AllRows)
            {
                // Only elements the manager lists as edited give report values.
                var elements = TableModel.GetElements(row.Index).Where(e => manager.EditedElements.Contains(e.Id.GetIntValue())).ToList();
                // Columns without a FieldId are left out of the report values.
                foreach (var column in Columns.Where(c => c.FieldId != null))
                {
                    foreach (var element in elements)
                    {
                        manager.ReportValues.Add(new SyvoVex.Models.SEditor.ReportValue
                        {
                            ScheduleId = scheduleId,
                            ElementId = element.Id.GetIntValue(),
                            FieldId = column.FieldId,
                            ParameterId = column.SchedulableField?.ParameterId,
                            Value = TableModel.GetValue(row.Index, column)
                        });
                    }
                }
            }
        }

        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
