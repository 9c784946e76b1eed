/*
 * Builds a two-sheet Open XML workbook from one RetrieveReport. CreatePackage opens the file, and
 * CreateParts adds the workbook, worksheets, printer settings, table, styles and shared strings in
 * a fixed order, linking them by relationship ids. The summary sheet puts labels in column A by
 * shared-string index with a style index, and the report's values in column B as inline strings.
 * The index numbers used by the summary rows depend on the order of the style and string tables
 * built at the end.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using SyvoVex.Models;

namespace SyvoVex.Services;

/// <summary>
/// Writes a <see cref="RetrieveReport"/> as a workbook: the "Retrieve Summary" sheet and the "Updated" sheet.
/// </summary>
public partial class RetrieveReportToExcelGenerator
{
	/// <summary>
	/// Read only while the summary sheet is generated, so it must not be null by then.
	/// </summary>
	private readonly RetrieveReport _report;

	public RetrieveReportToExcelGenerator(RetrieveReport report)
	{
		_report = report;
	}

	/// <summary>
	/// Disposing the package at the end of this method writes and closes the file.
	/// </summary>
	public void CreatePackage(string filePath)
	{
		using SpreadsheetDocument package = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook);
		CreateParts(package);
	}

	private void CreateParts(SpreadsheetDocument document)
	{
		WorkbookPart workbookPart1 = document.AddWorkbookPart();
		GenerateWorkbookPart1Content(workbookPart1);
		// "rId1" and "rId2" must equal the Sheet Id values set in GenerateWorkbookPart1Content, or
		// the workbook cannot find its sheets.
		WorksheetPart worksheetPart1 = workbookPart1.AddNewPart<WorksheetPart>("rId1");
		GenerateWorksheetPart1Content(worksheetPart1);
		WorksheetPart worksheetPart2 = workbookPart1.AddNewPart<WorksheetPart>("rId2");
		GenerateWorksheetPart2Content(worksheetPart2);
		// Relationship ids are scoped to the part that owns them, so "rId1" and "rId2" can be
		// reused under the second worksheet.
		SpreadsheetPrinterSettingsPart spreadsheetPrinterSettingsPart1 = worksheetPart2.AddNewPart<SpreadsheetPrinterSettingsPart>("rId1");
		GenerateSpreadsheetPrinterSettingsPart1Content(spreadsheetPrinterSettingsPart1);
		TableDefinitionPart tableDefinitionPart2 = worksheetPart2.AddNewPart<TableDefinitionPart>("rId2");
		GenerateTableDefinitionPart2Content(tableDefinitionPart2);
		WorkbookStylesPart workbookStylesPart1 = workbookPart1.AddNewPart<WorkbookStylesPart>("rId3");
		GenerateWorkbookStylesPart1Content(workbookStylesPart1);
		SharedStringTablePart sharedStringTablePart1 = workbookPart1.AddNewPart<SharedStringTablePart>("rId4");
		GenerateSharedStringTablePart1Content(sharedStringTablePart1);
	}

	private void GenerateWorkbookPart1Content(WorkbookPart workbookPart1)
	{
		Workbook workbook1 = new Workbook();
		workbook1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
		BookViews bookViews1 = new BookViews();
		bookViews1.Append(new OpenXmlElement[] { new WorkbookView { XWindow = -108, YWindow = -108, WindowWidth = 23256u, WindowHeight = 12576u } });
		Sheets sheets1 = new Sheets();
		sheets1.Append(new OpenXmlElement[] { new Sheet { Name = "Retrieve Summary", SheetId = 1u, Id = "rId1" } });
		sheets1.Append(new OpenXmlElement[] { new Sheet { Name = "Updated", SheetId = 2u, Id = "rId2" } });
		workbook1.Append(new OpenXmlElement[] { bookViews1 });
		workbook1.Append(new OpenXmlElement[] { sheets1 });
		workbookPart1.Workbook = workbook1;
	}

	private void GenerateWorksheetPart1Content(WorksheetPart worksheetPart1)
	{
		Worksheet worksheet1 = new Worksheet();
		SheetFormatProperties sheetFormatProperties1 = new SheetFormatProperties();
		sheetFormatProperties1.DefaultRowHeight = 14.4;
		sheetFormatProperties1.DyDescent = 0.3;
		Columns columns1 = new Columns();
		columns1.Append(new OpenXmlElement[] { new Column { Min = 1u, Max = 1u, Width = 35, CustomWidth = true } });
		columns1.Append(new OpenXmlElement[] { new Column { Min = 2u, Max = 2u, Width = 40, BestFit = true, CustomWidth = true } });
		SheetData sheetData1 = new SheetData();
		// The row counter is shared by every AppendRow call. Each call uses its current value for
		// RowIndex and both cell references, then increments it, so rows are numbered in call
		// order from 1.
		uint uint1 = 1u;
		void AppendRow(string sharedStringIndex, uint styleIndex, string value)
		{
			Row row1 = new Row
			{
				RowIndex = uint1,
				Spans = new ListValue<StringValue> { InnerText = "1:2" },
				DyDescent = 0.3
			};
			Cell cell1 = new Cell
			{
				CellReference = "A" + uint1,
				StyleIndex = styleIndex,
				DataType = CellValues.SharedString
			};
			cell1.Append(new OpenXmlElement[] { new CellValue(sharedStringIndex) });
			row1.Append(new OpenXmlElement[] { cell1 });
			// A null value gives a row with only the label cell, as for the title row. An empty
			// string still writes an empty B cell.
			if (value != null)
			{
				Cell cell2 = new Cell
				{
					CellReference = "B" + uint1,
					DataType = CellValues.InlineString
				};
				InlineString inlineString1 = new InlineString();
				inlineString1.Text = new Text(value);
				cell2.InlineString = inlineString1;
				row1.Append(new OpenXmlElement[] { cell2 });
			}
			sheetData1.Append(new OpenXmlElement[] { row1 });
			uint1++;
		}
		// Worked example: the title is row 1 and the date is row 2. With three schedules selected,
		// they fill rows 9 to 11 and the data transfer file lands in row 12.
		AppendRow("2", 3u, null);
		AppendRow("0", 2u, _report.TransactionDate);
		AppendRow("1", 2u, _report.OvtProjectName);
		AppendRow("3", 2u, _report.SubmittedBy);
		AppendRow("7", 2u, _report.ModelName);
		AppendRow("8", 2u, _report.UpdatedNumber);
		AppendRow("9", 2u, _report.NotLocatedNumber);
		AppendRow("13", 2u, _report.ParameterSelected);
		// When SchedulesSelected is null or empty, row 9 still carries the label with an empty
		// value and no extra schedule rows follow.
		AppendRow("11", 2u, _report.SchedulesSelected?.FirstOrDefault() ?? string.Empty);
		foreach (string schedule in _report.SchedulesSelected?.Skip(1) ?? Enumerable.Empty<string>())
		{
			// Later schedules take index 10 rather than the label at 11, so only the first
			// schedule row shows the label.
			AppendRow("10", 2u, schedule);
		}
		AppendRow("14", 2u, _report.DataTransferFile);
		PhoneticProperties phoneticProperties1 = new PhoneticProperties();
		phoneticProperties1.FontId = 3u;
		phoneticProperties1.Type = PhoneticValues.NoConversion;
		// Child elements are appended in the order the worksheet schema requires: format
		// properties, columns, data, then phonetic properties.
		worksheet1.Append(new OpenXmlElement[] { sheetFormatProperties1 });
		worksheet1.Append(new OpenXmlElement[] { columns1 });
		worksheet1.Append(new OpenXmlElement[] { sheetData1 });
		worksheet1.Append(new OpenXmlElement[] { phoneticProperties1 });
		worksheetPart1.Worksheet = worksheet1;
	}

	// A DEVMODEW of 220 bytes asking for portrait pages, for the "Updated" sheet's page setup.
	private void GenerateSpreadsheetPrinterSettingsPart1Content(SpreadsheetPrinterSettingsPart spreadsheetPrinterSettingsPart1)
	{
		byte[] devMode = new byte[220];
		BitConverter.GetBytes((ushort)0x0401).CopyTo(devMode, 64); // dmSpecVersion
		BitConverter.GetBytes((ushort)220).CopyTo(devMode, 68); // dmSize
		BitConverter.GetBytes(1u).CopyTo(devMode, 72); // dmFields: DM_ORIENTATION
		BitConverter.GetBytes((short)1).CopyTo(devMode, 76); // dmOrientation: DMORIENT_PORTRAIT
		using MemoryStream data = new MemoryStream(devMode);
		spreadsheetPrinterSettingsPart1.FeedData(data);
	}

	// Cell formats: 1 and 2 table headings, 3 the report title. Fonts 3 and 4 are the phonetic fonts of the two sheets.
	private void GenerateWorkbookStylesPart1Content(WorkbookStylesPart workbookStylesPart1)
	{
		Font NewFont(double size, bool bold) => bold
			? new Font(new Bold(), new FontSize { Val = size }, new FontName { Val = "Calibri" }, new FontFamilyNumbering { Val = 2 })
			: new Font(new FontSize { Val = size }, new FontName { Val = "Calibri" }, new FontFamilyNumbering { Val = 2 });
		// Format 0 keeps the default font, so ApplyFont is set only for formats that point at
		// another font.
		CellFormat NewCellFormat(uint fontId) => new CellFormat { NumberFormatId = 0u, FontId = fontId, FillId = 0u, BorderId = 0u, FormatId = 0u, ApplyFont = fontId != 0 };
		Stylesheet stylesheet1 = new Stylesheet();
		stylesheet1.Append(new OpenXmlElement[] { new Fonts(NewFont(11, false), NewFont(11, true), NewFont(14, true), NewFont(11, false), NewFont(11, false)) { Count = 5u } });
		// The first two fills, None and Gray125, are the pair spreadsheet consumers expect at
		// indices 0 and 1.
		stylesheet1.Append(new OpenXmlElement[] { new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 })) { Count = 2u } });
		stylesheet1.Append(new OpenXmlElement[] { new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())) { Count = 1u } });
		stylesheet1.Append(new OpenXmlElement[] { new CellStyleFormats(new CellFormat { NumberFormatId = 0u, FontId = 0u, FillId = 0u, BorderId = 0u }) { Count = 1u } });
		// Formats 1 and 2 both use the bold 11-point font 1, and format 3 uses the bold 14-point
		// font 2.
		stylesheet1.Append(new OpenXmlElement[] { new CellFormats(NewCellFormat(0u), NewCellFormat(1u), NewCellFormat(1u), NewCellFormat(2u)) { Count = 4u } });
		stylesheet1.Append(new OpenXmlElement[] { new CellStyles(new CellStyle { Name = "Normal", FormatId = 0u, BuiltinId = 0u }) { Count = 1u } });
		workbookStylesPart1.Stylesheet = stylesheet1;
	}

	private void GenerateSharedStringTablePart1Content(SharedStringTablePart sharedStringTablePart1)
	{
		// Array order defines the shared-string indices passed to AppendRow. For example, "0" is
		// the date label and "14" the data transfer file label, so reordering these entries
		// relabels the summary sheet.
		string[] strings = { "Date of transaction:", "Braledor Project Name:", "BraledorData Transcation Report", "Submitted by:", "Element ID", "Door Number", "HW Set Value", "Active Model Name:", "Number of Openings Updated:", "Number of Openings Not Located:", "", "Schedules Selected:", "Previous Value", "Parameter Selected:", "Data Transfer File:" };
		SharedStringTable sharedStringTable1 = new SharedStringTable();
		sharedStringTable1.UniqueCount = (uint)strings.Length;
		foreach (string text in strings)
		{
			sharedStringTable1.Append(new OpenXmlElement[] { new SharedStringItem(new Text(text)) });
		}
		sharedStringTablePart1.SharedStringTable = sharedStringTable1;
	}
}
