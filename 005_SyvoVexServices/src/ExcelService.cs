/*
 * Converts between Excel workbooks and in-memory tables using the Open XML SDK. ExcelToCSV reads
 * every worksheet into rows of cell text. The SaveToExcel overloads build a workbook in a memory
 * stream, writing every cell as an inline string, and copy it to disk only afterwards, so a
 * validation error or cancellation leaves no file behind. PrepareSheetName makes the sheet names
 * that ExcelToCSV later strips back down, and the remaining helpers sanitize names and format
 * sizes.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SyvoVex.Models;
using SyvoVex.Services.Send;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace SyvoVex.Services
{
    public static class ExcelService
    {
        /// <summary>
        /// Number of rows written between cancellation checks.
        /// </summary>
        private const int CancellationCheckRowInterval = 100;

        public static List<KeyValuePair<string, List<List<string>>>> ExcelToCSV(string path)
        {
            return ExcelToCSV(File.ReadAllBytes(path));
        }
        /// <summary>
        /// Returns one entry per worksheet, keyed by sheet name, with each row as a list of cell
        /// strings. Sheets whose relationship does not resolve to a worksheet part are skipped.
        /// </summary>
        public static List<KeyValuePair<string, List<List<string>>>> ExcelToCSV(byte[] data)
        {
            List<KeyValuePair<string, List<List<string>>>> sheets = [];
            // Open the Excel file using OpenXml
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(new MemoryStream(data), false))
            {
                WorkbookPart? wbPart = doc.WorkbookPart;
                Workbook workbook = doc.WorkbookPart!.Workbook;
                var sharedStringTablePart = wbPart!.GetPartsOfType<SharedStringTablePart>();
                SharedStringTable? sharedStringTable = sharedStringTablePart.FirstOrDefault()?.SharedStringTable;
                foreach (Sheet sheetElement in wbPart.Workbook.Descendants<Sheet>())
                {
                    if (sheetElement.Id?.Value is not string relId || wbPart.GetPartById(relId) is not WorksheetPart worksheetPart)
                        continue;
                    string? sheetName = sheetElement.Name;
                    List<List<string>> rows = [];
                    // Iterate through each row in the sheet
                    foreach (Row row in worksheetPart.Worksheet.Elements<SheetData>().First().Elements<Row>())
                    {
                        List<string> csvRow = [];

                        // Iterate through each cell in the row
                        foreach (Cell cell in row.Elements<Cell>())
                        {
                            int columnIndex = GetColumnIndex(cell.CellReference?.Value);
                            while (columnIndex > csvRow.Count) csvRow.Add(string.Empty);
                            // Shared-string cells store an index into the workbook's string table,
                            // which is resolved here to the actual text.
                            if (sharedStringTable is not null && cell.DataType is not null && cell.DataType == CellValues.SharedString)
                            {
                                var ssId = int.Parse(cell.CellValue!.Text);
                                var str = sharedStringTable.ChildElements[ssId].InnerText;
                                csvRow.Add(str);
                            }
                            else if (cell.CellValue is not null) csvRow.Add(cell.CellValue.Text);
                            else if (cell.InlineString is not null) csvRow.Add(cell.InlineString.InnerText);
                            else csvRow.Add(string.Empty);
                        }
                        rows.Add(csvRow);
                    }
                    // Keeps only the part after the last '|', which undoes the index prefix added
                    // by PrepareSheetName: "3|Doors" becomes "Doors".
                    sheets.Add(new KeyValuePair<string, List<List<string>>>(sheetName?.Split('|').LastOrDefault()!, rows));
                }
            }
            return sheets;
        }
        /// <summary>
        /// Converts the letters of a reference such as "AA1" into a zero-based column index in base
        /// 26. Here A gives 1, then 1*26+1 = 27, which is returned as 26. Reading stops at the
        /// first non-letter, and a null or empty reference returns -1.
        /// </summary>
        private static int GetColumnIndex(string? cellReference)
        {
            if (string.IsNullOrEmpty(cellReference)) return -1;
            int index = 0;
            foreach (char c in cellReference)
            {
                if (!char.IsLetter(c)) break;
                index = index * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
            }
            return index - 1;
        }
        /// <summary>
        /// Keeps only ASCII letters, digits, underscore, space and hyphen: "Door/Sched #1" becomes
        /// "DoorSched 1".
        /// </summary>
        public static string Sanitize(string value)
        {
            Regex rgx = new("[^a-zA-Z0-9_ -]");
            return rgx.Replace(value, string.Empty);
        }
        /// <summary>
        /// Writes one sheet named Sheet1. The array must hold exactly rowCount times columnCount
        /// cells, so 3 by 4 needs 12, or an ArgumentException is thrown before anything is built. A
        /// null cell becomes an empty string.
        /// </summary>
        public static void SaveToExcel(int rowCount, int columnCount, string[,] tableData, string fileName)
        {
            if (rowCount * columnCount != tableData.Length)
                throw new ArgumentException();

            using (MemoryStream stream = new())
            {
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
                    workbookPart.Workbook = new Workbook();

                    Sheets sheets = spreadsheetDocument.WorkbookPart!.Workbook.AppendChild(new Sheets());
                    uint sheetId = 0;

                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    Worksheet worksheet = new();
                    SheetData sheetData = new();

                    for (int i = 0; i < rowCount; i++)
                    {
                        Row row = new();
                        for (int j = 0; j < columnCount; j++)
                        {
                            Cell cell = new()
                            {
                                DataType = CellValues.InlineString
                            };
                            Cell dataCell = cell;
                            InlineString inlineString = new()
                            {
                                Text = new Text(tableData[i, j] ?? string.Empty),
                            };
                            dataCell.InlineString = inlineString;
                            row.Append(cell);
                        }
                        sheetData.Append(row);
                    }

                    _ = worksheet.AppendChild(sheetData);
                    worksheetPart.Worksheet = worksheet;

                    Sheet sheet = new()
                    {
                        Id = workbookPart.GetIdOfPart(worksheetPart),
                        SheetId = ++sheetId,
                        Name = $"Sheet{sheetId}"
                    };
                    _ = sheets.AppendChild(sheet);
                    workbookPart.Workbook.Save();
                }
                using FileStream fileStream = File.Create(fileName);
                // Rewinds the stream, whose position is at the end after writing, so the whole
                // package is copied.
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(fileStream);
            }
        }

        public static void SaveToExcel(ZenvatroTableData zenvatroTableData, string fileName)
        {
            SaveToExcel(zenvatroTableData.RowCount, zenvatroTableData.ColumnCount, zenvatroTableData.Data, fileName);
        }

        /// <summary>
        /// Writes one worksheet per data sheet, numbering sheet ids from 1 in enumeration order and
        /// naming each sheet after its data sheet. A size mismatch on any sheet throws an
        /// ArgumentException before the file is created.
        /// </summary>
        public static void SaveToExcel(IEnumerable<ZenvatroTableDataSheet> dataSheets, string fileName, CancellationToken cancellationToken = default)
        {
            using (MemoryStream stream = new())
            {
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
                    workbookPart.Workbook = new Workbook();

                    Sheets sheets = spreadsheetDocument.WorkbookPart!.Workbook.AppendChild(new Sheets());
                    uint sheetId = 0;

                    foreach (ZenvatroTableDataSheet dataSheet in dataSheets)
                    {
                        if (dataSheet.TableData.RowCount * dataSheet.TableData.ColumnCount != dataSheet.TableData.Data.Length)
                            throw new ArgumentException();

                        WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                        Worksheet worksheet = new();
                        SheetData sheetData = new();

                        for (int i = 0; i < dataSheet.TableData.RowCount; i++)
                        {
                            // Checks for cancellation on rows 0, 100, 200 and so on. This keeps
                            // the check cheap on large sheets while limiting how long a cancel
                            // goes unnoticed.
                            if (i % CancellationCheckRowInterval == 0 && cancellationToken.IsCancellationRequested)
                            {
                                SendCancellationLog.ObserveAndThrow(
                                    cancellationToken,
                                    $"excel: sheet [{dataSheet.Name}] row {i} of {dataSheet.TableData.RowCount}");
                            }

                            Row row = new();
                            for (int j = 0; j < dataSheet.TableData.ColumnCount; j++)
                            {
                                Cell cell = new()
                                {
                                    DataType = CellValues.InlineString
                                };
                                Cell dataCell = cell;
                                // Strips every control character, tab and newline included, since
                                // most control characters are not allowed in the sheet XML.
                                string filtered = dataSheet.TableData.Data[i, j] is null
                                    ? string.Empty
                                    : new string(dataSheet.TableData.Data[i, j].Where(c => !char.IsControl(c)).ToArray());
                                InlineString inlineString = new()
                                {
                                    Text = new Text(filtered),
                                };
                                dataCell.InlineString = inlineString;
                                row.Append(cell);
                            }
                            sheetData.Append(row);
                        }

                        _ = worksheet.AppendChild(sheetData);
                        worksheetPart.Worksheet = worksheet;

                        Sheet sheet = new()
                        {
                            Id = workbookPart.GetIdOfPart(worksheetPart),
                            SheetId = ++sheetId,
                            Name = dataSheet.Name
                        };
                        _ = sheets.AppendChild(sheet);
                    }
                    workbookPart.Workbook.Save();
                }

                // A last cancellation check after the workbook is built, so a cancel at this point
                // leaves no file on disk.
                SendCancellationLog.ThrowIfCanceled(
                    cancellationToken,
                    "excel: before writing the file to disk");
                using FileStream fileStream = File.Create(fileName);
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(fileStream);
            }
        }

        /// <summary>
        /// Creates the user data folder when it is missing and names the file from a Revit version
        /// value and the current UTC time. The time parts are not zero-padded. Two exports within
        /// the same second share a name, and the later one overwrites the earlier. Only the file
        /// name is returned, not the full path.
        /// </summary>
        public static string SaveToExcel(IEnumerable<ZenvatroTableDataSheet> dataScheduless, CancellationToken cancellationToken = default)
        {
            if (!Directory.Exists(RegistryService.UserDataFolderPath))
                _ = Directory.CreateDirectory(RegistryService.UserDataFolderPath);

            DateTime dateTime = DateTime.UtcNow;
            string fileName = $"Revit{ServiceManager.GetRevitMajorVersionForFileName()}_Export_{dateTime.Month}-{dateTime.Day}-{dateTime.Year}_{dateTime.Hour}-{dateTime.Minute}-{dateTime.Second}.xlsx";
            SaveToExcel(dataScheduless, Path.Combine(RegistryService.UserDataFolderPath, fileName), cancellationToken);
            return fileName;
        }
        /// <summary>
        /// Builds names such as "12|Door ScheduleLevel 1" from index 12 and "Door Schedule/Level
        /// 1". Sanitizing removes any '|' from the schedule name, so the prefix separator is the
        /// only one, and the name part is cut to 28 characters.
        /// </summary>
        public static string PrepareSheetName(int scheduleIndex, string scheduleName)
        {
            return $"{scheduleIndex}|{string.Join(string.Empty, (Sanitize(scheduleName))!.Take(28))}";
        }
        /// <summary>
        /// Delegates to ExportSummaryDataToExcel, which writes the summary to the given file.
        /// </summary>
        public static void SaveToExcel(IExportDataSummary data, string fileName)
        {
            ExportSummaryDataToExcel exportSummaryDataToExcel = new(data);
            exportSummaryDataToExcel.SaveToExcel(fileName);
        }
        /// <summary>
        /// Divides by 1024 twice and formats to two decimals using the current culture: 1572864
        /// bytes gives "1.50".
        /// </summary>
        public static string ConvertBytesToMegabytesAsString(long bytes)
        {
            double kilobytes = bytes / 1024.0;
            double megabytes = kilobytes / 1024.0;
            return string.Format("{0:0.00}", megabytes);
        }
    }
}
