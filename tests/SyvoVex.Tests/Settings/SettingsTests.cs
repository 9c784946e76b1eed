/*
 * Runs the settings window and the clear-settings commands the way Revit would. Each change is
 * queued on a RevitEventHandler and takes effect only when ExternalEvent.RunPending runs it
 * against a UIApplication wrapping the test document. The first test changes three options in the
 * settings tree, applies them and reads the saved settings back from the document. The second
 * saves import, user-preference and RDR data, then checks that clearing send and retrieve settings
 * leaves RDR alone, while clearing all settings resets RDR to its defaults.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Common.Persistance;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Models;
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
            // Queued work reaches the document through the active UI document, so it must be set
            // before pending events run.
            var app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(doc) };
            // APPLY also writes the user's own reminder choices; they are put back as they were.
            var userReminders = File.Exists(Constants.ReminderConfig) ? File.ReadAllText(Constants.ReminderConfig) : null;
            // The finally block runs even when an assertion fails, so the user's file is always
            // restored, or removed if there was none.
            try
            {
                var window = new SettingsWindowViewModel(SettingsManager.Get(doc), false, new RevitEventHandler());
                // The window saves once as it opens; Revit runs that before the user changes anything.
                ExternalEvent.RunPending(app);
                // Flattens the tree recursively: each parent node is replaced by its option
                // children, leaving only leaf options.
                IEnumerable<TreeViewNode> Options(IEnumerable<TreeViewNode> nodes) =>
                    nodes.SelectMany(n => n is SettingsManagerTreeViewNode parent ? Options(parent.DataOptionsViewModels) : new[] { n });
                var options = Options(window.SettingsNodes).ToList();

                // Single fails the test if an option type appears zero times or more than once in
                // the tree.
                options.OfType<SyncToCentralOptionViewModel>().Single().IsChecked = false;
                options.OfType<ShowSurveyPromptOptionViewModel>().Single().IsChecked = true;
                options.OfType<ShowRdrGuidanceOptionViewModel>().Single().IsChecked = false;
                // Apply only queues the save; RunPending must run before SettingsManager.Get can
                // see the new values.
                window.ApplyCommand.Execute(null);
                ExternalEvent.RunPending(app);

                var loaded = SettingsManager.Get(doc);
                Assert.False(loaded.ReminderSettings.ShowSyncReminder);
                Assert.True(loaded.ReminderSettings.ShowSurveyPrompt);
                Assert.False(loaded.BaseFeaturesGuidanceSettings.ShowRdrGuidance);
                // An option that was not touched must still read true after the save.
                Assert.True(loaded.BaseFeaturesGuidanceSettings.ShowSendGuidance);
            }
            finally
            {
                if (userReminders != null)
                    File.WriteAllText(Constants.ReminderConfig, userReminders);
                else
                    File.Delete(Constants.ReminderConfig);
            }
        }

        [Fact]
        public void ClearingSendAndRetrieveSettingsEmptiesThemAndKeepsTheRdrRulesUntilAllAreCleared()
        {
            var doc = new Document();
            var app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(doc) };
            var preferences = new UserPreferencesPersistanceService();
            // Any non-empty list works here; only whether it ends up empty is checked.
            ImportPersistanceSchema.Save(doc, new List<int> { 3, 5 });
            preferences.Save(doc, "[{\"type\":1}]");
            // The RDR value is changed and saved so that it differs from the default and a reset
            // can be detected.
            var rdr = RDRSettingsPersistanceSchema.Load(doc);
            rdr.DuplicateValuesString = "#";
            RDRSettingsPersistanceSchema.Save(doc, rdr);
            var handler = new RevitEventHandler();

            // Clearing is queued through the handler as well, so the document is unchanged until
            // RunPending.
            new ClearSendRetrieveSettingsCommand(handler).Execute(null);
            ExternalEvent.RunPending(app);

            Assert.Empty(ImportPersistanceSchema.Load(doc));
            Assert.Null(preferences.Load(doc));
            // The RDR value survives a clear of send and retrieve settings.
            Assert.Equal("#", RDRSettingsPersistanceSchema.Load(doc).DuplicateValuesString);

            new ClearAllSettingsCommand(handler).Execute(null);
            ExternalEvent.RunPending(app);

            // Clearing all settings puts the RDR value back to what GetDefaults gives.
            Assert.Equal(RDRSettings.GetDefaults().DuplicateValuesString, RDRSettingsPersistanceSchema.Load(doc).DuplicateValuesString);
        }
    }
}
