/*
 * Opens the web app for the active model's stored project when the current user can access it, and
 * otherwise opens the web app's start page. Access is checked against the cached project list when
 * the cache is valid for the user, and otherwise against a fresh list from the service.
 */
using SyvoVex.Models;
using SyvoVex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using SyvoVex.Services.Exceptions;

namespace SyvoVex.Commands.Web
{
    /// <summary>
    /// Opens the current model's project in the web app, or the start page if it is not accessible
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class ProjectCommand : BaseWebCommand, Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
                Autodesk.Revit.DB.ElementSet elements)
        {
            // Revit's entry point hands off to the overload that takes a UIApplication, which can
            // also be called directly.
            return Execute(commandData.Application);
        }

        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.UIApplication uiApp)
        {
            try
            {
                // The path stays empty unless every check below passes, which leaves the URL at
                // the bare base address.
                string path = string.Empty;

                if (uiApp.ActiveUIDocument != null && uiApp.ActiveUIDocument.Document != null)
                {
                    Autodesk.Revit.DB.Document doc = uiApp.ActiveUIDocument.Document;
                    LastProjectPersistance project =
                     LastProjectPersistanceSchema.Load(doc);

                    if (project.ProjectId != 0 && !string.IsNullOrEmpty(project.ProjectName))
                    {
                        try
                        {
                            var userId = _braledorService.UserId;
                            List<ProjectModel> projects = new List<ProjectModel>();
                            // When the cache is not valid, the list is fetched from the service,
                            // so this command may make a request where ProjectCommandsAvailability
                            // only reads the cache.
                            if (_braledorProjectsCache.IsValid(userId))
                            {
                                projects = _braledorProjectsCache.GetProjects(userId);
                            }
                            else
                            {
                                projects = _braledorService.GetProjects();
                            }

                            // A null list or one without the stored id leaves the path empty. With
                            // id 42 present, the path becomes "projects/42".
                            if (projects != null && projects.Any(p => p.Id == project.ProjectId))
                            {
                                path = $"projects/{project.ProjectId}";
                            }
                        }
                        catch (BraledorServiceRequestFailedException ex)
                        {
                            LoggerService.LogInfo("ProjectCommand - GetProjectDetails");
                            LoggerService.LogException(ex);
                        }
                    }
                }

                // With setting S, this opens S + "projects/42" when access is confirmed, and S
                // alone otherwise.
                return GoToUrl($"{_configurationManager.GetSetting("BraledorUrl")}{path}", "WEB: execution started");
            }
            catch (Exception ex)
            {
                Log(ex);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
