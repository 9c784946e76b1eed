/*
 * Turns an AdvRetrieveReport into an .xlsx workbook built directly with the Open XML SDK. The
 * constructor derives the parameter headings of the Updated sheet once, and CreatePackage then
 * opens the file and lets CreateParts add the workbook's parts in a fixed order, each filled by
 * its own Generate method. Label and heading cells point by numeric index into the shared string
 * table, whose first 16 entries are fixed and whose later entries are those headings. Report
 * values are written as inline strings, and cell formats are chosen by index into the stylesheet
 * built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SyvoVex.Services.Classes.AdvRetrieve
{
    public partial class AdvRetrieveReportToExcel
    {
        // Headings of the parameter columns of the "Updated" sheet (new value, old value per changed parameter
        // of the first updated opening); they follow the 16 fixed entries of the shared string table.
        private readonly List<string> _names;

        /// <summary>
        /// Headings are computed here, before any part is generated, because both the Updated sheet
        /// and the shared string table read _names and must agree on its order.
        /// </summary>
        public AdvRetrieveReportToExcel(AdvRetrieveReport report)
        {
            _report = report;
            // Only the first updated opening decides the headings, and a missing opening or a null
            // Changes list gives an empty list, leaving the Updated sheet with two columns. Each
            // change adds two entries, new before old. For example, parameters " Width " and
            // "Height" give Width New Value, Width Old Value, Height New Value and Height Old
            // Value. Data rows line up under these headings only when every opening lists its
            // changes in the same order.
            _names = (_report.UpdatedOpenings.FirstOrDefault()?.Changes ?? new List<AdvRetrieveParameterChange>())
                .SelectMany(change => new[] { GetNewValueColumnName(change), GetOldValueColumnName(change) })
                .ToList();
        }

        /// <summary>
        /// Creates the report workbook: "Retrieve Summary", "Updated", "Not Located" and one sheet per linked model.
        /// </summary>
        /// <param name="filePath">Path of the .xlsx file to create.</param>
        public void CreatePackage(string filePath)
        {
            // Disposing the document at the end of the using block writes the parts to filePath
            // and closes the file.
            using (SpreadsheetDocument package = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
            {
                CreateParts(package);
            }
        }

        // Adds the parts with fixed ids first: the linked model sheets get generated ids in GeneratePartContent.
        private void CreateParts(SpreadsheetDocument document)
        {
            WorkbookPart workbookPart1 = document.AddWorkbookPart();

            WorksheetPart worksheetPart1 = workbookPart1.AddNewPart<WorksheetPart>("rId1");
            GenerateWorksheetPart1Content(worksheetPart1);

            WorksheetPart worksheetPart2 = workbookPart1.AddNewPart<WorksheetPart>("rId2");
            GenerateWorksheetPart2Content(worksheetPart2);
            // The table part gets id rId1 on its own worksheet part, and the TablePart element
            // written into the sheet refers to that id, so the two must stay equal.
            TableDefinitionPart tableDefinitionPart2 = worksheetPart2.AddNewPart<TableDefinitionPart>("rId1");
            GenerateTableDefinitionPart2Content(tableDefinitionPart2);

            WorksheetPart worksheetPart3 = workbookPart1.AddNewPart<WorksheetPart>("rId3");
            GenerateWorksheetPart3Content(worksheetPart3);
            TableDefinitionPart tableDefinitionPart3 = worksheetPart3.AddNewPart<TableDefinitionPart>("rId1");
            GenerateTableDefinitionPart3Content(tableDefinitionPart3);

            WorkbookStylesPart workbookStylesPart1 = workbookPart1.AddNewPart<WorkbookStylesPart>("rId4");
            GenerateWorkbookStylesPart1Content(workbookStylesPart1);

            // The shared string table reads _names, so it relies on the constructor having filled
            // it.
            SharedStringTablePart sharedStringTablePart1 = workbookPart1.AddNewPart<SharedStringTablePart>("rId5");
            GenerateSharedStringTablePart1Content(sharedStringTablePart1);

            GeneratePartContent(workbookPart1);
        }

        private string GetNewValueColumnName(AdvRetrieveParameterChange parameterChange)
        {
            // A null Parameter passes through the null-conditional Trim, and the concatenation
            // then yields just " New Value". Surrounding spaces are trimmed so they do not reach
            // the heading text.
            return parameterChange.Parameter?.Trim() + " New Value";
        }

        private string GetOldValueColumnName(AdvRetrieveParameterChange parameterChange)
        {
            return parameterChange.Parameter?.Trim() + " Old Value";
        }

        // Generates content of worksheetPart1: the "Retrieve Summary" sheet.
        private void GenerateWorksheetPart1Content(WorksheetPart worksheetPart1)
        {
            Worksheet worksheet1 = new Worksheet();
            Columns columns1 = new Columns();
            columns1.Append(new Column() { Min = (UInt32Value)1U, Max = (UInt32Value)1U, Width = 35D, CustomWidth = true });
            columns1.Append(new Column() { Min = (UInt32Value)2U, Max = (UInt32Value)2U, Width = 40D, BestFit = true, CustomWidth = true });
            SheetData sheetData1 = new SheetData();

            uint rowIndex = 1U;
            // AppendRow writes one row at the running rowIndex, with the shared string label in
            // column A and the value in column B as an inline string. A null value leaves out
            // column B, which is how the title row gets a label only; a null report field also
            // yields a label-only row.
            void AppendRow(string sharedStringIndex, UInt32Value styleIndex, string value)
            {
                Row row = new Row() { RowIndex = (UInt32Value)rowIndex, Spans = new ListValue<StringValue>() { InnerText = "1:2" }, DyDescent = 0.3 };
                Cell cell1 = new Cell() { CellReference = "A" + rowIndex, StyleIndex = styleIndex, DataType = CellValues.SharedString };
                cell1.Append(new CellValue(sharedStringIndex));
                row.Append(cell1);
                if (value != null)
                {
                    Cell cell2 = new Cell() { CellReference = "B" + rowIndex, DataType = CellValues.InlineString };
                    cell2.InlineString = new InlineString { Text = new Text(value) };
                    row.Append(cell2);
                }
                sheetData1.Append(row);
                rowIndex++;
            }

            // Row 1 is the title (string 2, format 3). Rows 2 to 7 carry the date, project,
            // submitter, model and the two counts, each with a bold label (format 2).
            AppendRow("2", 3U, null);
            AppendRow("0", 2U, _report.TransactionDate);
            AppendRow("1", 2U, _report.ZenvatroProjectName);
            AppendRow("3", 2U, _report.SubmittedBy);
            AppendRow("7", 2U, _report.ModelName);
            AppendRow("8", 2U, _report.UpdatedNumber);
            AppendRow("9", 2U, _report.NotLocatedNumber);
            // Schedules start at row 8, where the first one sits beside string 11, and column B is
            // still written when the list is null or empty. Each further schedule gets its own row
            // labelled with string 10, so three schedules fill rows 8, 9 and 10.
            IList<string> schedules = _report.SchedulesSelected ?? new List<string>();
            AppendRow("11", 2U, schedules.FirstOrDefault() ?? string.Empty);
            foreach (string schedule in schedules.Skip(1))
            {
                AppendRow("10", 2U, schedule);
            }

            // Columns is appended before SheetData because the worksheet schema fixes that element
            // order. The other sheets follow the same order, with TableParts last.
            worksheet1.Append(columns1);
            worksheet1.Append(sheetData1);
            worksheetPart1.Worksheet = worksheet1;
        }

        // Generates content of worksheetPart2: the "Updated" sheet, a new and an old value column per changed parameter.
        private void GenerateWorksheetPart2Content(WorksheetPart worksheetPart2)
        {
            Worksheet worksheet2 = new Worksheet();
            Columns columns2 = new Columns();
            // One column definition spans column A through the last heading column: two fixed
            // columns plus one per entry of _names, so 4 headings give columns 1 to 6.
            columns2.Append(new Column() { Min = (UInt32Value)1U, Max = (UInt32Value)(uint)(2 + _names.Count), Width = 20D, CustomWidth = true });
            SheetData sheetData2 = new SheetData();

            Row row1 = new Row() { RowIndex = (UInt32Value)1U, DyDescent = 0.3 };
            Cell cell1 = new Cell() { CellReference = "A1", StyleIndex = 1U, DataType = CellValues.SharedString };
            cell1.Append(new CellValue("4"));
            Cell cell2 = new Cell() { CellReference = "B1", StyleIndex = 2U, DataType = CellValues.SharedString };
            cell2.Append(new CellValue("5"));
            row1.Append(cell1);
            row1.Append(cell2);
            // letter starts at B and is passed through NextLetterAfter before each heading cell is
            // built, so heading i, shared string 16 + i, follows the Door Number heading. This is
            // the same index that GenerateSharedStringTablePart1Content gives that heading.
            char letter = 'B';
            for (int i = 0; i < _names.Count; i++)
            {
                letter = NextLetterAfter(letter);
                Cell cell = new Cell() { CellReference = letter + "1", StyleIndex = 2U, DataType = CellValues.SharedString };
                cell.Append(new CellValue((16 + i).ToString()));
                row1.Append(cell);
            }
            sheetData2.Append(row1);

            // Data rows start at row 2, one per updated opening in list order.
            uint index = 2U;
            foreach (AdvRetrieveOpeningData opening in _report.UpdatedOpenings)
            {
                Row row = new Row() { RowIndex = (UInt32Value)index, DyDescent = 0.3 };
                // The cells run from column A: element id, door number, then the new and old value
                // of each of the opening's own changes. A null Changes list gives a two-cell row,
                // and null values are written as empty text.
                IEnumerable<string> values = new[] { opening.ElementId, opening.DoorNumber }
                    .Concat((opening.Changes ?? new List<AdvRetrieveParameterChange>()).SelectMany(change => new[] { change.NewValue, change.OldValue }));
                letter = 'A';
                foreach (string value in values)
                {
                    Cell cell = new Cell() { CellReference = letter + index.ToString(), DataType = CellValues.InlineString };
                    cell.InlineString = new InlineString { Text = new Text(value ?? string.Empty) };
                    row.Append(cell);
                    letter = NextLetterAfter(letter);
                }
                sheetData2.Append(row);
                index++;
            }

            // The sheet holds exactly one table, reached through relationship id rId1.
            TableParts tableParts2 = new TableParts() { Count = (UInt32Value)1U };
            tableParts2.Append(new TablePart() { Id = "rId1" });

            worksheet2.Append(columns2);
            worksheet2.Append(sheetData2);
            worksheet2.Append(tableParts2);
            worksheetPart2.Worksheet = worksheet2;
        }

        // Generates content of worksheetPart3: the "Not Located" sheet.
        private void GenerateWorksheetPart3Content(WorksheetPart worksheetPart3)
        {
            Worksheet worksheet3 = new Worksheet();
            Columns columns3 = new Columns();
            columns3.Append(new Column() { Min = (UInt32Value)1U, Max = (UInt32Value)3U, Width = 20D, CustomWidth = true });
            SheetData sheetData3 = new SheetData();

            Row row1 = new Row() { RowIndex = (UInt32Value)1U, Spans = new ListValue<StringValue>() { InnerText = "1:3" }, DyDescent = 0.3 };
            Cell cell1 = new Cell() { CellReference = "A1", StyleIndex = 1U, DataType = CellValues.SharedString };
            cell1.Append(new CellValue("4"));
            Cell cell2 = new Cell() { CellReference = "B1", StyleIndex = 2U, DataType = CellValues.SharedString };
            cell2.Append(new CellValue("5"));
            Cell cell3 = new Cell() { CellReference = "C1", StyleIndex = 2U, DataType = CellValues.SharedString };
            cell3.Append(new CellValue("6"));
            row1.Append(cell1);
            row1.Append(cell2);
            row1.Append(cell3);
            sheetData3.Append(row1);

            uint index = 2U;
            // One data row per not-located opening, starting at row 2 under the header.
            foreach (AdvRetrieveOpeningData opening in _report.NotLocatedOpenings)
            {
                Row row = new Row() { RowIndex = (UInt32Value)index, Spans = new ListValue<StringValue>() { InnerText = "1:3" }, DyDescent = 0.3 };
                Cell cel0 = new Cell() { CellReference = "A" + index, DataType = CellValues.InlineString };
                cel0.InlineString = new InlineString { Text = new Text(opening.ElementId) };
                Cell cel1 = new Cell() { CellReference = "B" + index, DataType = CellValues.InlineString };
                cel1.InlineString = new InlineString { Text = new Text(opening.DoorNumber) };
                Cell cel2 = new Cell() { CellReference = "C" + index, DataType = CellValues.InlineString };
                // Column C holds the NewValue of the first change whose trimmed Parameter equals
                // the fixed hardware-set parameter name. When Changes is null or nothing matches,
                // the cell gets empty text.
                cel2.InlineString = new InlineString { Text = new Text(opening.Changes?.FirstOrDefault(ch => ch.Parameter?.Trim() == "ZENVATRO Hardware Set")?.NewValue ?? String.Empty) };
                row.Append(cel0);
                row.Append(cel1);
                row.Append(cel2);
                sheetData3.Append(row);
                index++;
            }

            TableParts tableParts3 = new TableParts() { Count = (UInt32Value)1U };
            tableParts3.Append(new TablePart() { Id = "rId1" });

            worksheet3.Append(columns3);
            worksheet3.Append(sheetData3);
            worksheet3.Append(tableParts3);
            worksheetPart3.Worksheet = worksheet3;
        }

        // Generates content of tableDefinitionPart3: the table of the "Not Located" sheet.
        private void GenerateTableDefinitionPart3Content(TableDefinitionPart tableDefinitionPart3)
        {
            // The range covers the header plus one row per not-located opening, but never fewer
            // than two rows. For example, 0 openings give A1:C2 and 5 give A1:C6.
            string reference = "A1:C" + Math.Max(_report.NotLocatedOpenings.Count + 1, 2);
            Table table3 = new Table() { Id = (UInt32Value)2U, Name = "Table2", DisplayName = "Table2", Reference = reference, TotalsRowShown = false };
            TableColumns tableColumns3 = new TableColumns() { Count = (UInt32Value)3U };
            // These names equal the header texts in shared strings 4, 5 and 6, so keep both in
            // step when renaming either.
            tableColumns3.Append(new TableColumn() { Id = (UInt32Value)1U, Name = "Element ID" });
            tableColumns3.Append(new TableColumn() { Id = (UInt32Value)2U, Name = "Door Number" });
            tableColumns3.Append(new TableColumn() { Id = (UInt32Value)3U, Name = "HW Set Value" });
            // The auto filter uses the same range as the table.
            table3.Append(new AutoFilter() { Reference = reference });
            table3.Append(tableColumns3);
            table3.Append(new TableStyleInfo() { Name = "TableStyleMedium2", ShowFirstColumn = false, ShowLastColumn = false, ShowRowStripes = true, ShowColumnStripes = false });
            tableDefinitionPart3.Table = table3;
        }

        // Generates content of workbookStylesPart1: cell formats 1 and 2 are table headings, 3 the report title.
        private void GenerateWorkbookStylesPart1Content(WorkbookStylesPart workbookStylesPart1)
        {
            // Font indices: 0 is regular 11 pt, 1 is bold 11 pt and 2 is bold 14 pt. The cell
            // formats below pick these through FontId.
            Fonts fonts1 = new Fonts(
                new Font(new FontSize() { Val = 11D }, new FontName() { Val = "Calibri" }),
                new Font(new Bold(), new FontSize() { Val = 11D }, new FontName() { Val = "Calibri" }),
                new Font(new Bold(), new FontSize() { Val = 14D }, new FontName() { Val = "Calibri" })) { Count = (UInt32Value)3U };
            // The two fills at indices 0 and 1, none and gray125, are the pair the spreadsheet
            // format reserves; every cell format here uses fill 0.
            Fills fills1 = new Fills(new Fill(new PatternFill() { PatternType = PatternValues.None }), new Fill(new PatternFill() { PatternType = PatternValues.Gray125 })) { Count = (UInt32Value)2U };
            Borders borders1 = new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())) { Count = (UInt32Value)1U };
            CellStyleFormats cellStyleFormats1 = new CellStyleFormats(new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U }) { Count = (UInt32Value)1U };
            CellFormats cellFormats1 = new CellFormats(
                new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U },
                new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)1U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U, ApplyFont = true },
                new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)1U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U, ApplyFont = true },
                new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)2U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U, ApplyFont = true }) { Count = (UInt32Value)4U };
            CellStyles cellStyles1 = new CellStyles(new CellStyle() { Name = "Normal", FormatId = (UInt32Value)0U, BuiltinId = (UInt32Value)0U }) { Count = (UInt32Value)1U };

            // The arguments follow the sequence the stylesheet schema requires: fonts, fills,
            // borders, cell style formats, cell formats, cell styles.
            workbookStylesPart1.Stylesheet = new Stylesheet(fonts1, fills1, borders1, cellStyleFormats1, cellFormats1, cellStyles1);
        }
    }
}
