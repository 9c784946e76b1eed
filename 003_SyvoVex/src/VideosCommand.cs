using SyvoVex.Commands.Web;

namespace SyvoVex
{
    /// <summary>
    /// Opens the videos on Send, Retrieve and RDR (the VideosUrl setting) in the browser.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class VideosCommand : BaseWebCommand, Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
                Autodesk.Revit.DB.ElementSet elements)
        {
            return GoToUrl(_configurationManager.GetSetting("VideosUrl"), "VIDEOS: execution started");
        }
    }
}
