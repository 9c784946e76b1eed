/*
 * Revit command that runs after the sign-in check. It loads the Advanced Retrieve settings stored
 * with the document, turns them into an AdvRetrieveConfig and opens the modal Advanced Retrieve
 * window on it. The window's view model does the retrieval, and this method only assembles its
 * inputs and logs metrics.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Services;
using SyvoVex.Views.AdvRetrieve;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.AdvRetrieve;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Interop;

namespace SyvoVex;

/// <summary>
/// Data ▸ Retrieve ▸ Advanced Retrieve: retrieves the chosen Braledor data into the doors and into a new or an
/// existing door schedule.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class AdvRetrieveCommand : BaseCommand, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Declared outside the try so the catch can report the project id. config?.ProjectId ?? 0
        // covers a failure that happens before config is built.
        AdvRetrieveConfig config = null;
        try
        {
            _braledorService.LogCommandStartExecutionMetric("Advanced Retrieve");
            // A Cancelled result here logs no duration metric, because that metric is logged only
            // after the window closes.
            if (!CanProceed(commandData.Application.Application))
                return Result.Cancelled;

            LoggerService.LogInfo("AdvRetrieve: execution started");
            CommandHelper.ShowPremiumAcknowledged();
            CommandHelper.WarnIfOldVersionDetected();
            Document document = commandData.Application.ActiveUIDocument.Document;

            var persistance = AdvRetrievePersistanceService.Load(document);
            // A null id list is treated as empty. Stored ids that no longer resolve to a
            // ViewSchedule are dropped, so Schedules can hold fewer entries than ScheduleIds.
            config = new AdvRetrieveConfig
            {
                ProjectId = persistance.ProjectId,
                ScheduleIds = persistance.ScheduleIds,
                HardwareSetParameterId = persistance.HardwareSetParameterId,
                DoNotShowIntroMessage = persistance.DoNotShowIntroMessage,
                Schedules = new ObservableCollection<ViewSchedule>((persistance.ScheduleIds ?? new string[0])
                    .Select(id => document.GetElement(id) as ViewSchedule)
                    .Where(s => s != null))
            };
            var window = new AdvRetrieveWindow();
            // Parents the dialog to Revit's main window so that it stays in front of it.
            new WindowInteropHelper(window).Owner = CommandHelper.GetMainWindowHandleForCommand(commandData);
            // Set before the view model is created, since the view model receives this config.
            config.FailuresPreprocessor = new BorrowedPreprocessor(window);
            window.DataContext = new AdvRetrieveWindowViewModel(config, document, _braledorService, _configurationManager);
            window.ShowDialog();

            // ProjectId is read from config after the window closes, so it reflects whatever the
            // view model left there.
            _braledorService.LogCommandDurationMetric("Advanced Retrieve", config.ProjectId);
            LoggerService.LogInfo("AdvRetrieve: finished");
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            _braledorService.LogCommandFailureMetric("Advanced Retrieve", ex, config?.ProjectId ?? 0);
            Log(ex);
            return Result.Failed;
        }
    }
}
