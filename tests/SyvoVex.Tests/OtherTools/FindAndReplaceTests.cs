/*
 * Tests the find-and-replace view model on door Mark values. Doors builds a document of doors,
 * each with a string Mark parameter. FindAndReplace wires a CategoryParameterControlViewModel to
 * the view model's applied handlers and picks Doors and Mark as a user would, so matches come only
 * from that parameter. The tests cover Replace All and single Replace, undo and redo, rolling back
 * a surrounding TransactionGroup, and the match-case, whole-word and selection filters.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Views.Models.OtherTools;
using SyvoVex.Views.Models.OtherTools.FindAndReplace;
using Xunit;

namespace SyvoVex.Tests.OtherTools
{
    public class FindAndReplaceTests
    {
        private static (Document, List<FamilyInstance>) Doors(params string[] marks)
        {
            LoggerService.Init();
            var doc = new Document();
            var doors = marks.Select(mark =>
            {
                var door = doc.Add(new FamilyInstance { Category = Category.GetCategory(doc, BuiltInCategory.OST_Doors), Symbol = doc.Add(new FamilySymbol()) });
                door.AddParameter(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String, mark);
                return door;
            }).ToList();
            return (doc, doors);
        }

        // The window's Apply on the door category's Mark parameter.
        private static FindAndReplaceViewModel FindAndReplace(Document doc, string findText, string replaceText = null)
        {
            var vm = new FindAndReplaceViewModel(doc) { FindText = findText, ReplaceText = replaceText };
            // The control model gets the view model's own handlers, so applying a category and
            // parameter in it reaches the view model.
            vm.CategoryParameterControlModel = new CategoryParameterControlViewModel(doc.Settings.Categories.Cast<Category>().ToList(), new RevitDocService(doc), vm.CategoriesAppliedHandler, vm.RemoveAppliedHandler);
            var row = vm.CategoryParameterControlModel.CategoryParameterItems[0];
            row.SelectedCategory = row.Categories.Single(c => c.Name == "Doors");
            // CategorySelected is called after the category is picked and before the parameter is,
            // the order a user follows in the window.
            vm.CategoryParameterControlModel.CategorySelected(row.Index);
            row.SelectedParameter = "Mark";
            vm.CategoryParameterControlModel.ApplyCommand.Execute(null);
            return vm;
        }

        private static string[] Marks(IEnumerable<Element> doors) => doors.Select(d => d.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString()).ToArray();

        [Fact]
        public void ReplaceAllChangesTheMarksAndUndoRedoAndTheGroupRollBackFollow()
        {
            var (doc, doors) = Doors("DR-101", "DR-102", "DR-103");
            // The test opens the group around the view model's own edits; rolling it back must
            // restore the original marks even after undo and redo.
            using var group = new TransactionGroup(doc, "Find And Replace");
            group.Start();
            var vm = FindAndReplace(doc, "DR-", "D-");

            vm.FindAllCommand.Execute(null);
            Assert.Equal(3, vm.Matches.Count());
            vm.ReplaceAllCommand.Execute(null);
            Assert.Equal(new[] { "D-101", "D-102", "D-103" }, Marks(doors));
            Assert.Empty(vm.Matches);

            vm.UndoCommand.Execute(null);
            Assert.Equal(new[] { "DR-101", "DR-102", "DR-103" }, Marks(doors));
            vm.RedoCommand.Execute(null);
            Assert.Equal(new[] { "D-101", "D-102", "D-103" }, Marks(doors));

            group.RollBack();
            Assert.Equal(new[] { "DR-101", "DR-102", "DR-103" }, Marks(doors));
        }

        [Fact]
        public void FindSelectsTheNextMatchAndReplaceChangesOnlyIt()
        {
            var (doc, doors) = Doors("DR-1 DR-2", "DR-3");
            var vm = FindAndReplace(doc, "DR", "X");

            vm.FindCommand.Execute(null);
            vm.FindCommand.Execute(null);
            // 'DR-1 DR-2' has 'DR' at index 0 and index 5, so the second Find selects the
            // occurrence at index 5 of the same value.
            Assert.Equal(("DR-1 DR-2", 5), (vm.SelectedMatch.Context, vm.SelectedMatch.StartIndex));
            vm.ReplaceCommand.Execute(null);
            // Replace changes only the selected occurrence and leaves the first 'DR' of the same
            // value alone.
            Assert.Equal(new[] { "DR-1 X-2", "DR-3" }, Marks(doors));

            vm.ReplaceAllCommand.Execute(null);
            Assert.Equal(new[] { "X-1 X-2", "X-3" }, Marks(doors));
            vm.UndoCommand.Execute(null);
            vm.RedoCommand.Execute(null);
            Assert.Equal(new[] { "X-1 X-2", "X-3" }, Marks(doors));
        }

        [Fact]
        public void MatchCaseWholeWordAndSelectionScopeNarrowTheMatches()
        {
            var (doc, doors) = Doors("DR-101", "dr-102", "XDR-103");
            var vm = FindAndReplace(doc, "DR");

            // Case is ignored by default, so all three marks match.
            Assert.Equal(3, vm.FindMatches().Count());
            vm.MatchCase = true;
            // MatchCase drops 'dr-102', and 'XDR-103' stays because a match may begin inside a
            // word.
            Assert.Equal(new[] { "DR-101", "XDR-103" }, vm.FindMatches().Select(m => m.Context));
            vm.MatchCase = false;
            vm.MatchWholeWord = true;
            // With MatchWholeWord, 'XDR-103' drops out because 'DR' sits inside 'XDR'. '-' counts
            // as a word break, so 'DR-101' and 'dr-102' stay, and case is ignored again.
            Assert.Equal(new[] { "DR-101", "dr-102" }, vm.FindMatches().Select(m => m.Context));
            vm.SearchScope = SearchScope.Selection;
            vm.SelectedElementIds = new List<ElementId> { doors[1].Id };
            // Selection scope keeps only the matches in elements listed in SelectedElementIds.
            Assert.Equal(new[] { "dr-102" }, vm.FindMatches().Select(m => m.Context));
        }
    }
}
