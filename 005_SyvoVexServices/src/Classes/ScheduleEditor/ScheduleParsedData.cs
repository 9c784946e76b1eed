/*
 * Loads an exported schedule file into memory and parses cells only when asked. GetParsedData
 * reads all lines and takes the column count from the first one; GetValue splits a row on first
 * use, strips the quotes around a cell, unescapes doubled quotes and caches the result.
 */
using System.IO;
using System;
using System.Collections.Generic;
namespace SyvoVex.Services.Classes.ScheduleEditor
{
    public class ScheduleParsedDataModel
    {
        /// <summary>
        /// Parsed cells cached by row index, then by column index.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> _values = new Dictionary<int, Dictionary<int, string>>();

        private Dictionary<int, string[]> _splitLines = new Dictionary<int, string[]>();

        private string[] _lines;

        private string _delimiter;

        public int CountOfColumns { get; private set; }

        public int CountOfRows => _lines.Length;

        public ScheduleParsedDataModel()
        {
        }

        public string GetValue(int row, int column)
        {
            if (!_values.ContainsKey(row))
            {
                _values.Add(row, new Dictionary<int, string>());
            }
            if (!_values[row].ContainsKey(column))
            {
                string[] array;
                if (_splitLines.ContainsKey(row))
                {
                    array = _splitLines[row];
                }
                else
                {
                    array = _lines[row].Split(_delimiter);
                    _splitLines.Add(row, array);
                }
                // Cells are expected wrapped in double quotes by the export's text qualifier, so a
                // raw cell "a ""b""" becomes a "b".
                _values[row].Add(column, array[column].Substring(1, array[column].Length - 2).Replace("\"\"", "\""));
                // Once cached, the raw cell and the raw line are cleared to free memory; later
                // reads of the row use the kept split array.
                array[column] = null;
                _lines[row] = null;
            }
            return _values[row][column];
        }

        public static ScheduleParsedDataModel GetParsedData(ScheduleDataFile dataFile)
        {
            ScheduleParsedDataModel scheduleParsedData = new ScheduleParsedDataModel();
            scheduleParsedData._delimiter = dataFile.Delimiter;
            scheduleParsedData._lines = File.ReadAllLines(dataFile.Path);
            // The column count comes from the first line only, so an empty file makes this index
            // throw.
            string[] array = scheduleParsedData._lines[0].Split(dataFile.Delimiter);
            scheduleParsedData.CountOfColumns = array.Length;
            return scheduleParsedData;
        }
    }
}
