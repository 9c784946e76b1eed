/*
 * Tests room and door renumbering on a small plan that the constructor builds: three rooms of
 * different areas, four doors tied to them through FromRoom and ToRoom, a plan set as the active
 * view, and rules saved in the model. The tests drive RDNViewModel through its steps, or
 * RoomDoorSelectionViewModel with rules from PlanToolService.LoadRules, and read each door's
 * result through DOOR_NUMBER. DuplicateValuePreprocessor is configured through static properties,
 * so the constructor sets them again for each test.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using RDN;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Views.Models.PlanTools;
using Xunit;

namespace SyvoVex.Tests.RDR
{
    public class RoomDoorRenumberingTests
    {
        private readonly Document _doc = new Document("Clinic");
        private readonly UIApplication _app;
        private readonly Room _r101, _r102, _r103;
        private readonly FamilyInstance _d1, _d2, _d3, _d4;

        /// <summary>
        /// A plan with rooms 101 (largest), 102 and 103 (smallest); door 1 opens out of 101, door 2
        /// joins 101 and 102, door 3 opens out of 102 and door 4 out of 103, still marked "101"
        /// from an earlier numbering. The project keeps the rule room number + "-" + counter.
        /// </summary>
        public RoomDoorRenumberingTests()
        {
            LoggerService.Init();
            DuplicateSettings(true, IncrementingType.Alphabetic);
            var plan = _doc.Add(new ViewPlan { Name = "Level 1" });
            // The view models under test receive _app, whose active document is _doc with the plan
            // as the active view.
            _app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(_doc) { ActiveView = plan } };
            _r101 = AddRoom("101", "Office", 200);
            _r102 = AddRoom("102", "Storage", 100);
            _r103 = AddRoom("103", "Lab", 50);
            _d1 = AddDoor("D1", _r101, null);
            // Door 2 joins 101 (area 200) and 102 (area 100), so it takes 102's number when
            // renumbered.
            _d2 = AddDoor("D2", _r102, _r101);
            _d3 = AddDoor("D3", _r102, null);
            _d4 = AddDoor("101", _r103, null);
            // Each stored rule line pairs a number with a value after ';'. This rule set, room
            // number then '-' then a numerical counter, yields marks such as '102-1' in the
            // auto-apply test.
            RenumberingToolPersistanceSchema.Save(_doc, "RDR.config", string.Join(Environment.NewLine, "3;Number", "4;-", "5;Numerical"));
        }

        private Room AddRoom(string number, string name, double area)
        {
            var room = _doc.Add(new Room { Category = Category.GetCategory(_doc, BuiltInCategory.OST_Rooms), Area = area });
            room.AddParameter(BuiltInParameter.ROOM_NUMBER, "Number", StorageType.String, number);
            room.AddParameter(BuiltInParameter.ROOM_NAME, "Name", StorageType.String, name);
            room.AddParameter(BuiltInParameter.ROOM_AREA, "Area", StorageType.Double, area);
            return room;
        }

        private FamilyInstance AddDoor(string mark, Room from, Room to)
        {
            var door = _doc.Add(new FamilyInstance { Category = Category.GetCategory(_doc, BuiltInCategory.OST_Doors), FromRoom = from, ToRoom = to });
            door.AddParameter(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String, mark);
            return door;
        }

        /// <summary>
        /// AddDoor writes through ALL_MODEL_MARK but this helper reads through DOOR_NUMBER; the
        /// 'D2' read back unchanged in the preview test shows that both reach the same value.
        /// </summary>
        private static string Mark(Element door) => door.get_Parameter(BuiltInParameter.DOOR_NUMBER).AsString();

        /// <summary>
        /// Sets the static switches that decide whether a duplicate door number gets a postfix and
        /// which counter type the postfix uses, with '-' as its separator. A test that changes them
        /// leaves them changed until the next constructor run.
        /// </summary>
        private static void DuplicateSettings(bool append, IncrementingType type)
        {
            SyvoVex.Views.Models.PlanTools.RDR.DuplicateValuePreprocessor.IsEnabled = append;
            SyvoVex.Views.Models.PlanTools.RDR.DuplicateValuePreprocessor.PostfixBase = "-";
            SyvoVex.Views.Models.PlanTools.RDR.DuplicateValuePreprocessor.PostfixIncrementingType = type;
        }

        [Fact]
        public void AutoApplyRenumbersTheDoorsOfTheIncludedRoomsPostfixesADuplicateAndReportsTheChanges()
        {
            using var rdr = new RDNViewModel(_app, null, null, true, null);
            Assert.True(rdr.NextCommand.CanExecute(null));
            // The first MoveNext leaves the rules step for the exclude step. The next reaches the
            // step where AutoApplyCommand renumbers, and the last reaches the summary.
            rdr.MoveNext();

            // Room 103 is excluded, so door 4 keeps its "101", which door 1 then duplicates.
            Assert.Same(rdr.ExcludeRooms, rdr.StepViewModel);
            rdr.ExcludeRooms.ExcludeRoomsConfig.ExcludedRoomViewModels.Single(r => r.RoomName == "103 - Lab").IsExcluded = true;
            rdr.MoveNext();
            rdr.AutoApplyCommand.Execute(null);
            rdr.MoveNext();

            // A door is numbered after the smaller of its rooms; 101 is left with one door, so no counter.
            Assert.Equal(new[] { "101-A", "102-2", "102-1", "101" }, new[] { _d1, _d2, _d3, _d4 }.Select(Mark));
            Assert.Same(rdr.Summary, rdr.StepViewModel);
            // The changes are sorted so the check does not depend on their order; door 4 kept its
            // mark and is not listed.
            Assert.Equal(new[] { "D1>101-A", "D2>102-2", "D3>102-1" }, rdr.Summary.RvtChanges.MarkNumberChanges.Select(c => c.Prev + ">" + c.New).OrderBy(s => s));
        }

        [Fact]
        public void TheProjectsRulesComeBackUnderTheirStoredNameAndKeepIt()
        {
            // This save replaces the rules stored by the constructor, now under a new name.
            RenumberingToolPersistanceSchema.Save(_doc, "riverside-rdr", string.Join(Environment.NewLine, "3;Number", "4;.", "5;Alphabetical"));
            using var rdr = new RDNViewModel(_app, null, null, true, null);

            Assert.Equal("riverside-rdr", rdr.RulesSelection.RuleName);
            rdr.MoveNext();
            Assert.Equal("riverside-rdr", RenumberingToolPersistanceSchema.Load(_doc).RenumberingToolConfigFileName);
        }

        [Fact]
        public void CheckedDoorsOfTheShownRoomPreviewAnAlphabeticCounterAfterAPeriod()
        {
            var selection = new RoomDoorSelectionViewModel(_app, RDRSettings.GetDefaults()) { RvtChanges = new RvtChanges() };
            // Number, '.' and an alphabetical counter preview room 102's two checked doors as
            // 102.A and 102.B; a preview leaves the door's own mark, 'D2', unchanged.
            selection.RulesConfig = PlanToolService.LoadRules(new[] { "3;Number", "4;.", "5;Alphabetical" }, _doc);
            var room = selection.RoomDoors.Single(r => r.Number == "102");
            room.IsSelected = true;
            room.Doors.ForEach(d => d.IsChecked = true);

            Assert.Equal(new[] { "D2:102.B", "D3:102.A" }, selection.DoorDataViewModel.CheckedDoors.Select(d => d.Current + ":" + d.Rule).OrderBy(s => s));
            Assert.Equal("D2", Mark(_d2));
        }

        [Fact]
        public void ASingleDoorGetsTheCounterOnlyWhenTheSettingsAskForIt()
        {
            var settings = RDRSettings.GetDefaults();
            settings.ShowIncrementerForSingleDoor = true;
            var selection = new RoomDoorSelectionViewModel(_app, settings) { RvtChanges = new RvtChanges() };
            selection.RulesConfig = PlanToolService.LoadRules(new[] { "3;Number", "4;-", "5;Numerical" }, _doc);
            // Door 2 is counted under 102, so rooms 101 and 103 each have a single door, and
            // ShowIncrementerForSingleDoor still gives each of those doors counter 1.
            selection.DoorDataViewModel.AutoApplyAll();

            Assert.Equal(new[] { "101-1", "103-1" }, new[] { _d1, _d4 }.Select(Mark));
        }

        [Fact]
        public void OnAPlanWithoutDoorsTheDoorsOnlyModeTurnsOn()
        {
            var doc = new Document("Shell");
            var app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(doc) { ActiveView = doc.Add(new ViewPlan { Name = "Level 1" }) } };
            var selection = new RoomDoorSelectionViewModel(app, RDRSettings.GetDefaults()) { RvtChanges = new RvtChanges() };

            selection.RoomlessMode = true;

            Assert.True(selection.FilterByDoors);
            Assert.Equal(System.Windows.Visibility.Visible, selection.RoomlessModeVisibility);
        }

        [Fact]
        public void ATextRuleAndAMissingProjectParameterGiveTheTextAndNothing()
        {
            var settings = RDRSettings.GetDefaults();
            settings.ShowIncrementerForSingleDoor = true;
            var selection = new RoomDoorSelectionViewModel(_app, settings) { RvtChanges = new RvtChanges() };
            // '2;Client Name' refers to a project parameter the document lacks and adds nothing,
            // while '6;-' adds the text '-', so the marks equal those of the plain number, '-',
            // counter rule.
            selection.RulesConfig = PlanToolService.LoadRules(new[] { "2;Client Name", "3;Number", "6;-", "5;Numerical" }, _doc);
            selection.DoorDataViewModel.AutoApplyAll();

            Assert.Equal(new[] { "101-1", "103-1" }, new[] { _d1, _d4 }.Select(Mark));
        }

        [Fact]
        public void TheAlphabeticCounterGoesOnFromZZToAAA()
        {
            // Counting starts at A for 1: 26 is Z, 27 carries over to AA, 677 = 26×26 + 1 gives
            // ZA, 702 = 26×27 gives ZZ, and 703 is the first three-letter value, AAA.
            Assert.Equal(new[] { "Z", "AA", "ZA", "ZZ", "AAA" }, new[] { 26, 27, 677, 702, 703 }.Select(i => PlanToolService.GetIncrementerValue(IncrementingType.Alphabetic, i)));
        }

        [Fact]
        public void WithoutPostfixesADuplicateKeepsItsValueAndRevitKeepsTheWarning()
        {
            DuplicateSettings(false, IncrementingType.Alphabetic);
            var preprocessor = new SyvoVex.Views.Models.PlanTools.RDR.DuplicateValuePreprocessor();
            bool committed;
            using (var transaction = new Transaction(_doc, "Set Door Number Parameter"))
            {
                // The preprocessor under test is wrapped in Counting, so the test can read how
                // many failure messages remain after it has run.
                transaction.SetFailureHandlingOptions(transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new Counting(preprocessor, out var warnings)));
                transaction.Start();
                // Setting door 1 to '101' repeats door 4's mark, which raises the one duplicate
                // warning counted below.
                _d1.get_Parameter(BuiltInParameter.DOOR_NUMBER).Set("101");
                committed = transaction.Commit() == TransactionStatus.Committed;
                Assert.Equal(1, warnings[0]);
            }

            Assert.True(committed);
            Assert.False(preprocessor.ApplyDuplicatePostfixes(new[] { _d1.Id, _d4.Id }.ToList()));
            Assert.Equal(new[] { "101", "101" }, new[] { _d1, _d4 }.Select(Mark));
        }

        /// <summary>Counts the warnings left after the preprocessor under test.</summary>
        private class Counting : IFailuresPreprocessor
        {
            private readonly IFailuresPreprocessor _inner;
            /// <summary>
            /// A one-element array lets the constructor hand the count out through its out
            /// parameter and still fill it in later; an int out value would only be copied once.
            /// </summary>
            private readonly int[] _left = new int[1];
            public Counting(IFailuresPreprocessor inner, out int[] left) { _inner = inner; left = _left; }
            public FailureProcessingResult PreprocessFailures(FailuresAccessor accessor)
            {
                var result = _inner.PreprocessFailures(accessor);
                _left[0] = accessor.GetFailureMessages().Count;
                return result;
            }
        }

        [Fact]
        public void TurningTheExcludeStepOffIncludesEveryRoomAgainAndKeepsTheSettingsInTheModel()
        {
            using var rdr = new RDNViewModel(_app, null, null, false, null);
            rdr.RoomDoorSelection.ExcludeRoomsById(new() { [(int)_r103.Id.Value] = true });
            Assert.DoesNotContain(rdr.RoomDoorSelection.IncludedRoomDoors, r => r.Number == "103");

            rdr.RoomDoorSelection.ShowRoomsToExcludeStep = false;
            // Applying the settings with the exclude step off removes that step, brings back the
            // room excluded above, and stores the choice in the model's RDR settings.
            rdr.RoomDoorSelection.SettingsApplyCommand.Execute(null);

            Assert.Null(rdr.ExcludeRooms);
            Assert.Contains(rdr.RoomDoorSelection.IncludedRoomDoors, r => r.Number == "103");
            Assert.False(RDRSettingsPersistanceSchema.Load(_doc).ShowRoomsToExcludeStep);
        }

        [Fact]
        public void OnASheetThePickedPlanBecomesTheActiveView()
        {
            var plan = (View)_app.ActiveUIDocument.ActiveView;
            var sheet = _doc.Add(new ViewSheet { Name = "A101" });
            _doc.Add(new Viewport { SheetId = sheet.Id, ViewId = plan.Id });
            // The sheet holds a viewport of the plan, so OpenPlanViewModel has that plan to open
            // when the sheet is the active view.
            _app.ActiveUIDocument.ActiveView = sheet;

            var openPlan = new OpenPlanViewModel(_app.ActiveUIDocument);
            openPlan.OpenCommand.Execute(null);

            Assert.Same(plan, _app.ActiveUIDocument.ActiveView);
        }
    }
}
