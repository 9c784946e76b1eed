/*
 * Defines the parameter groups, each with a display name and a description chosen by the private
 * constructor from its code. All holds one instance per code, and Get hands out those same
 * instances, so reference-keyed tables such as the field set find them.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models.AdvRetrieve;

public class AdvRetrieveParameter
{
    /// <summary>
    /// Products is zero and both aliases share its value, so Data and Basic cannot be told apart
    /// from Products at run time.
    /// </summary>
    public enum EnumCode
    {
        Products,
        Notes,
        Elec,
        HWSetNumber,
        HWSetOriginalId,
        // The names the Advanced Retrieve and Static Schedule view models give the group shown expanded.
        Data = Products,
        Basic = Products
    }

    public static AdvRetrieveParameter Get(EnumCode code)
    {
        // SingleOrDefault throws if two entries in All share a code. A code missing from All gets
        // a fresh instance that matches no stored key.
        return All.SingleOrDefault(g => g.Code == code) ?? new AdvRetrieveParameter(code);
    }

    /// <summary>
    /// Callers enumerating groups see them in this order, not in enum order.
    /// </summary>
    public static List<AdvRetrieveParameter> All { get; } = new List<AdvRetrieveParameter>
    {
        new AdvRetrieveParameter(EnumCode.HWSetNumber),
        new AdvRetrieveParameter(EnumCode.HWSetOriginalId),
        new AdvRetrieveParameter(EnumCode.Products),
        new AdvRetrieveParameter(EnumCode.Notes),
        new AdvRetrieveParameter(EnumCode.Elec)
    };

    private AdvRetrieveParameter(EnumCode code)
    {
        // A code with no case here leaves Name and Description null.
        switch (code)
        {
            case EnumCode.Elec:
                this.Name = "ZENVATRO Hardware Elec";
                // The embedded line breaks lay the text out over several lines wherever it is
                // shown.
                this.Description = "If the hardware set contains\nelectrified products\n(Yes/No)";
                break;
            case EnumCode.Notes:
                this.Name = "ZENVATRO Hardware Notes";
                this.Description = "Notes and Description of\neach product within the\nhardware set";
                break;
            case EnumCode.Products:
                this.Name = "ZENVATRO Hardware Products";
                this.Description = "Manufacturer product\ndetails";
                break;
            case EnumCode.HWSetNumber:
                this.Name = "HW Set Number";
                this.Description = "Hardware set number";
                break;
            case EnumCode.HWSetOriginalId:
                this.Name = "HW Set Original Id";
                this.Description = "GUID value for internal use";
                break;
        }

        this.Code = code;
    }

    public EnumCode Code { get; }
    public string Name { get; }
    public string Description { get; }
}
