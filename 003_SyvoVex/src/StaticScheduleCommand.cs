/*
 * Opens the Static Schedule wizard. It first runs the version and CanProceed checks, then an
 * optional intro dialog, then the premium and old-version notices. The wizard is shown modeless,
 * so the command returns while the wizard stays open. Its StaticScheduleManager does the model
 * work through a RevitEventHandler made during this command.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models.StaticSchedule;
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Manager;
using SyvoVex.Views.Models.StaticSchedule;
using SyvoVex.Views.StaticSchedule;
using System;
using System.Windows.Interop;

namespace SyvoVex;

/// <summary>
/// Data ▸ Retrieve ▸ Static Schedule (Revit 2022 or newer): builds a key schedule of the project's hardware sets.
/// The wizard stays open beside Revit and does its model work through external events.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class StaticScheduleCommand : BaseCommand, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            _braledorService.LogCommandStartExecutionMetric("Static Schedule");
            // A false result cancels the command before any window opens, and no failure metric is
            // logged.
            if (!WarnIfRevitVersionNotSupported(ServiceManager.RevitBuildVersion, "22.0"))
                return Result.Cancelled;
            if (!CanProceed(commandData.Application.Application))
                return Result.Cancelled;

            LoggerService.LogInfo("StaticSchedule: execution started");
            CommandHelper.ShowPremiumAcknowledged();
            CommandHelper.WarnIfOldVersionDetected();
            IntPtr mainWindowHandle = CommandHelper.GetMainWindowHandleForCommand(commandData);

            // The intro shows only while this flag in the reminder config is true; closing the
            // intro without setting NextStep cancels the command.
            if (ReminderConfigFile.LoadConfig(Constants.ReminderConfig).StaticScheduleAcknowledgment)
            {
                var introViewModel = new StaticScheduleIntroViewModel();
                var introWindow = new StaticScheduleIntroWindow { DataContext = introViewModel };
                new WindowInteropHelper(introWindow).Owner = mainWindowHandle;
                introWindow.ShowDialog();
                if (!introViewModel.NextStep)
                    return Result.Cancelled;
            }

            var config = new StaticScheduleConfig
            {
                ModelName = commandData.Application.ActiveUIDocument.Document.Title,
                UserName = Environment.UserName,
                ReportCreationDate = DateTime.Now.ToString()
            };
            var window = new StaticScheduleWindow
            {
                DataContext = new StaticScheduleManager(config, _braledorService, new RevitEventHandler(), _configurationManager)
            };
            new WindowInteropHelper(window).Owner = mainWindowHandle;
            // Show rather than ShowDialog, so Execute returns at once; the owner handle keeps the
            // wizard above Revit's main window.
            window.Show();
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            // The failure metric is sent before the local log. This command logs no duration
            // metric.
            _braledorService.LogCommandFailureMetric("Static Schedule", ex);
            Log(ex);
            return Result.Failed;
        }
    }
}
