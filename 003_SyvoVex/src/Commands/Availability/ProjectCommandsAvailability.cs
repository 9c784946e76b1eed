/*
 * Enables a command only when the active document stores a project (non-zero id and non-empty
 * name) and the current user's cached project list contains that id. If the cache is not valid for
 * the user, the command stays unavailable and no request is made to the service.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using System.Linq;

namespace SyvoVex.Commands.Availability
{
    public class ProjectCommandsAvailability : BaseCommand, IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument == null
                    || applicationData.ActiveUIDocument.Document == null)
            {
                return false;
            }

            Document doc = applicationData.ActiveUIDocument.Document;
            LastProjectPersistance project = LastProjectPersistanceSchema.Load(doc);

            bool hasProject = project.ProjectId != 0 && !string.IsNullOrEmpty(project.ProjectName);
            if (!hasProject)
            {
                return false;
            }
            bool hasAccessToProject = false;

            var userId = _braledorService.UserId;
            // Only the cache is consulted here, unlike ProjectCommand, which falls back to the
            // service.
            if (_braledorProjectsCache.IsValid(userId))
            {
               var projects = _braledorProjectsCache.GetProjects(userId);
                if (projects != null && projects.Any(p => p.Id == project.ProjectId))
                {
                    hasAccessToProject = true;
                }
            } 
            return hasAccessToProject;

        }
    }
}
