/*
 * Keeps the last Braledor project the model was used with (its id, name and owner's email) on an
 * extensible-storage entity attached to a DataStorage element, so that the tools and the web
 * commands open that project again. Load gives LastProjectPersistance.Empty when the model holds none.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace SyvoVex.Models
{
    public static class LastProjectPersistanceSchema
    {
        /// <summary>
        /// This fixed GUID identifies the schema in every model; Schema.Lookup and GetEntity find
        /// saved data only under this exact value.
        /// </summary>
        public static readonly Guid schemaGuid = new Guid("{6F1B6E55-2C4A-4D8E-9B7A-3E5C1D2F4A60}");

        private const string ProjectIdFieldName = "ProjectId";
        private const string ProjectNameFieldName = "ProjectName";
        private const string ProjectOwnerEmailFieldName = "ProjectOwnerEmail";

        /// <summary>
        /// Schema.Lookup finds a schema already registered in the session, so the builder runs at
        /// most once per session. Vendor read and write access limits the entity to add-ins with
        /// the vendor id "SyvoVex".
        /// </summary>
        public static Schema GetSchema()
        {
            Schema result = Schema.Lookup(schemaGuid);
            if (result != null) return result;

            SchemaBuilder builder = new SchemaBuilder(schemaGuid);
            builder.SetSchemaName("LastProjectPersistance");
            builder.SetVendorId("SyvoVex");
            builder.SetReadAccessLevel(AccessLevel.Vendor);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.AddSimpleField(ProjectIdFieldName, typeof(string));
            builder.AddSimpleField(ProjectNameFieldName, typeof(string));
            builder.AddSimpleField(ProjectOwnerEmailFieldName, typeof(string));
            return builder.Finish();
        }

        /// <summary>
        /// GetEntity returns an invalid entity for a DataStorage that lacks this schema, so only
        /// the first element holding a valid entity of it is returned, or null when none does.
        /// </summary>
        private static DataStorage GetDataStorage(Document document)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .Cast<DataStorage>()
                .FirstOrDefault(ds => ds.GetEntity(GetSchema()) is Entity e && e.IsValid() && e.SchemaGUID == schemaGuid);
        }

        /// <summary>
        /// The id is stored as text and parsed back. A missing entity, an empty or non-numeric id,
        /// or any exception on the way gives LastProjectPersistance.Empty.
        /// </summary>
        public static LastProjectPersistance Load(Document document)
        {
            try
            {
                Entity entity = GetDataStorage(document)?.GetEntity(GetSchema());
                if (entity == null || !long.TryParse(entity.Get<string>(ProjectIdFieldName), out long projectId))
                {
                    return LastProjectPersistance.Empty;
                }

                return new LastProjectPersistance(projectId, entity.Get<string>(ProjectNameFieldName), entity.Get<string>(ProjectOwnerEmailFieldName));
            }
            catch (Exception)
            {
                return LastProjectPersistance.Empty;
            }
        }

        /// <summary>
        /// Opens its own transaction, so it must be called while no other transaction is open. The
        /// preprocessor, when given, handles failures raised at commit.
        /// </summary>
        public static void Save(Document document, long projectId, string projectName, string projectOwnerEmail, IFailuresPreprocessor preprocessor)
        {
            using (Transaction transaction = new Transaction(document, "Keep the last Braledor project in the model"))
            {
                if (preprocessor != null)
                {
                    transaction.SetFailureHandlingOptions(transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(preprocessor));
                }

                transaction.Start();
                // Reuses the DataStorage that already holds the schema, so repeated saves keep a
                // single element.
                DataStorage ds = GetDataStorage(document) ?? DataStorage.Create(document);
                Entity entity = new Entity(GetSchema());
                entity.Set(ProjectIdFieldName, projectId.ToString());
                // Null names and emails are stored as empty strings.
                entity.Set(ProjectNameFieldName, projectName ?? string.Empty);
                entity.Set(ProjectOwnerEmailFieldName, projectOwnerEmail ?? string.Empty);
                // Replaces any earlier entity of this schema on the element.
                ds.SetEntity(entity);
                transaction.Commit();
            }
        }
    }
}
