// Stand-in for Revit's API (Autodesk.Revit.DB.FilteredElementCollector and element filters):
// filters what the in-memory document holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
        public bool PassesFilter(Document document, ElementId id) => PassesFilter(document.GetElement(id));
    }

    public partial class ElementCategoryFilter : ElementFilter
    {
        private readonly long _categoryId;
        private readonly bool _inverted;
        public ElementCategoryFilter(BuiltInCategory category, bool inverted = false) { _categoryId = (long)category; _inverted = inverted; }
        public ElementCategoryFilter(ElementId categoryId, bool inverted = false) { _categoryId = categoryId.Value; _inverted = inverted; }
        public override bool PassesFilter(Element element) => (element.Category?.Id.Value == _categoryId) != _inverted;
    }

    public partial class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;
        private readonly bool _inverted;
        public ElementClassFilter(Type type, bool inverted = false) { _type = type; _inverted = inverted; }
        /// <summary>
        /// Takes any type. Revit rejects some subclasses, such as Room, which must be collected as
        /// SpatialElement.
        /// </summary>
        public override bool PassesFilter(Element element) => _type.IsInstanceOfType(element) != _inverted;
    }

    public partial class ElementIsElementTypeFilter : ElementFilter
    {
        private readonly bool _inverted;
        public ElementIsElementTypeFilter(bool inverted = false) { _inverted = inverted; }
        public override bool PassesFilter(Element element) => (element is ElementType) != _inverted;
    }

    public partial class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            _elements = document.Elements;
        }

        /// <summary>The elements the view shows.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            // Only a non-view id throws here. Revit also refuses views not valid for element
            // iteration, such as templates, and leaves out elements hidden in the view, which this
            // stub keeps.
            var view = document.GetElement(viewId) as View ?? throw new Exceptions.ArgumentException("viewId is not a view.");
            _elements = view.GetShownElements();
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            _elements = elementIds.Select(document.GetElement).Where(e => e != null).ToList();
        }

        public FilteredElementCollector WherePasses(ElementFilter filter) { _elements = _elements.Where(filter.PassesFilter).ToList(); return this; }
        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => WherePasses(new ElementCategoryFilter(categoryId));
        public FilteredElementCollector WhereElementIsNotElementType() => WherePasses(new ElementIsElementTypeFilter(true));
        public FilteredElementCollector WhereElementIsElementType() => WherePasses(new ElementIsElementTypeFilter());
        public FilteredElementCollector WhereElementIsViewIndependent() { _elements = _elements.Where(e => !e.ViewSpecific).ToList(); return this; }
        public static bool IsViewValidForElementIteration(Document document, ElementId viewId) => document.GetElement(viewId) is View view && !view.IsTemplate;
        public FilteredElementCollector Excluding(ICollection<ElementId> ids) { _elements = _elements.Where(e => !ids.Contains(e.Id)).ToList(); return this; }

        /// <summary>
        /// Revit throws on extracting from a collector with no filter applied; this stub does not.
        /// </summary>
        public IList<Element> ToElements() => _elements.ToList();
        public ICollection<ElementId> ToElementIds() => _elements.Select(e => e.Id).ToList();
        public Element FirstElement() => _elements.FirstOrDefault();
        public ElementId FirstElementId() => _elements.FirstOrDefault()?.Id;
        public int GetElementCount() => _elements.Count();
        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
