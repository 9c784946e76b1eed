/*
 * Builds the Excel table definition for the report's updated-openings sheet, sizing the table and
 * its auto-filter from the report data. The column layout comes only from the first updated
 * opening: two fixed columns for element ID and door number, then a new-value and old-value pair
 * for each of that opening's parameter changes. The row range covers a header plus one row per
 * updated opening, and keeps at least one data row when the list is empty. ToTableColumnLetters
 * turns the column count into the letters used by both the table and filter ranges.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Spreadsheet = DocumentFormat.OpenXml.Spreadsheet;
using Excel = DocumentFormat.OpenXml.Office2013.Excel;

namespace SyvoVex.Services.Classes.AdvRetrieve
{
    public partial class AdvRetrieveReportToExcel
    {

        /// <summary>
        /// Source of the openings whose count and first entry's changes set the table's rows and
        /// columns; it must be assigned before the table part is generated.
        /// </summary>
        private AdvRetrieveReport _report;

        private void GenerateTableDefinitionPart2Content(TableDefinitionPart tableDefinitionPart2)
        {
            // Calculate the end column for the reference range based on data
            string endColumn = "B"; // Default for Element ID and Door Number

            if (_report.UpdatedOpenings.Any())
            {
                var firstOpening = _report.UpdatedOpenings.First();
                // Add 2 more columns for each parameter change (new value + old value)
                var parameterColumns = firstOpening.Changes.Count * 2;
                // For example, a first opening with 3 changes gives 2 + 6 = 8 columns, which ends
                // the range at "H".
                endColumn = ToTableColumnLetters(2 + parameterColumns);
            }

            var table2 = new Spreadsheet.Table() { Id = (UInt32Value)1U, Name = "Table1", DisplayName = "Table1" };
            // With no openings this gives "A1:B2"; with 5 openings the rows run from 1 to 6,
            // header included.
            table2.Reference = "A1:" + endColumn + Math.Max(_report.UpdatedOpenings.Count + 1, 2);
            table2.TotalsRowShown = false;
            // Marking the revision prefixes as ignorable lets readers that do not know those
            // namespaces skip the uid attributes.
            table2.MCAttributes = new MarkupCompatibilityAttributes() { Ignorable = "xr xr3" };
            table2.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            table2.AddNamespaceDeclaration("xr", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision");
            table2.AddNamespaceDeclaration("xr3", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3");
            table2.SetAttribute(new OpenXmlAttribute("xr", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision", "{E7790A95-046D-4AD7-B346-D90817E100DA}"));
            // A count of 2 covers only the two base columns and stands when there are no openings;
            // otherwise it is replaced below.
            var tableColumns2 = new Spreadsheet.TableColumns() { Count = (UInt32Value)2U };

            if (_report.UpdatedOpenings.Any())
            {
                var firstOpening = _report.UpdatedOpenings.First();
                // Create columns: 2 base (Element ID, Door Number) + 2 columns per parameter (New Value + Old Value)
                var totalColumns = 2 + (firstOpening.Changes.Count * 2);
                tableColumns2 = new Spreadsheet.TableColumns() { Count = (UInt32Value)(uint)totalColumns };
            }

            // Add base columns
            var tableColumn3 = new Spreadsheet.TableColumn() { Id = (UInt32Value)1U, Name = "Element ID" };
            tableColumn3.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", "{7F8F77BB-DB2F-4742-AAB8-8207B2E3B63D}"));
            var tableColumn4 = new Spreadsheet.TableColumn() { Id = (UInt32Value)2U, Name = "Door Number" };
            tableColumn4.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", "{1A61ED77-C783-40E1-8D14-643D3D5C1520}"));

            tableColumns2.Append(tableColumn3);
            tableColumns2.Append(tableColumn4);

            // Calculate the end column based on report data
            endColumn = "B"; // Default for Element ID and Door Number

            // Add parameter columns if there are changes
            if (_report.UpdatedOpenings.Any())
            {
                var firstOpening = _report.UpdatedOpenings.First();

                // Ids continue after the two base columns, and each change takes two in turn, so
                // the first change gets 3 and 4.
                UInt32Value columnId = 3U;
                foreach (var parameterChange in firstOpening.Changes)
                {
                    // Add "New Value" column for each parameter
                    var newValueColumn = new Spreadsheet.TableColumn()
                    {
                        Id = columnId++,
                        Name = GetNewValueColumnName(parameterChange)
                    };
                    // Each generated column gets a fresh uid, written with braces and in upper
                    // case like the fixed uids above.
                    newValueColumn.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", $"{{{System.Guid.NewGuid().ToString()}}}".ToUpper()));

                    // Add "Old Value" column for each parameter
                    var oldValueColumn = new Spreadsheet.TableColumn()
                    {
                        Id = columnId++,
                        Name = GetOldValueColumnName(parameterChange)
                    };
                    oldValueColumn.SetAttribute(new OpenXmlAttribute("xr3", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3", $"{{{System.Guid.NewGuid().ToString()}}}".ToUpper()));

                    tableColumns2.Append(newValueColumn);
                    tableColumns2.Append(oldValueColumn);
                }

                // Update end column calculation
                endColumn = ToTableColumnLetters(2 + firstOpening.Changes.Count * 2);
            }

            // Update reference range to match actual column count
            var autoFilter3 = new Spreadsheet.AutoFilter() { Reference = "A1:" + endColumn + Math.Max(_report.UpdatedOpenings.Count + 1, 2) };
            autoFilter3.SetAttribute(new OpenXmlAttribute("xr", "uid", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision", "{9879E001-4194-406A-8CA6-828F3D6D5323}"));
            var tableStyleInfo2 = new Spreadsheet.TableStyleInfo() { Name = "TableStyleMedium2", ShowFirstColumn = false, ShowLastColumn = false, ShowRowStripes = true, ShowColumnStripes = false };

            // The table's children are appended in the order the SpreadsheetML schema requires:
            // auto-filter, then columns, then style info.
            table2.Append(autoFilter3);
            table2.Append(tableColumns2);
            table2.Append(tableStyleInfo2);

            tableDefinitionPart2.Table = table2;
        }

        /// <summary>
        /// Converts a 1-based column number to letters with no zero digit, e.g. 28 gives remainder
        /// 1 ("B") and then 1 gives remainder 0 ("A"), so "AB"; zero or negative input returns an
        /// empty string.
        /// </summary>
        private static string ToTableColumnLetters(int columnNumber)
        {
            var letters = string.Empty;
            while (columnNumber > 0)
            {
                // Subtracting 1 first maps 1 to 26 onto "A" to "Z", so 26 yields "Z" rather than
                // rolling over to "AA".
                var remainder = (columnNumber - 1) % 26;
                letters = (char)('A' + remainder) + letters;
                columnNumber = (columnNumber - 1) / 26;
            }
            return letters;
        }
    }
}
