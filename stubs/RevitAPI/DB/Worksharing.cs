// Stand-in for Revit's API (open documents, central synchronisation, link loading): the application keeps the
// documents open in it; unloading a link type empties its instances' linked document, loading finds the linked
// model again among the open documents by title.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum LinkLoadResultType { LinkLoaded, LinkNotFound, CyclicalLink, LinkAlreadyOpen, EncounterError, LinkPathIsActiveModel, NotWorkshared, PointCloudLinkIsObsolete, ExternalAddInMissing, DuplicateLink, AlreadyLoaded, ViewReferenceInvalid, UnknownError }

    public interface ICentralLockedCallback { bool ShouldWaitForLockAvailability(); }

    public partial class TransactWithCentralOptions
    {
        internal ICentralLockedCallback Callback { get; private set; }
        public void SetLockCallback(ICentralLockedCallback callback) => Callback = callback;
    }

    public partial class RelinquishOptions { public RelinquishOptions(bool relinquishEverything) { RelinquishEverything = relinquishEverything; } public bool RelinquishEverything { get; } }

    public partial class SynchronizeWithCentralOptions
    {
        internal RelinquishOptions Relinquish { get; private set; }
        public bool SaveLocalAfter { get; set; }
        public void SetRelinquishOptions(RelinquishOptions options) => Relinquish = options;
    }

    public partial class ModelPath { internal ModelPath(string path) { Path = path; } internal string Path { get; } }

    public static partial class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path?.Path ?? "";
    }

    public partial class LinkLoadResult
    {
        internal LinkLoadResult(LinkLoadResultType result, string path) { LoadResult = result; _path = path; }
        private readonly string _path;
        public LinkLoadResultType LoadResult { get; }
        public ModelPath GetModelName() => new ModelPath(_path);
    }

    public partial class RevitLinkType
    {
        private IEnumerable<RevitLinkInstance> Instances => Document.Elements.OfType<RevitLinkInstance>().Where(i => i.GetTypeId() == Id);
        public bool IsLoaded(Document document, ElementId typeId) => Instances.Any(i => i.LinkDocument != null);
        public void Unload(object saveCoordinates) { foreach (var i in Instances) i.LinkDocument = null; }

        /// <summary>Finds the linked model among the application's open documents by the link's name.</summary>
        public LinkLoadResult Load()
        {
            if (Instances.Any(i => i.LinkDocument != null)) return new LinkLoadResult(LinkLoadResultType.AlreadyLoaded, Name);
            var model = Document.Application.Documents.FirstOrDefault(d => d.Title == System.IO.Path.GetFileNameWithoutExtension(Name));
            if (model == null) return new LinkLoadResult(LinkLoadResultType.LinkNotFound, Name);
            foreach (var i in Instances) i.LinkDocument = model;
            return new LinkLoadResult(LinkLoadResultType.LinkLoaded, model.PathName);
        }

        public LinkLoadResult Reload() { Unload(null); return Load(); }

        /// <summary>Stand-in only: the link's phase map (phases of the host to phases of the linked model, matched by name).</summary>
        public IDictionary<ElementId, ElementId> GetPhaseMap()
        {
            var linked = Instances.Select(i => i.LinkDocument).FirstOrDefault(d => d != null);
            return Document.Phases.Cast<Phase>().ToDictionary(p => p.Id, p => linked?.Phases.Cast<Phase>().FirstOrDefault(l => l.Name == p.Name)?.Id ?? ElementId.InvalidElementId);
        }
    }

    public partial class Document
    {
        /// <summary>Saves the local copy to the central model: only for workshared documents.</summary>
        public void SynchronizeWithCentral(TransactWithCentralOptions transactOptions, SynchronizeWithCentralOptions syncOptions)
        {
            if (!IsWorkshared) throw new Exceptions.InvalidOperationException("The document is not workshared.");
            if (IsModifiable) throw new Exceptions.InvalidOperationException("A transaction is open.");
            IsModified = false;
        }

        public bool Close() => Close(true);
        public bool Close(bool saveModified) { Application.Documents.Remove(this); return true; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>The documents open in the application.</summary>
        public List<DB.Document> Documents { get; } = new List<DB.Document>();
        public DB.Document OpenDocumentFile(string path)
            => Documents.FirstOrDefault(d => d.PathName == path) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The file does not exist: " + path);
    }
}
