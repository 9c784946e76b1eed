/*
 * Runs in Revit's context when the event fires, building a new ProjectCommand each time.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SyvoVex.Commands.Web
{
    internal class ProjectExternalEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            var viewModel = new ProjectCommand();
            viewModel.Execute(app);
        }

        public string GetName()
        {
            // Reports the handler's full type name as its name.
            return typeof(ProjectExternalEventHandler).FullName;
        }
    }
}
