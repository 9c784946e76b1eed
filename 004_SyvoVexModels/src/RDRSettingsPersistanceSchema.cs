/*
 * Keeps the add-in's settings object inside the project as one JSON string on an
 * extensible-storage entity attached to a DataStorage element. GetSchema registers or reuses the
 * schema. GetEntity finds the first DataStorage carrying a valid entity of that schema, and
 * creates one filled with default settings when none exists. Load and Save both go through
 * GetEntity to read or rewrite the JSON, and because GetEntity may open its own transaction, Save
 * calls it before starting its own.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SyvoVex.Models
{
    public static class RDRSettingsPersistanceSchema
    {
        /// <summary>
        /// This GUID is how stored settings are found in existing projects; a different value would
        /// build a new schema and leave earlier saved settings unread.
        /// </summary>
        public static readonly Guid schemaGuid = new Guid("{500D0522-E034-4B3C-8552-45209FC27F95}"); // MUST BE AT TOP BEFORE OTHER STATICS

        public const string RDRSettingsFieldName = "RDRSettings";

        /// <summary>
        /// Schema.Lookup returns the schema already registered in the session, so only the first
        /// call builds it.
        /// </summary>
        public static Schema GetSchema()
        {
            Schema result = Schema.Lookup(schemaGuid);
            if (result != null) return result;

            SchemaBuilder builder = new SchemaBuilder(schemaGuid);

            // Set schema properties for visibility and accessibility
            builder.SetSchemaName("RDRSettingsPersistance");
            builder.SetVendorId("SyvoVex");

            // Set read and write access levels
            builder.SetReadAccessLevel(AccessLevel.Vendor);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);

            // The whole settings object lives in this single string field, so adding properties to
            // RDRSettings needs no schema change.
            builder.AddSimpleField(RDRSettingsFieldName, typeof(string));
            return builder.Finish();
        }

        private static Entity GetEntity(Document document)
        {
            Entity entity = new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .Select(ds => ds.GetEntity(GetSchema()))
                .Where(e => e != null && e.IsValid() && e.SchemaGUID == schemaGuid)
                .FirstOrDefault();

            // Creating the storage writes to the document, so Transaction.Start throws when the
            // document cannot be modified or another transaction is open; Load then falls back to
            // defaults.
            if (entity == null)
            {
                using (Transaction transaction = new Transaction(document, "Add Braledor RDR settings to model"))
                {
                    transaction.Start();
                    DataStorage ds = DataStorage.Create(document);
                    entity = new Entity(GetSchema());
                    RDRSettings defaults = RDRSettings.GetDefaults();
                    string defaultsString = JsonConvert.SerializeObject(defaults);
                    entity.Set(RDRSettingsFieldName, defaultsString);
                    ds.SetEntity(entity);
                    transaction.Commit();
                }
            }

            return entity;
        }

        public static RDRSettings Load(Document document)
        {
            try
            {
                Entity entity = GetEntity(document);
                string settingsAsString = entity.Get<string>(RDRSettingsFieldName);
                RDRSettings settings = JsonConvert.DeserializeObject<RDRSettings>(settingsAsString);
                // A stored JSON "null" deserializes to null, which is replaced by defaults here.
                return settings ?? RDRSettings.GetDefaults();
            }
            catch (Exception)
            {
                return RDRSettings.GetDefaults();
            }
        }

        // Optional preprocessor to handle failures
        public static void Save(Document document, RDRSettings settings, IFailuresPreprocessor pp = null)
        {
            try
            {
                Entity entity = GetEntity(document);
                using (Transaction transaction = new Transaction(document, "Change Braledor RDR settings in the model"))
                {
                    // Pass the failures preprocessor to GetFailureHandlingOptions to handle internal failures
                    if (pp != null)
                    {
                        FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                        failOpt.SetFailuresPreprocessor(pp);
                        transaction.SetFailureHandlingOptions(failOpt);
                    }

                    transaction.Start();
                    string settingsAsString = JsonConvert.SerializeObject(settings);
                    entity.Set(RDRSettingsFieldName, settingsAsString);
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    ICollection<Element> collection = collector.OfClass(typeof(DataStorage)).ToElements();
                    // The entity is a detached copy, so it must be set back on the DataStorage
                    // found by the same search for the change to be kept.
                    DataStorage ds = collection.Where(ds => ds.GetEntity(GetSchema()) != null &&
                            ds.GetEntity(GetSchema()).IsValid() &&
                            ds.GetEntity(GetSchema()).SchemaGUID == schemaGuid).FirstOrDefault() as DataStorage;
                    ds.SetEntity(entity);
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("RDR settings could not be saved to the model.", ex);
            }
        }

    }
}
