/*
 * Exports Revit schedules to .xlsx through ExportScheduleWindowViewModel, either by driving its
 * select, save and settings steps as the window would, or by calling its static Export. Each
 * workbook is read back with ExcelService.ExcelToCSV, which gives one entry per sheet, keyed by
 * sheet name, with the rows as string arrays. Each test instance writes into its own temporary
 * folder, which the view model receives through a folder delegate.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Services;
using SyvoVex.Tests.Services;
using SyvoVex.Views.Models.OtherTools;
using Xunit;

namespace SyvoVex.Tests.OtherTools
{
    public class ExportSchedulesTests
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        // The door schedule (Mark, Width) and a second one of the marks only.
        private static ViewSchedule[] Schedules()
        {
            LoggerService.Init();
            var doors = ScheduleRulesTests.DoorSchedule();
            // The second schedule is created in the door schedule's own document inside a
            // transaction, so both schedules share one document.
            using var transaction = new Transaction(doors.Document, "Marks");
            transaction.Start();
            var marks = ViewSchedule.CreateSchedule(doors.Document, new ElementId(BuiltInCategory.OST_Doors));
            marks.Name = "Door Marks";
            marks.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
            transaction.Commit();
            return new[] { doors, marks };
        }

        [Fact]
        public void TwoPickedSchedulesExportedSeparatelyGiveTwoWorkbooksOfTheirHeadingsAndRows()
        {
            // The order matters. Next moves to the save step and SettingsCommand opens the
            // settings step. Back returns to the save step and carries the Separately choice with
            // it, and Save then writes one workbook per schedule, named after that schedule.
            var vm = new ExportScheduleWindowViewModel(Schedules(), () => _folder);
            vm.SelectStep.Schedules.ForEach(s => s.IsChecked = true);
            vm.NextCommand.Execute(null);
            vm.SaveStep.SettingsCommand.Execute(null);
            vm.SettingsStep.Separately = true;
            vm.BackCommand.Execute(null);
            vm.SaveCommand.Execute(null);

            Assert.Equal("Separate", vm.SaveStep.SelectedSettings);
            Assert.Equal(2, vm.ExportedFiles.Count);
            var doors = ExcelService.ExcelToCSV(Path.Combine(_folder, "Doors Schedule.xlsx")).Single().Value;
            Assert.Equal(new[] { "Mark", "Width" }, doors[0]);
            Assert.Equal(new[] { "D3", "900" }, doors[2]);
            var marks = ExcelService.ExcelToCSV(Path.Combine(_folder, "Door Marks.xlsx")).Single();
            Assert.Equal("Door Marks", marks.Key);
            Assert.Equal(new[] { "Mark" }, marks.Value[0]);
            // Five rows: the Mark heading and four more.
            Assert.Equal(5, marks.Value.Count);
        }

        [Theory]
        [InlineData("Combined", "Project1 Schedules.xlsx")]
        [InlineData("By Category", "Doors.xlsx")]
        public void CombinedAndByCategoryPutBothSchedulesIntoOneWorkbook(string settings, string file)
        {
            // Both settings give a single file with the name from InlineData, and its sheets keep
            // the order in which the schedules were passed.
            var files = ExportScheduleWindowViewModel.Export(Schedules(), settings, _folder);

            Assert.Equal(Path.Combine(_folder, file), Assert.Single(files));
            Assert.Equal(new[] { "Doors Schedule", "Door Marks" }, ExcelService.ExcelToCSV(files[0]).Select(s => s.Key));
        }

        [Fact]
        public void ClosingTheSettingsKeepsTheChoiceOnlyThroughBack()
        {
            var vm = new ExportScheduleWindowViewModel(Schedules(), () => _folder);
            vm.NextCommand.Execute(null);
            vm.SaveStep.SettingsCommand.Execute(null);
            vm.SettingsStep.ByCategory = true;
            // A choice made in the settings step leaves the save step's Combined default in place
            // until Back carries the choice over.
            Assert.Equal("Combined", vm.SaveStep.SelectedSettings);
            vm.BackCommand.Execute(null);
            Assert.Equal("By Category", vm.SaveStep.SelectedSettings);
            Assert.Same(vm.SaveStep, vm.CurrentStep);
        }
    }
}
