/*
 * Keeps one settings entity per Revit document in a DataStorage element and reads it back.
 * GetEntity finds that entity. When there is none, it creates the storage element in its own
 * transaction and seeds it from a per-project legacy file in the user data folder. Save writes new
 * values through GetEntity, and Load turns the stored strings back into typed values. Both treat
 * the presence of reminder.config in the user data folder as the intro-message flag.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SyvoVex.Services
{
    public static class AdvRetrievePersistanceService
    {
        /// <summary>
        /// Any exception is logged and swallowed, so a failed model write also skips the reminder
        /// file step and the caller gets no signal.
        /// </summary>
        public static void Save(Document document, long projectId, string[] scheduleIds, string hardwareSetParameterId, bool doNotShowIntroMessage, IFailuresPreprocessor pp)
        {
            try
            {
                // Fetched before this transaction starts, because GetEntity may open and commit
                // its own transaction to create the storage element.
                var entity = GetEntity(document);
                using (Transaction trans = new(document, "Change Braledor config in the model"))
                {
                    if (pp is not null)
                    {
                        var options = trans.GetFailureHandlingOptions();
                        options.SetFailuresPreprocessor(pp);
                        trans.SetFailureHandlingOptions(options);
                    }
                    _ = trans.Start();
                    entity.Set(AdvRetrievePersistanceSchema.projectIdFieldName, projectId.ToString());
                    entity.Set(AdvRetrievePersistanceSchema.scheduleIdsFieldName, string.Join(",", scheduleIds));
                    entity.Set(AdvRetrievePersistanceSchema.hardwareSetParameterIdFieldName, hardwareSetParameterId);
                    // The entity is a copy, so the values set above reach the document only when
                    // it is stored back on the DataStorage element that already carries this
                    // schema.
                    new FilteredElementCollector(document)
                    .OfClass(typeof(DataStorage))
                    .Where(ds =>
                    {
                        var entity = ds.GetEntity(AdvRetrievePersistanceSchema.GetSchema());
                        return entity is not null && entity.IsValid() && entity.SchemaGUID == AdvRetrievePersistanceSchema.schemaGuid;
                    }).FirstOrDefault()!.SetEntity(entity);
                    _ = trans.Commit();
                }
                // The file's existence alone is the flag; it is written empty and its contents are
                // never read.
                if (doNotShowIntroMessage)
                    File.WriteAllText(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config"), string.Empty);
                else if (File.Exists(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config"))) File.Delete(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config"));
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }
        }
        /// <summary>
        /// Example: stored fields "42", "a,b" and "p1" give project id 42 and schedule ids a and b.
        /// Any failure while reading or parsing yields project id 0, no schedule ids and an empty
        /// parameter id, with the reminder flag still read from disk.
        /// </summary>
        public static AdvRetrievePersistance Load(Document document)
        {
            try
            {
                var entity = GetEntity(document);
                return new AdvRetrievePersistance(
                Convert.ToInt64(entity.Get<string>(AdvRetrievePersistanceSchema.projectIdFieldName)),
                entity.Get<string>(AdvRetrievePersistanceSchema.scheduleIdsFieldName).Split(','),
                entity.Get<string>(AdvRetrievePersistanceSchema.hardwareSetParameterIdFieldName),
                File.Exists(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config")));
            }
            catch (Exception)
            {
                return new AdvRetrievePersistance(0, [], string.Empty, File.Exists(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config")));
            }
        }
        /// <summary>
        /// When TokenPath is null, File.Exists returns false and nothing is deleted.
        /// </summary>
        public static void DeleteTokenFile()
        {
            if (File.Exists(Constants.TokenPath))
            {
                File.Delete(Constants.TokenPath);
            }
        }

        /// <summary>
        /// Derives a stable GUID string from the project name: the 16-byte MD5 hash fills the
        /// GUID's 16 bytes, so the same name always maps to the same id. Any failure returns the
        /// text of Guid.Empty.
        /// </summary>
        private static string GetId(this Document document)
        {
            try
            {
                using var md5 = MD5.Create();
                Guid guid = new(md5.ComputeHash(Encoding.Default.GetBytes(document.ProjectInformation.Name)));
                return guid.ToString();
            }
            catch
            {
                return Guid.Empty.ToString();
            }
        }
        private static Entity GetEntity(Document document)
        {
            Entity? entity = new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .Select(ds => ds.GetEntity(AdvRetrievePersistanceSchema.GetSchema()))
            .Where(e => e is not null && e.IsValid() && e.SchemaGUID == AdvRetrievePersistanceSchema.schemaGuid).FirstOrDefault();
            if (entity is null)
            {
                using Transaction trans = new(document, "Add Braledor config to model");
                _ = trans.Start();
                DataStorage dataStorage = DataStorage.Create(document);
                entity = new(AdvRetrievePersistanceSchema.GetSchema());
                // A legacy file holds the three values separated by '|', for example "42|a,b|p1".
                // A file with fewer than three parts throws before the commit.
                if (File.Exists(Path.Combine(RegistryService.UserDataFolderPath, GetId(document) + ".config")))
                {
                    var contents = File.ReadAllText(Path.Combine(RegistryService.UserDataFolderPath, GetId(document) + ".config")).Split('|');
                    entity.Set(AdvRetrievePersistanceSchema.projectIdFieldName, contents[0]);
                    entity.Set(AdvRetrievePersistanceSchema.scheduleIdsFieldName, contents[1]);
                    entity.Set(AdvRetrievePersistanceSchema.hardwareSetParameterIdFieldName, contents[2]);
                }
                dataStorage.SetEntity(entity);
                _ = trans.Commit();
            }
            return entity;
        }
    }
}
