/*
 * Stores plugin data in Revit extensible storage. CreateEntityInDataStorage runs its own
 * transaction to create a new DataStorage element, attaches an Entity built on a schema resolved
 * by GetRevitSchema, and returns the entity wrapped in an EntityAdaptor. Each call adds one more
 * DataStorage element to the model.
 */
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;
using SyvoVex.Adaptors.PersistanceDataStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;

namespace SyvoVex.Adaptors
{
    internal class DataStorageManager : IDataStorageManager
    {
        private readonly Document _document;

        public DataStorageManager(Document document)
        {
            _document = document;
        }

        public IEntity CreateEntityInDataStorage(SchemaModel schema)
        {
            Entity entity;

            // Revit does not allow this transaction to start while another transaction is already
            // open on the same document.
            using (Transaction t = new Transaction(_document, "Add Braledor config to model"))
            {
                t.Start();
                DataStorage config = DataStorage.Create(_document);
                entity = new Entity(GetRevitSchema(schema));
                config.SetEntity(entity);
                t.Commit();
            }

            return new EntityAdaptor(entity);
        }

        public void SaveEntityInDataStorage(IEntity entity)
        {
        }

        /// <summary>
        /// The lookup by GUID comes first because a schema is registered once per session, and
        /// building a second schema with the same GUID would fail. Only the keys of
        /// FieldsNameValuePairs are used, each becoming a string field, and the values are ignored
        /// here. Vendor access limits reading and writing to add-ins that carry this VendorId.
        /// </summary>
        private Schema GetRevitSchema(SchemaModel schemaModel)
        {
            Schema schemaInstance = Schema.Lookup(schemaModel.GUID);
            if (schemaInstance != null) return schemaInstance;

            SchemaBuilder schemaBuilder = new SchemaBuilder(schemaModel.GUID);

            schemaBuilder.SetSchemaName(schemaModel.SchemaName)
            .SetVendorId(schemaModel.VendorId)
            .SetReadAccessLevel(AccessLevel.Vendor)
            .SetWriteAccessLevel(AccessLevel.Vendor);

            foreach (KeyValuePair<string, string> entry in schemaModel.FieldsNameValuePairs)
            {
                schemaBuilder.AddSimpleField(entry.Key, typeof(string));
            }

            return schemaBuilder.Finish();
        }
    }
}
