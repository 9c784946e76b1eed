// Stand-in for Revit's API (external commands, their availability, open views and schedules placed on
// sheets): the host builds ExternalCommandData around its UIApplication and calls the command.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public partial class ExternalCommandData
    {
        public UIApplication Application { get; set; }
        public IDictionary<string, string> JournalData { get; } = new Dictionary<string, string>();
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public partial class UIView
    {
        private readonly UIDocument _owner;
        internal UIView(UIDocument owner, ElementId viewId) { _owner = owner; ViewId = viewId; }
        public ElementId ViewId { get; }

        /// <summary>Closes the view; the last open view cannot be closed, as in Revit.</summary>
        public void Close()
        {
            if (_owner.OpenViewIds.Count < 2) throw new Exceptions.InvalidOperationException("The last open view cannot be closed.");
            _owner.OpenViewIds.Remove(ViewId);
        }
    }

    public partial class UIDocument
    {
        private View _activeView;

        /// <summary>Stand-in only: the ids of the views open in the document's windows.</summary>
        public List<ElementId> OpenViewIds { get; } = new List<ElementId>();

        public View ActiveView
        {
            get => _activeView;
            set { _activeView = value; if (value != null && !OpenViewIds.Contains(value.Id)) OpenViewIds.Add(value.Id); }
        }

        public IList<UIView> GetOpenUIViews() => OpenViewIds.Select(id => new UIView(this, id)).ToList();
    }
}

namespace Autodesk.Revit.DB
{
    public partial class ElementSet : System.Collections.Generic.List<Element> { }

    public partial class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId { get; set; } = ElementId.InvalidElementId;
    }
}
