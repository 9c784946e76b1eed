// Stand-in for Revit's API (geometry, tags, viewports and DWFX export of Autodesk.Revit.DB): elements carry a
// stand-in bounding box; Document.Export writes a plain DWFX file (a zip package listing the exported views and
// their elements with export ids); a renderer is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public partial class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = new XYZ(0, 0, 0);
        public XYZ Max { get; set; } = new XYZ(0, 0, 0);
    }

    public partial class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public double GetDiagonalLength() => Math.Sqrt(Math.Pow(MaximumPoint.X - MinimumPoint.X, 2) + Math.Pow(MaximumPoint.Y - MinimumPoint.Y, 2) + Math.Pow(MaximumPoint.Z - MinimumPoint.Z, 2));
        public bool ContainsOtherOutline(Outline other, double tolerance)
            => other.MinimumPoint.X >= MinimumPoint.X - tolerance && other.MinimumPoint.Y >= MinimumPoint.Y - tolerance && other.MinimumPoint.Z >= MinimumPoint.Z - tolerance
            && other.MaximumPoint.X <= MaximumPoint.X + tolerance && other.MaximumPoint.Y <= MaximumPoint.Y + tolerance && other.MaximumPoint.Z <= MaximumPoint.Z + tolerance;
    }

    public partial class Element
    {
        /// <summary>Stand-in only: the element's extent (null: none), the same in every view.</summary>
        public BoundingBoxXYZ BoundingBox { get; set; }
        /// <summary>
        /// The view argument is ignored in this stub, which gives the same box for every view; in
        /// Revit the box returned can depend on the view given.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;
    }

    public partial class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }
        public LinkElementId(ElementId linkInstanceId, ElementId linkedElementId) { LinkInstanceId = linkInstanceId; LinkedElementId = linkedElementId; }
        public ElementId HostElementId { get; } = ElementId.InvalidElementId;
        public ElementId LinkInstanceId { get; } = ElementId.InvalidElementId;
        public ElementId LinkedElementId { get; } = ElementId.InvalidElementId;
    }

    public partial class IndependentTag : Element
    {
        /// <summary>Stand-in only: the tagged elements.</summary>
        public List<LinkElementId> Tagged { get; } = new List<LinkElementId>();
        public ICollection<LinkElementId> GetTaggedElementIds() => Tagged.ToList();
    }

    public partial class Viewport : Element
    {
        public ElementId SheetId { get; set; } = ElementId.InvalidElementId;
        public ElementId ViewId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class ViewSheet
    {
        /// <summary>The views placed on the sheet through its viewports.</summary>
        public ISet<ElementId> GetAllPlacedViews() => Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.ViewId).ToHashSet();
    }

    public static partial class ExportUtils
    {
        /// <summary>A stable id per element of a document, as exported into DWF/DWFX files.</summary>
        public static Guid GetExportId(Document document, ElementId elementId)
        {
            var bytes = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(document.GetElement(elementId)?.UniqueId ?? elementId.ToString()));
            return new Guid(bytes);
        }
    }

    public partial class DWFXExportOptions
    {
        public bool MergedViews { get; set; }
        public bool ExportObjectData { get; set; } = true;
        public bool ExportingAreas { get; set; }
    }

    public partial class Document
    {
        /// <summary>Writes folder/name.dwfx: a package with one part per view listing its elements' export ids.</summary>
        public bool Export(string folder, string name, ViewSet views, DWFXExportOptions options)
        {
            if (views == null || views.IsEmpty) return false;
            string path = Path.Combine(folder, name + ".dwfx");
            File.Delete(path);
            using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
            foreach (var view in views)
            {
                using var writer = new StreamWriter(zip.CreateEntry($"Views/{view.Id}.txt").Open());
                writer.WriteLine(view.Name);
                if (options.ExportObjectData)
                    foreach (var e in view.GetShownElements()) writer.WriteLine($"{ExportUtils.GetExportId(this, e.Id)}\t{e.UniqueId}\t{e.Name}");
            }
            return true;
        }
    }

    public partial class FamilyInstance
    {
        /// <summary>Stand-in only: the rooms on either side and the room containing the instance.</summary>
        public Architecture.Room FromRoom { get; set; }
        public Architecture.Room ToRoom { get; set; }
        public Architecture.Room Room { get; set; }
        /// <summary>
        /// These three getters ignore the phase argument in this stub and give the fixed rooms set
        /// above, while Revit gives the room on the requested phase, so the result can change from
        /// phase to phase.
        /// </summary>
        public Architecture.Room get_FromRoom(Phase phase) => FromRoom;
        public Architecture.Room get_ToRoom(Phase phase) => ToRoom;
        public Architecture.Room get_Room(Phase phase) => Room;
        public Element Host { get; set; }
        public Element SuperComponent { get; set; }
    }

    public partial class WallType : ElementType { }

    public partial class Wall : Element
    {
        public WallType WallType { get; set; }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class RoomTag : Element
    {
        public LinkElementId TaggedRoomId { get; set; } = new LinkElementId(ElementId.InvalidElementId);
    }
}

namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined, FloorPlan, EngineeringPlan, AreaPlan, CeilingPlan, Elevation, Section, Detail, ThreeD, Schedule, DraftingView, DrawingSheet, Legend, Report, ProjectBrowser, SystemBrowser, CostReport, LoadsReport, PresureLossReport, PanelSchedule, ColumnSchedule, Walkthrough, Rendering, SystemsAnalysisReport, Internal }

    public partial class View
    {
        /// <summary>Stand-in only: the kind of view (sheets and schedules say so themselves).</summary>
        public ViewType ViewType { get => this is ViewSheet ? ViewType.DrawingSheet : this is ViewSchedule ? ViewType.Schedule : _viewType; set => _viewType = value; }
        private ViewType _viewType = ViewType.FloorPlan;
        public bool IsTemplate { get; set; }
        /// <summary>
        /// Always false in this stub; in Revit it is true while a temporary hide or isolate is on
        /// in the view.
        /// </summary>
        public bool IsTemporaryHideIsolateActive() => false;
    }
}
