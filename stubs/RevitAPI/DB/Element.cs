// Stand-in for Revit's API (Autodesk.Revit.DB.Element, Category): an element of the in-memory
// document, holding its parameters and its extensible-storage entities.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();
        private readonly Dictionary<Guid, Entity> _entities = new Dictionary<Guid, Entity>();
        private string _name;

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId => Document == null ? null : $"{Document.UniqueKey}-{Id.Value:x8}";
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;
        /// <summary>
        /// Settable here, unlike Revit, where an element's Category is read-only.
        /// </summary>
        public Category Category { get; set; }

        public virtual string Name
        {
            get => _name ?? "";
            set { string old = _name; Document?.Record(() => _name = old); _name = value; }
        }

        /// <summary>Stand-in only: the id of the element's type.</summary>
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId GetTypeId() => TypeId;
        /// <summary>
        /// LevelId and OwnerViewId have setters here, unlike Revit, where both are read-only.
        /// </summary>
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        /// <summary>Stand-in only: the views in which the element is hidden.</summary>
        public ICollection<ElementId> HiddenInViews { get; } = new List<ElementId>();
        public bool IsHidden(View view) => HiddenInViews.Contains(view.Id);
        public ElementId DesignOptionId { get; set; } = ElementId.InvalidElementId;

        public ParameterSet Parameters
        {
            get { var set = new ParameterSet(); foreach (var p in _parameters) set.Insert(p); return set; }
        }

        public IList<Parameter> GetOrderedParameters() => _parameters.ToList();
        public IList<Parameter> GetParameters(string name) => _parameters.Where(p => p.Definition.Name == name).ToList();
        public Parameter LookupParameter(string name) => _parameters.FirstOrDefault(p => p.Definition.Name == name);
        public Parameter get_Parameter(BuiltInParameter parameter) => _parameters.FirstOrDefault(p => p.Id.Value == (long)parameter)
            ?? (parameter == BuiltInParameter.DOOR_NUMBER ? get_Parameter(BuiltInParameter.ALL_MODEL_MARK) : null); // a door's number is its Mark
        public Parameter get_Parameter(Guid guid) => _parameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);
        public Parameter get_Parameter(Definition definition) => _parameters.FirstOrDefault(p => p.Definition == definition || p.Definition.Name == definition?.Name);

        /// <summary>Stand-in only: gives the element a built-in parameter.</summary>
        public Parameter AddParameter(BuiltInParameter builtIn, string name, StorageType type, object value = null, bool isReadOnly = false)
            => AddParameter(new Parameter(this, new InternalDefinition(name, builtIn), type, new ElementId(builtIn), isReadOnly).Init(value));

        /// <summary>Stand-in only: gives the element a project or shared parameter (ids of parameter elements are positive).</summary>
        public Parameter AddParameter(Definition definition, StorageType type, ElementId parameterId, object value = null, bool isReadOnly = false)
            => AddParameter(new Parameter(this, definition, type, parameterId, isReadOnly, (definition as ExternalDefinition)?.GUID).Init(value));

        private Parameter AddParameter(Parameter parameter) { _parameters.Add(parameter); return parameter; }

        public Entity GetEntity(Schema schema)
            => schema != null && _entities.TryGetValue(schema.GUID, out var e) ? new Entity(e) : new Entity();

        public void SetEntity(Entity entity)
        {
            if (entity == null || !entity.IsValid()) throw new Exceptions.ArgumentException("The entity is not valid.");
            Guid key = entity.SchemaGUID;
            _entities.TryGetValue(key, out var old);
            Document?.Record(() => { if (old == null) _entities.Remove(key); else _entities[key] = old; });
            _entities[key] = new Entity(entity);
        }

        public bool DeleteEntity(Schema schema)
        {
            if (schema == null || !_entities.TryGetValue(schema.GUID, out var old)) return false;
            Document?.Record(() => _entities[schema.GUID] = old);
            return _entities.Remove(schema.GUID);
        }

        public IList<Guid> GetEntitySchemaGuids() => _entities.Keys.ToList();
    }

    public partial class ElementType : Element
    {
        public string FamilyName { get; set; } = "";
    }

    public partial class Category
    {
        private static readonly Dictionary<long, Category> Known = new Dictionary<long, Category>();

        public Category(BuiltInCategory builtInCategory, string name)
        {
            BuiltInCategory = builtInCategory; Name = name; Id = new ElementId(builtInCategory);
        }

        public ElementId Id { get; }
        public string Name { get; }
        public BuiltInCategory BuiltInCategory { get; }
        public bool AllowsBoundParameters { get; set; } = true;
        public bool CanAddSubcategory { get; set; }
        public bool HasMaterialQuantities { get; set; }
        public bool IsCuttable { get; set; }

        /// <summary>The category of a built-in kind; its name is taken from the enumeration (OST_DoorTags: "Door Tags").</summary>
        public static Category GetCategory(Document document, BuiltInCategory builtInCategory)
        {
            // Ignores the document and makes a category for any value, named from the enumeration
            // and shared by every document. A setting such as AllowsBoundParameters changed
            // through one document therefore shows in all of them. Revit gives each document its
            // own categories, whose names are not derived from the enumeration.
            lock (Known)
            {
                if (!Known.TryGetValue((long)builtInCategory, out var category))
                {
                    string raw = builtInCategory.ToString().Replace("OST_", "");
                    string name = string.Concat(raw.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(raw[i - 1]) ? " " + c : c.ToString()));
                    Known[(long)builtInCategory] = category = new Category(builtInCategory, name);
                }
                return category;
            }
        }

        public static Category GetCategory(Document document, ElementId categoryId)
            => GetCategory(document, (BuiltInCategory)categoryId.Value);
    }
}
