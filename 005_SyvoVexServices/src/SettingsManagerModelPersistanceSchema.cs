/*
 * Binds SettingsManagerModel to its own extensible storage schema and field, so the settings are
 * stored as JSON inside a Revit document.
 */
using SyvoVex.Models;
using System;

namespace SyvoVex.Services
{
    public class SettingsManagerModelPersistanceSchema : RvtDataStorage<SettingsManagerModel>
    {
        public override Guid SchemaGuid => new Guid("{4B36C2A1-69CA-436C-9F46-1EA6657F4860}");
        public override string SchemaName => "SettingsManagerModelPersistance";
        public override string ConfigFieldName => "SettingsManagerModelConfig";
    }
}
