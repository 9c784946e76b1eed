/*
 * Round-trips the extensible-storage schemas through an in-memory Document: the RDR settings, the
 * project config and the renumbering config are each saved and loaded back. The number of
 * DataStorage elements shows how many storage elements the writes left in the model.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using SyvoVex.Models;
using SyvoVex.Services;
using Xunit;

namespace SyvoVex.Tests.Models
{
    public class PersistenceTests
    {
        [Fact]
        public void RdrSettingsAreSavedInTheModelAndReadBack()
        {
            var doc = new Document();
            var settings = RDRSettingsPersistanceSchema.Load(doc);
            // A model with nothing saved yet loads as the defaults.
            Assert.Equal(RDRSettings.GetDefaults().DuplicateValuesString, settings.DuplicateValuesString);

            settings.DuplicateValuesString = "#";
            settings.IgnoreAutoApplyForUser["ann"] = true;
            RDRSettingsPersistanceSchema.Save(doc, settings);

            var loaded = RDRSettingsPersistanceSchema.Load(doc);
            Assert.Equal("#", loaded.DuplicateValuesString);
            Assert.True(loaded.IgnoreAutoApplyForUser["ann"]);
            // After a load, a save and a second load, there is exactly one DataStorage element.
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DataStorage)));
        }

        [Fact]
        public void RdrSettingsFallBackToDefaultsWhenTheModelCannotBeChanged()
        {
            // With a read-only document, Load still returns the defaults and adds no DataStorage
            // element.
            var doc = new Document { IsReadOnly = true };
            Assert.Equal(RDRSettings.GetDefaults().DuplicateIncrementingType, RDRSettingsPersistanceSchema.Load(doc).DuplicateIncrementingType);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(DataStorage)));
        }

        [Fact]
        public void ProjectConfigIsSavedWithItsOwnerEmailAndReadBack()
        {
            LoggerService.Init();
            var doc = new Document();
            // Only ProjectId and ProjectOwnerEmail are checked on read-back; the other arguments
            // are not.
            PersistanceService.Save(doc, 7, "ann@example.com", new[] { "11", "12" }, "13", true, null);

            var loaded = PersistanceService.Load(doc);
            Assert.Equal(7, loaded.ProjectId);
            Assert.Equal("ann@example.com", loaded.ProjectOwnerEmail);
        }

        [Fact]
        public void RenumberingConfigIsSavedAndReadBackBesideTheSettings()
        {
            var doc = new Document();
            RDRSettingsPersistanceSchema.Save(doc, RDRSettingsPersistanceSchema.Load(doc));
            // The rules and the excluded-rooms expressions are saved by separate calls, and each
            // file name must come back with its own content.
            RenumberingToolPersistanceSchema.Save(doc, "rules.json", "{\"rules\":1}");
            RenumberingToolPersistanceSchema.SaveExpressions(doc, "rooms.json", "R-101");

            var loaded = RenumberingToolPersistanceSchema.Load(doc);
            Assert.Equal("rules.json", loaded.RenumberingToolConfigFileName);
            Assert.Equal("{\"rules\":1}", loaded.RenumberingToolRulesConfig);
            Assert.Equal(("rooms.json", "R-101"), (loaded.RenumberingToolExcludedRoomsConfigFileName, loaded.RenumberingToolExcludedRoomsConfig));
            // The settings and the renumbering config end up in two DataStorage elements, not one.
            Assert.Equal(2, new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).Count());
        }
    }
}
