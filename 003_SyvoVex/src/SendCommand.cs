/*
 * Revit command that first checks the version and sign-in and may prompt the user to sync. It then
 * opens the Send wizard with the model's last used project preselected. A null Summary after the
 * wizard closes counts as unfinished, which is logged with the step it stopped on and returns
 * Cancelled. The duration metric is logged in finally with the project held in config, if there is
 * one.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Export;
using SyvoVex.Views.Models.Export;
using System;
using System.Linq;
using System.Windows.Interop;

namespace SyvoVex;

/// <summary>
/// Data ▸ Send: opens the Send wizard on the active model, which sends its schedules, sheets and
/// extra files to a Braledor project, and keeps that project as the model's last one.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class SendCommand : BaseCommand, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Declared outside the try so finally can report the project. It stays 0 after an early
        // cancel or when no project was chosen.
        long projectId = 0;
        try
        {
            _braledorService.LogCommandStartExecutionMetric("Send");
            if (!Startup.IsCurrentRevitVersionSupported() || !CanProceed(commandData.Application.Application))
            {
                return Result.Cancelled;
            }

            LoggerService.LogInfo("Send: execution started");
            CommandHelper.WarnIfOldVersionDetected();
            var mainWindowHandle = CommandHelper.GetMainWindowHandleForCommand(commandData);
            var uiDocument = commandData.Application.ActiveUIDocument;
            var document = uiDocument.Document;
            // A null result from the sync prompt ends the command as Cancelled before the wizard
            // opens.
            if (CommandHelper.TryPromptSyncIfNeeded(commandData, document, "Send", mainWindowHandle) == null)
            {
                return Result.Cancelled;
            }

            var view = new SendView();
            new WindowInteropHelper(view).Owner = mainWindowHandle;
            var config = new ExportConfig { RevitDocument = uiDocument, FailuresPreprocessor = new BorrowedPreprocessor(view) };
            var viewModel = new SendViewModel(config, _braledorService, _userPreferencesPersistanceService);
            var lastProject = LastProjectPersistanceSchema.Load(document);
            // Preselects the stored last project when it is still in the list; otherwise
            // SelectedProject is null and the user has to pick one.
            viewModel.SelectedProject = viewModel.Projects.FirstOrDefault(project => project.Id == lastProject.ProjectId);
            view.DataContext = viewModel;
            view.ShowDialog();

            // Read back from config after the window closes, and a null Project gives 0.
            projectId = config.Project?.Id ?? 0;
            if (viewModel.Summary == null)
            {
                // Step records which wizard step the user stopped on.
                _braledorService.LogWizardCancelledMetric("Send", viewModel.Step.ToString(), projectId);
                return Result.Cancelled;
            }

            LoggerService.LogInfo("Send: finished");
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            Log(ex);
            return Result.Failed;
        }
        finally
        {
            _braledorService.LogCommandDurationMetric("Send", projectId);
        }
    }
}
