/*
 * Enables plan tools when the active view is a ViewPlan, or when it is a sheet placing at least
 * one ViewPlan.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Services.Classes.Extensions;

namespace SyvoVex
{
    public class PlanToolsAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            bool isViewPlan = false;
            if (!applicationData.IsValidActiveUIDocument())
            {
                // The early exit means the active document and view are never read when there is
                // no valid active UI document.
                return false;
            }

            UIDocument uiDoc = applicationData.ActiveUIDocument;

            if (uiDoc?.ActiveView is ViewSheet)
            {
                // Each viewport id is resolved to its Viewport and then to the view it shows. For
                // example, a sheet holding a section and a plan passes at the plan and stops
                // there.
                foreach (var viewportId in (uiDoc.ActiveView as ViewSheet).GetAllViewports())
                {
                    var viewport = uiDoc.Document.GetElement(viewportId) as Viewport;
                    if (uiDoc.Document.GetElement(viewport.ViewId) is ViewPlan)
                    {
                        isViewPlan = true;
                        break;
                    }
                }
            }

            return isViewPlan || (uiDoc != null && uiDoc.ActiveView != null && uiDoc.ActiveView is ViewPlan);
        }
    }
}
