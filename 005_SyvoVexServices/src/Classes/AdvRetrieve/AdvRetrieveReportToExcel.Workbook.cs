/*
 * Builds the workbook part of the retrieve report's Excel package. It declares three fixed sheets,
 * then adds one new worksheet per entry in _report.LinkedModelsNotUpdated, each with a header row,
 * one data row per item and a filterable table definition over those rows. Every generated sheet
 * entry goes into the same Sheets collection as the fixed ones. Properties, views and sheets are
 * attached to the workbook at the end, and the workbook is then assigned to the part.
 * NextLetterAfter advances a letter, wrapping at the end of the alphabet.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Linq;

namespace SyvoVex.Services.Classes.AdvRetrieve
{
    public partial class AdvRetrieveReportToExcel
    {
        private void GeneratePartContent(WorkbookPart part)
        {
            // Markup compatibility requires every prefix listed in Ignorable to be declared on the
            // element, which is why each of these five prefixes gets a namespace declaration
            // below.
            var workbook = new Workbook()
            {
                MCAttributes = new MarkupCompatibilityAttributes()
                {
                    Ignorable = "x15 xr xr6 xr10 xr2"
                }
            };
            workbook.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            workbook.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            workbook.AddNamespaceDeclaration("x15", "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
            workbook.AddNamespaceDeclaration("xr", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision");
            workbook.AddNamespaceDeclaration("xr6", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision6");
            workbook.AddNamespaceDeclaration("xr10", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision10");
            workbook.AddNamespaceDeclaration("xr2", "http://schemas.microsoft.com/office/spreadsheetml/2015/revision2");

            var workbookProperties = new WorkbookProperties()
            {
                DefaultThemeVersion = (UInt32Value)166925U
            };

            var bookViews = new BookViews();
            var workbookView = new WorkbookView()
            {
                XWindow = (Int32Value)(-108),
                YWindow = (Int32Value)(-108),
                WindowWidth = (UInt32Value)23256U,
                WindowHeight = (UInt32Value)12576U
            };
            // This attribute lives in the xr2 namespace, so it relies on the xr2 declaration made
            // on the workbook above.
            workbookView.SetAttribute(new OpenXmlAttribute("xr2", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2015/revision2", "{5730AC48-A913-4435-A195-B3841A844E36}"));

            bookViews.Append(workbookView);

            var sheets1 = new Sheets();

            // The fixed sheets use SheetIds 4 to 6 and relationship ids rId1 to rId3, which must
            // resolve to worksheets related to this workbook part for the file to open. Generated
            // sheets start at SheetId 7, so their ids do not collide with these.
            var sheet1 = new Sheet()
            {
                Name = "Retrieve Summary",
                SheetId = (UInt32Value)4U,
                Id = "rId1"
            };

            var sheet2 = new Sheet()
            {
                Name = "Updated",
                SheetId = (UInt32Value)5U,
                Id = "rId2"
            };

            var sheet4 = new Sheet()
            {
                Name = "Not Located",
                SheetId = (UInt32Value)6U,
                Id = "rId3"
            };
            sheets1.Append(sheet1);
            sheets1.Append(sheet2);
            sheets1.Append(sheet4);

            // rKey matches the highest fixed SheetId. Entry i gets SheetId rKey+i+1 and table Id
            // rKey*2+i+1; for example, i=0 gives SheetId 7, table Id 13 and the name
            // LinkedModelTable1.
            uint rKey = 6;
            for (int i = 0; i < _report.LinkedModelsNotUpdated.Count; i++)
            {
                // Despite its name, tablePart1 is the worksheet part for this entry. The workbook
                // part's relationship id for it is reused below for the table relationship and the
                // sheet entry.
                var tablePart1 = part.AddNewPart<WorksheetPart>();
                var worksheet1 = new Worksheet();

                var columns = new Columns();
                var column1 = new Column() { Min = (UInt32Value)1U, Max = (UInt32Value)1U, Width = 35D, CustomWidth = true };
                var column2 = new Column() { Min = (UInt32Value)2U, Max = (UInt32Value)2U, Width = 40D, BestFit = true, CustomWidth = true };
                var column3 = new Column() { Min = (UInt32Value)3U, Max = (UInt32Value)3U, Width = 20D, CustomWidth = true };
                columns.Append(column1);
                columns.Append(column2);
                columns.Append(column3);
                var sheetData = new SheetData();


                // The header cells hold shared string table indices 13 to 15 and style indices 1
                // and 2. The header text and look therefore depend on the workbook's shared string
                // and style parts holding entries at those positions.
                var row = new Row { RowIndex = (UInt32Value)1U, Spans = new ListValue<StringValue>() { InnerText = "1:3" }, DyDescent = 0.3 };
                var cell0 = new Cell { CellReference = "A1", StyleIndex = 1, DataType = CellValues.SharedString };
                cell0.Append(new CellValue("13"));
                var cell1 = new Cell { CellReference = "B1", StyleIndex = 2, DataType = CellValues.SharedString };
                cell1.Append(new CellValue("14"));
                var cell2 = new Cell { CellReference = "C1", StyleIndex = 2, DataType = CellValues.SharedString };
                cell2.Append(new CellValue("15"));
                row.Append(cell0);
                row.Append(cell1);
                row.Append(cell2);

                sheetData.Append(row);


                // Data rows start at row 2, right under the header, and index tracks both RowIndex
                // and the cell references.
                var index = 2U;
                for (int k = 0; k < _report.LinkedModelsNotUpdated[i].Value.Count; k++)
                {
                    var val = _report.LinkedModelsNotUpdated[i].Value[k];

                    var row2 = new Row { RowIndex = (UInt32Value)index, Spans = new ListValue<StringValue>() { InnerText = "1:3" }, DyDescent = 0.3 };
                    var cel0 = new Cell { CellReference = "A" + index, DataType = CellValues.InlineString };
                    cel0.InlineString = new InlineString { Text = new Text(val.ModelName) };
                    var cel1 = new Cell { CellReference = "B" + index, DataType = CellValues.InlineString };
                    cel1.InlineString = new InlineString { Text = new Text(val.DoorNumber) };
                    var cel2 = new Cell { CellReference = "C" + index, DataType = CellValues.InlineString };
                    // Uses NewValue of the first change whose trimmed Parameter equals the
                    // hardware set name. A null Changes list, no matching change or a null
                    // NewValue all give an empty cell rather than an exception.
                    cel2.InlineString = new InlineString { Text = new Text(val.Changes?.FirstOrDefault(ch => ch.Parameter?.Trim() == "ZENVATRO Hardware Set")?.NewValue ?? String.Empty) };
                    row2.Append(cel0);
                    row2.Append(cel1);
                    row2.Append(cel2);

                    sheetData.Append(row2);
                    index++;
                }

                var tableParts1 = new TableParts() { Count = (UInt32Value)1U };
                // The TablePart reuses the workbook's id for the worksheet part. The table
                // definition part is added below under that same id string, so this reference
                // resolves even though it is created first.
                var tablePart4 = new TablePart() { Id = part.GetIdOfPart(tablePart1) };
                tableParts1.Append(tablePart4);

                // Next lets declare or create Columns element and assign it as the WorkSheet Columns Part, assuming any columns needed to be created
                worksheet1.AppendChild(columns);
                // Columns, then SheetData, then TableParts follows the child order the worksheet
                // schema requires. Appending them in another order produces a file Excel reports
                // as corrupt.
                worksheet1.AppendChild(sheetData);
                worksheet1.Append(tableParts1);
                tablePart1.Worksheet = worksheet1;

                var tableDefinitionPart1 = tablePart1.AddNewPart<TableDefinitionPart>(part.GetIdOfPart(tablePart1));
                // The table range spans the header plus one row per item, but never less than
                // A1:C2. For example, 3 items give A1:C4, and an empty list gives A1:C2 even
                // though no row 2 is written. Table Ids and names must be unique across the
                // workbook, which the offset from rKey and the running number provide.
                Table table1 = new Table() { Id = (UInt32Value)(uint)((ulong)rKey * 2 + (uint)i + 1), Name = "LinkedModelTable" + (i + 1), DisplayName = "LinkedModelTable" + (i + 1), Reference = "A1:C" + Math.Max(_report.LinkedModelsNotUpdated[i].Value.Count + 1, 2), TotalsRowShown = false };
                table1.MCAttributes = new MarkupCompatibilityAttributes() { Ignorable = "xr xr3" };
                table1.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
                table1.AddNamespaceDeclaration("xr", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision");
                table1.AddNamespaceDeclaration("xr3", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3");
                // Each revision uid is a new GUID wrapped in braces, since the tripled braces in
                // the interpolated string emit literal braces around the value.
                table1.SetAttribute(new OpenXmlAttribute("xr", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision", $"{{{Guid.NewGuid()}}}"));
                AutoFilter autoFilter1 = new AutoFilter() { Reference = "A1:C" + Math.Max(_report.LinkedModelsNotUpdated[i].Value.Count + 1, 2) };
                autoFilter1.SetAttribute(new OpenXmlAttribute("xr", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision", $"{{{Guid.NewGuid()}}}"));
                // Excel expects table column names to match the header cells' text, so these names
                // and the shared strings at indices 13 to 15 must stay consistent.
                TableColumns tableColumns1 = new TableColumns() { Count = (UInt32Value)3U };
                TableColumn tableColumn1 = new TableColumn() { Id = (UInt32Value)1U, Name = "Model Name" };
                tableColumn1.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", $"{{{Guid.NewGuid()}}}"));
                TableColumn tableColumn2 = new TableColumn() { Id = (UInt32Value)2U, Name = "Door Number" };
                tableColumn2.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", $"{{{Guid.NewGuid()}}}"));
                TableColumn tableColumn3 = new TableColumn() { Id = (UInt32Value)3U, Name = "HW Set Value" };
                tableColumn3.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", $"{{{Guid.NewGuid()}}}"));

                tableColumns1.Append(tableColumn1);
                tableColumns1.Append(tableColumn2);
                tableColumns1.Append(tableColumn3);
                TableStyleInfo tableStyleInfo1 = new TableStyleInfo() { Name = "TableStyleMedium2", ShowFirstColumn = false, ShowLastColumn = false, ShowRowStripes = true, ShowColumnStripes = false };
                table1.Append(autoFilter1);
                table1.Append(tableColumns1);
                table1.Append(tableStyleInfo1);
                tableDefinitionPart1.Table = table1;
                // The sheet name comes from the entry's Key, so keys must be distinct from each
                // other and from the three fixed sheet names.
                var sheet3 = new Sheet() { Id = part.GetIdOfPart(tablePart1), SheetId = (UInt32Value)(uint)(rKey + (uint)i + 1), Name = _report.LinkedModelsNotUpdated[i].Key };
                sheets1.AppendChild(sheet3);
            }

            // Properties, views and sheets are appended in the order the workbook schema requires.
            workbook.Append(workbookProperties);
            workbook.Append(bookViews);
            workbook.Append(sheets1);

            part.Workbook = workbook;
        }
        /// <summary>
        /// Letters wrap z to a and Z to A. Any other character simply moves to the next code point,
        /// so 'y' gives 'z' but '9' gives ':'.
        /// </summary>
        private char NextLetterAfter(char letter)
        {
            if (letter == 'z')
                return 'a';
            if (letter == 'Z')
                return 'A';
            return (char)(letter + 1);
        }
    }
}
