/*
 * Defines the extensible storage schema under which the settings are kept in a Revit document.
 * GetSchema reuses the schema already registered for the fixed GUID and builds it only when the
 * lookup finds none. All three fields are strings, so the service converts the project id and
 * joins the schedule ids itself. Reading and writing are limited to the vendor.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using System;

namespace SyvoVex.Services
{
    public static class AdvRetrievePersistanceSchema
    {
        public static readonly Guid schemaGuid = new("{B156F928-CDE0-4363-9AD9-98D70AD7FBA1}");
        public const string projectIdFieldName = "projectId";
        public const string scheduleIdsFieldName = "scheduleIds";
        public const string hardwareSetParameterIdFieldName = "hardwareSetParameterId";

        public static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(schemaGuid);
            if (schema is not null) return schema;
            SchemaBuilder schemaBuilder = new(schemaGuid);
            schemaBuilder.SetSchemaName("AdvRetrievePersistance")
            .SetVendorId("SyvoVex")
            .SetReadAccessLevel(AccessLevel.Vendor)
            .SetWriteAccessLevel(AccessLevel.Vendor);
            _ = schemaBuilder.AddSimpleField(projectIdFieldName, typeof(string));
            _ = schemaBuilder.AddSimpleField(scheduleIdsFieldName, typeof(string));
            _ = schemaBuilder.AddSimpleField(hardwareSetParameterIdFieldName, typeof(string));
            return schemaBuilder.Finish();
        }
    }
}
