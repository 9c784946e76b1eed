/*
 * Revit command that opens the SupportUrl setting through the base class's GoToUrl, which also
 * receives the text for its start log line.
 */
using SyvoVex.Commands.Web;

namespace SyvoVex
{
    /// <summary>
    /// Opens the support center (the SupportUrl setting) in the browser.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class HelpCommand : BaseWebCommand, Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
                Autodesk.Revit.DB.ElementSet elements)
        {
            // Makes no sign-in check here; GoToUrl's result becomes the command's Result.
            return GoToUrl(_configurationManager.GetSetting("SupportUrl"), "SUPPORT: execution started");
        }
    }
}
