// Stand-in for Revit's API (phases, phase filters and design options of Autodesk.Revit.DB): an element's
// status on a phase follows from the order of the document's phases and its created/demolished phases.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ElementOnPhaseStatus { None, Past, Existing, Demolished, New, Temporary, Future }
    public enum PhaseStatusPresentation { DontShow, ShowByCategory, ShowOverriden }

    public partial class Phase : Element { }

    public partial class PhaseArray : IEnumerable
    {
        private readonly List<Phase> _phases;
        internal PhaseArray(List<Phase> phases) { _phases = phases; }
        public int Size => _phases.Count;
        public bool IsEmpty => _phases.Count == 0;
        public Phase get_Item(int index) => _phases[index];
        public IEnumerator GetEnumerator() => _phases.GetEnumerator();
    }

    /// <summary>How a view shows elements of each status; statuses not set are not shown.</summary>
    public partial class PhaseFilter : Element
    {
        private readonly Dictionary<ElementOnPhaseStatus, PhaseStatusPresentation> _presentations = new Dictionary<ElementOnPhaseStatus, PhaseStatusPresentation>();
        public PhaseStatusPresentation GetPhaseStatusPresentation(ElementOnPhaseStatus status) => _presentations.TryGetValue(status, out var p) ? p : PhaseStatusPresentation.DontShow;
        public void SetPhaseStatusPresentation(ElementOnPhaseStatus status, PhaseStatusPresentation presentation) => _presentations[status] = presentation;
    }

    public partial class ElementPhaseStatusFilter : ElementFilter
    {
        private readonly ElementId _phaseId;
        private readonly ICollection<ElementOnPhaseStatus> _statuses;
        public ElementPhaseStatusFilter(ElementId phaseId, ElementOnPhaseStatus status, bool inverted = false) : this(phaseId, new[] { status }) { Inverted = inverted; }
        public ElementPhaseStatusFilter(ElementId phaseId, ICollection<ElementOnPhaseStatus> statuses) { _phaseId = phaseId; _statuses = statuses; }
        private bool Inverted { get; }
        public override bool PassesFilter(Element element) => _statuses.Contains(element.GetPhaseStatus(_phaseId)) != Inverted;
    }

    public partial class Element
    {
        /// <summary>Status on a phase, from the order of the document's phases.</summary>
        public ElementOnPhaseStatus GetPhaseStatus(ElementId phaseId)
        {
            var phases = Document.Phases.Cast<Phase>().Select(p => p.Id).ToList();
            int at = phases.IndexOf(phaseId), created = phases.IndexOf(CreatedPhaseId), demolished = phases.IndexOf(DemolishedPhaseId);
            if (at < 0 || created < 0) return ElementOnPhaseStatus.None;
            if (at < created) return ElementOnPhaseStatus.Future;
            if (demolished >= 0 && at > demolished) return ElementOnPhaseStatus.Past;
            if (demolished == at) return created == at ? ElementOnPhaseStatus.Temporary : ElementOnPhaseStatus.Demolished;
            return created == at ? ElementOnPhaseStatus.New : ElementOnPhaseStatus.Existing;
        }
    }

    public partial class Document
    {
        /// <summary>The phases in their order (the order they were added to the model).</summary>
        public PhaseArray Phases => new PhaseArray(Elements.OfType<Phase>().ToList());
    }

    public partial class DesignOption : Element
    {
        public bool IsPrimary { get; set; }
        /// <summary>Stand-in only: the active option of the document (InvalidElementId: the main model).</summary>
        public static ElementId GetActiveDesignOptionId(Document document) => document.ActiveDesignOptionId;
    }

    public partial class Document
    {
        /// <summary>Stand-in only: the design option being edited.</summary>
        public ElementId ActiveDesignOptionId { get; set; } = ElementId.InvalidElementId;
    }
}
