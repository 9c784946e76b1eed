using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Common.Persistance;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Models.Settings;
using SyvoVex.Views.Models.Settings.Commands;
using Xunit;

namespace SyvoVex.Tests.Settings
{
    // Revit runs every raised external event at once, and the shared-parameter file is one per session:
    // the classes that raise events or change that file take turns.
    [Collection("Revit session")]
    public class SettingsTests
    {
        public SettingsTests() => LoggerService.Init();

        [Fact]
        public void OptionsChangedInTheSettingsManagerAreSavedInTheModelAndReadBack()
        {
            var doc = new Document();
            var config = SettingsManager.Get(doc);
            config.BaseFeaturesGuidanceSettings = new BaseFeaturesGuidanceConfigModel();

            new SyncToCentralOptionViewModel(config).IsChecked = false;
            new ShowSurveyPromptOptionViewModel(config).IsChecked = true;
            new ShowRdrGuidanceOptionViewModel(config).IsChecked = false;
            new SettingsManagerModelPersistanceSchema().Save(doc, config);

            var loaded = SettingsManager.Get(doc);
            Assert.False(loaded.ReminderSettings.ShowSyncReminder);
            Assert.True(loaded.ReminderSettings.ShowSurveyPrompt);
            Assert.False(loaded.BaseFeaturesGuidanceSettings.ShowRdrGuidance);
            Assert.True(loaded.BaseFeaturesGuidanceSettings.ShowSendGuidance);
        }

        [Fact]
        public void ClearingSendAndRetrieveSettingsEmptiesThemAndKeepsTheRdrRulesUntilAllAreCleared()
        {
            var doc = new Document();
            var app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(doc) };
            var preferences = new UserPreferencesPersistanceService();
            ImportPersistanceSchema.Save(doc, new List<int> { 3, 5 });
            preferences.Save(doc, "[{\"type\":1}]");
            var rdr = RDRSettingsPersistanceSchema.Load(doc);
            rdr.DuplicateValuesString = "#";
            RDRSettingsPersistanceSchema.Save(doc, rdr);
            var handler = new RevitEventHandler();

            new ClearSendRetrieveSettingsCommand(handler).Execute(null);
            ExternalEvent.RunPending(app);

            Assert.Empty(ImportPersistanceSchema.Load(doc));
            Assert.Null(preferences.Load(doc));
            Assert.Equal("#", RDRSettingsPersistanceSchema.Load(doc).DuplicateValuesString);

            new ClearAllSettingsCommand(handler).Execute(null);
            ExternalEvent.RunPending(app);

            Assert.Equal(RDRSettings.GetDefaults().DuplicateValuesString, RDRSettingsPersistanceSchema.Load(doc).DuplicateValuesString);
        }
    }
}
