/*
 * Starts the add-in inside Revit. It builds the dependency container, initialises the static
 * configuration, service and settings holders, and starts a silent sign-in. It then starts an IPC
 * handler on a folder under the user data path and builds the ribbon tab. The panels of that tab
 * are kept in a static list so that UpdateAllButtonIcons can later repaint every button for the
 * theme and sign-in state. Shutdown stops and disposes the IPC handler and closes the logger.
 * Commands call the static version checks before they run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using SyvoVex.External.IPC;
using SyvoVex.Menu;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Update;
using ZenvatroPlugin.Application.API.Abstract.Services;
using AppData = SyvoVex.Properties.Resources;

namespace SyvoVex
{
    /// <summary>
    /// The add-in's start, which Revit calls: services, settings, silent sign-in, the IPC handler and the ribbon.
    /// </summary>
    [Regeneration(RegenerationOption.Manual)]
    public class Startup : IExternalApplication
    {
        /// <summary>
        /// The same name both creates the tab and reads its panels back into Panels, so both calls
        /// must use it.
        /// </summary>
        private const string PluginTabName = "Braledor";

        /// <summary>
        /// The icons of each button (by name): the light one, or the one for the signed-out state, then the dark one.
        /// </summary>
        private static readonly Dictionary<string, (string Light, string Dark)> ButtonIcons = new Dictionary<string, (string, string)>
        {
            // Keys must match the ribbon items' Name exactly; UpdateAllButtonIcons leaves an item
            // whose name is missing here untouched.
            ["syderoButtonCommandButton"] = ("sydero", "sydero_dark"), ["Create"] = ("create", "create_dark"),
            ["ExportScheduleCommandButton"] = ("share", "share_dark"), ["FindAndReplaceCommand"] = ("findandreplace", "findandreplace_dark"),
            ["Help"] = ("help", "help_dark"), ["About"] = ("info", "info_dark"), ["Feedback"] = ("feedback", "feedback_dark"),
            ["Support"] = ("support", "support_dark"), ["Videos"] = ("videos", "videos_dark"), ["iDigCommandButton"] = ("idig", "idig_dark"),
            ["RenumberDoorsCommandButton"] = ("floor_plan", "floor_plan_dark"), ["Retrieve"] = ("download", "download_dark"),
            ["RetrievePushButton"] = ("download", "download_dark"), ["Advanced Retrieve"] = ("tools", "tools_dark"),
            ["Static Schedule"] = ("static_schedule", "static_schedule_dark"), ["ScheduleEditorCommandButton"] = ("schedule_editor", "schedule_editor_dark"),
            ["Send"] = ("resend", "resend_dark"), ["Settings"] = ("settings", "settings_dark"), ["CheckSpellingCommand"] = ("spellcheck", "spellcheck_dark"),
            ["Web"] = ("logo", "logo_dark"), ["View Plans"] = ("blueprint", "blueprint_dark"), ["Track Changes"] = ("book", "book_dark"),
            ["Share Files"] = ("share", "share_dark"), ["Run Reports"] = ("audit", "audit_dark"), ["Punch Doors"] = ("punch", "punch_dark"),
        };

        /// <summary>
        /// Static, so that the static UpdateAllButtonIcons can reach the panels; it stays empty
        /// until OnStartup has built the ribbon, and until then the update changes nothing.
        /// </summary>
        private static readonly List<RibbonPanel> Panels = new List<RibbonPanel>();
        /// <summary>
        /// Stays null when OnStartup fails before creating it, which is why OnShutdown uses the
        /// null-conditional calls.
        /// </summary>
        private IpcHandler _ipcHandler;

        /// <summary>
        /// Set once in OnStartup; UpdateAllButtonIcons picks each button's dark or light icon by
        /// it.
        /// </summary>
        public static bool IsCurrentDark { get; set; }

        public Result OnStartup(UIControlledApplication application)
        {
            // Started before anything else, so the load-time metric covers the whole start.
            var loadTimer = Stopwatch.StartNew();
            // Outside the try, so the catch block can already log.
            LoggerService.Init();
            try
            {
                var assemblyLocation = typeof(Startup).Assembly.Location;
                var services = new ServiceCollection();
                DependencyRegistrator.Register(services, assemblyLocation);
                // The provider goes into the shared DependencyStorage singleton. OnShutdown reads
                // it back from there, and it must exist before the two GetService calls.
                DependencyStorage.Instance.ZenvatroPluginServiceProvider = services.BuildServiceProvider();
                var braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
                var configurationManager = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IConfigurationManager>();

                ConfigManager.Init(assemblyLocation);
                // Keeps Revit's build version, which IsCurrentRevitVersionSupported and the
                // startup metric read later.
                ServiceManager.Init(application.ControlledApplication.VersionBuild, typeof(Startup).Assembly.GetName().Version.ToString(), braledorService);
                SettingsManager.Init();
                // The menu below is given IsSignedIn() as it stands once this call returns.
                braledorService.SilentLogin();

                // External events can only be made inside a Revit API call, such as this one.
                var revitEventHandler = new RevitEventHandler();
                _ipcHandler = new IpcHandler(braledorService, revitEventHandler, Path.Combine(RegistryService.UserDataFolderPath, "BraledorRevitIPC"));
                _ipcHandler.Start();

                application.CreateRibbonTab(PluginTabName);
                // Revit before 2024 is always treated as light: VersionNumber "2023" gives false
                // whatever the theme.
                IsCurrentDark = int.Parse(application.ControlledApplication.VersionNumber) >= 2024 && UIThemeManager.CurrentTheme == UITheme.Dark;
                var menu = new BraledorMenu(new BraledorRibbonPanelBuilder(application), configurationManager, braledorService.IsSignedIn());
                menu.BuildDataTools();
                menu.BuildGeneralTools();
                menu.BuildLinksToResources();
                menu.BuildBraledorTools();
                menu.BuildQualityTools();
                menu.BuildScheduleTools();
                // Cleared first, so a repeated start does not list the same panels twice.
                Panels.Clear();
                Panels.AddRange(application.GetRibbonPanels(PluginTabName));

                braledorService.LogPluginStartupMetric();
                braledorService.LogPluginLoadTimeMetric(loadTimer.ElapsedMilliseconds);
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is logged and reported to Revit as Failed.
                LoggerService.LogException(ex);
                return Result.Failed;
            }
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            var unloadTimer = Stopwatch.StartNew();
            try
            {
                _ipcHandler?.Stop();
                _ipcHandler?.Dispose();
                // Each link is null-conditional, so a startup that never built the provider still
                // shuts down.
                DependencyStorage.Instance.ZenvatroPluginServiceProvider?.GetService<IBraledorService>()?.LogPluginUnloadTimeMetric(unloadTimer.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }

            // Outside the try, so the logger is closed even when stopping the IPC handler throws;
            // shutdown always reports Succeeded.
            LoggerService.Finish();
            return Result.Succeeded;
        }

        /// <summary>
        /// Gives every button the icons of the current theme, and the account button those of the sign-in state.
        /// </summary>
        public static void UpdateAllButtonIcons(UIApplication application, bool isSignedIn)
        {
            // Flattens the tab: each pulldown button comes first, followed by its own items, and
            // every other item appears once.
            var buttons = Panels.SelectMany(p => p.GetItems()).SelectMany(i => i is PulldownButton pulldown ? pulldown.GetItems().Prepend(i) : new[] { i });
            foreach (var button in buttons)
            {
                // The Account button takes its icons from the sign-in state, not from ButtonIcons;
                // any other name not in the table gets the default tuple.
                var icons = button.Name == "Account" ? (isSignedIn ? ("user", "user_dark") : ("user_logout", "user_logout_dark"))
                    : ButtonIcons.TryGetValue(button.Name, out var named) ? named : default;
                // The default tuple has a null first item, so buttons without icons are skipped.
                if (icons.Item1 == null)
                    continue;

                var name = IsCurrentDark ? icons.Item2 : icons.Item1;
                // The small image falls back to the unsuffixed icon when no "_16" resource exists;
                // the large image has no fallback.
                button.Image = ImageService.IconToImageSource(Icon(name + "_16") ?? Icon(name));
                button.LargeImage = ImageService.IconToImageSource(Icon(name + "_32"));
            }
        }

        /// <summary>
        /// ResourceManager.GetObject gives null for a name it lacks, and the "as" cast gives null
        /// for a resource that is not an Icon.
        /// </summary>
        private static System.Drawing.Icon Icon(string name) => AppData.ResourceManager.GetObject(name) as System.Drawing.Icon;

        /// <summary>
        /// Whether the Revit this runs in lies between the oldest and the newest supported versions (Constants).
        /// </summary>
        public static bool IsCurrentRevitVersionSupported()
        {
            // The oldest bound compares the whole version, the newest only the major part. With a
            // newest bound of 25.0, for example, a build 25.4.1 still passes. A build string that
            // does not parse gives false.
            return Version.TryParse(ServiceManager.RevitBuildVersion, out var revitVersion)
                && revitVersion >= Version.Parse(Constants.SupportedRevitVersionOldest)
                && revitVersion.Major <= Version.Parse(Constants.SupportedRevitVersionNewest).Major;
        }

        /// <summary>
        /// Tells the user that a newer version of the add-in is available.
        /// </summary>
        public static void NotifyOnUpdates(Autodesk.Revit.ApplicationServices.Application application)
        {
            // Both versions must parse and the newest must be strictly greater; equal versions or
            // a string that does not parse show nothing.
            if (Version.TryParse(ServiceManager.ZenvatroPluginNewestVersion, out var newest)
                && Version.TryParse(ServiceManager.ZenvatroPluginVersion, out var current)
                && newest > current)
            {
                LoggerService.LogInfo($"Version {newest} is available; this is {current} in Revit {application.VersionNumber}.");
                // Modal, so Revit waits until the popup is closed.
                new UpdatePopupWindow().ShowDialog();
            }
        }
    }
}
