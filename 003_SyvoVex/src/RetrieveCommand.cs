/*
 * Revit command that runs the Retrieve wizard after the sign-in check. It may first ask whether
 * the workbook comes from the Braledor project or from a local .xlsx file. It then builds a
 * RetrieveConfig from the settings stored with the document and opens the modal import window on
 * it. Failures are logged with whatever project id is known at that point.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Import;
using SyvoVex.Views.Models.Import;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Interop;

namespace SyvoVex;

/// <summary>
/// Data ▸ Retrieve: asks where the retrieval workbook comes from (the Braledor project or a local file), then runs
/// the Retrieve wizard, which writes the workbook's hardware set numbers into the model's doors.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class RetrieveCommand : BaseCommand, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Kept outside the try so the failure metric can report its project id, or 0 when the
        // failure comes first.
        RetrieveConfig config = null;
        try
        {
            _braledorService.LogCommandStartExecutionMetric("Retrieve");
            if (!CanProceed(commandData.Application.Application))
                return Result.Cancelled;

            LoggerService.LogInfo("Retrieve: execution started");
            CommandHelper.WarnIfOldVersionDetected();
            IntPtr mainWindowHandle = CommandHelper.GetMainWindowHandleForCommand(commandData);
            Document document = commandData.Application.ActiveUIDocument.Document;
            // One ViewService instance is shared by the option view model and the import view
            // model.
            var viewService = new ViewService();

            var optionViewModel = new RetrieveOptionViewModel(_configurationManager, viewService, _braledorService)
            {
                // The window checks the sign-in every second, so Save to cloud opens once the browser sign-in is done.
                LoginCommand = new SyvoVex.Views.Models.Common.Command(_ => _braledorService.Login())
            };
            // When DoShowDataExchangeOptions is true the option window is skipped, and SaveToCloud
            // keeps the value the view model started with.
            if (!optionViewModel.DoShowDataExchangeOptions)
            {
                var optionWindow = new RetrieveOptionWindow { DataContext = optionViewModel };
                new WindowInteropHelper(optionWindow).Owner = mainWindowHandle;
                optionWindow.ShowDialog();
                // Closing the option window without choosing to continue ends the command as
                // Cancelled.
                if (!optionViewModel.ContinueRetrieveProcess)
                    return Result.Cancelled;
            }

            // ScheduleIds is enumerated directly, so Load must return a non-null list. Ids that no
            // longer resolve to a ViewSchedule are dropped.
            var persistance = PersistanceService.Load(document);
            config = new RetrieveConfig
            {
                OnlineProcess = optionViewModel.SaveToCloud,
                ProjectId = persistance.ProjectId,
                ScheduleIds = persistance.ScheduleIds,
                HardwareSetParameterId = persistance.HardwareSetParameterId,
                DoNotShowIntroMessage = persistance.DoNotShowIntroMessage,
                Schedules = new ObservableCollection<ViewSchedule>(persistance.ScheduleIds
                    .Select(id => document.GetElement(id) as ViewSchedule)
                    .Where(s => s != null))
            };
            // The local path: the user picks an .xlsx file, and cancelling that dialog cancels the
            // command. The chosen path goes into DropboxFile.
            if (!config.OnlineProcess)
            {
                var dialog = new OpenFileDialog { Filter = "Excel Workbook (*.xlsx)|*.xlsx" };
                if (dialog.ShowDialog() != true)
                    return Result.Cancelled;
                config.DropboxFile = dialog.FileName;
            }

            var window = new ImportWindowView();
            new WindowInteropHelper(window).Owner = mainWindowHandle;
            // The window is created before these two steps because both the preprocessor and the
            // view model take it.
            config.FailuresPreprocessor = new BorrowedPreprocessor(window);
            var viewModel = new ImportWindowViewModel(commandData.Application, config, _braledorService, _braledorProjectsCache, _configurationManager, viewService, window);
            window.DataContext = viewModel;
            window.ShowDialog();
            // Disposed after the window closes, whether the wizard finished or was cancelled.
            viewModel.ParameterStep.Dispose();

            LoggerService.LogInfo("Retrieve: finished");
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            // This command logs no duration metric; it logs only the start metric and, on error,
            // this failure metric.
            _braledorService.LogCommandFailureMetric("Retrieve", ex, config?.ProjectId ?? 0);
            Log(ex);
            return Result.Failed;
        }
    }
}
