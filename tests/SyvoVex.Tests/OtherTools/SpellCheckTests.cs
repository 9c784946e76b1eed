/*
 * Runs the spell-check view model over the Comments values of doors in an in-memory document, with
 * a custom dictionary kept in a temporary .lex file. The tests check how Change, Change All,
 * Ignore, Ignore All, Add, Undo and Redo move through the reported words and write corrected
 * values back to the parameters. Run builds a fresh view model each time over the same document
 * and dictionary file, so a later Run sees the words that an earlier one added.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Models.Tools.OtherTools;
using SyvoVex.Services;
using SyvoVex.Views.Models.OtherTools.SpellChecker;
using Xunit;

namespace SyvoVex.Tests.OtherTools
{
    public class SpellCheckTests
    {
        private readonly Document _doc = new Document();
        private readonly string _customDictionary = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lex");

        private Parameter Door(string comment)
        {
            var door = _doc.Add(new FamilyInstance { Category = Category.GetCategory(_doc, BuiltInCategory.OST_Doors) });
            // The parameter is returned so a test can read its value after a command has changed
            // it.
            return door.AddParameter(new InternalDefinition("Comments"), StorageType.String, new ElementId(5001), comment);
        }

        private SpellCheckViewModel Run()
        {
            LoggerService.Init();
            // Only the door category is checked, passed as the int value of OST_Doors.
            var vm = new SpellCheckViewModel(_doc, new[] { (int)BuiltInCategory.OST_Doors }, new SpellCheckDictionary(_customDictionary));
            vm.Run();
            return vm;
        }

        [Fact]
        public void AMisspeltWordInADoorCommentIsFoundAndCorrected()
        {
            var comment = Door("Frame recieved damaged");
            // The correctly spelt second door gives nothing to report, so only one item comes
            // back.
            Door("Frame received");

            var vm = Run();

            var item = Assert.Single(vm.SpellCheckItems);
            Assert.Equal("recieved", item.SpellErrorWord.Word);
            Assert.Contains("received", item.Suggestions);
            vm.SelectedSuggestion = "received";
            vm.ChangeCommand.Execute(null);
            Assert.Equal("Frame received damaged", comment.AsString());
            Assert.Null(vm.CurrentSpellCheckItem);

            vm.UndoCommand.Execute(null);
            Assert.Equal("Frame recieved damaged", comment.AsString());
        }

        [Fact]
        public void ChangeAllCorrectsEveryValueWithTheWordAndCapitalsGetCapitalSuggestions()
        {
            var first = Door("Hinges recieved");
            var second = Door("Closer recieved late");
            Door("LOCK RECIEVED");

            var vm = Run();

            // Items come one per door in the order the doors were added, so the all-capitals word
            // is the third item, and its suggestions are in capitals.
            Assert.Contains("RECEIVED", vm.SpellCheckItems[2].Suggestions);
            vm.SelectedSuggestion = "received";
            vm.ChangeAllCommand.Execute(null);
            // Change All rewrites the two lower-case values with the chosen suggestion, and the
            // check then moves on to the all-capitals item as the current one.
            Assert.Equal(new[] { "Hinges received", "Closer received late" }, new[] { first.AsString(), second.AsString() });
            Assert.Same(vm.SpellCheckItems[2], vm.CurrentSpellCheckItem);
        }

        [Fact]
        public void AWordAddedToTheCustomDictionaryIsNoLongerReported()
        {
            Door("Braledor hinge");
            Door("Braledor frame");

            var vm = Run();
            Assert.Equal(2, vm.SpellCheckItems.Count);
            // Add puts the current word into the custom dictionary. Both items are that same word,
            // so both are cleared and no item is left current.
            vm.AddCommand.Execute(null);

            Assert.Null(vm.CurrentSpellCheckItem);
            // The dictionary file holds one word per line, and a new Run that reads it reports
            // nothing.
            Assert.Equal(new[] { "Braledor" }, File.ReadAllLines(_customDictionary));
            Assert.Empty(Run().SpellCheckItems);
        }

        [Fact]
        public void EachWordGetsItsOwnSuggestionsAndTheRestOfTheValueIsCheckedAfterIgnoreOrAdd()
        {
            Door("Hinge adjusment and lever handel");
            Door("Zentrix hindge kit");

            var vm = Run();

            // Suggestions cover the current word only, and 'handel' in the same value has not been
            // reached yet.
            Assert.Contains("adjustment", vm.Suggestions);
            Assert.DoesNotContain("handle", vm.Suggestions);
            vm.IgnoreCommand.Execute(null);
            Assert.Equal("handel", vm.CurrentSpellCheckItem.SpellErrorWord.Word);
            vm.IgnoreCommand.Execute(null);
            // The second Ignore skips 'handel' and ends the first value. Add then accepts
            // 'Zentrix' in the second value, and the check goes on within that value to 'hindge'.
            vm.AddCommand.Execute(null);
            Assert.Equal("hindge", vm.CurrentSpellCheckItem.SpellErrorWord.Word);
        }

        [Fact]
        public void AfterUndoOfChangeAllNoResultBuiltOnTheUndoneChangeIsUsed()
        {
            var hinge = Door("Hinge adjusment and lever handel");
            var strike = Door("Strike adjusment, latch bolt stif");

            var vm = Run();
            vm.SelectedSuggestion = "adjustment";
            vm.ChangeAllCommand.Execute(null);
            vm.UndoCommand.Execute(null);
            vm.RedoCommand.Execute(null);
            // After undo and redo of Change All, the current item's text shows the redone value.
            Assert.Equal("Hinge adjustment and lever handel", vm.CurrentSpellCheckItem.Text);
            vm.UndoCommand.Execute(null);

            // With Change All undone, IgnoreAll drops every 'adjusment'. The loop then changes the
            // remaining words one at a time, and the final values must keep 'adjusment' and carry
            // only those single changes.
            vm.IgnoreAllCommand.Execute(null);
            var fixes = new Dictionary<string, string> { { "handel", "handle" }, { "stif", "stiff" } };
            while (vm.CurrentSpellCheckItem != null)
            {
                vm.SelectedSuggestion = fixes[vm.CurrentSpellCheckItem.SpellErrorWord.Word];
                vm.ChangeCommand.Execute(null);
            }
            Assert.Equal(new[] { "Hinge adjusment and lever handle", "Strike adjusment, latch bolt stiff" }, new[] { hinge.AsString(), strike.AsString() });
        }
    }
}
