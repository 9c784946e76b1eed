// Stand-in for Revit's API (Autodesk.Revit.UI.Selection): the elements the user has selected in the document's window.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection
    {
        private List<DB.ElementId> _ids = new List<DB.ElementId>();
        public ICollection<DB.ElementId> GetElementIds() => _ids.ToList();
        public void SetElementIds(ICollection<DB.ElementId> ids) => _ids = ids.ToList();
    }
}

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }
}
