/*
 * Stores one object of type T as a JSON string in a single string field of a vendor-only
 * extensible storage schema, attached to a DataStorage element. Subclasses supply only the schema
 * GUID, schema name and field name. Load never throws and falls back to a new T. Save first makes
 * sure an entity exists in its own transaction, then writes the JSON in a second one and logs any
 * exception instead of throwing. Both Save and GetEntity start their own transactions, so they
 * need a document with no transaction open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Services
{
    public abstract class RvtDataStorage<T> where T : new()
    {
        public abstract Guid SchemaGuid { get; }
        public abstract string SchemaName { get; }
        public abstract string ConfigFieldName { get; }

        /// <summary>
        /// Reuses a schema already registered under SchemaGuid; otherwise it builds one with a
        /// single string field named ConfigFieldName.
        /// </summary>
        public Schema GetSchema()
        {
            Schema schema = Schema.Lookup(SchemaGuid);
            if (schema != null)
            {
                return schema;
            }

            SchemaBuilder builder = new SchemaBuilder(SchemaGuid);
            // The field may be read and modified only by its vendor.
            builder.SetSchemaName(SchemaName)
                .SetVendorId("SyvoVex")
                .SetReadAccessLevel(AccessLevel.Vendor)
                .SetWriteAccessLevel(AccessLevel.Vendor);

            builder.AddSimpleField(ConfigFieldName, typeof(string));

            return builder.Finish();
        }

        /// <summary>
        /// Load store model
        /// </summary>
        /// <returns>Return an initialized instance of store model or default instance</returns>
        public T Load(Document document)
        {
            try
            {
                var entity = FindEntity(document);

                if (entity == null)
                {
                    return new T();
                }

                var fieldValue = entity.Get<string>(ConfigFieldName);
                var result = JsonConvert.DeserializeObject<T>(fieldValue);

                // For a reference type T this catches a stored "null" or an empty value, which
                // deserialize to null.
                if (EqualityComparer<T>.Default.Equals(result, default(T)))
                {
                    return new T();
                }

                return result;
            }
            catch (Exception)
            {
                return new T();
            }
        }

        /// <summary>
        /// Returns the first valid entity of this schema found on any DataStorage element, or null.
        /// </summary>
        protected Entity FindEntity(Document document)
        {
            return new FilteredElementCollector(document)
                    .OfClass(typeof(DataStorage))
                    .Select(ds => ds.GetEntity(GetSchema())).FirstOrDefault(e => e != null && e.IsValid() && e.SchemaGUID == SchemaGuid);
        }

        /// <summary>
        /// Creates a DataStorage element with an empty entity of the schema when none exists,
        /// committing it in a separate transaction before returning it.
        /// </summary>
        protected Entity GetEntity(Document document)
        {
            Entity entity = FindEntity(document);

            if (entity == null)
            {
                using (Transaction trans = new Transaction(document, "Add Braledor " + ConfigFieldName + " config to model"))
                {
                    trans.Start();

                    DataStorage ds = DataStorage.Create(document);
                    entity = new Entity(GetSchema());

                    ds.SetEntity(entity);
                    trans.Commit();
                }
            }

            return entity;
        }

        /// <summary>
        /// Save store model
        /// </summary>
        /// <param name="document">Document to open to</param>
        public void Save(Document document, T dataToStore, IFailuresPreprocessor pp = null)
        {
            try
            {
                var entity = GetEntity(document);

                using (Transaction trans = new Transaction(document, "Change Braledor " + ConfigFieldName + " config in the model"))
                {
                    //Additional failure options for better failure handling
                    if (pp != null)
                    {
                        FailureHandlingOptions failureOptions = trans.GetFailureHandlingOptions();
                        failureOptions.SetFailuresPreprocessor(pp);
                        trans.SetFailureHandlingOptions(failureOptions);
                    }

                    trans.Start();

                    // The whole object is replaced by its new JSON; nothing is merged with the
                    // stored value.
                    var valueToStore = JsonConvert.SerializeObject(dataToStore);
                    entity.Set<string>(ConfigFieldName, valueToStore);

                    var data = (from DataStorage ds in new FilteredElementCollector(document).OfClass(typeof(DataStorage))
                                let e = ds.GetEntity(GetSchema())
                                where e != null && e.IsValid() && e.SchemaGUID == SchemaGuid
                                select ds).FirstOrDefault();
                    if (data != null)
                        data.SetEntity(entity);
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers get no signal that nothing was
                // saved.
                LoggerService.LogException(ex);
            }
        }
    }
}
