/*
 * Keeps the renumbering tool's configuration in the project as string fields on an
 * extensible-storage entity attached to a DataStorage element: a config file name and a rules
 * config string, plus excluded-rooms counterparts. GetEntity finds the first DataStorage with a
 * valid entity of this schema, and creates an empty one in its own transaction when none exists.
 * Load reads the fields into an immutable RenumberingToolPersistance, while Save and
 * SaveExpressions write them in a second transaction. GetEntity is always called before that
 * writing transaction starts, because its own transaction cannot start while another one is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;

namespace SyvoVex.Models
{
    /// <summary>
    /// Immutable snapshot of the stored strings; when reading fails, Load returns one holding four
    /// empty strings.
    /// </summary>
    public class RenumberingToolPersistance
    {
        public RenumberingToolPersistance(string renumberingToolConfigFileName, string renumberingToolRulesConfig, string renumberingToolExcludedRoomsConfigFileName, string renumberingToolExcludedRoomsConfig)
        {
            RenumberingToolConfigFileName = renumberingToolConfigFileName;
            RenumberingToolRulesConfig = renumberingToolRulesConfig;
            RenumberingToolExcludedRoomsConfigFileName = renumberingToolExcludedRoomsConfigFileName;
            RenumberingToolExcludedRoomsConfig = renumberingToolExcludedRoomsConfig;
        }

        public string RenumberingToolConfigFileName { get; }
        public string RenumberingToolRulesConfig { get; }
        public string RenumberingToolExcludedRoomsConfigFileName { get; }
        public string RenumberingToolExcludedRoomsConfig { get; }
    }

    public class RenumberingToolPersistanceSchema
    {
        /// <summary>
        /// Differs from the settings schema's GUID, so both kinds of entity can live in one project
        /// and each is found only by its own GUID.
        /// </summary>
        public static readonly Guid schemaGuid = new Guid("{43CE5B88-E33E-45F1-8381-D858246ED55F}"); // MUST BE AT TOP BEFORE OTHER STATICS

        public const string renumberingToolConfigFileNameFieldName = "renumberingToolConfigFileName";
        public const string renumberingToolExcludedRoomsConfigFileNameFieldName = "renumberingToolExcludedRoomsConfigFileName";

        public const string renumberingToolRulesConfigFieldName = "renumberingToolRulesConfig";
        public const string renumberingToolExcludedRoomsConfigFieldName= "renumberingToolExcludedRoomsConfig";

        public static Schema GetSchema()
        {
            // A schema registered earlier in the session under this GUID is returned as is, with
            // whatever fields it was built with.
            Schema result = Schema.Lookup(schemaGuid);
            if (result != null) return result;

            SchemaBuilder builder = new SchemaBuilder(schemaGuid);

            // Set schema properties for visibility and accessibility
            builder.SetSchemaName("RenumberingToolPersistance");
            builder.SetVendorId("SyvoVex");

            // Set read and write access levels
            builder.SetReadAccessLevel(AccessLevel.Vendor);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);

            builder.AddSimpleField(renumberingToolConfigFileNameFieldName, typeof(string));
            builder.AddSimpleField(renumberingToolRulesConfigFieldName, typeof(string));
            builder.AddSimpleField(renumberingToolExcludedRoomsConfigFileNameFieldName, typeof(string));
            builder.AddSimpleField(renumberingToolExcludedRoomsConfigFieldName, typeof(string));
            return builder.Finish();
        }

        private static Entity GetEntity(Document document)
        {
            Entity entity = new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .Select(ds => ds.GetEntity(GetSchema()))
                .Where(e => e != null && e.IsValid() && e.SchemaGUID == schemaGuid)
                .FirstOrDefault();

            // Unlike the settings schema, the new entity is stored with no field values written.
            if (entity == null)
            {
                using (Transaction transaction = new Transaction(document, "Add Braledor config to model"))
                {
                    transaction.Start();
                    DataStorage ds = DataStorage.Create(document);
                    entity = new Entity(GetSchema());
                    ds.SetEntity(entity);
                    transaction.Commit();
                }
            }

            return entity;
        }

        public static RenumberingToolPersistance Load(Document document)
        {
            try
            {
                // Any failure here, including one from creating the storage, makes Load return
                // four empty strings.
                Entity entity = GetEntity(document);
                string configExclude;
                try
                {
                    // Entity.Get throws ArgumentException for a field the schema lacks; that is
                    // read here as no excluded-rooms file name, leaving an empty string.
                    configExclude = entity.Get<string>(renumberingToolExcludedRoomsConfigFileNameFieldName);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                    configExclude = string.Empty;
                }
                string configFileName = entity.Get<string>(renumberingToolConfigFileNameFieldName);
                string configRules = entity.Get<string>(renumberingToolRulesConfigFieldName);
                string configExcludeRules;
                try
                {
                    configExcludeRules = entity.Get<string>(renumberingToolExcludedRoomsConfigFieldName);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                    configExcludeRules = string.Empty;
                }

                // Argument order follows the constructor: file name, rules, excluded-rooms file
                // name, then excluded-rooms config.
                return new RenumberingToolPersistance(configFileName, configRules, configExclude, configExcludeRules);
            }
            catch (Exception)
            {
                return new RenumberingToolPersistance(string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }

        // Optional preprocessor to handle failures
        public static void Save(Document document, string renumberingToolConfigFileName, string renumberingToolRulesConfig, IFailuresPreprocessor pp = null)
        {
            // Every exception in this block is caught and discarded, so the method returns
            // normally whether or not anything was written.
            try
            {
                Entity entity = GetEntity(document);
                using (Transaction transaction = new Transaction(document, "Change Braledor renumbering tool config in the model"))
                {
                    // Pass the failures preprocessor to GetFailureHandlingOptions to handle internal failures
                    if (pp != null)
                    {
                        FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                        failOpt.SetFailuresPreprocessor(pp);
                        transaction.SetFailureHandlingOptions(failOpt);
                    }

                    transaction.Start();
                    // Both fields are overwritten on every save; neither keeps its earlier value.
                    entity.Set(renumberingToolConfigFileNameFieldName, renumberingToolConfigFileName);
                    entity.Set(renumberingToolRulesConfigFieldName, renumberingToolRulesConfig);

                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    ICollection<Element> collection = collector.OfClass(typeof(DataStorage)).ToElements();
                    // GetEntity returned a copy, so it is written back to the DataStorage found by
                    // this filter, which repeats GetEntity's search and so finds the same element.
                    DataStorage ds = collection.Where(ds => ds.GetEntity(GetSchema()) != null &&
                            ds.GetEntity(GetSchema()).IsValid() &&
                            ds.GetEntity(GetSchema()).SchemaGUID == schemaGuid).FirstOrDefault() as DataStorage;
                    ds.SetEntity(entity);
                    transaction.Commit();
                }
            }
            catch
            {
            }
        }

        // Optional preprocessor to handle failures
        public static void SaveExpressions(Document document, string renumberingToolConfigFileName, string renumberingToolRulesConfig, IFailuresPreprocessor pp = null)
        {
            // Same sequence as Save, but the two arguments go to the excluded-rooms fields; as in
            // Save, any exception ends the method quietly.
            try
            {
                Entity entity = GetEntity(document);
                using (Transaction transaction = new Transaction(document, "Change Braledor renumbering tool exclude rooms config in the model"))
                {
                    // Pass the failures preprocessor to GetFailureHandlingOptions to handle internal failures
                    if (pp != null)
                    {
                        FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                        failOpt.SetFailuresPreprocessor(pp);
                        transaction.SetFailureHandlingOptions(failOpt);
                    }

                    transaction.Start();
                    entity.Set(renumberingToolExcludedRoomsConfigFileNameFieldName, renumberingToolConfigFileName);
                    entity.Set(renumberingToolExcludedRoomsConfigFieldName, renumberingToolRulesConfig);

                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    ICollection<Element> collection = collector.OfClass(typeof(DataStorage)).ToElements();
                    DataStorage ds = collection.Where(ds => ds.GetEntity(GetSchema()) != null &&
                            ds.GetEntity(GetSchema()).IsValid() &&
                            ds.GetEntity(GetSchema()).SchemaGUID == schemaGuid).FirstOrDefault() as DataStorage;
                    ds.SetEntity(entity);
                    transaction.Commit();
                }
            }
            catch
            {
            }
        }
    }
}
