/*
 * Builds the second worksheet of a spreadsheet and the table definition laid over it, both from
 * `_report.UpdatedOpenings`. `GenerateWorksheetPart2Content` writes one header row of
 * shared-string cells, then one row of four inline-string cells per opening, starting at row 2.
 * `GenerateTableDefinitionPart2Content` describes a four-column table, with a filter, whose range
 * ends at the last data row. The worksheet reaches its page setup through relationship id rId1 and
 * its table through rId2, so those ids must match the relationships of the parts it is linked to.
 * Both methods read the same collection, so the sheet rows and the table range agree only while
 * its count stays the same between the two calls.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using SyvoVex.Models;

namespace SyvoVex.Services;

public partial class RetrieveReportToExcelGenerator
{
	/// <summary>
	/// Assembles the whole `Worksheet` in memory and assigns it to the part only at the end, after
	/// all children have been appended.
	/// </summary>
	private void GenerateWorksheetPart2Content(WorksheetPart worksheetPart2)
	{
		Worksheet worksheet133 = new Worksheet();
		// Lets a reader that lacks the x14ac and revision extensions skip them; the prefixes
		// listed here are declared just below.
		worksheet133.MCAttributes = new MarkupCompatibilityAttributes
		{
			Ignorable = "x14ac xr xr2 xr3"
		};
		worksheet133.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
		worksheet133.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
		worksheet133.AddNamespaceDeclaration("x14ac", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac");
		worksheet133.AddNamespaceDeclaration("xr", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision");
		worksheet133.AddNamespaceDeclaration("xr2", "http://schemas.microsoft.com/office/spreadsheetml/2015/revision2");
		worksheet133.AddNamespaceDeclaration("xr3", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3");
		// Sets a fixed revision identifier on the sheet root under the `xr` namespace declared
		// above.
		worksheet133.SetAttribute(new OpenXmlAttribute("xr", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision", "{7E99CD5E-5508-40B5-8136-022B3390B6D6}"));
		SheetDimension sheetDimension110 = new SheetDimension();
		sheetDimension110.Reference = "A1:D7";
		SheetViews sheetViews104 = new SheetViews();
		SheetView sheetView104 = new SheetView();
		// Both the current and the normal-view zoom are 130 percent in the first workbook view.
		sheetView104.ZoomScale = 130u;
		sheetView104.ZoomScaleNormal = 130u;
		sheetView104.WorkbookViewId = 0u;
		sheetViews104.Append(new OpenXmlElement[] { sheetView104 });
		SheetFormatProperties sheetFormatProperties105 = new SheetFormatProperties();
		sheetFormatProperties105.DefaultRowHeight = 14.4;
		sheetFormatProperties105.DyDescent = 0.3;
		// Each `Column` covers a single column because `Min` equals `Max`. Widths are in character
		// units, so column A is 13 characters wide.
		Columns columns5 = new Columns();
		Column column81 = new Column();
		column81.Min = 1u;
		column81.Max = 1u;
		column81.Width = 13;
		column81.BestFit = true;
		column81.CustomWidth = true;
		Column column82 = new Column();
		column82.Min = 2u;
		column82.Max = 2u;
		column82.Width = 15.109375;
		column82.CustomWidth = true;
		Column column83 = new Column();
		column83.Min = 3u;
		column83.Max = 3u;
		column83.Width = 15.33203125;
		column83.CustomWidth = true;
		Column column84 = new Column();
		column84.Min = 4u;
		column84.Max = 4u;
		column84.Width = 16.6640625;
		column84.BestFit = true;
		column84.CustomWidth = true;
		columns5.Append(new OpenXmlElement[] { column81 });
		columns5.Append(new OpenXmlElement[] { column82 });
		columns5.Append(new OpenXmlElement[] { column83 });
		columns5.Append(new OpenXmlElement[] { column84 });
		SheetData sheetData105 = new SheetData();
		// Header row: its cells hold indices into the shared string table rather than text.
		Row row133 = new Row
		{
			RowIndex = 1u,
			Spans = new ListValue<StringValue> { InnerText = "1:4" },
			DyDescent = 0.3
		};
		// With the `SharedString` type, the value "4" is a zero-based index, so it selects the
		// fifth shared string entry.
		Cell cell1188 = new Cell
		{
			CellReference = "A1",
			StyleIndex = 1u,
			DataType = CellValues.SharedString
		};
		CellValue cellValue1193 = new CellValue();
		cellValue1193.Text = "4";
		cell1188.Append(new OpenXmlElement[] { cellValue1193 });
		Cell cell1189 = new Cell
		{
			CellReference = "B1",
			StyleIndex = 2u,
			DataType = CellValues.SharedString
		};
		CellValue cellValue1194 = new CellValue();
		cellValue1194.Text = "5";
		cell1189.Append(new OpenXmlElement[] { cellValue1194 });
		Cell cell1190 = new Cell
		{
			CellReference = "C1",
			StyleIndex = 2u,
			DataType = CellValues.SharedString
		};
		CellValue cellValue1195 = new CellValue();
		cellValue1195.Text = "6";
		cell1190.Append(new OpenXmlElement[] { cellValue1195 });
		// With no `StyleIndex`, D1 falls back to style 0, while A1 uses style 1 and B1 and C1 use
		// style 2.
		Cell cell1191 = new Cell
		{
			CellReference = "D1",
			DataType = CellValues.SharedString
		};
		CellValue cellValue1196 = new CellValue();
		cellValue1196.Text = "12";
		cell1191.Append(new OpenXmlElement[] { cellValue1196 });
		row133.Append(new OpenXmlElement[] { cell1188 });
		row133.Append(new OpenXmlElement[] { cell1189 });
		row133.Append(new OpenXmlElement[] { cell1190 });
		row133.Append(new OpenXmlElement[] { cell1191 });
		sheetData105.Append(new OpenXmlElement[] { row133 });
		// Data rows start at 2 because row 1 is the header. With three openings, rows 2, 3 and 4
		// are written, and the counter ends at 5.
		uint uint33 = 2u;
		// An empty collection leaves the sheet with only the header row.
		foreach (OpeningExportData currentOpeningData in _report.UpdatedOpenings)
		{
			Row row134 = new Row
			{
				RowIndex = uint33,
				Spans = new ListValue<StringValue> { InnerText = "1:3" },
				DyDescent = 0.3
			};
			// Inline strings keep the text in the cell itself, so the openings need no shared
			// string entries. The cell reference joins the column letter and row number, for
			// example "A2".
			Cell cell1192 = new Cell
			{
				CellReference = "A" + uint33,
				DataType = CellValues.InlineString
			};
			// `cell1193` refers to the same cell object as `cell1192`; the inline string is
			// attached through this second name.
			Cell cell1193 = cell1192;
			InlineString inlineString1 = new InlineString();
			inlineString1.Text = new Text(currentOpeningData.ElementId);
			cell1193.InlineString = inlineString1;
			Cell cell1194 = new Cell
			{
				CellReference = "B" + uint33,
				DataType = CellValues.InlineString
			};
			Cell cell1195 = cell1194;
			InlineString inlineString2 = new InlineString();
			inlineString2.Text = new Text(currentOpeningData.DoorNumber);
			cell1195.InlineString = inlineString2;
			Cell cell1196 = new Cell
			{
				CellReference = "C" + uint33,
				DataType = CellValues.InlineString
			};
			Cell cell1197 = cell1196;
			InlineString inlineString3 = new InlineString();
			inlineString3.Text = new Text(currentOpeningData.HWSetValue);
			cell1197.InlineString = inlineString3;
			Cell cell1198 = new Cell
			{
				CellReference = "D" + uint33,
				DataType = CellValues.InlineString
			};
			Cell cell1199 = cell1198;
			InlineString inlineString4 = new InlineString();
			// Column D holds the opening's previous value, which sits beside the value in column
			// C.
			inlineString4.Text = new Text(currentOpeningData.PreviousValue);
			cell1199.InlineString = inlineString4;
			row134.Append(new OpenXmlElement[] { cell1193 });
			row134.Append(new OpenXmlElement[] { cell1195 });
			row134.Append(new OpenXmlElement[] { cell1197 });
			row134.Append(new OpenXmlElement[] { cell1199 });
			sheetData105.Append(new OpenXmlElement[] { row134 });
			// Advancing after the append keeps each row's `RowIndex` and its cell references on
			// the same number.
			uint33++;
		}
		// Points phonetic text at font 4 of the stylesheet and turns off phonetic conversion.
		PhoneticProperties phoneticProperties104 = new PhoneticProperties();
		phoneticProperties104.FontId = 4u;
		phoneticProperties104.Type = PhoneticValues.NoConversion;
		// Margins are in inches, with 0.7 at the left and right and 0.75 at the top and bottom.
		PageMargins pageMargins100 = new PageMargins();
		pageMargins100.Left = 0.69999999999999996;
		pageMargins100.Right = 0.69999999999999996;
		pageMargins100.Top = 0.75;
		pageMargins100.Bottom = 0.75;
		pageMargins100.Header = 0.29999999999999999;
		pageMargins100.Footer = 0.29999999999999999;
		PageSetup pageSetup100 = new PageSetup();
		pageSetup100.Orientation = OrientationValues.Portrait;
		// `rId1` must name a relationship this worksheet part owns, which here holds the printer
		// settings.
		pageSetup100.Id = "rId1";
		// The single `TablePart` links the sheet to its table through `rId2`, the same table that
		// `GenerateTableDefinitionPart2Content` fills.
		TableParts tableParts100 = new TableParts();
		tableParts100.Count = 1u;
		TablePart tablePart100 = new TablePart();
		tablePart100.Id = "rId2";
		tableParts100.Append(new OpenXmlElement[] { tablePart100 });
		// The appends follow the sequence the SpreadsheetML schema requires for worksheet
		// children. Reordering them produces a file that Excel reports as damaged.
		worksheet133.Append(new OpenXmlElement[] { sheetDimension110 });
		worksheet133.Append(new OpenXmlElement[] { sheetViews104 });
		worksheet133.Append(new OpenXmlElement[] { sheetFormatProperties105 });
		worksheet133.Append(new OpenXmlElement[] { columns5 });
		worksheet133.Append(new OpenXmlElement[] { sheetData105 });
		worksheet133.Append(new OpenXmlElement[] { phoneticProperties104 });
		worksheet133.Append(new OpenXmlElement[] { pageMargins100 });
		worksheet133.Append(new OpenXmlElement[] { pageSetup100 });
		worksheet133.Append(new OpenXmlElement[] { tableParts100 });
		worksheetPart2.Worksheet = worksheet133;
	}

	/// <summary>
	/// Fills the table part that the worksheet references through `rId2`; it covers columns A to D
	/// of the openings sheet.
	/// </summary>
	private void GenerateTableDefinitionPart2Content(TableDefinitionPart tableDefinitionPart2)
	{
		Table table16 = new Table();
		table16.Id = 1u;
		table16.Name = "Table1";
		table16.DisplayName = "Table1";
		// The range is one header row plus one row per opening, and `Math.Max` keeps at least one
		// data row. Zero openings gives "A1:D2", and five openings gives "A1:D6".
		table16.Reference = "A1:D" + Math.Max(_report.UpdatedOpenings.Count + 1, 2);
		table16.TotalsRowShown = false;
		table16.MCAttributes = new MarkupCompatibilityAttributes
		{
			Ignorable = "xr xr3"
		};
		table16.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
		table16.AddNamespaceDeclaration("xr", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision");
		table16.AddNamespaceDeclaration("xr3", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3");
		table16.SetAttribute(new OpenXmlAttribute("xr", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision", "{E7790A95-046D-4AD7-B346-D90817E100DA}"));
		AutoFilter autoFilter15 = new AutoFilter();
		// The filter uses the same formula as the table range, so the filter buttons cover every
		// data row.
		autoFilter15.Reference = "A1:D" + Math.Max(_report.UpdatedOpenings.Count + 1, 2);
		autoFilter15.SetAttribute(new OpenXmlAttribute("xr", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision", "{9879E001-4194-406A-8CA6-828F3D6D5323}"));
		TableColumns tableColumns16 = new TableColumns();
		// `Count` must equal the number of `TableColumn` children appended below, which is four.
		// Their `Id` values run from 1 to 4 in column order.
		tableColumns16.Count = 4u;
		TableColumn tableColumn61 = new TableColumn();
		tableColumn61.Id = 1u;
		// Excel treats these names as the table's column headers and refers to columns by them in
		// structured references.
		tableColumn61.Name = "Element ID";
		tableColumn61.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", "{7F8F77BB-DB2F-4742-AAB8-8207B2E3B63D}"));
		TableColumn tableColumn62 = new TableColumn();
		tableColumn62.Id = 2u;
		tableColumn62.Name = "Door Number";
		tableColumn62.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", "{1A61ED77-C783-40E1-8D14-643D3D5C1520}"));
		TableColumn tableColumn63 = new TableColumn();
		tableColumn63.Id = 3u;
		tableColumn63.Name = "HW Set Value";
		tableColumn63.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", "{3A084D36-57AE-42FC-9F87-11E4C1B9FD58}"));
		TableColumn tableColumn64 = new TableColumn();
		tableColumn64.Id = 4u;
		tableColumn64.Name = "Previous Value";
		tableColumn64.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", "{D1B2A488-A395-4B9C-915A-ABB189ECCAD3}"));
		tableColumns16.Append(new OpenXmlElement[] { tableColumn61 });
		tableColumns16.Append(new OpenXmlElement[] { tableColumn62 });
		tableColumns16.Append(new OpenXmlElement[] { tableColumn63 });
		tableColumns16.Append(new OpenXmlElement[] { tableColumn64 });
		TableStyleInfo tableStyleInfo16 = new TableStyleInfo();
		// A built-in table style. Of its options, only row banding is switched on.
		tableStyleInfo16.Name = "TableStyleMedium2";
		tableStyleInfo16.ShowFirstColumn = false;
		tableStyleInfo16.ShowLastColumn = false;
		tableStyleInfo16.ShowRowStripes = true;
		tableStyleInfo16.ShowColumnStripes = false;
		// The children go in the schema order: the filter first, then the columns, then the style
		// info.
		table16.Append(new OpenXmlElement[] { autoFilter15 });
		table16.Append(new OpenXmlElement[] { tableColumns16 });
		table16.Append(new OpenXmlElement[] { tableStyleInfo16 });
		tableDefinitionPart2.Table = table16;
	}
}
