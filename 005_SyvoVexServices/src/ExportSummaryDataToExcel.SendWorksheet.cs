/*
 * Builds one worksheet of a transaction summary report and attaches it to the given WorksheetPart.
 * A single method first defines four styled columns, then appends rows top to bottom: a title row,
 * labelled header values read from the _data field, and a series of sections whose heading rows it
 * writes itself, with helper calls such as AddLinkedModelsRows and AddSheetsRows placed between
 * them. No row or cell carries an explicit reference, so each one's position comes only from the
 * order in which it is appended. That makes the sequence of Append and helper calls the layout of
 * the sheet. The finished Worksheet is assigned to the part only as the last step.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SyvoVex.Models;
using System;

namespace SyvoVex.Services
{
    public partial class ExportSummaryDataToExcel
    {
        /// <summary>
        /// Reads report values from _data throughout and writes only to the passed WorksheetPart.
        /// Because the assignment to worksheetPart.Worksheet is the final statement, the part
        /// receives nothing from this method until every row and the column set have been built.
        /// </summary>
        private void GenerateWorksheetSendContent(WorksheetPart worksheetPart)
        {
            // Initialize the Worksheet object
            Worksheet worksheet = new Worksheet();

            // Create the SheetData object
            SheetData sheetData = new SheetData();

            // These variables are reused for every row. Each reassignment creates a new element,
            // so rows and cells already appended keep their own objects and are not changed by
            // later assignments.
            Row row;
            Cell cell, cell1, cell2, cell3;

            // Defining Columns
            Columns columns = new Columns();

            // Column A - Labels - set width to 39
            Column colA = new Column() { Min = 1, Max = 1, Width = 39, Style = 5, BestFit = true, CustomWidth = true };

            // Column B - Data set width to 40
            Column colB = new Column() { Min = 2, Max = 2, Width = 40, Style = 6, BestFit = true, CustomWidth = true };

            // Column C - Trades width set to 16
            Column colC = new Column() { Min = 3, Max = 3, Width = 16, Style = 7, CustomWidth = true };

            // Column D - Status  width set to 26
            Column colD = new Column() { Min = 4, Max = 4, Width = 26, BestFit = true, CustomWidth = true };

            // Columns are appended in ascending, non-overlapping order, matching the order of the
            // column ranges they describe.
            columns.Append(colA);
            columns.Append(colB);
            columns.Append(colC);
            columns.Append(colD);

            // Spans "1:4" is a hint that this row's cells fall within columns 1 to 4, and
            // DyDescent is row spacing metadata. This title row puts the report title in A and the
            // headings "Count" and "Status" in C and D, which label the later rows that fill those
            // columns.
            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            // DataType InlineString stores the text inside the cell itself. As a result, the
            // workbook needs no shared string table entry for any of the text written in this
            // method.
            cell = new Cell() { StyleIndex = 1, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("BraledorData Transcation Report"));

            // A cell with no value exists only so that style 2 is applied to column B of the title
            // row.
            cell1 = new Cell() { StyleIndex = 2 };

            cell2 = new Cell() { StyleIndex = 3, DataType = CellValues.InlineString };
            cell2.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Count"));

            cell3 = new Cell() { StyleIndex = 4, DataType = CellValues.InlineString };
            cell3.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Status"));

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);
            row.Append(cell3);

            sheetData.Append(row);

            // Each of the header rows from here on pairs a label in A (style 5) with a value from
            // _data in B (style 6). Only two cells are appended, so C and D stay empty in these
            // rows.
            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 5, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Date of transaction:"));

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.DateAsString));

            row.Append(cell);
            row.Append(cell1);

            sheetData.Append(row);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 5, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Braledor Project Name:"));

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.ProjectName));

            row.Append(cell);
            row.Append(cell1);

            sheetData.Append(row);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 5, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Submitted by:"));

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.UserName));

            row.Append(cell);
            row.Append(cell1);

            sheetData.Append(row);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 5, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Total Time of Processing:"));

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            // hh is the hours component of the TimeSpan (0 to 23), and days are not printed: 1 day
            // 2 h 3 min 4 s appears as "02:03:04". The colons are escaped because a custom
            // TimeSpan format needs literal characters escaped and throws FormatException
            // otherwise.
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.TimeElapsed.ToString(@"hh\:mm\:ss")));

            row.Append(cell);
            row.Append(cell1);

            sheetData.Append(row);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 5, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Collecting & Processing openings Time:"));

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.SchedulesTimeElapsed.ToString(@"hh\:mm\:ss")));

            row.Append(cell);
            row.Append(cell1);

            sheetData.Append(row);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 5, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Gathering Data & Generating PDF Files Time:"));

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.SheetsTimeElapsed.ToString(@"hh\:mm\:ss")));

            row.Append(cell);
            row.Append(cell1);

            sheetData.Append(row);

            // Blank-row calls separate the sections. Rows appended after this call land after
            // whatever it adds, so moving it shifts every later row.
            AddEmptyRow(sheetData);

            // This is a section heading row. Text goes in A with style 8, and three empty cells
            // styled 9, 10 and 11 carry the heading's formatting across B to D.
            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 8, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Selected Data being submitted to Braledor"));

            cell1 = new Cell() { StyleIndex = 9 };

            cell2 = new Cell() { StyleIndex = 10 };

            cell3 = new Cell() { StyleIndex = 11 };

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);
            row.Append(cell3);

            sheetData.Append(row);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 5, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Schedule(s) selected:"));

            cell1 = new Cell() { StyleIndex = 12, DataType = CellValues.InlineString };
            // The count is joined to fixed text, so three schedules give "3 total schedules" in
            // column B.
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.Schedules.Count.ToString() + " total schedules"));

            cell2 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);

            sheetData.Append(row);

            // Three cells with no references fill A, B and C in order, because cell2 is not
            // appended. The label therefore lands in B and the door count in C, which is the
            // "Count" column. Adding a fourth cell before cell3 would push the count into D.
            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 6 };

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Total number of Doors"));

            cell3 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell3.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(Convert.ToString(_data.TotalNumberOfDoors)));

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell3);

            sheetData.Append(row);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            // This row has the same A, B, C layout as the doors row: label in B, panel count in C.
            cell = new Cell() { StyleIndex = 6 };

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Total number of Curtain Wall Panels"));

            cell3 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell3.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(Convert.ToString(_data.TotalNumberOfCurtainWallPanels)));

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell3);

            sheetData.Append(row);

            AddEmptyRow(sheetData);

            // This heading carries its count in B with style 13 instead of an empty style-9 cell.
            // C and D are still padded with styles 10 and 11.
            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 8, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Models detected"));

            cell1 = new Cell() { StyleIndex = 13, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.ModelsCount.ToString() + " total models"));

            cell2 = new Cell() { StyleIndex = 10 };

            cell3 = new Cell() { StyleIndex = 11 };

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);
            row.Append(cell3);

            sheetData.Append(row);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 14, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Active Model:"));

            cell1 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.MainModel));

            row.Append(cell);
            row.Append(cell1);

            sheetData.Append(row);

            // Linked-model rows are placed directly under the "Active Model:" row and before the
            // blank separator, so they read as part of the same section.
            AddLinkedModelsRows(sheetData);

            AddEmptyRow(sheetData);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 8, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Sheet Set(s) Selected:"));

            cell1 = new Cell() { StyleIndex = 13, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.SheetSets.Count.ToString() + " total sheet sets"));

            cell2 = new Cell() { StyleIndex = 10 };

            cell3 = new Cell() { StyleIndex = 11 };

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);
            row.Append(cell3);

            sheetData.Append(row);

            // Sheet-set rows follow their heading immediately; the count in the heading comes from
            // _data.SheetSets.Count.
            AddSheetSetsRows(sheetData);

            AddEmptyRow(sheetData);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 8, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Sheet(s) Selected:"));

            cell1 = new Cell() { StyleIndex = 13, DataType = CellValues.InlineString };
            // The sheets total comes from DrawingSheetsCount and not from a collection's Count, so
            // the heading shows whatever value _data holds, for example "12 total sheets".
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.DrawingSheetsCount.ToString() + " total sheets"));

            cell2 = new Cell() { StyleIndex = 10 };

            cell3 = new Cell() { StyleIndex = 11 };

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);
            row.Append(cell3);

            sheetData.Append(row);

            AddSheetsRows(sheetData);

            AddEmptyRow(sheetData);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:5" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 8, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Additional Files Selected:"));

            cell1 = new Cell() { StyleIndex = 13, DataType = CellValues.InlineString };

            // A null AdditionalFiles list is counted as zero, so the heading then reads "0 files
            // selected" and is still written.
            var tx = _data.AdditionalFiles == null ? 0 : _data.AdditionalFiles.Count;

            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(tx.ToString() + " files selected"));

            cell2 = new Cell() { StyleIndex = 10 };

            cell3 = new Cell() { StyleIndex = 11 };

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);
            row.Append(cell3);

            sheetData.Append(row);

            AddAdditionalFilesRows(sheetData);

            AddEmptyRow(sheetData);

            // The Transaction Status heading pads B, C and D with styles 17, 18 and 8, which
            // differ from the 9/10/11 set used by the other headings.
            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 8, DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Transaction Status"));

            cell1 = new Cell() { StyleIndex = 17 };

            cell2 = new Cell() { StyleIndex = 18 };

            cell3 = new Cell() { StyleIndex = 8 };

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);
            row.Append(cell3);

            sheetData.Append(row);

            // These three helpers run in this order, so the schedule data file row comes first
            // under the heading, followed by the PDF rows, then the status file rows.
            AddScheduleDataFileRow(sheetData);

            AddPDFFilesRows(sheetData);

            AddTransactionStatusFilesRows(sheetData);

            AddEmptyRow(sheetData);

            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 8 ,  DataType = CellValues.InlineString };
            cell.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Project Note:"));

            // The text in B is fixed and does not depend on _data. The note itself comes in the
            // next row.
            cell1 = new Cell() { StyleIndex = 9, DataType = CellValues.InlineString };
            cell1.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text("Project Note provided by user."));

            cell2 = new Cell() { StyleIndex = 10 };

            cell3 = new Cell() { StyleIndex = 11 };

            row.Append(cell);
            row.Append(cell1);
            row.Append(cell2);
            row.Append(cell3);

            sheetData.Append(row);

            // Only cell and cell2 are appended, so they fill A and B: A is an empty style-6 cell
            // and the note text from _data lands in B.
            row = new Row() { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            cell = new Cell() { StyleIndex = 6 };

            cell2 = new Cell() { StyleIndex = 6, DataType = CellValues.InlineString };
            cell2.InlineString = new InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(_data.ProjectNote));

            row.Append(cell);
            row.Append(cell2);

            sheetData.Append(row);

            // The worksheet schema orders cols before sheetData. Appending columns first keeps
            // that order; reversing the two appends would produce a file that Excel may reject or
            // offer to repair.
            worksheet.Append(columns);

            // Append the SheetData to the Worksheet
            worksheet.Append(sheetData);

            // Assign the Worksheet to the worksheetPart
            worksheetPart.Worksheet = worksheet;
        }
    }
}
