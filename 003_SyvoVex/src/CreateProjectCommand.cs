/*
 * Revit command that runs when the Revit version is supported and CanProceed passes. It creates a
 * Braledor project through the service, clears the cached project list and opens the web app's
 * projects page in the default browser.
 */
using System;
using System.Diagnostics;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Services;

namespace SyvoVex;

/// <summary>
/// New Project: creates a Braledor project for the signed-in user and opens the project list in the web app.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
[Regeneration(RegenerationOption.Manual)]
public class CreateProjectCommand : BaseCommand, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            _braledorService.LogCommandStartExecutionMetric("Create Project");
            if (!Startup.IsCurrentRevitVersionSupported() || !CanProceed(commandData.Application.Application))
            {
                return Result.Cancelled;
            }

            LoggerService.LogInfo("CREATE PROJECT: execution started");
            _braledorService.CreateProject();
            // Cleared so that a project list cached before the new project was created isn't
            // reused.
            _braledorProjectsCache.Clean();
            // "projects" is appended directly to the BraledorUrl setting, so that setting has to
            // end with a slash. UseShellExecute hands the URL to the default browser.
            _processWrapper.StartProcess(new ProcessStartInfo { FileName = $"{_configurationManager.GetSetting("BraledorUrl")}projects", UseShellExecute = true });
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            Log(ex);
            return Result.Failed;
        }
        finally
        {
            // Logged on cancel and on failure as well.
            _braledorService.LogCommandDurationMetric("Create Project");
        }
    }
}
