using System;
using System.Collections.Generic;
using ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;
using SchemaModel = ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage.SchemaModel;

namespace SyvoVex.Services
{
    public class Persistance
    {
        /// <summary>
        /// The hardware set parameter ID
        /// </summary>
        public string HardwareSetParameterId { get; }
        public string ProjectOwnerEmail { get; }
        /// <summary>
        /// The project ID
        /// </summary>
        public long ProjectId { get; }

        /// <summary>
        /// The show intro message flag
        /// </summary>
        public bool DoNotShowIntroMessage { get; }

        /// <summary>
        /// The schedule IDs
        /// </summary>
        public string[] ScheduleIds { get; }

        public Persistance(long projectId, string[] scheduleIds, string hardwareSetParameterId, bool showIntroMessage, string projectOwnerEmail)
        {
            ProjectId = projectId;
            ScheduleIds = scheduleIds;
            HardwareSetParameterId = hardwareSetParameterId;
            DoNotShowIntroMessage = showIntroMessage;
            ProjectOwnerEmail = projectOwnerEmail;
        }
    }

    /// <summary>
    /// The persistance data extensible storage schema GUID
    /// </summary>
    public static class PersistanceSchema
    {
        // Persistant data schema GUID 
        public static readonly Guid schemaGuid = new Guid("{100419A2-26AF-40E7-8ECB-B6E3FEBE94C7}");
        public static readonly Guid oldSchemaGuid = new Guid("{43CE5B88-E33C-45F0-8381-D858246ED55F}");

        // Schema field names
        public static readonly string projectIdFieldName = "projectId";
        public static readonly string projectOwnerEmail = "projectOwnerEmail";
        public static readonly string scheduleIdsFieldName = "scheduleIds";
        public static readonly string hardwareSetParameterIdFieldName = "hardwareSetParameterId";

        /// <summary>
        /// Get the persistance data schema from the Revit schema
        /// </summary>
        /// <returns>The Revit schema schema</returns>
        public static Autodesk.Revit.DB.ExtensibleStorage.Schema GetSchema()
        {
            // Get a local updated version of the schema (if exists) or Build a new schema
            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(schemaGuid);

            if (schema != null)
                return schema;

            Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder builder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(schemaGuid);
            builder.SetSchemaName("Persistance")
                   .SetVendorId("SyvoVex")
                   .SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Vendor)
                   .SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Vendor);

            // Create fields
            builder.AddSimpleField(projectIdFieldName, typeof(string));
            builder.AddSimpleField(scheduleIdsFieldName, typeof(string));
            builder.AddSimpleField(hardwareSetParameterIdFieldName, typeof(string));
            builder.AddSimpleField(projectOwnerEmail, typeof(string));

            return builder.Finish();
        }

        /// <summary>
        /// Gets the default schema.
        /// </summary>
        /// <returns>The SchemaModel object representing the default schema.</returns>
        public static ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage.SchemaModel GetDefaultSchema()
        {
            SchemaModel schema = new SchemaModel();
            schema.GUID = schemaGuid;
            schema.VendorId = "SyvoVex";
            schema.SchemaName = "Persistance";

            schema.FieldsNameValuePairs = new Dictionary<string, string>();
            schema.FieldsNameValuePairs.Add(projectIdFieldName, string.Empty);
            schema.FieldsNameValuePairs.Add(scheduleIdsFieldName, string.Empty);
            schema.FieldsNameValuePairs.Add(hardwareSetParameterIdFieldName, string.Empty);
            schema.FieldsNameValuePairs.Add(projectOwnerEmail, string.Empty);
            return schema;
        }
    }
}
