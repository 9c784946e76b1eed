// Stand-in for Revit's API (Autodesk.Revit.UI.UIApplication, UIDocument): the application with its active document.
namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public UIDocument(DB.Document document) { Document = document; }
        public DB.Document Document { get; }
    }

    public partial class UIApplication
    {
        public UIApplication(ApplicationServices.Application application) { Application = application; }
        public ApplicationServices.Application Application { get; }
        /// <summary>Stand-in only: the document in front, or null.</summary>
        public UIDocument ActiveUIDocument { get; set; }
        /// <summary>The handle of Revit's main window: a host with no main window has none.</summary>
        public System.IntPtr MainWindowHandle => System.IntPtr.Zero;
    }
}
