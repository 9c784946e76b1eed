/*
 * Wraps a parsed CSV sheet, given as a list of rows whose first row is the header, and exposes
 * each later row as an ZenvatroDoor. Each ZenvatroDoor reads its values by finding column positions in that
 * header. The constructor stores the rows and builds the door sequence at once, but only when the
 * header has the braledorId column and at least one of the two hardware-set columns. Otherwise
 * Doors stays null and IsDataValid returns false. The door getters turn the [BLANK] placeholder,
 * in any letter case, into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvoVex.Models;

namespace SyvoVex.Views.Models
{
    public class BraledorScheduleModel
    {
        /// <summary>
        /// One schedule row paired with the shared header list. Every property finds its column
        /// with IndexOf, an exact match on the header text, and reads the cell at that position in
        /// the row.
        /// </summary>
        public class ZenvatroDoor
        {
            private List<string> _data;
            private List<string> _fields;

            public string UniqueId
            {
                get
                {
                    // The braledorId cell must hold exactly two colon-separated parts, and the
                    // second part is returned. For example "a:b" gives "b", while "ab" or "a:b:c"
                    // give null.
                    var sets = _data[_fields.IndexOf(FieldConstants.BraledorIdField)].Split(':');
                    if (sets.Length != 2) return null;
                    return sets[1];
                }
            }
            public string DoorUrl
            {
                get
                {
                    var index = _fields.IndexOf(FieldConstants.DoorUrlField);
                    // A missing doorUrl column yields an empty string instead of an index lookup.
                    if (index < 0)
                        return string.Empty;
                    var val = _data[index];
                    if (string.Equals(val, FieldConstants.BlankValue, StringComparison.CurrentCultureIgnoreCase))
                        val = string.Empty;
                    return val;
                }
            }

            public string HardwareSet
            {
                get
                {
                    var index = _fields.IndexOf(FieldConstants.HardwareSetField);
                    // Falls back to the hardwareSetNumber header when hardwareSet is absent.
                    // CreateDoorsList only builds doors when one of the two headers exists, so one
                    // of these lookups finds a column.
                    if (index == -1)
                    {
                        index = _fields.IndexOf(FieldConstants.HardwareSetFieldV2);
                    }
                    var val = _data[index];
                    if (string.Equals(val, FieldConstants.BlankValue, StringComparison.CurrentCultureIgnoreCase))
                        val = string.Empty;
                    return val;
                }
            }
            public string MarkNumber
            {
                get
                {
                    var index = _fields.IndexOf(FieldConstants.MarkNumber);
                    if (index < 0)
                        return string.Empty;
                    var val = _data[index];
                    if (string.Equals(val, FieldConstants.BlankValue, StringComparison.CurrentCultureIgnoreCase))
                        val = string.Empty;
                    return val;
                }
            }
            public string Electrified
            {
                get
                {
                    var index = _fields.IndexOf(FieldConstants.Electrified);
                    if (index < 0)
                        return string.Empty;
                    var val = _data[index];
                    if (string.Equals(val, FieldConstants.BlankValue, StringComparison.CurrentCultureIgnoreCase))
                        val = string.Empty;
                    return val;
                }
            }
            public string HardwareSetOperationalDescription
            {
                get
                {
                    var index = _fields.IndexOf(FieldConstants.HardwareSetOperationalDescription);
                    if (index < 0)
                        return string.Empty;
                    var val = _data[index];
                    if (string.Equals(val, FieldConstants.BlankValue, StringComparison.CurrentCultureIgnoreCase))
                        val = string.Empty;
                    return val;
                }
            }
            public string HardwareSetRemarks
            {
                get
                {
                    var index = _fields.IndexOf(FieldConstants.HardwareSetRemarks);
                    if (index < 0)
                        return string.Empty;
                    var val = _data[index];
                    if (string.Equals(val, FieldConstants.BlankValue, StringComparison.CurrentCultureIgnoreCase))
                        val = string.Empty;
                    return val;
                }
            }
            public string Products
            {
                get
                {
                    var index = _fields.IndexOf(FieldConstants.Products);
                    var val = string.Empty;
                    // Also checks the row length, so a row shorter than the header returns an
                    // empty string for products.
                    if (index >= 0 && index < _data.Count)
                    {
                        val = _data[index];
                    }
                    if (string.Equals(val, FieldConstants.BlankValue, StringComparison.CurrentCultureIgnoreCase))
                        val = string.Empty;
                    return val;
                }
            }

            public ZenvatroDoor(List<string> data, List<string> fields)
            {
                _data = data;
                _fields = fields;
            }
        }
        private List<List<string>> _csv;
        private IEnumerable<ZenvatroDoor> _doors;

        public BraledorScheduleModel(string sheetName, List<List<string>> csv)
        {
            _csv = csv;
            SheetName = sheetName;
            CreateDoorsList();
        }
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public string Name { get; set; }
        public string SheetName { get; }
        /// <summary>
        /// Null when the CSV has no rows, which makes CreateDoorsList return early and leave Doors
        /// null.
        /// </summary>
        public List<string> Fields => _csv.FirstOrDefault();
        public IEnumerable<List<string>> DataRows => _csv.Skip(1);
        public IEnumerable<ZenvatroDoor> Doors => _doors;

        private void CreateDoorsList()
        {
            if (Fields == null)
                return;
            if (!Fields.Contains(FieldConstants.BraledorIdField))
                return;
            if (!(Fields.Contains(FieldConstants.HardwareSetField) || Fields.Contains(FieldConstants.HardwareSetFieldV2)))
                return;
            // A deferred LINQ query, so new ZenvatroDoor objects are created on every enumeration of
            // Doors. All of them share the same header list instance.
            _doors = DataRows.Select(row => new ZenvatroDoor(row, Fields));
        }

        public bool IsDataValid()
        {
            return _doors != null;
        }
    }
}
