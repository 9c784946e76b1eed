/*
 * Supplies RvtDataStorage with the fixed schema GUID, schema name and config field name for
 * ImportPersistanceDataModel; the class adds no behaviour of its own.
 */
using SyvoVex.Models;
using System;
using SyvoVex.Models.Retrieve;
using SyvoVex.Services;

using System.Security.Cryptography;

namespace SyvoVex.Services.Classes.Persistance
{
    public class ImportDataPersistanceSchema : RvtDataStorage<ImportPersistanceDataModel>
    {
        public override Guid SchemaGuid => new Guid("{0AEBE59B-9938-4CEF-B4C3-373CA120369F}");
        public override string SchemaName => "ImportPersistanceDataModelPersistance";

        public override string ConfigFieldName => "ImportPersistanceDataModelConfig";       

        #region Constructors

        public ImportDataPersistanceSchema()
        {
        }

        #endregion
    }
}
