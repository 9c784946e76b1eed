/*
 * Builds a three-door schedule and checks what ScheduleService reads from it: which elements sit
 * on a grouped row, the row count and grand total, and the heading and body cells of the exported
 * table. DoorSchedule is also used by WebServiceTests to produce an Excel file, so its doors,
 * fields and sort order fix the values that both files assert.
 */
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Services;
using Xunit;

namespace SyvoVex.Tests.Services
{
    public class ScheduleRulesTests
    {
        // Doors D1, D2 (800) and D3 (900) in a schedule of marks and widths; grouped by width when not itemized.
        internal static ViewSchedule DoorSchedule(bool itemized = true)
        {
            var doc = new Document();
            foreach (var (mark, width) in new[] { ("D1", "800"), ("D2", "800"), ("D3", "900") })
            {
                var door = doc.Add(new FamilyInstance { Category = Category.GetCategory(doc, BuiltInCategory.OST_Doors) });
                door.AddParameter(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String, mark);
                door.AddParameter(BuiltInParameter.DOOR_WIDTH, "Width", StorageType.String, width);
            }
            using var transaction = new Transaction(doc, "Door schedule");
            transaction.Start();
            // The schedule is created inside the transaction, and the fields, sort and itemized
            // flag are set before Commit, so callers get a finished schedule.
            var schedule = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Doors));
            schedule.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
            var widthField = schedule.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.DOOR_WIDTH));
            // Sorting by width in descending order puts the 900 door first. Itemized, the body
            // reads D3, D1, D2; not itemized, the two 800 doors share one row.
            schedule.Definition.AddSortGroupField(new ScheduleSortGroupField(widthField.FieldId, ScheduleSortOrder.Descending));
            schedule.Definition.IsItemized = itemized;
            transaction.Commit();
            return schedule;
        }

        [Fact]
        public void ElementsOnAGroupedRowAreFoundAndTheModelIsLeftAsItWas()
        {
            LoggerService.Init();
            var schedule = DoorSchedule(itemized: false);

            // Row 3 must hold the grouped 800 doors. Their marks are sorted before comparing, so
            // the lookup may return D1 and D2 in either order.
            var elements = ScheduleService.GetElementsOnScheduleRow(schedule, 3);

            Assert.Equal(new[] { "D1", "D2" }, elements.Select(e => e.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString()).OrderBy(m => m));
            // Looking up a row must leave the model as it was: still three family instances, and
            // the schedule still not itemized afterwards.
            Assert.Equal(3, new FilteredElementCollector(schedule.Document).OfClass(typeof(FamilyInstance)).GetElementCount());
            Assert.Equal(4, ScheduleService.GetNumberOfRows(schedule));
            // The grand total counts all three doors, even though D1 and D2 share one row.
            Assert.Equal(3, ScheduleService.GetGrandTotal(schedule));
            Assert.False(schedule.Definition.IsItemized);
        }

        [Fact]
        public void ScheduleTableDataHoldsHeadingsAndRowsInTheScheduleOrder()
        {
            var data = ScheduleService.ScheduleToTableData(DoorSchedule()).Data;

            Assert.Equal(new[] { "Mark", "Width" }, new[] { data[0, 0], data[0, 1] });
            // Row 0 holds the headings and row 1 is not checked. The doors start at row 2, in
            // descending width order.
            Assert.Equal(new[] { "D3", "D1", "D2" }, new[] { data[2, 0], data[3, 0], data[4, 0] });
        }
    }
}
