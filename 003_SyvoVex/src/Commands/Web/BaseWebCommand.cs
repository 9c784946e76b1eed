/*
 * Base class for commands that open web pages. ExecuteWebCommand builds a project URL from the
 * "BraledorUrl" setting and the stored project id, then hands it to GoToUrl, which launches it
 * through the shell and records start and duration metrics.
 */
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using System;
using System.Diagnostics;

namespace SyvoVex.Commands.Web
{
    public class BaseWebCommand : BaseCommand
    {
        internal Autodesk.Revit.UI.Result GoToUrl(string url, string logMessage)
        {
            try
            {
                _braledorService.LogCommandStartExecutionMetric("Web");

                LoggerService.LogInfo(logMessage);
                // UseShellExecute lets the system open the URL with its default handler instead of
                // treating it as an executable path.
                _processWrapper.StartProcess(new ProcessStartInfo { FileName = url, UseShellExecute = true });
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                Log(ex);
                return Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                // This duration metric is logged with a value of 0 on both success and failure.
                _braledorService.LogCommandDurationMetric("Web", 0);
            }
        }

        protected Autodesk.Revit.UI.Result ExecuteWebCommand(
            Autodesk.Revit.UI.ExternalCommandData commandData,
            string urlPath, string commandName)
        {
            try
            {
                // Without an active document, this line throws, and the catch below turns that
                // into Failed.
                Document doc = commandData.Application.ActiveUIDocument.Document;
                LastProjectPersistance project =
                    LastProjectPersistanceSchema.Load(doc);

                // For example, with setting S, project id 42 and urlPath "tasks", the result is S
                // + "projects/42/tasks". No separator is added, so S must end with one.
                string actionUrl = $"{_configurationManager.GetSetting("BraledorUrl")}projects/{project.ProjectId}/{urlPath}";
                string logMessage = "WEB - " + commandName + ": execution started";

                return GoToUrl(actionUrl, logMessage);
            }
            catch (Exception ex)
            {
                Log(ex);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
