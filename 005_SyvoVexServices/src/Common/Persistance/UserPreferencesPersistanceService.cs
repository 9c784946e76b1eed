using System;
using Autodesk.Revit.DB;
using SyvoVex.Models.Persistance;

namespace SyvoVex.Services.Common.Persistance
{
    /// <summary>
    /// Keeps the user preferences (the list of every type's preferences, as one JSON string) in the
    /// document's extensible storage.
    /// </summary>
    public class UserPreferencesPersistanceService : IUserPreferencesPersistanceService
    {
        private readonly UserPreferencesPersistanceSchema _schema = new UserPreferencesPersistanceSchema();

        public string Load(Document document) => _schema.Load(document).UserPreferencesDataList;

        public void Save(Document document, string userPreferencesDataList, IFailuresPreprocessor pp = null) =>
            _schema.Save(document, new UserPreferencesPersistance { UserPreferencesDataList = userPreferencesDataList }, pp);
    }

    public class UserPreferencesPersistance
    {
        public string UserPreferencesDataList { get; set; }
    }

    /// <summary>
    /// One schema holds the whole list: it takes the first of the GUIDs UserPreferencesSchemaIds names.
    /// </summary>
    public class UserPreferencesPersistanceSchema : RvtDataStorage<UserPreferencesPersistance>
    {
        public override Guid SchemaGuid => UserPreferencesSchemaIds.GetUserPreferenceSchemaIdByType(UserPreferencesType.Send);
        public override string SchemaName => "UserPreferencesPersistance";
        public override string ConfigFieldName => "UserPreferencesConfig";
    }
}
