/*
 * A table of strings handed to the Excel export: Data[row, column], with its size read from the
 * array. ZenvatroTableDataSheet names one such table as a worksheet.
 */
namespace SyvoVex.Models
{
    public class ZenvatroTableData
    {
        public string[,] Data { get; set; } = new string[0, 0];
        public int RowCount => Data?.GetLength(0) ?? 0;
        public int ColumnCount => Data?.GetLength(1) ?? 0;
    }

    public class ZenvatroTableDataSheet
    {
        public string Name { get; set; }
        public ZenvatroTableData TableData { get; set; }
    }
}
