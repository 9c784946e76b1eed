/*
 * Tests the schedule editor grid model against the in-memory door model built by
 * ScheduleRulesTests.DoorSchedule. Each test opens the editor through OpenEditor, edits cells or
 * filters through the grid, and then checks the door parameters, the rows on the current page and
 * the changes held by ScheduleEditorChangesManager.Instance. That manager is one shared object
 * across tests, so OpenEditor resets it before building the window model. Report tests also
 * register the original schedule ids as opened before they build the workbook. The small helpers
 * find doors and read marks, both from the model and from the grid's page rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes.ScheduleEditor;
using SyvoVex.Services.Common;
using SyvoVex.Tests.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor;
using SyvoVex.Views.PlanTools.ScheduleEditor;
using Xunit;

namespace SyvoVex.Tests.ScheduleEditor
{
    public class ScheduleEditorTests
    {
        /// <summary>
        /// Overload for tests that do not need the wrappers, which it discards.
        /// </summary>
        private static ScheduleEditorGridViewModel OpenEditor(ViewSchedule schedule, params ViewSchedule[] others) => OpenEditor(out _, schedule, others);

        // The editor as the command opens it: a working copy of each chosen schedule in the window's view model; the
        // first schedule is the main one, the list holds the others and then it.
        private static ScheduleEditorGridViewModel OpenEditor(out List<ViewScheduleWrapper> wrappers, ViewSchedule schedule, params ViewSchedule[] others)
        {
            LoggerService.Init();
            // Reset runs first, so changes recorded by an earlier test cannot appear in this
            // test's asserts on Changes.
            ScheduleEditorChangesManager.Reset();
            // Each wrapper pairs the original schedule with a working copy from
            // ScheduleService.CopySchedule; DeleteTemporaryCopies later removes these copies.
            ViewScheduleWrapper Wrap(ViewSchedule s) => new ViewScheduleWrapper { OriginalSchedule = s, Copy = ScheduleService.CopySchedule(s) };
            var wrapper = Wrap(schedule);
            // For OpenEditor(out w, a, b), w is [wrapper of b, wrapper of a]; the report sheets in
            // the second test follow this order.
            wrappers = others.Select(Wrap).Append(wrapper).ToList();
            return new ScheduleEditorWindowViewModel(wrapper, wrappers, null, new ViewService()).EditorGridModel;
        }

        // Another schedule of the doors: their marks and widths, showing the doors of one width.
        private static ViewSchedule DoorScheduleOfWidth(Document doc, string width)
        {
            // Creating and changing a schedule needs an open transaction, which the using
            // statement disposes after Commit.
            using var t = new Transaction(doc, "Door schedule");
            t.Start();
            var schedule = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Doors));
            // The name becomes the report sheet name, as "Doors 800" and "Doors 900" below.
            schedule.Name = $"Doors {width}";
            schedule.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
            var widthField = schedule.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.DOOR_WIDTH));
            // The filter compares the width as text, so "800" keeps D1 and D2 and "900" keeps D3
            // in the base model.
            schedule.Definition.AddFilter(new ScheduleFilter(widthField.FieldId, ScheduleFilterType.Equal, width));
            t.Commit();
            return schedule;
        }

        private static string Mark(Element door) => door.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();

        private static IEnumerable<Element> Doors(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).ToElements();

        /// <summary>
        /// Single throws when no door, or more than one door, carries the mark, so a lookup of
        /// "D30" also checks that exactly one door was renamed.
        /// </summary>
        private static Element Door(Document doc, string mark) => Doors(doc).Single(d => Mark(d) == mark);

        /// <summary>
        /// Reads only the rows of the current page, from each DataRowView's "Mark" column.
        /// </summary>
        private static string[] ShownMarks(ScheduleEditorGridViewModel grid) => grid.PageViewData.Cast<System.Data.DataRowView>().Select(r => (string)r["Mark"]).ToArray();

        [Fact]
        public void TwoEditedValuesAreWrittenToTheDoorsAndReported()
        {
            var schedule = ScheduleRulesTests.DoorSchedule();
            var doc = schedule.Document;
            var grid = OpenEditor(schedule);
            // The base doors appear as D3, D1, D2, and row indices below count from 0 in this
            // order.
            Assert.Equal(new[] { "D3", "D1", "D2" }, ShownMarks(grid));

            // The tuple is (column, row, value), where column 1 is Mark and column 2 is Width, so
            // this line renames D3 and the next sets D1's width.
            grid.OnUpdateCellValue(null, new ScheduleEditorGridCellUpdateEventArgs(Tuple.Create(1, 0, (object)"D30")));
            grid.OnUpdateCellValue(null, new ScheduleEditorGridCellUpdateEventArgs(Tuple.Create(2, 1, (object)"850")));

            Assert.Equal("D30", Mark(Door(doc, "D30")));
            Assert.Equal("850", Door(doc, "D1").get_Parameter(BuiltInParameter.DOOR_WIDTH).AsString());
            // Sorting in descending order makes the check independent of recording order: "D3>D30"
            // sorts before "800>850" because 'D' ranks above '8'.
            Assert.Equal(new[] { "D3>D30", "800>850" },
                ScheduleEditorChangesManager.Instance.Changes.Select(c => c.OldValue + ">" + c.NewValue).OrderByDescending(c => c));
            // PrepareReport fills grid.Changes, and the report cells give the new value followed
            // by "(was old)".
            grid.PrepareReport();
            Assert.True(grid.Changes.IsComplete());
            var report = grid.Changes.ChangesAsTableData().Data.Cast<string>().ToList();
            Assert.Contains("D30 (was D3)", report);
            Assert.Contains("850 (was 800)", report);
        }

        [Fact]
        public void WithTwoSchedulesTheRowsOfBothAreEditedAndClosingDeletesTheCopiesAndMakesTheReport()
        {
            var doc = ScheduleRulesTests.DoorSchedule().Document;
            // Counts schedules before the two width schedules exist, so the count after the copies
            // are deleted can be compared with it.
            int schedules = new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).GetElementCount();
            var grid = OpenEditor(out var wrappers, DoorScheduleOfWidth(doc, "800"), DoorScheduleOfWidth(doc, "900"));
            // Registers both originals as opened in the shared manager; the report below then
            // holds a sheet for each of them.
            foreach (var wrapper in wrappers)
                ScheduleEditorChangesManager.Instance.OpenedScheduleIds.Add(wrapper.OriginalSchedule.Id.GetIntValue());
            // The main 800 schedule's rows (D1, D2) come before the other schedule's D3.
            Assert.Equal(new[] { "D1", "D2", "D3" }, ShownMarks(grid));

            // Column 1, row 2 is D3 here, so D3 becomes D30.
            grid.OnUpdateCellValue(null, new ScheduleEditorGridCellUpdateEventArgs(Tuple.Create(1, 2, (object)"D30")));
            Assert.Equal("D30", Mark(Door(doc, "D30")));

            // Only the working copies are removed, which leaves the earlier count plus the two
            // width schedules.
            Commands.ScheduleEditorCommand.DeleteTemporaryCopies(doc, grid.MainWrapper, wrappers);
            Assert.Equal(schedules + 2, new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).GetElementCount());
            using var report = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(ScheduleEditorChangesManager.Instance.PrepareReport(doc), false);
            // The per-schedule sheets follow the wrapper order (other, then main) and come before
            // the three summary sheets.
            Assert.Equal(new[] { "Doors 900", "Doors 800", "Edit Summary", "All edits", "Not in schedule edits" },
                report.WorkbookPart.Workbook.Sheets.Cast<DocumentFormat.OpenXml.Spreadsheet.Sheet>().Select(sheet => sheet.Name.Value));
        }

        [Fact]
        public void TheReportIsMadeWhenAnEditedDoorAndAnOpenedScheduleAreGone()
        {
            var doc = ScheduleRulesTests.DoorSchedule().Document;
            var wide = DoorScheduleOfWidth(doc, "900");
            var grid = OpenEditor(out var wrappers, DoorScheduleOfWidth(doc, "800"), wide);
            foreach (var wrapper in wrappers)
                ScheduleEditorChangesManager.Instance.OpenedScheduleIds.Add(wrapper.OriginalSchedule.Id.GetIntValue());
            grid.OnUpdateCellValue(null, new ScheduleEditorGridCellUpdateEventArgs(Tuple.Create(1, 2, (object)"D30")));
            Commands.ScheduleEditorCommand.DeleteTemporaryCopies(doc, grid.MainWrapper, wrappers);
            // Removes the renamed door and the 900 schedule after the edit is recorded; the All
            // edits row is still expected, so it comes from the recorded change.
            using (var t = new Transaction(doc, "Delete"))
            {
                t.Start();
                doc.Delete(Door(doc, "D30").Id);
                doc.Delete(wide.Id);
                t.Commit();
            }

            // ExcelToCSV yields pairs of sheet name and rows, and only the "All edits" sheet is
            // searched.
            var allEdits = ExcelService.ExcelToCSV(ScheduleEditorChangesManager.Instance.PrepareReport(doc)).Single(s => s.Key == "All edits").Value;

            Assert.Contains(allEdits, row => row.Contains("D3") && row.Contains("D30"));
        }

        [Fact]
        public void ReadOnlyParametersAreNotEditedAndTheCellEditIsCancelled()
        {
            var schedule = ScheduleRulesTests.DoorSchedule();
            // Every door's width becomes read-only before the editor opens.
            foreach (var door in Doors(schedule.Document))
                door.get_Parameter(BuiltInParameter.DOOR_WIDTH).IsReadOnly = true;
            var grid = OpenEditor(schedule);
            // Column 2 (Width), row 0.
            var args = new ScheduleEditorGridCellUpdateEventArgs(Tuple.Create(2, 0, (object)"1000"));

            grid.OnUpdateCellValue(null, args);

            // Cancel tells the grid to drop the typed value, and no change is recorded.
            Assert.True(args.Cancel);
            Assert.Empty(ScheduleEditorChangesManager.Instance.Changes);
        }

        [Fact]
        public void ColumnAndRevitFiltersChooseTheShownRows()
        {
            var schedule = ScheduleRulesTests.DoorSchedule();
            using (var t = new Transaction(schedule.Document, "Filter"))
            {
                t.Start();
                // Filtering the field at index 1 to "800" keeps D1 and D2.
                schedule.Definition.AddFilter(new ScheduleFilter(schedule.Definition.GetFieldId(1), ScheduleFilterType.Equal, "800"));
                t.Commit();
            }
            var grid = OpenEditor(schedule);
            Assert.Equal(new[] { "D1", "D2" }, ShownMarks(grid));
            // GrandTotal is 3 while only two rows are shown, so it counts doors that the Revit
            // filter hides.
            Assert.Equal(3, grid.GrandTotal);

            // A column filter on column 1 (Mark) with the text "2" keeps only D2 of the two shown
            // rows.
            grid.ApplyFilter(1, "2");
            Assert.Equal(new[] { "D2" }, ShownMarks(grid));

            // Clearing the column filters and then refreshing with an empty Revit filter list
            // brings back all three doors.
            grid.ClearFilters();
            grid.RefreshFilters(new List<RevitFilterViewModel>());
            Assert.Equal(new[] { "D3", "D1", "D2" }, ShownMarks(grid));
        }

        [Fact]
        public void EachChosenScheduleKeepsItsOwnRevitFilters()
        {
            var doc = ScheduleRulesTests.DoorSchedule().Document;
            var grid = OpenEditor(DoorScheduleOfWidth(doc, "800"), DoorScheduleOfWidth(doc, "900"));

            // The other schedule's filter unchecked: it shows every door, the main one still those of 800.
            grid.RefreshFilters(new RevitFiltersViewModel(new[] { grid.MainWrapper.OriginalSchedule }).FilterViewModels.ToList());

            // The two main rows plus the other schedule's three unfiltered rows make five.
            Assert.Equal(new[] { "D1", "D2", "D1", "D2", "D3" }, ShownMarks(grid));
        }

        [Fact]
        public void RowsAreShownInPagesAndMultiEditWritesTheCheckedRowsOnly()
        {
            var schedule = ScheduleRulesTests.DoorSchedule();
            var doc = schedule.Document;
            using (var t = new Transaction(doc, "More doors"))
            {
                t.Start();
                // Adds 22 doors, D4 to D25, for 25 in all; each gets a mark and a width, which
                // become the grid columns.
                for (int i = 4; i <= 25; i++)
                {
                    var door = doc.Add(new FamilyInstance { Category = Category.GetCategory(doc, BuiltInCategory.OST_Doors) });
                    door.AddParameter(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String, $"D{i}");
                    door.AddParameter(BuiltInParameter.DOOR_WIDTH, "Width", StorageType.String, "700");
                }
                t.Commit();
            }
            var grid = OpenEditor(schedule);
            // A page holds 20 rows by default, so the first page is full.
            Assert.Equal(20, grid.PageViewData.Count);

            // Page two holds the remaining 25 - 20 = 5 rows.
            grid.PagingViewModel.ForwardCommand.Execute(null);
            Assert.Equal(5, grid.PageViewData.Count);
            Assert.Equal("|  21 - 25 OF 25 ITEMS", grid.PagingViewModel.PageInfoContent);

            // CheckRow indices refer to the current page, and the multi-edit writes column 2 to
            // the checked rows only, so exactly two doors become 650.
            grid.CheckRow(0);
            grid.CheckRow(1);
            grid.OnUpdateColumnsValues(new List<Tuple<int, object>> { Tuple.Create(2, (object)"650") });
            Assert.Equal(2, Doors(doc).Count(d => d.get_Parameter(BuiltInParameter.DOOR_WIDTH).AsString() == "650"));
            // AllRowsChecked is null when some rows are checked and others are not.
            Assert.Null(grid.AllRowsChecked);
        }

        [Fact]
        public void ThePageRangeFollowsTheChosenNumberOfRowsPerPage()
        {
            var schedule = ScheduleRulesTests.DoorSchedule();
            var doc = schedule.Document;
            using (var t = new Transaction(doc, "More doors"))
            {
                t.Start();
                // Adds 9 doors, D4 to D12, for 12 in all.
                for (int i = 4; i <= 12; i++)
                {
                    var door = doc.Add(new FamilyInstance { Category = Category.GetCategory(doc, BuiltInCategory.OST_Doors) });
                    door.AddParameter(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String, $"D{i}");
                    door.AddParameter(BuiltInParameter.DOOR_WIDTH, "Width", StorageType.String, "700");
                }
                t.Commit();
            }
            var grid = OpenEditor(schedule);

            // Setting the page size pages the rows again at once: 12 rows at 5 per page start with
            // rows 1 - 5.
            grid.PagingViewModel.NumberOfRecordsSelectedItem = 5;

            Assert.Equal(5, grid.PageViewData.Count);
            Assert.Equal("|  1 - 5 OF 12 ITEMS", grid.PagingViewModel.PageInfoContent);
        }

        [Fact]
        public void ASavedTableRestoresItsColumnsAndFilters()
        {
            var schedule = ScheduleRulesTests.DoorSchedule();
            var grid = OpenEditor(schedule);
            // The Mark column is found by its parameter name, not its position.
            var mark = grid.Columns.First(c => c.RvtParameter?.Definition.Name == "Mark");
            var layout = new ScheduleEditorLayout { Name = "Marks" };
            // The column entry and the filter entry are both keyed by GetLayoutFieldId, so
            // ApplyLayout can match them to the Mark column.
            layout.ColumnSettings.CheckedFieldIds.Add(new ScheduleEditorSettingFieldInfo { FieldId = ScheduleEditorGridViewModel.GetLayoutFieldId(mark), IsScheduled = true });
            layout.ColumnSettings.FilterSettings.Add(new ScheduleEditorFilterInfo { FieldId = ScheduleEditorGridViewModel.GetLayoutFieldId(mark), IsScheduled = true, FilterExpression = "D1" });

            // Shows only the Mark column, keeps the rows matching "D1" and records the layout as
            // the current table.
            grid.ApplyLayout(layout);

            Assert.Equal(new[] { mark }, grid.GetVisibleColumns());
            Assert.Equal(new[] { "D1" }, ShownMarks(grid));
            Assert.Same(layout, grid.CurrentLoadedTable);
        }

        [Fact]
        public void ASavedTableOpensItsSchedulesOrElseTheSchedulesOfItsCategory()
        {
            LoggerService.Init();
            var schedule = ScheduleRulesTests.DoorSchedule();
            // The selection view model reads schedules from the active UI document.
            var app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(schedule.Document) };
            var selection = new SelectScheduleViewModel(app, new ViewService());
            // The door category id as an int, the form the layout's CategoryId takes.
            int doors = new ElementId(BuiltInCategory.OST_Doors).GetIntValue();

            // A layout whose id list holds the schedule selects it directly, and the schedule
            // choice is turned off.
            selection.SelectedTable = new ScheduleTableViewModel(selection, new ScheduleEditorLayout { ScheduleIds = new List<int> { schedule.Id.GetIntValue() }, CategoryId = -1 });
            Assert.Equal(new[] { schedule }, selection.SelectedSchedules);
            Assert.False(selection.SchedulesEnabled);

            // With another id list and the door category id, the same door schedule is still
            // chosen.
            selection.SelectedTable = new ScheduleTableViewModel(selection, new ScheduleEditorLayout { ScheduleIds = new List<int> { 12345 }, CategoryId = doors });
            Assert.Equal(new[] { schedule }, selection.SelectedSchedules);

            // Clearing the table clears both the schedule list and the single selection.
            selection.SelectedTable = null;
            Assert.Empty(selection.SelectedSchedules);
            Assert.Null(selection.SelectedSchedule);
        }
    }
}
