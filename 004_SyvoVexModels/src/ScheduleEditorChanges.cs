using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models
{

    /// <summary>
    /// Represents the data of the editor schedule.
    /// Keeps track of the changes made as well as any unedited values requested from a callback.
    /// </summary>
    public class ScheduleEditorChanges
    {

        // Resulting objects/public members

        /// <summary>
        /// Keys for all rows having changes.
        /// </summary>
        public List<int> ChangeRowKeys
        {
            get
            {
                return new List<int>(_changesByRows.Keys).OrderBy((int index) => { return index; }).ToList();
            }
        }

        /// <summary>
        /// Keys for all columns having changes.
        /// </summary>
        public List<string> ChangeColumnKeys
        {
            get
            {
                return new List<string>(_changesByColumns.Keys);
            }
        }

        public List<int> InitialValueRowKeys
        {
            get
            {
                return new List<int>(_valuesByRows.Keys).OrderBy((int index) => { return index; }).ToList();
            }
        }

        public List<string> InitialValueColumnKeys
        {
            get
            {
                return new List<string>(_valuesByColumns.Keys);
            }
        }


        // Internal structure that mirrors the initial requested data and the changes from it

        /// <summary>
        /// Contains the initial values of the table indexed by row and then column.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> _valuesByRows = new Dictionary<int, Dictionary<string, string>>();

        /// <summary>
        /// Contains the initial values of the table indexed by column and then row.
        /// </summary>
        private Dictionary<string, Dictionary<int, string>> _valuesByColumns = new Dictionary<string, Dictionary<int, string>>();

        /// <summary>
        /// Contains the changed values of the table indexed by row and then column.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> _changesByRows = new Dictionary<int, Dictionary<string, string>>();

        /// <summary>
        /// Contains the changed values of the table indexed by column and then row.
        /// </summary>
        private Dictionary<string, Dictionary<int, string>> _changesByColumns = new Dictionary<string, Dictionary<int, string>>();

        private string _name;

        public ScheduleEditorChanges(string name)
        {
            _name = name;
        }

        // Setters

        /// <summary>
        /// Sets the value changed in the table.
        /// The changes are not accepted if no initial value has been set (request callback execution has not been completed)
        /// </summary>
        /// <param name="rowKey">Key of the row where the value has been changed</param>
        /// <param name="columnKey">Key of the column where the value has been changed</param>
        /// <param name="value">The changed value</param>
        public void SetChange(int rowKey, string columnKey, string value)
        {
            if (_valuesByRows.ContainsKey(rowKey) && _valuesByColumns.ContainsKey(columnKey))
            {
                if (!_changesByRows.ContainsKey(rowKey))
                {
                    _changesByRows.Add(rowKey, new Dictionary<string, string>());
                }
                if (!_changesByColumns.ContainsKey(columnKey))
                {
                    _changesByColumns.Add(columnKey, new Dictionary<int, string>());
                }
                if (!_changesByRows[rowKey].ContainsKey(columnKey))
                {
                    _changesByRows[rowKey].Add(columnKey, value);
                }
                else
                {
                    _changesByRows[rowKey][columnKey] = value;
                }
                if (!_changesByColumns[columnKey].ContainsKey(rowKey))
                {
                    _changesByColumns[columnKey].Add(rowKey, value);
                }
                else
                {
                    _changesByColumns[columnKey][rowKey] = value;
                }
            }
        }

        /// <summary>
        /// To be used in the execution of the request callback.
        /// This sets the initial value that will be compared with the changed row when submitted.
        /// </summary>
        /// <param name="rowKey">Key of the row where the value has been set</param>
        /// <param name="columnKey">Key of the column where the value has been set</param>
        /// <param name="value">The initial value</param>
        public bool SetInitialValue(int rowKey, string columnKey, string value)
        {
            if (!_valuesByRows.ContainsKey(rowKey))
            {
                _valuesByRows.Add(rowKey, new Dictionary<string, string>());
            }
            if (!_valuesByColumns.ContainsKey(columnKey))
            {
                _valuesByColumns.Add(columnKey, new Dictionary<int, string>());
            }
            if (!_valuesByRows[rowKey].ContainsKey(columnKey))
            {
                _valuesByRows[rowKey].Add(columnKey, value);
            }
            else
            {
                return false;
            }
            if (!_valuesByColumns[columnKey].ContainsKey(rowKey))
            {
                _valuesByColumns[columnKey].Add(rowKey, value);
            }
            else
            {
                return false;
            }
            return true;
        }

        // Getters

        public bool HasInitialValue(int rowKey, string columnKey)
        {
            return _valuesByRows.ContainsKey(rowKey) && _valuesByRows[rowKey].ContainsKey(columnKey);
        }

        /// <summary>
        /// Returns the value set during the request callback execution.
        /// Returns null if no value is available for the input keys.
        /// </summary>
        /// <param name="rowKey">Key of the row where the value has been set in the request callback execution</param>
        /// <param name="columnKey">Key of the column where the value has been set in the request callback execution</param>
        public string GetInitialValue(int rowKey, string columnKey)
        {
            if (HasInitialValue(rowKey, columnKey))
            {
                return _valuesByRows[rowKey][columnKey];
            }
            return null;
        }

        /// <summary>
        /// Returns the changes stored in the instance as a ZenvatroTableData.
        /// The changed values are shown together with the initial values set during the request callback.
        /// Use only after the request callback has been executed.
        /// </summary>
        public ZenvatroTableData ChangesAsTableData()
        {
            var tableData = new ZenvatroTableData();
            var tableDataRows = new string[_valuesByRows.Keys.Count, _valuesByColumns.Keys.Count];

            var columnIndex = 0;
            var rowIndex = 0;

            foreach (var columnKey in _valuesByColumns.Keys)
            {
                foreach (var rowKey in InitialValueRowKeys)
                {
                    if (_changesByRows.ContainsKey(rowKey) && _changesByRows[rowKey].ContainsKey(columnKey))
                    {
                        tableDataRows[rowIndex, columnIndex] = string.Format("{0} (was {1})", _changesByRows[rowKey][columnKey], _valuesByColumns[columnKey][rowKey]);
                    }
                    else
                    {
                        tableDataRows[rowIndex, columnIndex] = _valuesByColumns[columnKey][rowKey];
                    }
                    rowIndex++;
                }
                rowIndex = 0;
                columnIndex++;
            }

            tableData.Data = tableDataRows;

            return tableData;
        }

        public ZenvatroTableDataSheet ChangesAsTableDataSheet()
        {
            var tableDataSheet = new ZenvatroTableDataSheet();
            tableDataSheet.Name = _name;
            tableDataSheet.TableData = ChangesAsTableData();
            return tableDataSheet;
        }

        /// <summary>
        /// Returns a summary table with the number of edits for each edited column and the total.
        /// Use only after the request callback has been executed.
        /// </summary>
        public ZenvatroTableData EditsSummaryAsTableData()
        {
            var tableData = new ZenvatroTableData();

            var totalEdited = 0;

            var numRows = _changesByColumns.Keys.Count + 3;
            var numCols = 2;

            var tableDataRows = new string[numRows, numCols];
            tableDataRows[0, 0] = "Parameter";
            tableDataRows[0, 1] = "No. of Edits";

            var itemIndex = 1;

            foreach (var columnKey in _changesByColumns.Keys)
            {
                var changes = _changesByColumns[columnKey].Keys.Count;
                tableDataRows[itemIndex, 0] = _valuesByColumns[columnKey][0];
                tableDataRows[itemIndex, 1] = string.Format("{0}", changes);

                totalEdited = totalEdited + changes;

                itemIndex++;
            }

            tableDataRows[numRows - 2, 0] = string.Empty;
            tableDataRows[numRows - 2, 1] = string.Empty;
            tableDataRows[numRows - 1, 0] = "Total";
            tableDataRows[numRows - 1, 1] = string.Format("{0}", totalEdited);

            tableData.Data = tableDataRows;
            return tableData;
        }

        public ZenvatroTableDataSheet EditsSummaryAsTableDataSheet()
        {
            var tableDataSheet = new ZenvatroTableDataSheet();
            tableDataSheet.Name = "Braledor Edits";
            tableDataSheet.TableData = EditsSummaryAsTableData();
            return tableDataSheet;
        }

        public List<ZenvatroTableDataSheet> AsDataSheets()
        {
            var dataSheets = new List<ZenvatroTableDataSheet>();

            dataSheets.Add(ChangesAsTableDataSheet());
            dataSheets.Add(EditsSummaryAsTableDataSheet());

            return dataSheets;
        }

        public bool IsComplete()
        {
            var complete = true;

            var rowkeys = new List<int>(_valuesByRows.Keys);
            var columnKeys = new List<string>(_valuesByColumns.Keys);

            foreach (var rowKey in rowkeys)
            {
                foreach (var columnKey in columnKeys)
                {
                    complete = complete && _valuesByRows[rowKey].ContainsKey(columnKey) && _valuesByColumns[columnKey].ContainsKey(rowKey);
                }
            }

            return complete;
        }
    }
}
