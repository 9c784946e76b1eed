using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SyvoVex.Models;
using Text = DocumentFormat.OpenXml.Spreadsheet.Text;

namespace SyvoVex.Services;

public partial class ExportSummaryDataToExcel
{
    // Adds an empty row to the sheet data for spacing/layout purposes.
    private void AddEmptyRow(SheetData sheetData)
    {
        sheetData.Append(new Row());
    }

    // Adds linked model rows to the given sheet data.
    // The function iterates over the list of linked model names and creates a row for each one in the Excel worksheet.
    private void AddLinkedModelsRows(SheetData sheetData)
    {
        // If there are no linked models, exit
        if (!_data.LinkedModels.Any()) return;

        var row = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
        var cellA = new Cell
        {
            StyleIndex = 14U, DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text("Linked Models:") }
        };
        var cellC = new Cell
        {
            StyleIndex = 6U, DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text(_data.LinkedModels.First()) }
        };

        row.Append(cellA);
        row.Append(cellC);
        sheetData.Append(row);

        foreach (var linkedModel in _data.LinkedModels.Skip(1))
        {
            row = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            cellA = new Cell { StyleIndex = 6U };
            cellC = new Cell
            {
                StyleIndex = 6U, DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(linkedModel) }
            };
            row.Append(cellA);
            row.Append(cellC);
            sheetData.Append(row);
        }
    }

    // Adds sheets set rows to the given sheet data.
    // The function iterates over the list of sheets set names and creates a row for each one in the Excel worksheet.
    private void AddSheetSetsRows(SheetData sheetData)
    {
        // Iterate over the sheets set list and create a row for each one
        foreach (var sheet in _data.SheetSets)
        {
            var row = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            var cellA = new Cell { StyleIndex = 6U };
            var cellC = new Cell
            {
                StyleIndex = 6U, DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(sheet) }
            };
            row.Append(cellA);
            row.Append(cellC);
            sheetData.Append(row);
        }
    }

    // Adds sheets rows to the given sheet data.
    // The function iterates over the list of sheets and creates a row for each one in the Excel worksheet.
    private void AddSheetsRows(SheetData sheetData)
    {
        // Iterate over the sheets list and create a row for each one
        foreach (var sheet in _data.Sheets)
        {
            var row = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            var cellA = new Cell { StyleIndex = 6U };
            var cellC = new Cell
            {
                StyleIndex = 6U, DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(sheet.Name) }
            };
            var cellD = new Cell { StyleIndex = 6U };
            var cellE = new Cell
            {
                StyleIndex = 19U, DataType = CellValues.InlineString,
                InlineString = new InlineString
                {
                    Text = new Text(sheet.IsExportSuccessful ? "Success" : "Fail")
                }
            };
            row.Append(cellA);
            row.Append(cellC);
            row.Append(cellD);
            row.Append(cellE);
            sheetData.Append(row);
        }
    }

    // Adds rows for additional files to the given sheet data.
    // The function iterates over the list of additional files and creates a row for each one in the Excel worksheet.
    private void AddAdditionalFilesRows(SheetData sheetData)
    {
        foreach (var file in _data.AdditionalFiles)
        {
            var row = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            var cellA = new Cell { StyleIndex = 6U };
            var cellC = new Cell
            {
                StyleIndex = 6U, DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(file.FileName) }
            };
            row.Append(cellA);
            row.Append(cellC);
            sheetData.Append(row);
        }
    }

    // Adds a row for the schedule data file to the given sheet data.
    // The function checks if the schedule data file is not null and adds a row to the worksheet with the file name.
    private void AddScheduleDataFileRow(SheetData sheetData)
    {
        // If the schedule data file is not null, add a row to the sheet
        if (_data.ScheduleDataFile is null) return;

        // Create new rows and cells and append to the sheet data
        var row = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
        var cellA = new Cell
        {
            StyleIndex = 14U, DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text("Schedule Data Filename:") }
        };
        var cellC = new Cell
        {
            StyleIndex = 12U, DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text(_data.ScheduleDataFile.FileName) },
        };
        var cellE = new Cell
        {
            StyleIndex = 6U, DataType = CellValues.Number,
            CellValue =
                new CellValue(Convert.ToString(ExcelService.ConvertBytesToMegabytesAsString(_data.ScheduleDataFile.FileSize)))
        };
        var cellG = new Cell
        {
            StyleIndex = 19U, DataType = CellValues.InlineString,
            InlineString = new InlineString
                { Text = new Text(_data.ScheduleDataFile.IsExportSuccessful ? "Success" : "Fail") }
        };
        
        row.Append(cellA);
        row.Append(cellC);
        row.Append(cellE);
        row.Append(cellG);
        sheetData.Append(row);
    }

    // Adds rows for PDF files generated by the plugin to the given sheet data.
    // The function checks if there are any PDF files in the generated files list and adds corresponding rows to the worksheet.
    private void AddPDFFilesRows(SheetData sheetData)
    {
        // Check if there are PDF files in the generated files list
        if (_data.PDFFilesGenerated is null || !_data.PDFFilesGenerated.Any()) return;

        // Iterate over the list of PDF files and create rows for each
        foreach (var file in _data.PDFFilesGenerated)
        {
            var row = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
            var cellA = new Cell
            {
                StyleIndex = 14U, DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("Generated PDF:") }
            };
            var cellC = new Cell
            {
                StyleIndex = 12U, DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(file.FileName) }
            };
            var cellE = new Cell
            {
                StyleIndex = 6U, DataType = CellValues.Number,
                CellValue = new CellValue(Convert.ToString(ExcelService.ConvertBytesToMegabytesAsString(file.FileSize)))
            };
            var cellG = new Cell
            {
                StyleIndex = 19U, DataType = CellValues.InlineString,
                InlineString = new InlineString
                    { Text = new Text(file.IsExportSuccessful ? "Success" : "Fail") }
            };
            row.Append(cellA);
            row.Append(cellC);
            row.Append(cellE);
            row.Append(cellG);
            sheetData.Append(row);
        }
    }

    // Adds rows for successful and failed transaction status files to the given sheet data.
    // The function selects the successfully exported additional files and adds their rows, followed by the failed files row.
    private void AddTransactionStatusFilesRows(SheetData sheetData)
    {
        // Exit if there are no additional files
        if (!_data.AdditionalFiles.Any()) return;

        // Select the successfully exported additional files
        var successfulFiles = _data.AdditionalFiles.Where(file => file.IsExportSuccessful).ToList();
        AddSuccessfulAdditionalFilesRows(sheetData, successfulFiles);

        AddFailedAdditionalFilesRow(sheetData);
    }
}
