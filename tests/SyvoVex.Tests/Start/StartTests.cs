/*
 * Checks the ribbon in two ways. A recording builder logs each builder call as a token, so the
 * whole menu layout can be compared as one string. The ribbon source file is then scanned for
 * every command and availability class it names, and each name is looked up by reflection in the
 * add-in assembly. The settings class answers only EnableRDR, so that one value alone decides
 * whether the RDR button appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.UI;
using SyvoVex.Menu;
using Xunit;
using ZenvatroPlugin.Application.API.Abstract.Services;

namespace SyvoVex.Tests.Start
{
    public class StartTests
    {
        private sealed class RecordingBuilder : IBraledorMenuBuilder
        {
            /// <summary>
            /// Tokens are 'tab/panel:' for a panel, the short name for a button, and '|' for Build.
            /// </summary>
            public List<string> Calls { get; } = new List<string>();
            /// <summary>
            /// Returns the builder itself so that chained calls keep recording into the same list.
            /// </summary>
            private IBraledorMenuBuilder Record(string call) { Calls.Add(call); return this; }
            public IBraledorMenuBuilder Build() => Record("|");
            public IBraledorMenuBuilder CreatePanel(string tabName, string panelName) => Record($"{tabName}/{panelName}:");
            public IBraledorMenuBuilder AddAccountButton(bool isSignedIn) => Record("Account");
            public IBraledorMenuBuilder AddSyderoButton() => Record("Sydero");
            public IBraledorMenuBuilder AddCreateButton(bool isSignedIn) => Record("Create");
            public IBraledorMenuBuilder AddExportScheduleButton() => Record("Export");
            public IBraledorMenuBuilder AddFindAndReplaceButton() => Record("FindAndReplace");
            public IBraledorMenuBuilder AddHelpButton() => Record("Help");
            public IBraledorMenuBuilder AddIDigButton() => Record("iDig");
            public IBraledorMenuBuilder AddRDRButton() => Record("RDR");
            public IBraledorMenuBuilder AddRetrieveButton(bool isSignedIn) => Record("Retrieve");
            public IBraledorMenuBuilder AddScheduleEditorButton() => Record("ScheduleEditor");
            public IBraledorMenuBuilder AddSendButtton(bool isSignedIn) => Record("Send");
            public IBraledorMenuBuilder AddSettingsButton() => Record("Settings");
            public IBraledorMenuBuilder AddSpellCheckButton() => Record("SpellCheck");
            public IBraledorMenuBuilder AddWebButton() => Record("Web");
        }

        private sealed class Settings : IConfigurationManager
        {
            private readonly string _enableRdr;
            public Settings(string enableRdr) => _enableRdr = enableRdr;
            /// <summary>
            /// Every setting other than EnableRDR reads as an empty string.
            /// </summary>
            public string GetSetting(string name) => name == "EnableRDR" ? _enableRdr : string.Empty;
        }

        [Theory]
        [InlineData("TRUE", "RDR SpellCheck")]
        [InlineData("False", "SpellCheck")]
        public void MenuBuildsTheSixPanelsWithTheirButtonsAndRdrOnlyWhenEnabled(string enableRdr, string qualityButtons)
        {
            var builder = new RecordingBuilder();
            var menu = new BraledorMenu(builder, new Settings(enableRdr), isSignedIn: true);

            // Each Build method adds one panel, and the expected string lists the panels in this
            // call order, each ending with Build's '|'.
            menu.BuildDataTools();
            menu.BuildGeneralTools();
            menu.BuildLinksToResources();
            menu.BuildBraledorTools();
            menu.BuildQualityTools();
            menu.BuildScheduleTools();

            // With RDR enabled the QA/QC panel reads RDR SpellCheck FindAndReplace; with it
            // disabled, SpellCheck FindAndReplace.
            Assert.Equal("Braledor/Data: Send Retrieve | Braledor/General: Account Settings Help | Braledor/Links: Sydero iDig | "
                + $"Braledor/Braledor: Web Create | Braledor/QA/QC Tools: {qualityButtons} FindAndReplace | Braledor/Schedule Tools: ScheduleEditor Export |",
                string.Join(" ", builder.Calls));
        }

        [Fact]
        public void EveryCommandAndAvailabilityTheRibbonNamesIsAPublicRevitClass()
        {
            // Walks up from the test output directory until it reaches the folder that contains
            // the solution file.
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "SyvoVex.sln"))) root = root.Parent;
            var source = File.ReadAllText(Path.Combine(root.FullName, "003_SyvoVex", "src", "Menu", "BraledorRibbonPanelBuilder.cs"));
            // Captures the type name inside every typeof(...).FullName in the ribbon source and
            // drops duplicates; for example, typeof(Commands.SendCommand).FullName yields
            // Commands.SendCommand.
            var names = Regex.Matches(source, @"typeof\(([\w.]+)\)\.FullName").Select(m => m.Groups[1].Value).Distinct().ToList();
            var types = typeof(Startup).Assembly.GetTypes();

            // Thirty distinct names are expected, so adding or removing a ribbon command means
            // updating this count.
            Assert.Equal(30, names.Count);
            foreach (var name in names)
            {
                // A name may be partly qualified or nested, so each type's full name, with '+'
                // turned into '.', is matched on its ending after a dot; for example, Outer+Inner
                // becomes .Outer.Inner, which ends with .Inner. Exactly one command or
                // availability class must match.
                var type = Assert.Single(types, t => ("." + t.FullName.Replace('+', '.')).EndsWith("." + name) && (typeof(IExternalCommand).IsAssignableFrom(t) || typeof(IExternalCommandAvailability).IsAssignableFrom(t)));
                // Revit creates these classes from their names, so each must be public and have a
                // parameterless constructor.
                Assert.True(type.IsPublic || type.IsNestedPublic, name);
                Assert.NotNull(type.GetConstructor(Type.EmptyTypes));
            }
            Assert.True(typeof(IExternalApplication).IsAssignableFrom(typeof(Startup)));
        }
    }
}
