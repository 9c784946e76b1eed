namespace SyvoVex.Commands.Web
{
    /// <summary>
    /// Opens the Track Changes page of the model's last project in the web app.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class TrackChangesCommand : BaseWebCommand, Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
                Autodesk.Revit.DB.ElementSet elements)
        {
            return ExecuteWebCommand(commandData, _configurationManager.GetSetting("TrackChangesPath"), "Track Changes");
        }
    }
}
