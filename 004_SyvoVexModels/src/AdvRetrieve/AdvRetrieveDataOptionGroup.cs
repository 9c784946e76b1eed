/*
 * Defines three fixed retrieval option groups, each pairing an EnumCode with a display name and a
 * multi-line description. The static All list holds one shared instance per code, and Get returns
 * the matching instance from it, so callers receive those same objects rather than building their
 * own.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models.AdvRetrieve
{
    public class AdvRetrieveDataOptionGroup
    {
        public enum EnumCode
        {
            Products, Notes, Elec
        }

        public static List<AdvRetrieveDataOptionGroup> All { get; } = new List<AdvRetrieveDataOptionGroup>
        {
            new AdvRetrieveDataOptionGroup(EnumCode.Products),
            new AdvRetrieveDataOptionGroup(EnumCode.Notes),
            new AdvRetrieveDataOptionGroup(EnumCode.Elec)
        };

        public static AdvRetrieveDataOptionGroup Get(EnumCode code)
        {
            // SingleOrDefault throws if All ever holds two entries with the same code. A code not
            // in All, such as a cast integer, gets a fresh instance whose Name and Description
            // stay null because no switch case matches.
            return All.SingleOrDefault(g => g.Code == code) ?? new AdvRetrieveDataOptionGroup(code);
        }

        private AdvRetrieveDataOptionGroup(EnumCode code)
        {
            switch (code)
            {
                case EnumCode.Elec:
                    Name = "OVT Hardware Elec";
                    Description = "If the hardware set contains\nelectrified products\n(Yes/No)";
                    break;
                case EnumCode.Notes:
                    Name = "OVT Hardware Notes";
                    Description = "Notes and Description of\neach product within the\nhardware set";
                    break;
                case EnumCode.Products:
                    Name = "OVT Hardware Products";
                    Description = "Manufacturer product\ndetails";
                    break;
            }
            Code = code;
        }

        public EnumCode Code { get; }
        public string Name { get; }
        public string Description { get; }
    }
}
