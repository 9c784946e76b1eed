/*
 * Shows the settings window modally for the active document, after the start metric and the Revit
 * version check; the duration metric in the finally block is logged on every way out, including
 * cancellation and failure.
 */
using System;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Models.Settings;
using SyvoVex.Views.Settings;

namespace SyvoVex;

/// <summary>
/// Opens the settings manager for the active model; the window saves through Revit's external events.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class SettingsCommand : BaseCommand, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            // Logged before the version check, so that LogCommandDurationMetric in the finally
            // block finds a running stopwatch for "Settings" even when the command is cancelled.
            _braledorService.LogCommandStartExecutionMetric("Settings");
            if (!Startup.IsCurrentRevitVersionSupported())
            {
                return Result.Cancelled;
            }

            LoggerService.LogInfo("SETTINGS: execution started");
            Document document = commandData.Application.ActiveUIDocument.Document;
            // A new RevitEventHandler is made here, inside a Revit API call, for the window's
            // saves.
            var viewModel = new SettingsWindowViewModel(SettingsManager.Get(document), _braledorService.IsRevitPremium(), new RevitEventHandler());
            var window = new SettingsWindow { DataContext = viewModel };
            new WindowInteropHelper(window).Owner = CommandHelper.GetMainWindowHandleForCommand(commandData);
            // Blocks until the window closes; the command reports Succeeded whatever the user did
            // in it.
            window.ShowDialog();
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            Log(ex);
            return Result.Failed;
        }
        finally
        {
            _braledorService.LogCommandDurationMetric("Settings");
        }
    }
}
