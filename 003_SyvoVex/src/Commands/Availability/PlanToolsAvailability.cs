using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace SyvoVex.Commands.Availability
{
    /// <summary>
    /// Limits the command to plan views and to sheets that hold a plan view
    /// </summary>
    public class PlanToolsAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            bool openView = false;
            UIDocument uiDoc = applicationData.ActiveUIDocument;

            // on a sheet, look for a viewport that shows a plan view
            if (uiDoc?.ActiveView is ViewSheet)
            {
                ICollection<ElementId> viewPorts = ((ViewSheet)uiDoc.ActiveView).GetAllViewports();
                foreach (ElementId portId in viewPorts)
                {
                    Viewport port = uiDoc.Document.GetElement(portId) as Viewport;
                    if (uiDoc.Document.GetElement(port.ViewId) is ViewPlan)
                    {
                        openView = true;
                        break;
                    }
                }
            }

            return openView || (uiDoc != null && uiDoc.ActiveView != null && uiDoc.ActiveView is ViewPlan);
        }
    }
}
