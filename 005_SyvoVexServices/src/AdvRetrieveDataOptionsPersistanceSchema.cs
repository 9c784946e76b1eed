/*
 * Ties the SelectionModel of AdvRetrieveDataOptions to its own extensible storage schema, so it
 * can be loaded from and saved to a Revit document.
 */
using System;
using SyvoVex.Models;

namespace SyvoVex.Services;

public class AdvRetrieveDataOptionsPersistanceSchema : RvtDataStorage<AdvRetrieveDataOptionsSelectionModel>
{
    public override Guid SchemaGuid => new Guid("{1790E449-02D9-4A13-A634-5E1BAF2ACA8C}");
    public override string SchemaName => "AdvRetrieveDataOptionsPersistance";
    public override string ConfigFieldName => "AdvRetrieveDataOptionsConfig";
}
