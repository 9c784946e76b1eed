/*
 * Opens the iDig page by passing GoToUrl the IDigUrl setting and a start message to log.
 */
using SyvoVex.Commands.Web;

namespace SyvoVex.UsefulLink
{
    /// <summary>
    /// Opens the iDigHardware web page (the IDigUrl setting) in the browser.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class IDigCommand : BaseWebCommand, Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// ReadOnly transaction mode: the command makes no change to the model.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
                Autodesk.Revit.DB.ElementSet elements)
        {
            return GoToUrl(_configurationManager.GetSetting("IDigUrl"), "IDIG: execution started");
        }
    }
}
