// Stand-in for Revit's API (rooms, levels, plan views, selection and zooming, link transforms, and the
// duplicate-value warning Revit posts when a transaction leaves two doors with one Mark or two rooms with one Number).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(double k, XYZ a) => new XYZ(k * a.X, k * a.Y, k * a.Z);
    }

    /// <summary>Stand-in only: a translation (links placed without rotation).</summary>
    public partial class Transform
    {
        public XYZ Origin { get; set; } = new XYZ(0, 0, 0);
        public XYZ OfPoint(XYZ point) => point + Origin;
    }

    public partial class RevitLinkInstance
    {
        public Transform Transform { get; set; } = new Transform();
        public Transform GetTotalTransform() => Transform;
    }

    public partial class Level : Element
    {
        public double Elevation { get; set; }
    }

    public partial class View
    {
        /// <summary>The level of a plan view (null for other views).</summary>
        public Level GenLevel { get; set; }
    }

    public abstract partial class Location { }

    public partial class LocationPoint : Location
    {
        public XYZ Point { get; set; }
    }

    public partial class Element
    {
        public Location Location { get; set; }
    }

    public partial class SpatialElementBoundaryOptions { }

    public partial class BoundarySegment
    {
        public ElementId ElementId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class SpatialElement
    {
        /// <summary>Stand-in only: the enclosed area (0 when the room is not enclosed or redundant).</summary>
        public double Area { get; set; }
        /// <summary>Stand-in only: the loops bounding the room.</summary>
        public List<IList<BoundarySegment>> Boundary { get; } = new List<IList<BoundarySegment>>();
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) => Boundary.ToList();
    }

    public partial class FailureMessageAccessor
    {
        internal List<ElementId> FailingElementIds { get; } = new List<ElementId>();
        public ICollection<ElementId> GetFailingElementIds() => FailingElementIds.ToList();
    }

    public static partial class BuiltInFailures
    {
        public static partial class GeneralFailures
        {
            internal const string DuplicateValueText = "Elements have duplicate values.";
            public static FailureDefinitionId DuplicateValue { get; } = new FailureDefinitionId(DuplicateValueText);
        }
    }

    public partial class Document
    {
        private static readonly long[] NumberParameters = { (long)BuiltInParameter.ALL_MODEL_MARK, (long)BuiltInParameter.ROOM_NUMBER };
        private readonly List<Parameter> _numbersSet = new List<Parameter>();

        /// <summary>Notes a Mark or room Number set in the open transaction.</summary>
        internal void NoteParameterSet(Parameter parameter)
        {
            if (NumberParameters.Contains(parameter.Id.Value)) _numbersSet.Add(parameter);
        }

        /// <summary>As Revit does before committing: a warning for each value set that other elements of the category hold too.</summary>
        internal void PostDuplicateValueWarnings()
        {
            var groups = _numbersSet.Where(p => !string.IsNullOrEmpty(p.AsString()) && p.Element.Category != null)
                .Select(p => (category: p.Element.Category.Id, id: p.Id, value: p.AsString())).Distinct().ToList();
            _numbersSet.Clear();
            foreach (var (category, id, value) in groups)
            {
                var holders = Elements.Where(e => e.Category?.Id == category && e.get_Parameter((BuiltInParameter)id.Value)?.AsString() == value).ToList();
                if (holders.Count < 2) continue;
                var warning = new FailureMessageAccessor(BuiltInFailures.GeneralFailures.DuplicateValueText, FailureSeverity.Warning);
                warning.FailingElementIds.AddRange(holders.Select(e => e.Id));
                _failures.Add(warning);
            }
        }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public partial class UIDocument
    {
        public View ActiveGraphicalView => ActiveView is ViewSchedule ? null : ActiveView;

        /// <summary>Stand-in only: the elements last shown (zoomed to) in the active view.</summary>
        public List<ElementId> ShownElementIds { get; } = new List<ElementId>();
        public void ShowElements(ElementId id) { ShownElementIds.Clear(); ShownElementIds.Add(id); }

        /// <summary>Stand-in only: the zoom rectangle of each open view.</summary>
        internal Dictionary<ElementId, XYZ[]> ZoomCorners { get; } = new Dictionary<ElementId, XYZ[]>();
    }

    public partial class UIView
    {
        public IList<XYZ> GetZoomCorners() => _owner.ZoomCorners.TryGetValue(ViewId, out var c) ? c.ToList() : new List<XYZ> { new XYZ(0, 0, 0), new XYZ(100, 100, 0) };
        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2) => _owner.ZoomCorners[ViewId] = new[] { viewCorner1, viewCorner2 };

        /// <summary>Fits the zoom to the extents of the elements the view shows.</summary>
        public void ZoomToFit()
        {
            var view = (View)_owner.Document.GetElement(ViewId);
            var boxes = view.GetShownElements().Select(e => e.BoundingBox).Where(b => b != null).ToList();
            if (boxes.Count == 0) return;
            ZoomAndCenterRectangle(new XYZ(boxes.Min(b => b.Min.X), boxes.Min(b => b.Min.Y), 0), new XYZ(boxes.Max(b => b.Max.X), boxes.Max(b => b.Max.Y), 0));
        }
    }
}
