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
            return door.AddParameter(new InternalDefinition("Comments"), StorageType.String, new ElementId(5001), comment);
        }

        private SpellCheckViewModel Run()
        {
            LoggerService.Init();
            var vm = new SpellCheckViewModel(_doc, new[] { (int)BuiltInCategory.OST_Doors }, new SpellCheckDictionary(_customDictionary));
            vm.Run();
            return vm;
        }

        [Fact]
        public void AMisspeltWordInADoorCommentIsFoundAndCorrected()
        {
            var comment = Door("Frame recieved damaged");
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

            Assert.Contains("RECEIVED", vm.SpellCheckItems[2].Suggestions);
            vm.SelectedSuggestion = "received";
            vm.ChangeAllCommand.Execute(null);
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
            vm.AddCommand.Execute(null);

            Assert.Null(vm.CurrentSpellCheckItem);
            Assert.Equal(new[] { "Braledor" }, File.ReadAllLines(_customDictionary));
            Assert.Empty(Run().SpellCheckItems);
        }
    }
}
