/*
 * Builds a fixed table that maps each parameter group to its ordered fields, once, when the type
 * is first used. The private constructor first gives every group in AdvRetrieveParameter.All an
 * empty list, then fills five groups in turn. GetFieldsInParameter resolves a code through
 * AdvRetrieveParameter.Get and returns that group's list.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models.AdvRetrieve;

public class AdvRetrieveDataOptionSet
{
    private static AdvRetrieveDataOptionSet _instance = new AdvRetrieveDataOptionSet();

    public static List<AdvRetrieveField> GetFieldsInParameter(AdvRetrieveParameter.EnumCode groupCode)
    {
        // This returns the stored list itself, not a copy, so a caller's change is seen by every
        // later caller; Data and Basic resolve to Products and yield its ten fields.
        return _instance._parametersFields[AdvRetrieveParameter.Get(groupCode)];
    }

    /// <summary>
    /// The keys are the instances held in AdvRetrieveParameter.All. No Equals override is shown, so
    /// lookups match by reference, and they work because Get returns those same instances.
    /// </summary>
    private readonly Dictionary<AdvRetrieveParameter, List<AdvRetrieveField>> _parametersFields = new Dictionary<AdvRetrieveParameter, List<AdvRetrieveField>>();

    private AdvRetrieveDataOptionSet()
    {
        // Seeding every group first means a group with no fields returns an empty list instead of
        // throwing.
        foreach (AdvRetrieveParameter param in AdvRetrieveParameter.All)
        {
            _parametersFields.Add(param, new List<AdvRetrieveField>());
        }

        Add(AdvRetrieveParameter.EnumCode.HWSetNumber, new List<AdvRetrieveField.EnumCode>() { AdvRetrieveField.EnumCode.HWSetNumber });
        Add(AdvRetrieveParameter.EnumCode.HWSetOriginalId, new List<AdvRetrieveField.EnumCode>() { AdvRetrieveField.EnumCode.HWSetOriginalId });
        // List order sets field order within the group, with Quantity first and DHISequence last.
        Add(AdvRetrieveParameter.EnumCode.Products, new List<AdvRetrieveField.EnumCode>() { AdvRetrieveField.EnumCode.Quantity, AdvRetrieveField.EnumCode.UnitOfMeasure, AdvRetrieveField.EnumCode.Description, AdvRetrieveField.EnumCode.CatalogNumber, AdvRetrieveField.EnumCode.ManufactureFinish, AdvRetrieveField.EnumCode.Manufacturer, AdvRetrieveField.EnumCode.ProductNotes, AdvRetrieveField.EnumCode.Category, AdvRetrieveField.EnumCode.ProductElectrified, AdvRetrieveField.EnumCode.DHISequence });
        Add(AdvRetrieveParameter.EnumCode.Notes, new List<AdvRetrieveField.EnumCode>() { AdvRetrieveField.EnumCode.HardwareSetNotes, AdvRetrieveField.EnumCode.OperationalDescription });
        Add(AdvRetrieveParameter.EnumCode.Elec, new List<AdvRetrieveField.EnumCode>() { AdvRetrieveField.EnumCode.Electrified });
    }

    private void Add(AdvRetrieveParameter.EnumCode groupCode, AdvRetrieveField.EnumCode optionCode)
    {
        _parametersFields[AdvRetrieveParameter.Get(groupCode)].Add(AdvRetrieveField.Get(optionCode));
    }

    /// <summary>
    /// Codes are added in list order, and a repeated code is added again.
    /// </summary>
    private void Add(AdvRetrieveParameter.EnumCode groupCode, List<AdvRetrieveField.EnumCode> optionCodeList)
    {
        foreach (AdvRetrieveField.EnumCode optionCode in optionCodeList)
        {
            Add(groupCode, optionCode);
        }
    }
}
