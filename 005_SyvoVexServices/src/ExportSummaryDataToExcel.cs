/*
 * Builds the one worksheet of a spreadsheet export that sums up a single transaction. It writes a
 * heading row and three label/value rows filled from the shared _data field. A separator row and a
 * status heading follow, then one row per generated PDF with its name, size in megabytes and
 * export outcome. Every row is built in memory and added to one SheetData, which is attached to
 * the given WorksheetPart only at the end, along with the column layout. Style indices point at
 * cell formats in the workbook stylesheet, so they must stay in step with it.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SyvoVex.Models;

namespace SyvoVex.Services
{
    public partial class ExportSummaryDataToExcel
    {
        /// <summary>
        /// Fills worksheetPart with a new Worksheet. The whole sheet is built before it is
        /// assigned, so an exception while reading _data leaves the part's Worksheet unset.
        /// </summary>
        private void GenerateWorksheetPDFStatusContent(WorksheetPart worksheetPart)
        {
            var worksheet = new Worksheet();
            var sheetData = new SheetData();

            // Widths are in character units. Min and Max are 1-based column indexes, so each entry
            // covers exactly one of columns A to D. Style gives the default format for empty cells
            // in that column.
            var columns = new Columns();
            columns.Append(new Column { Min = 1U, Max = 1U, Width = 39D, Style = 5U, BestFit = true, CustomWidth = true });
            columns.Append(new Column { Min = 2U, Max = 2U, Width = 40D, Style = 6U, BestFit = true, CustomWidth = true });
            columns.Append(new Column { Min = 3U, Max = 3U, Width = 16D, Style = 7U, CustomWidth = true });
            columns.Append(new Column { Min = 4U, Max = 4U, Width = 26D, BestFit = true, CustomWidth = true });

            // Title row
            var titleRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            // Cells here carry no CellReference, so their order within the row decides their
            // column, from A to D.
            titleRow.Append(new Cell
            {
                StyleIndex = 1U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("BraledorData Transcation Report") }
            });
            // This empty but styled cell takes column B, so the next two headings land in C and D
            // above the size and status values.
            titleRow.Append(new Cell { StyleIndex = 2U });
            titleRow.Append(new Cell
            {
                StyleIndex = 3U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("Filesize (mb)") }
            });
            titleRow.Append(new Cell
            {
                StyleIndex = 4U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("Status") }
            });
            sheetData.Append(titleRow);

            // Summary rows
            var dateRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            dateRow.Append(new Cell
            {
                StyleIndex = 5U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("Date of transaction:") }
            });
            dateRow.Append(new Cell
            {
                StyleIndex = 6U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(_data.DateAsString) }
            });
            sheetData.Append(dateRow);

            var projectRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            projectRow.Append(new Cell
            {
                StyleIndex = 5U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("Braledor Project Name:") }
            });
            projectRow.Append(new Cell
            {
                StyleIndex = 6U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(_data.ProjectName) }
            });
            sheetData.Append(projectRow);

            var userRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            userRow.Append(new Cell
            {
                StyleIndex = 5U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("Submitted by:") }
            });
            userRow.Append(new Cell
            {
                StyleIndex = 6U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(_data.UserName) }
            });
            sheetData.Append(userRow);

            // AddEmptyRow is called between the submitter row and the status heading.
            AddEmptyRow(sheetData);

            // Status header row
            var statusHeaderRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            statusHeaderRow.Append(new Cell
            {
                StyleIndex = 8U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("Transaction Status") }
            });
            // These blank cells carry the heading's styling across columns B to D.
            statusHeaderRow.Append(new Cell { StyleIndex = 17U });
            statusHeaderRow.Append(new Cell { StyleIndex = 18U });
            statusHeaderRow.Append(new Cell { StyleIndex = 8U });
            sheetData.Append(statusHeaderRow);

            // One row per generated PDF
            if (_data.PDFFilesGenerated != null && _data.PDFFilesGenerated.Any())
            {
                foreach (FileViewModel file in _data.PDFFilesGenerated)
                {
                    var fileRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
                    fileRow.Append(new Cell
                    {
                        StyleIndex = 14U,
                        DataType = CellValues.InlineString,
                        InlineString = new InlineString { Text = new Text("Generated PDF:") }
                    });
                    fileRow.Append(new Cell
                    {
                        StyleIndex = 12U,
                        DataType = CellValues.InlineString,
                        InlineString = new InlineString { Text = new Text(file.FileName) }
                    });
                    // The cell is typed as Number, so the megabyte text must be in a form a
                    // spreadsheet reads as a number, such as "1.5", or the value will not load as
                    // numeric.
                    fileRow.Append(new Cell
                    {
                        StyleIndex = 6U,
                        DataType = CellValues.Number,
                        CellValue = new CellValue(Convert.ToString(ExcelService.ConvertBytesToMegabytesAsString(file.FileSize)))
                    });
                    // The boolean becomes the text "Success" or "Fail" in column D.
                    fileRow.Append(new Cell
                    {
                        StyleIndex = 19U,
                        DataType = CellValues.InlineString,
                        InlineString = new InlineString { Text = new Text(file.IsExportSuccessful ? "Success" : "Fail") }
                    });
                    sheetData.Append(fileRow);
                }
            }

            // The worksheet schema puts cols before sheetData, so this append order matters.
            // Reversing it produces a file that Excel reports as damaged.
            worksheet.Append(columns);
            worksheet.Append(sheetData);
            // The part's root element becomes the finished worksheet, so nothing reaches the part
            // before this point.
            worksheetPart.Worksheet = worksheet;
        }
    }
}
