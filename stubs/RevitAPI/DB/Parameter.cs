// Stand-in for Revit's API (Autodesk.Revit.DB.Parameter and its definitions): a value held on an
// element; setting it inside a transaction records the old value so a roll-back restores it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public abstract partial class Definition
    {
        protected Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public partial class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter = BuiltInParameter.INVALID) : base(name) { BuiltInParameter = builtInParameter; }
        public BuiltInParameter BuiltInParameter { get; }
    }

    public partial class ExternalDefinition : Definition
    {
        public ExternalDefinition(string name, Guid guid) : base(name) { GUID = guid; }
        public Guid GUID { get; }
    }

    public partial class Parameter
    {
        private object _value;

        /// <summary>Stand-in only: a parameter of <paramref name="element"/>; <paramref name="id"/> is the built-in parameter's id or the parameter element's.</summary>
        public Parameter(Element element, Definition definition, StorageType storageType, ElementId id, bool isReadOnly = false, Guid? guid = null)
        {
            Element = element; Definition = definition; StorageType = storageType; Id = id; IsReadOnly = isReadOnly;
            IsShared = guid.HasValue; GUID = guid ?? Guid.Empty;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public ElementId Id { get; }
        public bool IsReadOnly { get; set; }
        public bool IsShared { get; }
        public Guid GUID { get; }
        public bool HasValue => _value != null;

        public string AsString() => StorageType == StorageType.String ? (string)_value : null;
        public int AsInteger() => StorageType == StorageType.Integer && _value != null ? (int)_value : 0;
        public double AsDouble() => StorageType == StorageType.Double && _value != null ? (double)_value : 0;
        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)_value ?? ElementId.InvalidElementId : null;

        /// <summary>
        /// For doubles this stub writes the stored number in invariant culture, whereas Revit
        /// formats the value with the document's display units; for element ids it gives the
        /// element's name, or the id's text when that element is not found.
        /// </summary>
        public string AsValueString() => StorageType switch
        {
            StorageType.String => (string)_value,
            StorageType.Integer => _value == null ? null : ((int)_value).ToString(CultureInfo.InvariantCulture),
            StorageType.Double => _value == null ? null : ((double)_value).ToString(CultureInfo.InvariantCulture),
            StorageType.ElementId => _value is ElementId id ? Element?.Document?.GetElement(id)?.Name ?? id.ToString() : null,
            _ => null,
        };

        public bool Set(string value) => StorageType == StorageType.String && Assign(value);
        public bool Set(int value) => StorageType == StorageType.Integer && Assign(value);
        public bool Set(double value) => StorageType == StorageType.Double && Assign(value);
        public bool Set(ElementId value) => StorageType == StorageType.ElementId && Assign(value);

        /// <summary>Stand-in only: sets the value while the model is being built, outside any transaction.</summary>
        public Parameter Init(object value) { _value = value; return this; }

        private bool Assign(object value)
        {
            if (IsReadOnly) throw new Exceptions.InvalidOperationException("The parameter is read-only.");
            object old = _value;
            Element?.Document?.Record(() => _value = old);
            _value = value;
            Element?.Document?.NoteParameterSet(this);
            return true;
        }
    }

    public partial class ParameterSet : IEnumerable<Parameter>
    {
        private readonly List<Parameter> _items = new List<Parameter>();
        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public bool Insert(Parameter p) { _items.Add(p); return true; }
        public IEnumerator<Parameter> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
