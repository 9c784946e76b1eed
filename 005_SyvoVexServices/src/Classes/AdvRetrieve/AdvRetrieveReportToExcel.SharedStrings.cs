/*
 * Builds the workbook's shared string table: sixteen fixed labels and headings first, then every
 * heading held in _names. The sheet builders address these entries only by their zero-based
 * position, written as the text of a CellValue. The order of the Append calls below is therefore
 * what ties each label to the cells that show it.
 */
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SyvoVex.Services.Classes.AdvRetrieve
{
    /// <summary>
    ///     Adv Retrieve Report Excel
    /// </summary>
    public partial class AdvRetrieveReportToExcel
    {
        // Generates content of sharedStringTablePart1.
        /// <summary>
        /// Generates the shared string table containing all text entries for the Adv Retrieve report.
        /// </summary>
        /// <param name="sharedStringTablePart1">The shared string table part where the content will be placed.</param>
        private void GenerateSharedStringTablePart1Content(SharedStringTablePart sharedStringTablePart1)
        {
            SharedStringTable sharedStringTable1 = new SharedStringTable() { Count = (UInt32Value)16U, UniqueCount = (UInt32Value)13U };

            // Index 0 labels summary row 2. Indices 1, 3 and 7 to 9 are the other summary labels,
            // in the order the summary rows use them.
            SharedStringItem sharedStringItem1 = new SharedStringItem();
            Text text1 = new Text() { Text = "Date of transaction:" };

            sharedStringItem1.Append(text1);

            SharedStringItem sharedStringItem2 = new SharedStringItem();
            Text text2 = new Text() { Text = "Braledor Project Name:" };

            sharedStringItem2.Append(text2);

            // Index 2 is the report title, shown alone in summary row 1 with the 14-point format.
            SharedStringItem sharedStringItem3 = new SharedStringItem();
            Text text3 = new Text() { Text = "BraledorData Transcation Report" };

            sharedStringItem3.Append(text3);

            SharedStringItem sharedStringItem4 = new SharedStringItem();
            Text text4 = new Text() { Text = "Submitted by:" };

            sharedStringItem4.Append(text4);

            // Indices 4 and 5 head columns A and B of both the Updated and Not Located sheets, and
            // index 6 heads column C of Not Located. Their texts must match the table column
            // names.
            SharedStringItem sharedStringItem5 = new SharedStringItem();
            Text text5 = new Text() { Text = "Element ID" };

            sharedStringItem5.Append(text5);

            SharedStringItem sharedStringItem6 = new SharedStringItem();
            Text text6 = new Text() { Text = "Door Number" };

            sharedStringItem6.Append(text6);

            SharedStringItem sharedStringItem7 = new SharedStringItem();
            Text text7 = new Text() { Text = "HW Set Value" };

            sharedStringItem7.Append(text7);

            SharedStringItem sharedStringItem8 = new SharedStringItem();
            Text text8 = new Text() { Text = "Active Model Name:" };

            sharedStringItem8.Append(text8);

            SharedStringItem sharedStringItem9 = new SharedStringItem();
            Text text9 = new Text() { Text = "Number of Openings Updated:" };

            sharedStringItem9.Append(text9);

            SharedStringItem sharedStringItem10 = new SharedStringItem();
            Text text10 = new Text() { Text = "Number of Openings Not Located:" };

            sharedStringItem10.Append(text10);

            // Index 10 labels every summary row for a schedule after the first.
            SharedStringItem sharedStringItem11 = new SharedStringItem();
            Text text11 = new Text() { Text = "" };

            sharedStringItem11.Append(text11);

            // Index 11 labels the first schedule row.
            SharedStringItem sharedStringItem12 = new SharedStringItem();
            Text text12 = new Text() { Text = "Schedules Selected:" };

            sharedStringItem12.Append(text12);

            SharedStringItem sharedStringItem13 = new SharedStringItem();
            Text text13 = new Text() { Text = "Previous Value" };

            sharedStringItem13.Append(text13);

            SharedStringItem sharedStringItem14 = new SharedStringItem();
            Text text14 = new Text() { Text = "Model Name" };

            sharedStringItem14.Append(text14);

            SharedStringItem sharedStringItem15 = new SharedStringItem();
            Text text15 = new Text() { Text = "Door Number" };

            sharedStringItem15.Append(text15);

            SharedStringItem sharedStringItem16 = new SharedStringItem();
            Text text16 = new Text() { Text = "HW Set Value" };

            sharedStringItem16.Append(text16);

            // The append order fixes the indices. Moving or inserting an item shifts every later
            // index, including the base 16 at which the parameter headings begin, so the numbers
            // in the sheet builders would have to change with it.
            sharedStringTable1.Append(sharedStringItem1);
            sharedStringTable1.Append(sharedStringItem2);
            sharedStringTable1.Append(sharedStringItem3);
            sharedStringTable1.Append(sharedStringItem4);
            sharedStringTable1.Append(sharedStringItem5);
            sharedStringTable1.Append(sharedStringItem6);
            sharedStringTable1.Append(sharedStringItem7);
            sharedStringTable1.Append(sharedStringItem8);
            sharedStringTable1.Append(sharedStringItem9);
            sharedStringTable1.Append(sharedStringItem10);
            sharedStringTable1.Append(sharedStringItem11);
            sharedStringTable1.Append(sharedStringItem12);
            sharedStringTable1.Append(sharedStringItem13);
            sharedStringTable1.Append(sharedStringItem14);
            sharedStringTable1.Append(sharedStringItem15);
            sharedStringTable1.Append(sharedStringItem16);

            // Headings are appended in _names order, so heading i gets index 16 + i, the value the
            // Updated sheet writes into its header cell. For example, the headings Width New Value
            // and Width Old Value become indices 16 and 17.
            foreach (var item in _names)
            {
                SharedStringItem sharedStringItem = new SharedStringItem();
                Text text = new Text { Text = item };
                sharedStringItem.Append(text);
                sharedStringTable1.Append(sharedStringItem);
            }

            sharedStringTablePart1.SharedStringTable = sharedStringTable1;
        }
    }
}
