/*
 * Writes the additional-files section of the summary sheet: one four-cell row per successfully
 * exported file, where only the first row carries the "Additional Files:" heading, then at most
 * one row giving the number of failed files taken from `_data.AdditionalFiles`. Every row uses the
 * same column layout (heading, file name, size or count, result), so rows from both methods line
 * up under one another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SyvoVex.Models;
using SyvoVex.Services;
using Column = DocumentFormat.OpenXml.Spreadsheet.Column;

namespace SyvoVex.Services;

/// <summary>
/// Exports summary data to Excel.
/// </summary>
public partial class ExportSummaryDataToExcel
{
    private void AddSuccessfulAdditionalFilesRows(SheetData sheetData, List<FileViewModel> successfulFiles)
    {
        // An empty list adds nothing at all, not even the heading row.
        if (!successfulFiles.Any())
        {
            return;
        }
        FileViewModel firstSuccessfulFile = successfulFiles.First();


        var fileRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };
        var titleCell = new Cell
        {
            StyleIndex = 14U,
            DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text("Additional Files:") }
        };
        var fileNameCell = new Cell
        {
            StyleIndex = 15U,
            DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text(firstSuccessfulFile.FileName) }
        };
        var fileSizeCell = CreateFileSizeCell(firstSuccessfulFile);
        var resultCell = new Cell
        {
            StyleIndex = 19U,
            DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text("Success") }
        };
        fileRow.Append(titleCell);
        fileRow.Append(fileNameCell);
        fileRow.Append(fileSizeCell);
        fileRow.Append(resultCell);
        sheetData.Append(fileRow);
        // The first file was already written with the heading, so it is dropped here. Reassigning
        // the parameter only changes this local reference, not the caller's list.
        successfulFiles = successfulFiles.Skip(1).ToList();
        foreach (FileViewModel successfulFile in successfulFiles)
        {
            fileRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

            // An empty cell keeps the file name, size and result in columns two to four, under the
            // heading row's cells.
            titleCell = new Cell();
            fileNameCell = new Cell
            {
                StyleIndex = 15U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text(successfulFile.FileName) }
            };
            fileSizeCell = CreateFileSizeCell(successfulFile);
            resultCell = new Cell
            {
                StyleIndex = 19U,
                DataType = CellValues.InlineString,
                InlineString = new InlineString { Text = new Text("Success") }
            };
            fileRow.Append(titleCell);
            fileRow.Append(fileNameCell);
            fileRow.Append(fileSizeCell);
            fileRow.Append(resultCell);
            sheetData.Append(fileRow);
        }
    }
    
    /// <summary>
    /// Builds the size cell with style 6. If a file exists at `file.Path`, the cell becomes numeric
    /// and holds the megabyte string from `ExcelService`; otherwise it stays an inline string with
    /// empty text.
    /// </summary>
    private Cell CreateFileSizeCell(FileViewModel file)
    {
        UInt32Value styleIndex = 6U;
        var fileSizeCell = new Cell {StyleIndex = styleIndex, DataType = CellValues.InlineString};
        if (File.Exists(file.Path))
        {
            // The data type is switched from the inline-string default only in this branch, so a
            // missing file never leaves a numeric cell without a value.
            fileSizeCell.DataType = CellValues.Number;
            fileSizeCell.CellValue =
                new CellValue(ExcelService.ConvertBytesToMegabytesAsString(file.FileSize));
        }
        else
        {
            fileSizeCell.InlineString = new InlineString { Text = new Text(string.Empty) };
        }

        return fileSizeCell;
    }


    private void AddFailedAdditionalFilesRow(SheetData sheetData)
    {
        // The row is written only if at least one file failed. Failed files are not listed by
        // name, only counted.
        if (!_data.AdditionalFiles.Any(file => !file.IsExportSuccessful))
        {
            return;
        }
        
        var fileRow = new Row { Spans = new ListValue<StringValue> { InnerText = "1:4" }, DyDescent = 0.25 };

        var titleCell = new Cell
        {
            StyleIndex = 14U,
            DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text("Failed Additional Files:") }
        };

        var fileNameCell = new Cell
        {
            StyleIndex = 15U,
            DataType = CellValues.InlineString
        };

        // The failure count sits in the same column as the sizes of successful files, but it is
        // stored as inline text rather than as a number.
        var numberCell = new Cell
        {
            StyleIndex = 6U,
            DataType = CellValues.InlineString,
            InlineString = new InlineString { Text = new Text(_data.AdditionalFiles.Count(file => !file.IsExportSuccessful).ToString()) }
        };

        // The result cell stays empty but keeps the result column's style.
        var resultCell = new Cell
        {
            StyleIndex = 19U,
            DataType = CellValues.InlineString
        };

        fileRow.Append(titleCell);
        fileRow.Append(fileNameCell);
        fileRow.Append(numberCell);
        fileRow.Append(resultCell);
        sheetData.Append(fileRow);
    }
}
