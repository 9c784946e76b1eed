/*
 * Defines the nine data fields that an advanced retrieve can include, each with a display name and
 * a short fixed text. The private constructor fills both from a switch on the code, the static All
 * list builds one instance per code in enum order, and Get hands back those shared instances by
 * code.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models
{
    public class AdvRetrieveDataOption
    {
        public enum EnumCode
        {
            Quantity, UnitOfMeasure, Description, CatalogNumber, ManufactureFinish, Manufacturer, HardwareSetNotes, OperationalDescription, Electrified
        }

        /// <summary>
        /// Entries follow the enum's declaration order, so anything that walks All sees Quantity
        /// first and Electrified last.
        /// </summary>
        public static List<AdvRetrieveDataOption> All { get; } = new List<AdvRetrieveDataOption>
        {
            new AdvRetrieveDataOption(EnumCode.Quantity),
            new AdvRetrieveDataOption(EnumCode.UnitOfMeasure),
            new AdvRetrieveDataOption(EnumCode.Description),
            new AdvRetrieveDataOption(EnumCode.CatalogNumber),
            new AdvRetrieveDataOption(EnumCode.ManufactureFinish),
            new AdvRetrieveDataOption(EnumCode.Manufacturer),
            new AdvRetrieveDataOption(EnumCode.HardwareSetNotes),
            new AdvRetrieveDataOption(EnumCode.OperationalDescription),
            new AdvRetrieveDataOption(EnumCode.Electrified),
        };

        public static AdvRetrieveDataOption Get(EnumCode code)
        {
            // Falls back to a new, unlisted instance when no entry matches; SingleOrDefault throws
            // instead if a code appears twice in All.
            return All.SingleOrDefault(preset => preset.Code == code) ?? new AdvRetrieveDataOption(code);
        }

        private AdvRetrieveDataOption(EnumCode code)
        {
            // Any code without a case, such as a value cast from an integer outside the enum,
            // leaves Name and DescriptionText null while Code is still set.
            switch (code)
            {
                case EnumCode.Quantity:
                    Name = "Quantity";
                    // DescriptionText is a short literal per option rather than prose, e.g. "3"
                    // for Quantity, "Ea" for Unit of Measure, and "Text" shared by Hardware Set
                    // Notes and Operational Description.
                    DescriptionText = "3";
                    break;
                case EnumCode.UnitOfMeasure:
                    Name = "Unit of Measure";
                    DescriptionText = "Ea";
                    break;
                case EnumCode.Description:
                    Name = "Description";
                    DescriptionText = "Hinges";
                    break;
                case EnumCode.CatalogNumber:
                    Name = "Catalog Number";
                    DescriptionText = "5BB1...";
                    break;
                case EnumCode.ManufactureFinish:
                    Name = "Manufacture Finish";
                    DescriptionText = "630";
                    break;
                case EnumCode.Manufacturer:
                    Name = "Manufacturer";
                    DescriptionText = "IVE";
                    break;
                case EnumCode.HardwareSetNotes:
                    Name = "Hardware Set Notes";
                    DescriptionText = "Text";
                    break;
                case EnumCode.OperationalDescription:
                    Name = "Operational Description";
                    DescriptionText = "Text";
                    break;
                case EnumCode.Electrified:
                    Name = "Electrified";
                    DescriptionText = "Yes/No";
                    break;
            }
            Code = code;
        }
        
        public string Name { get; }
        public string DescriptionText { get; }
        public EnumCode Code { get; }
    }
}
