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
        private readonly IExportDataSummary _data;

        public ExportSummaryDataToExcel(IExportDataSummary data)
        {
            _data = data;
        }

        /// <summary>
        /// Writes the workbook: the send summary sheet, then the PDF status sheet.
        /// </summary>
        /// <param name="fileName">Path of the .xlsx file to create.</param>
        public void SaveToExcel(string fileName)
        {
            using SpreadsheetDocument document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook);
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            GenerateStylesheetContent(workbookPart.AddNewPart<WorkbookStylesPart>());
            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
            AddWorksheet(workbookPart, sheets, "Send Summary", GenerateWorksheetSendContent);
            AddWorksheet(workbookPart, sheets, "PDF Status", GenerateWorksheetPDFStatusContent);
            workbookPart.Workbook.Save();
        }

        private static void AddWorksheet(WorkbookPart workbookPart, Sheets sheets, string name, Action<WorksheetPart> generateContent)
        {
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            generateContent(worksheetPart);
            sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = (uint)sheets.Count() + 1, Name = name });
        }

        // Fonts: 0 body, 1 bold, 2 title, 3 italic. Fills: 2 title row, 3 section headings. Border 1: thin bottom line.
        private static void GenerateStylesheetContent(WorkbookStylesPart stylesPart)
        {
            Font NewFont(double size, OpenXmlElement emphasis = null)
            {
                var font = new Font(new FontSize { Val = size }, new FontName { Val = "Calibri" });
                if (emphasis != null) font.PrependChild(emphasis);
                return font;
            }
            Fill NewFill(string rgb) => new Fill(new PatternFill(new ForegroundColor { Rgb = rgb }) { PatternType = PatternValues.Solid });

            // Cell formats by index: (font, fill, border, horizontal alignment).
            var formats = new (uint Font, uint Fill, uint Border, HorizontalAlignmentValues? Align)[]
            {
                (0, 0, 0, null),                             // 0 default
                (2, 2, 1, null),                             // 1 report title
                (0, 2, 1, null),                             // 2 title row, empty cell
                (1, 2, 1, HorizontalAlignmentValues.Center), // 3 title row, "Count" / "Filesize (mb)" heading
                (1, 2, 1, HorizontalAlignmentValues.Center), // 4 title row, "Status" heading
                (1, 0, 0, null),                             // 5 labels (column A)
                (0, 0, 0, HorizontalAlignmentValues.Left),   // 6 values (column B)
                (0, 0, 0, HorizontalAlignmentValues.Center), // 7 column C
                (1, 3, 1, null),                             // 8 section heading
                (3, 3, 1, null),                             // 9 section heading, column B
                (0, 3, 1, null),                             // 10 section heading, column C
                (0, 3, 1, null),                             // 11 section heading, column D
                (3, 0, 0, HorizontalAlignmentValues.Left),   // 12 file name, schedules count
                (3, 3, 1, null),                             // 13 count in a section heading
                (1, 0, 0, HorizontalAlignmentValues.Right),  // 14 sub-label ("Active Model:", "Generated PDF:")
                (3, 0, 0, HorizontalAlignmentValues.Left),   // 15 additional file name
                (0, 0, 0, null),                             // 16 plain
                (0, 3, 1, null),                             // 17 "Transaction Status" heading, column B
                (0, 3, 1, null),                             // 18 "Transaction Status" heading, column C
                (1, 0, 0, HorizontalAlignmentValues.Center), // 19 "Success" / "Fail"
            };
            var cellFormats = new CellFormats();
            foreach (var f in formats)
            {
                var cellFormat = new CellFormat { FontId = f.Font, FillId = f.Fill, BorderId = f.Border, FormatId = 0U, ApplyFont = f.Font != 0, ApplyFill = f.Fill != 0, ApplyBorder = f.Border != 0 };
                if (f.Align != null)
                {
                    cellFormat.Append(new Alignment { Horizontal = f.Align.Value });
                    cellFormat.ApplyAlignment = true;
                }
                cellFormats.Append(cellFormat);
            }

            stylesPart.Stylesheet = new Stylesheet(
                new Fonts(NewFont(11D), NewFont(11D, new Bold()), NewFont(14D, new Bold()), NewFont(11D, new Italic())),
                new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 }),
                    NewFill("FFD9D9D9"), NewFill("FFDDEBF7")),
                new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()),
                    new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(new Color { Auto = true }) { Style = BorderStyleValues.Thin }, new DiagonalBorder())),
                new CellStyleFormats(new CellFormat { FontId = 0U, FillId = 0U, BorderId = 0U }),
                cellFormats,
                new CellStyles(new CellStyle { Name = "Normal", FormatId = 0U, BuiltinId = 0U }));
        }
    }
}
