/*
 * Binds AdvRetrieveRetrievalOption to its own extensible storage schema and field, so the option
 * is stored as JSON in a Revit document.
 */
using System;
using SyvoVex.Models.AdvRetrieve;

namespace SyvoVex.Services;

public class AdvRetrieveRetrievalOptionPersistanceSchema : RvtDataStorage<AdvRetrieveRetrievalOption>
{
    public override Guid SchemaGuid => new Guid("{15B13364-BC63-4FF9-B112-019D5316037A}");
    public override string SchemaName => "AdvRetrieveRetrivalOptionPersistance";
    public override string ConfigFieldName => "AdvRetrieveRetrivalOptionConfig";
}
