/*
 * Keeps add-in settings inside a Revit model by storing string fields on DataStorage elements
 * through Extensible Storage, with one schema for each kind of setting. PersistanceService handles
 * the main project settings as separate fields. On first access it fills them from a per-project
 * file in the user data folder or from an older schema, and it erases that older schema after a
 * committed save. ImportPersistanceSchema, PrintPersistanceSchema and
 * ExportConfigPersistenceSchema each hold one JSON string field and share one pattern: GetSchema
 * looks up or registers the schema, GetEntity finds the entity or creates it in its own
 * transaction, and Save runs GetEntity before opening its write transaction. Every Load catches
 * exceptions and returns a default object.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Reflection.Emit;
using System.Windows.Documents;
using SyvoVex.Models;
using System.Net.Mime;

namespace SyvoVex.Services;
/// <summary>
/// Main settings store: fields are stored one by one rather than as a single JSON value, and the
/// intro-message flag lives in a file outside the model.
/// </summary>
public static class PersistanceService
{
    /// <summary>
    /// Writes the settings in one transaction, with pp attached as the failures preprocessor when
    /// it is not null. A null projectOwnerEmail, scheduleIds or hardwareSetParameterId leaves the
    /// stored value unchanged. scheduleIds is stored comma-joined, so ["10","20"] becomes "10,20",
    /// which Load splits back; ids must therefore not contain commas. Exceptions are logged and
    /// swallowed, so callers get no return value or exception on failure.
    /// </summary>
    public static void Save(Document document, long projectId, string? projectOwnerEmail, string[] scheduleIds, string hardwareSetParameterId, bool doNotShowIntroMessage, IFailuresPreprocessor pp)
    {
        try
        {
            LoggerService.LogInfo("PersistanceService: saving new schema started");
            // GetEntity may open and commit its own transaction to create the storage, so it has
            // to run before transaction.Start below; Revit does not allow a second transaction
            // while one is open.
            var entity = GetEntity(document);
            using (Transaction transaction = new Transaction(document, "Change Braledor config in the model"))
            {
                if (pp is not null)
                {
                    var failureHandlingOptions = transaction.GetFailureHandlingOptions();
                    failureHandlingOptions.SetFailuresPreprocessor(pp);
                    transaction.SetFailureHandlingOptions(failureHandlingOptions);
                }

                transaction.Start();
                // The project id is stored as text; Load converts it back with Convert.ToInt64.
                entity.Set(PersistanceSchema.projectIdFieldName, projectId.ToString());
                if (projectOwnerEmail is not null) entity.Set(PersistanceSchema.projectOwnerEmail, projectOwnerEmail);
                if (scheduleIds is not null) entity.Set(PersistanceSchema.scheduleIdsFieldName, string.Join(",", scheduleIds));
                if (hardwareSetParameterId is not null) entity.Set(PersistanceSchema.hardwareSetParameterIdFieldName, hardwareSetParameterId);
                // Setting fields only changes the in-memory Entity; it reaches the model only when
                // SetEntity writes it onto the DataStorage that already carries this schema. If no
                // such DataStorage is found, the null-conditional skips the write and the
                // transaction commits with no change.
                new FilteredElementCollector(document)
                    .OfClass(typeof(DataStorage))
                    .FirstOrDefault(ds => ds.GetEntity(PersistanceSchema.GetSchema()) is Entity e && e.IsValid() && e.SchemaGUID == PersistanceSchema.schemaGuid)?
                    .SetEntity(entity);
                transaction.Commit();
            }
            LoggerService.LogInfo("PersistanceService: new schema saved");
            // The intro-message preference is per user, not per model: an empty reminder.config
            // file in the user data folder means the message is suppressed, and Load reports only
            // whether that file exists.
            if (doNotShowIntroMessage)
                File.WriteAllText(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config"), string.Empty);
            else if (File.Exists(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config")))
                File.Delete(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config"));

            // remove old entities
            LoggerService.LogInfo("PersistanceService: trying remove old schema");
            // Cleanup runs only after the new data is committed, and GetEntity has already
            // committed any values taken from the old schema onto the new one, so erasing the old
            // entities does not lose them.
            var oldSchema = Schema.Lookup(PersistanceSchema.oldSchemaGuid);
            if (oldSchema is not null)
            {
                EraseSchemaAndAllEntities(oldSchema, document);
                LoggerService.LogInfo("PersistanceService: old schema removed");
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogInfo("PersistanceService: could not save the data.");
            LoggerService.LogException(ex);
        }
    }

    /// <summary>
    /// Rebuilds the settings from the stored fields, e.g. a stored "123" becomes project id 123.
    /// Any failure, such as an empty or non-numeric id ("abc" makes Convert.ToInt64 throw) or an
    /// exception inside GetEntity, falls through to a default object with project id 0, no
    /// schedules and empty strings, while the reminder flag is still read from disk.
    /// </summary>
    public static Persistance Load(Document document)
    {
        try
        {
            var entity = GetEntity(document);
            return new Persistance(
                Convert.ToInt64(entity.Get<string>(PersistanceSchema.projectIdFieldName)),
                entity.Get<string>(PersistanceSchema.scheduleIdsFieldName).Split(','),
                entity.Get<string>(PersistanceSchema.hardwareSetParameterIdFieldName),
                File.Exists(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config")),
                entity.Get<string>(PersistanceSchema.projectOwnerEmail)
                );
        }
        catch (Exception)
        {
            return new Persistance(0, Array.Empty<string>(), string.Empty, File.Exists(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config")), string.Empty);
        }
    }

    /// <summary>
    /// A missing token file is not an error; the method simply does nothing.
    /// </summary>
    public static void DeleteTokenFile()
    {
        if (File.Exists(Constants.TokenPath))
        {
            File.Delete(Constants.TokenPath);
        }
    }

    /// <summary>
    /// Derives a repeatable text id from the project name: MD5 yields exactly 16 bytes, the size
    /// the Guid constructor needs, so two models with the same project name map to the same id and
    /// thus the same config file. Any exception returns Guid.Empty as text instead.
    /// </summary>
    private static string GetId(this Document document)
    {
        try
        {
            using var md5 = MD5.Create();
            var hash = md5.ComputeHash(Encoding.Default.GetBytes(document.ProjectInformation.Name));
            var guid = new Guid(hash);
            return guid.ToString();
        }
        catch
        {
            return Guid.Empty.ToString();
        }
    }

    /// <summary>
    /// Returns the entity of the current schema, creating and committing a new DataStorage for it
    /// when none exists. A new entity is filled first from the user data file named after GetId,
    /// then from the old schema if it has an entity, so the old schema's three fields override the
    /// file values while the owner email can come only from the file. Must be called outside any
    /// open transaction.
    /// </summary>
    private static Entity? GetEntity(Document document)
    {
        var entity = new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .Select(ds => ds.GetEntity(PersistanceSchema.GetSchema()))
            .Where(e => e is not null && e.IsValid() && e.SchemaGUID == PersistanceSchema.schemaGuid)
            .FirstOrDefault();

        if (entity is null)
        {
            using (Transaction transaction = new Transaction(document, "Add Braledor config to model"))
            {
                transaction.Start();
                var dataStorage = DataStorage.Create(document);
                entity = new Entity(PersistanceSchema.GetSchema());

                // Try load from the user data folder
                if (File.Exists(Path.Combine(RegistryService.UserDataFolderPath, GetId(document) + ".config")))
                {
                    // The file holds four '|'-separated parts: project id, schedule ids,
                    // hardware-set parameter id and owner email, e.g. "42|10,20|7|" splits into
                    // "42", "10,20", "7" and an empty email. With fewer than four parts the
                    // indexing throws, the transaction is disposed without Commit and rolls back,
                    // and the exception reaches the caller's catch.
                    var values = File.ReadAllText(Path.Combine(RegistryService.UserDataFolderPath, GetId(document) + ".config")).Split('|');
                    entity!.Set(PersistanceSchema.projectIdFieldName, values[0]);
                    entity!.Set(PersistanceSchema.scheduleIdsFieldName, values[1]);
                    entity!.Set(PersistanceSchema.hardwareSetParameterIdFieldName, values[2]);
                    entity!.Set(PersistanceSchema.projectOwnerEmail, values[3]);
                }

                // Schema.Lookup returns null when the old schema is not known, which skips this
                // step.
                var oldSchema = Schema.Lookup(PersistanceSchema.oldSchemaGuid);
                if (oldSchema is not null)
                {
                    var oldEntity = new FilteredElementCollector(document)
                    .OfClass(typeof(DataStorage))
                    .Select(ds => ds.GetEntity(oldSchema))
                    .Where(e => e is not null && e.IsValid() && e.SchemaGUID == PersistanceSchema.oldSchemaGuid)
                    .FirstOrDefault();

                    if (oldEntity is not null)
                    {
                        // A failure while reading the old fields is logged but does not stop
                        // creation; the entity keeps whatever was set before the failure.
                        try
                        {
                            entity!.Set(PersistanceSchema.projectIdFieldName, oldEntity.Get<string>(PersistanceSchema.projectIdFieldName));
                            entity!.Set(PersistanceSchema.scheduleIdsFieldName, oldEntity.Get<string>(PersistanceSchema.scheduleIdsFieldName));
                            entity!.Set(PersistanceSchema.hardwareSetParameterIdFieldName, oldEntity.Get<string>(PersistanceSchema.hardwareSetParameterIdFieldName));
                        }
                        catch (Exception ex)
                        {
                            LoggerService.LogInfo("PersistanceService: trying to get OLD format Persistance data");
                            LoggerService.LogException(ex);
                        }
                    }
                }

                dataStorage.SetEntity(entity);
                transaction.Commit();
            }
        }

        return entity;
    }

    /// <summary>
    /// Adatok mentése.
    /// </summary>
    /// <param name="pp">Opcionális hibakezelő.</param>
    public static void Save(
        this ExportConfigPersistenceDataModel data,
        Document document,
        IFailuresPreprocessor? pp = null)
    {
        // Delegates to the internal export store, giving callers outside the assembly a way to
        // save the model.
        ExportConfigPersistenceSchema.Save(data, document, pp);
    }

    /// <summary>
    /// Mentett adatok betöltése.
    /// </summary>
    public static ExportConfigPersistenceDataModel LoadExportConfigPersistenceData(Document document)
    {
        return ExportConfigPersistenceSchema.Load(document);
    }

    /// <summary>
    /// Removes a schema and every entity of it in one transaction and returns whether that
    /// transaction committed. A null schema commits an empty transaction and still returns true.
    /// Any exception, including one raised inside the reflected call, is logged, rolls the
    /// transaction back and returns false. Save ignores the result.
    /// </summary>
    public static bool EraseSchemaAndAllEntities(Schema schema, Document doc)
    {
        bool success = false;
        LoggerService.LogInfo($"Begin to erase schema: {schema?.SchemaName}");
        using (Transaction trans = new Transaction(doc, $"Clear  {schema?.SchemaName}."))
        {
            try
            {
                trans.Start();
                if (schema != null)
                {
                    // The access check only logs; the erase proceeds whether or not access is
                    // granted.
                    if (schema.WriteAccessGranted())
                    {
                        LoggerService.LogInfo($"Write access granted for schema: {schema}");
                    }

                    // The erase method is reached by reflection so the same code runs against
                    // either Revit API: below assembly version 22 it calls the static method on
                    // Schema with a bool argument, passed false here, and from version 22 on it
                    // calls the instance method on Document.
                    if (typeof(Schema).Assembly.GetName().Version < new Version("22.0.0.0"))
                    {
                        typeof(Schema).GetMethod("EraseSchemaAndAllEntities").Invoke(null, new object[] { schema, false });
                    }
                    else
                    {
                        typeof(Document).GetMethod("EraseSchemaAndAllEntities").Invoke(doc, new object[] { schema });
                    }
                }
                trans.Commit();
                success = true;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                trans.RollBack();
            }
        }

        return success;
    }
}

/// <summary>
/// Stores the selected import field ids as one JSON string field on its own DataStorage.
/// </summary>
public static class ImportPersistanceSchema
{
    public static readonly Guid schemaGuid = Guid.Parse("{ABB7FC0B-9EB5-430E-8A55-E748BBC4397D}");
    public static readonly string importConfigFieldName = "ZenvatroImportConfig";

    /// <summary>
    /// Returns the registered schema for schemaGuid, or builds and registers one with a single
    /// public string field. The GUID and field name are how existing models' data is found, so
    /// changing either leaves that data unread.
    /// </summary>
    public static Schema GetSchema()
    {
        Schema schema = Schema.Lookup(schemaGuid);
        if (schema is not null)
        {
            return schema;
        }

        SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
        schemaBuilder.SetSchemaName("ZenvatroImportPersistance")
            .SetVendorId("SyvoVex")
            .SetReadAccessLevel(AccessLevel.Public)
            .SetWriteAccessLevel(AccessLevel.Public);

        schemaBuilder.AddSimpleField(importConfigFieldName, typeof(string));
        return schemaBuilder.Finish();
    }

    /// <summary>
    /// Finds the entity for this schema or creates an empty one on a new DataStorage, committing
    /// its own transaction, so it must be called outside an open transaction.
    /// </summary>
    private static Entity GetEntity(Document document)
    {
        var entity = new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .Select(ds => ds.GetEntity(GetSchema()))
            .Where(e => e is not null && e.IsValid() && e.SchemaGUID == schemaGuid)
            .FirstOrDefault();

        if (entity is null)
        {
            using (Transaction transaction = new Transaction(document, "Add Braledor import config to model"))
            {
                transaction.Start();
                var dataStorage = DataStorage.Create(document);
                entity = new Entity(GetSchema());
                dataStorage.SetEntity(entity);
                transaction.Commit();
            }
        }

        return entity;
    }

    /// <summary>
    /// Parses the stored JSON array, e.g. "[3,7]" into [3, 7]; a JSON null yields an empty list,
    /// and any exception is logged and also yields an empty list.
    /// </summary>
    public static List<int> Load(Document document)
    {
        try
        {
            var entity = GetEntity(document);
            var value = entity.Get<string>(importConfigFieldName);
            List<int> selectedFieldIds = JsonConvert.DeserializeObject<List<int>>(value) ?? new List<int>();
            return selectedFieldIds;
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
            return new List<int>();
        }
    }

    /// <summary>
    /// Serializes the ids to JSON and writes them in one transaction, with pp attached when given.
    /// GetEntity runs first because it may commit a transaction of its own. Failures are logged and
    /// swallowed.
    /// </summary>
    public static void Save(Document document, List<int> selectedFieldIds, IFailuresPreprocessor? pp = null)
    {
        try
        {
            var entity = GetEntity(document);
            using (Transaction transaction = new Transaction(document, "Change Braledor import config in the model"))
            {
                if (pp is not null)
                {
                    var failureHandlingOptions = transaction.GetFailureHandlingOptions();
                    failureHandlingOptions.SetFailuresPreprocessor(pp);
                    transaction.SetFailureHandlingOptions(failureHandlingOptions);
                }

                transaction.Start();
                string value = JsonConvert.SerializeObject(selectedFieldIds);
                entity.Set(importConfigFieldName, value);
                // The updated entity object reaches the model only through SetEntity on the
                // DataStorage that already carries this schema.
                new FilteredElementCollector(document)
                    .OfClass(typeof(DataStorage))
                    .Where(ds => ds.GetEntity(GetSchema()) is Entity e && e.IsValid() && e.SchemaGUID == schemaGuid)
                    .FirstOrDefault().SetEntity(entity);
                transaction.Commit();
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
    }
} // ImportPersistanceSchema

/// <summary>
/// Follows the same pattern as the import store, holding ZenvatroPrinterSettings serialized to
/// JSON.
/// </summary>
public static class PrintPersistanceSchema
{
    public static readonly Guid schemaGuid = Guid.Parse("{B3435DC0-B490-465E-BBDC-721A322FB7F6}");
    public static readonly string printConfigFieldName = "ZenvatroPrintConfig";

    public static Schema GetSchema()
    {
        Schema schema = Schema.Lookup(schemaGuid);
        if (schema is not null)
        {
            return schema;
        }

        SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
        schemaBuilder.SetSchemaName("ZenvatroExportPersistance")
            .SetVendorId("SyvoVex")
            .SetReadAccessLevel(AccessLevel.Public)
            .SetWriteAccessLevel(AccessLevel.Public);

        schemaBuilder.AddSimpleField(printConfigFieldName, typeof(string));
        return schemaBuilder.Finish();
    }

    private static Entity GetEntity(Document document)
    {
        var entity = new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .Select(ds => ds.GetEntity(GetSchema()))
            .Where(e => e is not null && e.IsValid() && e.SchemaGUID == schemaGuid)
            .FirstOrDefault();

        if (entity is null)
        {
            using (Transaction transaction = new Transaction(document, "Add Braledor print config to model"))
            {
                transaction.Start();
                var dataStorage = DataStorage.Create(document);
                entity = new Entity(GetSchema());
                dataStorage.SetEntity(entity);
                transaction.Commit();
            }
        }

        return entity;
    }

    /// <summary>
    /// Deserializes the stored settings; a JSON null or any exception yields a new default
    /// ZenvatroPrinterSettings, and unlike the import Load nothing is logged.
    /// </summary>
    public static ZenvatroPrinterSettings Load(Document document)
    {
        try
        {
            var entity = GetEntity(document);
            var value = entity.Get<string>(printConfigFieldName);
            ZenvatroPrinterSettings settings = JsonConvert.DeserializeObject<ZenvatroPrinterSettings>(value) ?? new ZenvatroPrinterSettings();
            return settings;
        }
        catch (Exception)
        {
            return new ZenvatroPrinterSettings();
        }
    }

    /// <summary>
    /// Writes the settings as JSON in one transaction after GetEntity has made sure the storage
    /// exists; failures are logged and swallowed.
    /// </summary>
    public static void Save(Document document, ZenvatroPrinterSettings printerSettings, IFailuresPreprocessor? pp = null)
    {
        try
        {
            var entity = GetEntity(document);
            using (Transaction transaction = new Transaction(document, "Change Braledor print config in the model"))
            {
                if (pp is not null)
                {
                    var failureHandlingOptions = transaction.GetFailureHandlingOptions();
                    failureHandlingOptions.SetFailuresPreprocessor(pp);
                    transaction.SetFailureHandlingOptions(failureHandlingOptions);
                }

                transaction.Start();
                string value = JsonConvert.SerializeObject(printerSettings);
                entity.Set(printConfigFieldName, value);
                new FilteredElementCollector(document)
                    .OfClass(typeof(DataStorage))
                    .Where(ds => ds.GetEntity(GetSchema()) is Entity e && e.IsValid() && e.SchemaGUID == schemaGuid)
                    .FirstOrDefault().SetEntity(entity);
                transaction.Commit();
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
    }

} // PrintPersistanceSchema

/// <summary>
/// Internal store for ExportConfigPersistenceDataModel as JSON, reached from outside through
/// PersistanceService's Save extension and LoadExportConfigPersistenceData.
/// </summary>
internal static class ExportConfigPersistenceSchema
{
    public const string configFieldName = "ZenvatroExportConfigPersistenceData";
    public static readonly Guid schemaGuid = Guid.Parse("{0FFE8EF2-423D-45D1-9B7A-CC00122FFF71}");

    public static Schema GetSchema()
    {
        Schema schema = Schema.Lookup(schemaGuid);
        if (schema is not null)
        {
            return schema;
        }

        SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
        schemaBuilder.SetSchemaName("ZenvatroExportConfigPersistenceSchema")
            .SetVendorId("SyvoVex")
            .SetReadAccessLevel(AccessLevel.Public)
            .SetWriteAccessLevel(AccessLevel.Public);

        schemaBuilder.AddSimpleField(configFieldName, typeof(string));
        return schemaBuilder.Finish();
    }

    private static Entity GetEntity(Document document)
    {
        var entity = new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .Select(ds => ds.GetEntity(GetSchema()))
            .Where(e => e is not null && e.IsValid() && e.SchemaGUID == schemaGuid)
            .FirstOrDefault();

        if (entity is null)
        {
            using (Transaction transaction = new Transaction(document, "Add Braledor export config data to model"))
            {
                transaction.Start();
                var dataStorage = DataStorage.Create(document);
                entity = new Entity(GetSchema());
                dataStorage.SetEntity(entity);
                transaction.Commit();
            }
        }

        return entity;
    }

    /// <summary>
    /// Mentett adatok betöltése.
    /// </summary>
    public static ExportConfigPersistenceDataModel Load(Document document)
    {
        // A JSON null or any failure, including one inside GetEntity, gives a new default model.
        try
        {
            var entity = GetEntity(document);
            var value = entity.Get<string>(configFieldName);
            ExportConfigPersistenceDataModel data = JsonConvert.DeserializeObject<ExportConfigPersistenceDataModel>(value) ?? new ExportConfigPersistenceDataModel();
            return data;
        }
        catch (Exception)
        {
            return new ExportConfigPersistenceDataModel();
        }
    }

    /// <summary>
    /// Adatok mentése.
    /// </summary>
    /// <param name="pp">Opcionális hibakezelő.</param>
    public static void Save(this ExportConfigPersistenceDataModel data, Document document, IFailuresPreprocessor? pp = null)
    {
        // GetEntity runs before the transaction starts because it may commit one of its own; the
        // stored JSON is replaced as a whole on each save, so the model written here is the
        // complete stored state.
        try
        {
            var entity = GetEntity(document);
            using (Transaction transaction = new Transaction(document, "Change Braledor export config data in the model"))
            {
                if (pp is not null)
                {
                    var failureHandlingOptions = transaction.GetFailureHandlingOptions();
                    failureHandlingOptions.SetFailuresPreprocessor(pp);
                    transaction.SetFailureHandlingOptions(failureHandlingOptions);
                }

                transaction.Start();
                string value = JsonConvert.SerializeObject(data);
                entity.Set(configFieldName, value);
                new FilteredElementCollector(document)
                    .OfClass(typeof(DataStorage))
                    .Where(ds => ds.GetEntity(GetSchema()) is Entity e && e.IsValid() && e.SchemaGUID == schemaGuid)
                    .FirstOrDefault().SetEntity(entity);
                transaction.Commit();
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
    }
}
