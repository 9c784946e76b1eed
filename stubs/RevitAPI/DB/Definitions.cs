// Stand-in for Revit's API (shared-parameter files, definitions, parameter elements, categories, bindings):
// a shared-parameter file is read from and written to its text file in Revit's tab-separated format;
// binding a definition to categories makes a parameter element and gives every element of those categories
// the parameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class Definition
    {
        public ForgeTypeId GroupTypeId { get; set; } = DB.GroupTypeId.Data;
        public ForgeTypeId GetGroupTypeId() => GroupTypeId;
        public bool IsValidObject => true;
    }

    public partial class InternalDefinition
    {
        private ElementId _id;
        /// <summary>The built-in parameter's id, or the id of the parameter element holding the definition.</summary>
        public ElementId Id { get => _id ?? new ElementId(BuiltInParameter); internal set => _id = value; }
        public bool VariesAcrossGroups { get; private set; }
        public void SetAllowVaryBetweenGroups(Document document, bool allow) { bool old = VariesAcrossGroups; document.Record(() => VariesAcrossGroups = old); VariesAcrossGroups = allow; }
    }

    public partial class ExternalDefinition
    {
        public string Description { get; set; } = "";
        public bool UserModifiable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public DefinitionGroup OwnerGroup { get; internal set; }
    }

    public partial class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType) { Name = name; Type = dataType; }
        public string Name { get; set; }
        public ForgeTypeId Type { get; set; }
        public Guid GUID { get; set; } = Guid.NewGuid();
        public string Description { get; set; } = "";
        public bool UserModifiable { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        private readonly DefinitionGroup _group;
        internal readonly List<ExternalDefinition> Items = new List<ExternalDefinition>();
        internal Definitions(DefinitionGroup group) { _group = group; }
        public int Size => Items.Count;
        public Definition get_Item(string name) => Items.FirstOrDefault(d => d.Name == name);
        public bool Contains(Definition definition) => Items.Contains(definition);

        /// <summary>Adds a definition to the group and writes the file.</summary>
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (Items.Any(d => d.Name == options.Name)) throw new Exceptions.ArgumentException("A definition of that name is already in the group.");
            var definition = new ExternalDefinition(options.Name, options.GUID) { DataType = options.Type, Description = options.Description, UserModifiable = options.UserModifiable, Visible = options.Visible, OwnerGroup = _group };
            Items.Add(definition);
            _group.File.Save();
            return definition;
        }

        public IEnumerator<Definition> GetEnumerator() => Items.Cast<Definition>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, int id, string name) { File = file; Id = id; Name = name; Definitions = new Definitions(this); }
        internal DefinitionFile File { get; }
        internal int Id { get; }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly DefinitionFile _file;
        internal readonly List<DefinitionGroup> Items = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile file) { _file = file; }
        public int Size => Items.Count;
        public DefinitionGroup get_Item(string name) => Items.FirstOrDefault(g => g.Name == name);
        public DefinitionGroup Create(string name) { var g = new DefinitionGroup(_file, Items.Count == 0 ? 1 : Items.Max(i => i.Id) + 1, name); Items.Add(g); _file.Save(); return g; }
        public IEnumerator<DefinitionGroup> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A shared-parameter file: groups and definitions read from the text file, saved back on change.</summary>
    public partial class DefinitionFile
    {
        private static readonly string[] DataTypes = { "TEXT", "LENGTH", "YESNO", "INTEGER", "NUMBER" };

        internal DefinitionFile(string filename)
        {
            Filename = filename; Groups = new DefinitionGroups(this);
            foreach (var cells in File.ReadAllLines(filename).Select(l => l.Split('\t')))
            {
                if (cells[0] == "GROUP" && cells.Length >= 3) Groups.Items.Add(new DefinitionGroup(this, int.Parse(cells[1]), cells[2]));
                else if (cells[0] == "PARAM" && cells.Length >= 7)
                {
                    var group = Groups.Items.First(g => g.Id == int.Parse(cells[5]));
                    group.Definitions.Items.Add(new ExternalDefinition(cells[2], Guid.Parse(cells[1]))
                    {
                        DataType = ToSpec(cells[3]), Visible = cells[6] == "1", Description = cells.Length > 7 ? cells[7] : "",
                        UserModifiable = cells.Length <= 8 || cells[8] == "1", OwnerGroup = group,
                    });
                }
            }
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        private static ForgeTypeId ToSpec(string type) => type switch { "LENGTH" => SpecTypeId.Length, "YESNO" => SpecTypeId.Boolean.YesNo, "INTEGER" => SpecTypeId.Int.Integer, "NUMBER" => SpecTypeId.Number, _ => SpecTypeId.String.Text };
        private static string FromSpec(ForgeTypeId spec) => spec == SpecTypeId.Length ? "LENGTH" : spec == SpecTypeId.Boolean.YesNo ? "YESNO" : spec == SpecTypeId.Int.Integer ? "INTEGER" : spec == SpecTypeId.Number ? "NUMBER" : "TEXT";

        internal void Save()
        {
            var lines = new List<string> { "# This is a Revit shared parameter file.", "# Do not edit manually.", "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME" };
            lines.AddRange(Groups.Items.Select(g => $"GROUP\t{g.Id}\t{g.Name}"));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE");
            lines.AddRange(Groups.Items.SelectMany(g => g.Definitions.Items.Select(d =>
                $"PARAM\t{d.GUID:D}\t{d.Name}\t{FromSpec(d.DataType)}\t\t{g.Id}\t{(d.Visible ? 1 : 0)}\t{d.Description}\t{(d.UserModifiable ? 1 : 0)}\t0")));
            File.WriteAllLines(Filename, lines);
        }
    }

    /// <summary>A project parameter's element; its definition is what elements' parameters are found by.</summary>
    public partial class ParameterElement : Element
    {
        internal InternalDefinition Definition { get; set; }
        public InternalDefinition GetDefinition() => Definition;
    }

    public partial class SharedParameterElement : ParameterElement
    {
        public Guid GuidValue { get; internal set; }
        public static SharedParameterElement Lookup(Document document, Guid guid) => document.Elements.OfType<SharedParameterElement>().FirstOrDefault(p => p.GuidValue == guid);
    }

    public partial class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> _items = new List<Category>();
        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public bool Insert(Category category) { if (_items.Contains(category)) return false; _items.Add(category); return true; }
        public bool Contains(Category category) => _items.Contains(category);
        public IEnumerator<Category> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract partial class Binding { }
    public partial class ElementBinding : Binding
    {
        public CategorySet Categories { get; set; } = new CategorySet();
    }
    public partial class InstanceBinding : ElementBinding { public InstanceBinding(CategorySet categories) { Categories = categories; } }
    public partial class TypeBinding : ElementBinding { public TypeBinding(CategorySet categories) { Categories = categories; } }

    /// <summary>The document's parameter bindings.</summary>
    public partial class BindingMap
    {
        private readonly Document _document;
        private readonly Dictionary<Definition, (Binding Binding, ParameterElement Element)> _map = new Dictionary<Definition, (Binding, ParameterElement)>();
        internal BindingMap(Document document) { _document = document; }
        public int Size => _map.Count;
        public bool IsEmpty => _map.Count == 0;
        public bool Contains(Definition definition) => Find(definition) != null;
        public Binding get_Item(Definition definition) { var key = Find(definition); return key == null ? null : _map[key].Binding; }

        private Definition Find(Definition definition)
            => _map.Keys.FirstOrDefault(k => k == definition || definition is ExternalDefinition e && k is ExternalDefinition ke && ke.GUID == e.GUID || definition is InternalDefinition && k.Name == definition.Name);

        /// <summary>Binds a definition: makes its parameter element and adds the parameter to the elements of the bound categories.</summary>
        public bool Insert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
        {
            if (Contains(definition)) return false;
            var external = definition as ExternalDefinition;
            var internalDefinition = new InternalDefinition(definition.Name) { DataType = definition.DataType, GroupTypeId = groupTypeId };
            ParameterElement element = external != null
                ? _document.Create(new SharedParameterElement { GuidValue = external.GUID, Definition = internalDefinition, Name = definition.Name })
                : _document.Create(new ParameterElement { Definition = internalDefinition, Name = definition.Name });
            internalDefinition.Id = element.Id;
            _map[definition] = (binding, element);
            _document.Record(() => _map.Remove(definition));
            var categories = ((ElementBinding)binding).Categories.Select(c => c.Id).ToHashSet();
            var storage = definition.DataType == SpecTypeId.String.Text ? StorageType.String : definition.DataType == SpecTypeId.Length || definition.DataType == SpecTypeId.Number ? StorageType.Double : StorageType.Integer;
            foreach (var e in _document.Elements.Where(e => e.Category != null && categories.Contains(e.Category.Id) && (binding is TypeBinding) == (e is ElementType)))
                e.BindParameter(new Parameter(e, internalDefinition, storage, element.Id, false, external?.GUID));
            return true;
        }
    }

    public partial class Element
    {
        /// <summary>Adds a bound parameter inside the transaction (undone on roll-back).</summary>
        internal void BindParameter(Parameter parameter) { _parameters.Add(parameter); Document.Record(() => _parameters.Remove(parameter)); }
    }

    public partial class Categories
    {
        private readonly Document _document;
        internal Categories(Document document) { _document = document; }
        public Category get_Item(BuiltInCategory category) => Category.GetCategory(_document, category);
    }

    public partial class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }
        public Categories Categories { get; }
    }

    public partial class Document
    {
        private BindingMap _bindings;
        private ApplicationServices.Application _application;
        public BindingMap ParameterBindings => _bindings ??= new BindingMap(this);
        public Settings Settings => new Settings(this);
        /// <summary>The application the document is open in (one per document unless set).</summary>
        public ApplicationServices.Application Application { get => _application ??= new ApplicationServices.Application(); set => _application = value; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public string SharedParametersFilename { get; set; } = "";
        public Creation.Application Create { get; } = new Creation.Application();
        public string VersionNumber => "2025";

        /// <summary>Reads the shared-parameter file; null when there is none.</summary>
        public DB.DefinitionFile OpenSharedParameterFile()
            => string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename) ? null : new DB.DefinitionFile(SharedParametersFilename);
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        public DB.CategorySet NewCategorySet() => new DB.CategorySet();
        public DB.InstanceBinding NewInstanceBinding(DB.CategorySet categories) => new DB.InstanceBinding(categories);
        public DB.TypeBinding NewTypeBinding(DB.CategorySet categories) => new DB.TypeBinding(categories);
    }
}
