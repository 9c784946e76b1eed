// Stand-in for Revit's API (Autodesk.Revit.DB.ExtensibleStorage): schemas registered for the
// session, entities holding field values, and DataStorage elements that carry them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }

    public partial class Field
    {
        internal Field(string name, Type valueType, Type keyType, bool isArray) { FieldName = name; ValueType = valueType; KeyType = keyType; IsArray = isArray; }
        public string FieldName { get; }
        public Type ValueType { get; }
        public Type KeyType { get; }
        public bool IsArray { get; }
        public bool IsMap => KeyType != null;
    }

    public partial class FieldBuilder
    {
        internal FieldBuilder(Field field) { Field = field; }
        internal Field Field { get; }
        /// <summary>
        /// Drops the text, unlike Revit, which keeps it as the field's documentation.
        /// </summary>
        public FieldBuilder SetDocumentation(string documentation) => this;
    }

    public partial class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();
        private readonly List<Field> _fields;

        internal Schema(SchemaBuilder builder)
        {
            GUID = builder.Guid; SchemaName = builder.Name; VendorId = builder.Vendor;
            ReadAccessLevel = builder.Read; WriteAccessLevel = builder.Write;
            _fields = builder.Fields.Select(f => f.Field).ToList();
        }

        public Guid GUID { get; }
        /// <summary>
        /// Always true here. Revit grants write access only when the schema's write access level
        /// and vendor id allow the calling add-in.
        /// </summary>
        public bool WriteAccessGranted() => true;
        public string SchemaName { get; }
        public string VendorId { get; }
        public AccessLevel ReadAccessLevel { get; }
        public AccessLevel WriteAccessLevel { get; }
        public bool IsValidObject => true;

        public static Schema Lookup(Guid guid) { lock (Registered) return Registered.TryGetValue(guid, out var s) ? s : null; }
        public static IList<Schema> ListSchemas() { lock (Registered) return Registered.Values.ToList(); }
        public IList<Field> ListFields() => _fields.ToList();
        public Field GetField(string name) => _fields.FirstOrDefault(f => f.FieldName == name);

        internal static Schema Register(SchemaBuilder builder)
        {
            lock (Registered)
            {
                if (Registered.ContainsKey(builder.Guid)) throw new Exceptions.ArgumentException("A schema with this GUID already exists.");
                return Registered[builder.Guid] = new Schema(builder);
            }
        }
    }

    public partial class SchemaBuilder
    {
        public SchemaBuilder(Guid guid) { Guid = guid; }

        internal Guid Guid { get; }
        internal string Name { get; private set; }
        internal string Vendor { get; private set; }
        internal AccessLevel Read { get; private set; }
        internal AccessLevel Write { get; private set; }
        internal List<FieldBuilder> Fields { get; } = new List<FieldBuilder>();

        public SchemaBuilder SetSchemaName(string name) { Name = name; return this; }
        public SchemaBuilder SetVendorId(string vendorId) { Vendor = vendorId; return this; }
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) { Read = level; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) { Write = level; return this; }
        /// <summary>
        /// Drops the text, unlike Revit, which keeps it as the schema's documentation.
        /// </summary>
        public SchemaBuilder SetDocumentation(string documentation) => this;
        public FieldBuilder AddSimpleField(string name, Type type) => Add(new Field(name, type, null, false));
        public FieldBuilder AddArrayField(string name, Type type) => Add(new Field(name, type, null, true));
        public FieldBuilder AddMapField(string name, Type keyType, Type valueType) => Add(new Field(name, valueType, keyType, false));

        private FieldBuilder Add(Field field)
        {
            if (Fields.Any(f => f.Field.FieldName == field.FieldName)) throw new Exceptions.ArgumentException("A field with this name already exists.");
            var builder = new FieldBuilder(field);
            Fields.Add(builder);
            return builder;
        }

        public Schema Finish()
        {
            if (string.IsNullOrEmpty(Name)) throw new Exceptions.InvalidOperationException("The schema has no name.");
            if (Read == AccessLevel.Vendor || Write == AccessLevel.Vendor)
                if (string.IsNullOrEmpty(Vendor)) throw new Exceptions.InvalidOperationException("A vendor-access schema needs a vendor id.");
            return Schema.Register(this);
        }
    }

    public partial class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Entity(Guid schemaGuid) : this(Schema.Lookup(schemaGuid)) { }
        internal Entity(Entity other) { Schema = other.Schema; foreach (var kv in other._values) _values[kv.Key] = kv.Value; }

        public Schema Schema { get; }
        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;
        public bool IsValid() => Schema != null;
        public bool IsValidObject => true;

        public void Set<T>(string fieldName, T value) => Set(Schema?.GetField(fieldName) ?? throw new Exceptions.ArgumentException($"No field {fieldName} in the schema."), value);

        public void Set<T>(Field field, T value)
        {
            if (!IsValid()) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            // Stores any value without checking it against the field's declared type, which Revit
            // checks.
            _values[field.FieldName] = value;
        }

        public T Get<T>(string fieldName) => Get<T>(Schema?.GetField(fieldName) ?? throw new Exceptions.ArgumentException($"No field {fieldName} in the schema."));

        public T Get<T>(Field field)
        {
            if (!IsValid()) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            return _values.TryGetValue(field.FieldName, out var v) ? (T)v : typeof(T) == typeof(string) ? (T)(object)"" : default;
        }
    }

    public partial class DataStorage : Element
    {
        public static DataStorage Create(Document document) => document.Create(new DataStorage());
    }
}
