using System;
using System.Collections.Generic;
using System.Linq;
using SyvoVex.Models;

namespace SyvoVex.Views.Models.StaticSchedule.Commands
{
    /// <summary>
    /// The hardware sets sheet of a retrieval workbook: its first row names the columns, every other row is a
    /// hardware set. Sets are kept by their original (Braledor) id.
    /// </summary>
    public class HWSetsScheduleModel
    {
        /// <summary>The column holding a hardware set's Braledor id.</summary>
        public static readonly string OriginalIdField = "hardwareSetId";

        public class HWSet
        {
            public string OriginalId { get; set; }
            public string Number { get; set; }
            public string Products { get; set; }
            public string Electrified { get; set; }
            public string Remarks { get; set; }
            public string OperationalDescription { get; set; }
        }

        public HWSetsScheduleModel(List<List<string>> csv)
        {
            var fields = csv.FirstOrDefault();
            if (fields == null || !fields.Contains(OriginalIdField) || !fields.Contains(FieldConstants.HardwareSetFieldV2))
                return;
            string Cell(List<string> row, string field)
            {
                var index = fields.IndexOf(field);
                var value = index >= 0 && index < row.Count ? row[index] : string.Empty;
                return string.Equals(value, FieldConstants.BlankValue, StringComparison.CurrentCultureIgnoreCase) ? string.Empty : value;
            }
            HWSets = new Dictionary<string, HWSet>();
            foreach (var row in csv.Skip(1).Where(r => !string.IsNullOrEmpty(Cell(r, OriginalIdField))))
            {
                HWSets[Cell(row, OriginalIdField)] = new HWSet
                {
                    OriginalId = Cell(row, OriginalIdField),
                    Number = Cell(row, FieldConstants.HardwareSetFieldV2),
                    Products = Cell(row, FieldConstants.Products),
                    Electrified = Cell(row, FieldConstants.Electrified),
                    Remarks = Cell(row, FieldConstants.HardwareSetRemarks),
                    OperationalDescription = Cell(row, FieldConstants.HardwareSetOperationalDescription)
                };
            }
        }

        /// <summary>The hardware sets by original id; null when the sheet is not a hardware sets sheet.</summary>
        public Dictionary<string, HWSet> HWSets { get; }

        public bool IsDataValid() => HWSets != null;
    }
}
