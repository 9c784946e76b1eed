/*
 * Pages the rows of a schedule editor table into DataTables for display. A list snapshot of the
 * main table's rows is kept in RowsList, and PageIndex selects a zero-based window of
 * RecordsPerPage rows, which SetPaging cuts out and renders. The page is rendered from the visible
 * columns grouped by the table model they belong to: the main table's columns come first, then the
 * columns of each other schedule are appended row by row. First, Next, Previous and
 * SetRecordsPerPage also raise an event carrying the new table, and PagingViewModel drives all of
 * them.
 */
using Autodesk.Revit.DB;
using SyvoVex.Services;
using SyvoVex.Views.Models.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class Paging
    {
        #region Fields

        private readonly ZenvatroRvtScheduleEditorTableModel _mainTable;
        /// <summary>
        /// Rows of the page built by the last SetPaging call, which ResetCurrentPageRowsCache hands
        /// to the main table; it is null until a page has been built.
        /// </summary>
        private IList<ZenvatroRvtScheduleEditorRow> _pagedList;

        #endregion Fields

        #region Constructors

        public Paging(ZenvatroRvtScheduleEditorTableModel table)
        {
            _mainTable = table;
            // RowsList is a list copy of Rows taken at this point, so it must be re-read whenever
            // the table's shown rows change, as both SetScheduleRowsToShow overloads do.
            RowsList = _mainTable.Rows.ToList();
        }

        #endregion Constructors

        #region Properties

        public int PageIndex { get; set; }

        public IList<ZenvatroRvtScheduleEditorRow> RowsList { get; private set; }

        public List<ZenvatroRvtScheduleEditorColumn> Columns => _mainTable.Columns;

        public GenericProcessingViewModel CurrentProgress { get; set; }

        /// <summary>
        /// PagingViewModel sets this to false while it changes the page or the page size, and back
        /// to true afterwards.
        /// </summary>
        public bool CanUncheck { get; set; }

        public IEnumerable<ZenvatroRvtScheduleEditorColumn> VisibileColumns => _mainTable.VisibleColumns;

        public const string RowCheckedColumnName = "rowcheckedtruefalse";

        #endregion Properties

        public DataTable SetScheduleRowsToShow(List<int> rowsIds, int RecordsPerPage)
        {
            _mainTable.SetRowsToShow(rowsIds);
            RowsList = _mainTable.Rows.ToList();
            PageIndex = 0;
            return SetPaging(RowsList, RecordsPerPage);
        }

        /// <summary>
        /// Narrows the rows the same way as the overload above, but keeps PageIndex and builds no
        /// page.
        /// </summary>
        public void SetScheduleRowsToShow(List<int> rowsIds)
        {
            _mainTable.SetRowsToShow(rowsIds);
            RowsList = _mainTable.Rows.ToList();
        }

        #region Methods

        /// <summary>
        /// Moves one page forward and clamps at the last page. With 45 rows and 20 per page, Count
        /// / RecordsPerPage is 2. Stepping from index 1 to 2 meets that limit, so the index is
        /// reset to 1, and because 45 % 20 is 5 it is moved back to 2, the partial page of rows 41
        /// to 45. With 40 rows the remainder is 0, so the index stays at 1. RecordsPerPage must be
        /// non-zero, or the division throws.
        /// </summary>
        public DataTable Next(IList<ZenvatroRvtScheduleEditorRow> ListToPage, int RecordsPerPage)
        {
            PageIndex++;
            if (PageIndex >= ListToPage.Count / RecordsPerPage) //if paging increments past end of records we reset to last page
            {
                PageIndex = ListToPage.Count / RecordsPerPage - 1;
                if (ListToPage.Count % RecordsPerPage != 0) PageIndex++;
            }
            var finalTable = SetPaging(ListToPage, RecordsPerPage);
            if (NextOpened != null) NextOpened(this, finalTable);
            return finalTable;
        }

        public DataTable Previous(IList<ZenvatroRvtScheduleEditorRow> ListToPage, int RecordsPerPage)
        {
            PageIndex--;
            if (PageIndex <= 0) PageIndex = 0;
            var finalTable = SetPaging(ListToPage, RecordsPerPage);
            if (PreviousOpened != null) PreviousOpened(this, finalTable);
            return finalTable;
        }

        public event EventHandler<DataTable> FirstOpened;

        public DataTable First(IList<ZenvatroRvtScheduleEditorRow> ListToPage, int RecordsPerPage)
        {
            PageIndex = 0;

            var finalTable = SetPaging(ListToPage, RecordsPerPage);
            FirstOpened?.Invoke(this, finalTable);

            return finalTable;
        }

        /// <summary>
        /// Jumps to the last page without raising an event. (Count - 1) / RecordsPerPage is the
        /// last zero-based index: 45 rows at 20 per page gives 44 / 20 = 2. For an empty list, -1 /
        /// 20 truncates to 0, and Math.Max keeps it there.
        /// </summary>
        public DataTable Last(IList<ZenvatroRvtScheduleEditorRow> ListToPage, int RecordsPerPage)
        {
            PageIndex = Math.Max(0, (ListToPage.Count - 1) / RecordsPerPage);
            return SetPaging(ListToPage, RecordsPerPage);
        }

        /// <summary>
        /// Builds the page at PageIndex from listToPage. An index past the end yields a table with
        /// no rows, because Skip and Take stop at the end of the list.
        /// </summary>
        public DataTable SetPaging(IList<ZenvatroRvtScheduleEditorRow> listToPage, int RecordsPerPage)
        {
            var settingSkipAmount = PageIndex * RecordsPerPage;

            _pagedList = listToPage.Skip(settingSkipAmount).Take(RecordsPerPage).ToList();
            DataTable resultingTable;

            var pagedRowsTable = PagedTable(_pagedList,
                VisibileColumns, CurrentProgress);
            resultingTable = pagedRowsTable;

            return resultingTable;
        }

        /// <summary>
        /// Rebuilds the current page for a new page size after clamping PageIndex to the last page
        /// of RowsList. With 45 rows, index 4 and 20 per page, Math.Min(4, 44 / 20) leaves index 2.
        /// </summary>
        public DataTable SetRecordsPerPage(int RecordsPerPage)
        {
            PageIndex = Math.Min(PageIndex, Math.Max(0, (RowsList.Count - 1) / RecordsPerPage));
            var finalTable = SetPaging(RowsList, RecordsPerPage);
            RecordsPerPageChanged?.Invoke(this, finalTable);
            return finalTable;
        }

        public event EventHandler<DataTable> NextOpened;

        public event EventHandler<DataTable> PreviousOpened;

        public void ResetCurrentPageRowsCache()
        {
            _mainTable.ResetRowsCache(_pagedList);
        }

        public event EventHandler<DataTable> RecordsPerPageChanged;

        public string[] GetColumnValuesAsText(ZenvatroRvtScheduleEditorColumn column)
        {
            return column.TableModel.GetColumnValuesAsText(column, true);
        }

        #endregion Methods

        #region Table creation

        /// <summary>
        /// Builds one table for SourceList from the given columns, grouped by their TableModel. The
        /// main table's group must exist, because columnsByTable[_mainTable] throws
        /// KeyNotFoundException when no given column belongs to it. With no columns at all, the
        /// main table builds the table from an empty column list instead.
        /// </summary>
        private DataTable PagedTable(IList<ZenvatroRvtScheduleEditorRow> SourceList, IEnumerable<ZenvatroRvtScheduleEditorColumn> columns,
            GenericProcessingViewModel progress = null)
        {
            var columnsByTable = new Dictionary<ZenvatroRvtScheduleEditorTableModel, List<ZenvatroRvtScheduleEditorColumn>>();
            if (columns.Any())
            {
                DataTable resultingTable;


                foreach (var column in columns)
                {
                    if (!columnsByTable.Keys.Contains(column.TableModel))
                    {
                        columnsByTable.Add(column.TableModel, new List<ZenvatroRvtScheduleEditorColumn>());
                    }

                    columnsByTable[column.TableModel].Add(column);
                }


                var mainSchedulePagedTable = _mainTable.GetRowsAsDataTable(SourceList, columnsByTable[_mainTable], progress);
                resultingTable = mainSchedulePagedTable;

                foreach (var linkedModel in columnsByTable.Keys)
                {
                    // Each table model whose schedule differs from the main one builds its own
                    // table for the same rows. That table's first column is removed before the
                    // merge, and a table with no columns is skipped.
                    if (_mainTable.Schedule != linkedModel.Schedule)
                    {
                        var linkedSchedulePagedTable =
                            linkedModel.GetRowsAsDataTable(SourceList, columnsByTable[linkedModel],
                                progress);
                        if (linkedSchedulePagedTable.Columns.Count > 0)
                        {
                            linkedSchedulePagedTable.Columns.RemoveAt(0);
                            resultingTable = CombinePagedTables(resultingTable,
                                linkedSchedulePagedTable);
                        }
                    }
                }

                return resultingTable;
            }

            return _mainTable.GetRowsAsDataTable(SourceList, new List<ZenvatroRvtScheduleEditorColumn>(), progress);
        }

        /// <summary>
        /// Joins two tables side by side: all of dt1's columns come first, then all of dt2's, each
        /// copied with its name, type and ReadOnly flag. Rows are paired by position, so dt2 needs
        /// at least as many rows as dt1. Column names must not repeat across the two tables,
        /// because DataColumnCollection.Add throws DuplicateNameException on a repeated name.
        /// </summary>
        DataTable CombinePagedTables(DataTable dt1, DataTable dt2)
        {
            DataTable outputTable = new DataTable();
            foreach (DataColumn col in dt1.Columns)
            {
                outputTable.Columns.Add(new DataColumn(col.ColumnName, col.DataType) { ReadOnly = col.ReadOnly });
            }
            foreach (DataColumn col in dt2.Columns)
            {
                outputTable.Columns.Add(new DataColumn(col.ColumnName, col.DataType) { ReadOnly = col.ReadOnly });
            }

            for (int r = 0; r < dt1.Rows.Count; r++)
            {
                DataRow outputTableRow = outputTable.NewRow();
                foreach (DataColumn c in dt1.Columns)
                {
                    outputTableRow[c.ColumnName] = dt1.Rows[r][c.ColumnName];
                }
                foreach (DataColumn c in dt2.Columns)
                {
                    outputTableRow[c.ColumnName] = dt2.Rows[r][c.ColumnName];
                }
                outputTable.Rows.Add(outputTableRow);
                outputTable.AcceptChanges();
            }

            return outputTable;
        }

        #endregion Table creation
    }
}
