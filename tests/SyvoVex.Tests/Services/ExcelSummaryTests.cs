/*
 * Tests ExcelService in both directions: SaveToExcel writing a send summary workbook, and
 * ExcelToCSV reading a workbook back as sheet names with rows of cell texts. Each test instance
 * writes into its own temporary folder, which Dispose deletes. Summary is an in-test
 * IExportDataSummary with fixed defaults, and the tests fill in only the lists and counts they
 * check. Read validates each written workbook against the Office 2019 schema and checks its
 * stylesheet before it returns the cell texts, so every summary test also checks that the file is
 * well formed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Validation;
using SyvoVex.Models;
using SyvoVex.Services;
using Xunit;

namespace SyvoVex.Tests.Services
{
    public class ExcelSummaryTests : IDisposable
    {
        /// <summary>
        /// A fresh temporary folder per test instance, removed with its contents in Dispose.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("excel-summary").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// The defaults give a one-model summary with no schedules, sheets or files, which the
        /// second test writes as it is.
        /// </summary>
        private class Summary : IExportDataSummary
        {
            public string ProjectName { get; set; } = "Tower A";
            public long ProjectId { get; set; } = 7;
            public string UserName { get; set; } = "ann";
            public string DateAsString { get; set; } = "2025, 03 14";
            public List<IScheduleExportDataSummary> Schedules { get; set; } = new();
            public List<string> LinkedModels { get; set; } = new();
            public string MainModel { get; set; } = "Tower.rvt";
            public List<string> SheetSets { get; set; } = new();
            public List<SheetExportData> Sheets { get; set; } = new();
            public List<FileViewModel> AdditionalFiles { get; set; } = new();
            public string ProjectNote { get; set; } = "note";
            public string HardwareSetParameter { get; set; }
            public FileViewModel ScheduleDataFile { get; set; }
            /// <summary>
            /// Computed from the door and panel counts, never set directly.
            /// </summary>
            public int TotalNumberOfOpenings => TotalNumberOfDoors + TotalNumberOfCurtainWallPanels;
            public int TotalNumberOfDoors { get; set; }
            public int TotalNumberOfCurtainWallPanels { get; set; }
            public int NumberDeletedDoorsDetected { get; set; }
            public List<FileViewModel> PDFFilesGenerated { get; set; } = new();
            public int PDFFilesSubmitted { get; set; }
            public int ModelsCount { get; set; } = 1;
            /// <summary>
            /// Follows the length of the Sheets list.
            /// </summary>
            public int DrawingSheetsCount => Sheets.Count;
            public int FailuresCount { get; set; }
            public int BlockedFilesCount { get; set; }
            public TimeSpan TimeElapsed { get; set; }
            public TimeSpan SchedulesTimeElapsed { get; set; }
            public TimeSpan SheetsTimeElapsed { get; set; }
            public TimeSpan SendingTimeElapsed { get; set; }
        }

        // Sheet name -> rows of cell texts, read back from the written workbook after validating it.
        private static Dictionary<string, List<List<string>>> Read(string path)
        {
            using var document = SpreadsheetDocument.Open(path, false);
            // The workbook must pass Office 2019 schema validation with no errors.
            Assert.Empty(new OpenXmlValidator(DocumentFormat.OpenXml.FileFormatVersions.Office2019).Validate(document).Select(e => e.Description));
            WorkbookPart workbookPart = document.WorkbookPart;
            // The writer's stylesheet holds exactly 20 cell formats.
            Assert.Equal(20, workbookPart.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>().Count());
            // Each cell is read as its inline string text, else its raw cell value, else an empty
            // string, with no shared-string lookup.
            return workbookPart.Workbook.Descendants<Sheet>().ToDictionary(
                sheet => sheet.Name.Value,
                sheet => ((WorksheetPart)workbookPart.GetPartById(sheet.Id)).Worksheet.Descendants<Row>()
                    .Select(row => row.Elements<Cell>().Select(cell => cell.InlineString?.InnerText ?? cell.CellValue?.Text ?? "").ToList())
                    .ToList());
        }

        private string NewFile(string name, int size)
        {
            string path = Path.Combine(_dir, name);
            // Writes a zero-filled file of the given size, so its size in MB is known: 2 * 1024 *
            // 1024 bytes prints as "2.00" and 10 bytes as "0.00".
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        [Fact]
        public void SummaryWorkbookListsTheSendAndThePdfStatus()
        {
            // A102 has no success flag and gone.txt is never written, so they appear as the failed
            // sheet and the one failed additional file.
            var data = new Summary
            {
                Schedules = { new ScheduleExportDataSummary { ScheduleName = "Doors", NumberOfOpenings = 3 }, new ScheduleExportDataSummary { ScheduleName = "Frames" } },
                LinkedModels = { "Annex.rvt" },
                Sheets = { new SheetExportData { Name = "A101", IsExportSuccessful = true }, new SheetExportData { Name = "A102" } },
                PDFFilesGenerated = { new FileViewModel { Path = NewFile("A101.pdf", 2 * 1024 * 1024), IsExportSuccessful = true } },
                AdditionalFiles = { new FileViewModel { Path = NewFile("spec.docx", 10), IsExportSuccessful = true }, new FileViewModel { Path = Path.Combine(_dir, "gone.txt") } },
                TotalNumberOfDoors = 12,
            };
            string file = Path.Combine(_dir, "summary.xlsx");

            ExcelService.SaveToExcel(data, file);

            var sheets = Read(file);
            // Two sheets, in this order.
            Assert.Equal(new[] { "Send Summary", "PDF Status" }, sheets.Keys);
            var send = sheets["Send Summary"];
            Assert.Contains(new List<string> { "Braledor Project Name:", "Tower A" }, send);
            // Two schedule entries give "2 total schedules".
            Assert.Contains(new List<string> { "Schedule(s) selected:", "2 total schedules", "" }, send);
            Assert.Contains(new List<string> { "", "Total number of Doors", "12" }, send);
            Assert.Contains(new List<string> { "Linked Models:", "Annex.rvt" }, send);
            Assert.Contains(new List<string> { "", "A101", "", "Success" }, send);
            Assert.Contains(new List<string> { "", "A102", "", "Fail" }, send);
            // The size column is in MB with two decimals.
            Assert.Contains(new List<string> { "Additional Files:", "spec.docx", "0.00", "Success" }, send);
            Assert.Contains(new List<string> { "Failed Additional Files:", "", "1", "" }, send);
            Assert.Contains(new List<string> { "Generated PDF:", "A101.pdf", "2.00", "Success" }, sheets["PDF Status"]);
        }

        [Fact]
        public void SummaryWithoutLinkedModelsPdfsOrAdditionalFilesLeavesTheirRowsOut()
        {
            string file = Path.Combine(_dir, "summary.xlsx");

            ExcelService.SaveToExcel(new Summary(), file);

            var sheets = Read(file);
            // The first cell of each row serves as that row's label.
            var labels = sheets["Send Summary"].Select(row => row.FirstOrDefault()).ToList();
            Assert.Contains("Active Model:", labels);
            Assert.DoesNotContain("Linked Models:", labels);
            Assert.DoesNotContain("Generated PDF:", labels);
            Assert.DoesNotContain("Additional Files:", labels);
            // The file count row stays even when no files are selected.
            Assert.Contains(new List<string> { "Additional Files Selected:", "0 files selected", "", "" }, sheets["Send Summary"]);
            // With no PDFs, the PDF sheet's last row is the "Transaction Status" row, and no PDF
            // rows follow it.
            Assert.Equal("Transaction Status", sheets["PDF Status"].Last().First());
        }

        [Fact]
        public void AWorkbookIsReadBackUnderItsSheetNamesWithEmptyCellsKeptInPlace()
        {
            string path = Path.Combine(_dir, "Doors.xlsx");
            // Builds a workbook by hand, adding the Notes part first while the Sheets list names
            // Doors first.
            using (var document = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook(new Sheets());
                var notes = workbookPart.AddNewPart<WorksheetPart>();
                notes.Worksheet = new Worksheet(new SheetData(new Row(new Cell { CellReference = "A1", CellValue = new CellValue("1") })));
                var doors = workbookPart.AddNewPart<WorksheetPart>();
                // A1 holds an inline string and C1 a number, and B1 is left out.
                doors.Worksheet = new Worksheet(new SheetData(new Row(
                    new Cell { CellReference = "A1", DataType = CellValues.InlineString, InlineString = new InlineString(new Text("D1")) },
                    new Cell { CellReference = "C1", CellValue = new CellValue("900") })));
                workbookPart.Workbook.Sheets.Append(
                    new Sheet { Id = workbookPart.GetIdOfPart(doors), SheetId = 1, Name = "Doors" },
                    new Sheet { Id = workbookPart.GetIdOfPart(notes), SheetId = 2, Name = "Notes" });
            }

            var sheets = ExcelService.ExcelToCSV(path);

            // Sheets come back in the workbook's Sheets order, not in the order the parts were
            // added.
            Assert.Equal(new[] { "Doors", "Notes" }, sheets.Select(s => s.Key));
            // The missing B1 comes back as an empty string, so each value stays under its own
            // column.
            Assert.Equal(new[] { "D1", "", "900" }, sheets[0].Value.Single());
        }
    }
}
