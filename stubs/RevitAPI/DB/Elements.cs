// Stand-in for Revit's API (element classes of Autodesk.Revit.DB): families, rooms, links, views,
// sheets and view sets of the in-memory document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Family : Element { }

    public partial class FamilySymbol : ElementType
    {
        public Family Family { get; set; }
    }

    public partial class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; set; }
    }

    public partial class SpatialElement : Element
    {
        public string Number { get; set; } = "";
    }

    public partial class RevitLinkType : ElementType
    {
        /// <summary>
        /// Settable here, unlike Revit, where IsNestedLink is read-only.
        /// </summary>
        public bool IsNestedLink { get; set; }
    }

    public partial class RevitLinkInstance : Element
    {
        /// <summary>Stand-in only: the linked model, or null when it is not loaded.</summary>
        public Document LinkDocument { get; set; }
        public Document GetLinkDocument() => LinkDocument;
    }

    public partial class View : Element
    {
        /// <summary>Elements the view shows: every model element that is not specific to another view.</summary>
        internal virtual IEnumerable<Element> GetShownElements()
            => Document.Elements.Where(e => !(e is View) && (e.OwnerViewId == Id || !e.ViewSpecific));
    }

    public partial class ViewSheet : View
    {
        public string SheetNumber { get; set; } = "";
    }

    public partial class ViewSchedule : View { }

    public partial class ScheduleFieldId : IEquatable<ScheduleFieldId>
    {
        public ScheduleFieldId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public bool Equals(ScheduleFieldId other) => other is not null && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ScheduleFieldId);
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
    }

    public partial class ViewSet : IEnumerable<View>
    {
        private readonly List<View> _views = new List<View>();
        public int Size => _views.Count;
        public bool IsEmpty => _views.Count == 0;
        public bool Insert(View view) { if (_views.Contains(view)) return false; _views.Add(view); return true; }
        public bool Contains(View view) => _views.Contains(view);
        public IEnumerator<View> GetEnumerator() => _views.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ViewSheetSet : Element
    {
        public ViewSet Views { get; set; } = new ViewSet();
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room : SpatialElement { }
}

namespace Autodesk.Revit.DB
{
    public partial class ProjectInfo : Element
    {
        public string Number { get; set; } = "";
    }

    public partial class Document
    {
        /// <summary>
        /// Made on the first read of ProjectInformation, not with the document as in Revit, so its
        /// id is whatever Add hands out at that moment.
        /// </summary>
        private ProjectInfo _projectInfo;

        /// <summary>The project information element, created with the model.</summary>
        public ProjectInfo ProjectInformation => _projectInfo ??= Add(new ProjectInfo { Name = "Project Information" });
    }
}
