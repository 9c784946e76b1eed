/*
 * A catalogue of the fields that can be retrieved, mapping each EnumCode to a display Name and a
 * short sample value in DescriptionText. All holds one instance per code, and Get returns that
 * shared instance or falls back to a newly built one.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models
{
    public class AdvRetrieveField
    {
        /// <summary>
        /// Private, so instances come only from All or from Get's fallback. A code not handled by
        /// the switch leaves Name and DescriptionText null.
        /// </summary>
        private AdvRetrieveField(EnumCode code)
        {
            switch (code)
            {
                case EnumCode.Quantity:
                    Name = "Quantity";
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
                // Electrified and ProductElectrified share the display name "Electrified", so
                // name-keyed lookups such as GetOptionValue cannot tell them apart.
                case EnumCode.Electrified:
                case EnumCode.ProductElectrified:
                    Name = "Electrified";
                    DescriptionText = "Yes/No";
                    break;
                case EnumCode.ProductNotes:
                    Name = "Product Notes";
                    DescriptionText = "Text";
                    break;
                case EnumCode.Category:
                    Name = "Category";
                    DescriptionText = "ExitDevice";
                    break;
                case EnumCode.DHISequence:
                    Name = "DHI Sequence";
                    DescriptionText = "25.06";
                    break;
                case EnumCode.HWSetNumber:
                    Name = "HW Set Number";
                    DescriptionText = "Text";
                    break;
                case EnumCode.HWSetOriginalId:
                    Name = "HW Set Original Id";
                    DescriptionText = "GUID";
                    break;
            }

            Code = code;
        }

        /// <summary>
        /// All lists one instance for each member, in this declaration order. A new member needs a
        /// case in the constructor switch and an entry in All; otherwise Get builds it on each call
        /// with null texts.
        /// </summary>
        public enum EnumCode
        {
            Quantity,
            UnitOfMeasure,
            Description,
            CatalogNumber,
            ManufactureFinish,
            Manufacturer,
            HardwareSetNotes,
            OperationalDescription,
            Electrified,
            ProductNotes,
            Category,
            DHISequence,
            ProductElectrified,
            HWSetNumber,
            HWSetOriginalId,
            // The names the Advanced Retrieve view models give the same fields, in the same order.
            Documents = Quantity, Materials = UnitOfMeasure, Sections = Description, Layers = CatalogNumber,
            Properties = ManufactureFinish, Calculations = Manufacturer, Geometry = HardwareSetNotes,
            Panels = OperationalDescription, Openings = Electrified,
            // The names the Static Schedule view models give the same fields, in the same order.
            Departure = Quantity, Arrival = UnitOfMeasure, ScheduleRun = Description, Destination = CatalogNumber,
            HwSetName = ManufactureFinish, HwSetNumber = Manufacturer, HwSetId = HardwareSetNotes,
            Revision = OperationalDescription, RevisionDate = Electrified, RevisionComment = ProductNotes,
            Info = Category, Owner = DHISequence, Creator = ProductElectrified, LogDateCreated = HWSetNumber,
            LogDateUpdated = HWSetOriginalId
        }

        /// <summary>
        /// The key text AdvRetrieveDataOptionsSelectionModel uses to find a field's on/off value.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// A sample value for the field rather than a description of it, e.g. "Ea" for Unit of
        /// Measure.
        /// </summary>
        public string DescriptionText { get; }
        public EnumCode Code { get; }

        public static List<AdvRetrieveField> All { get; } = new List<AdvRetrieveField>
        {
            new AdvRetrieveField(EnumCode.Quantity),
            new AdvRetrieveField(EnumCode.UnitOfMeasure),
            new AdvRetrieveField(EnumCode.Description),
            new AdvRetrieveField(EnumCode.CatalogNumber),
            new AdvRetrieveField(EnumCode.ManufactureFinish),
            new AdvRetrieveField(EnumCode.Manufacturer),
            new AdvRetrieveField(EnumCode.HardwareSetNotes),
            new AdvRetrieveField(EnumCode.OperationalDescription),
            new AdvRetrieveField(EnumCode.Electrified),
            new AdvRetrieveField(EnumCode.ProductNotes),
            new AdvRetrieveField(EnumCode.Category),
            new AdvRetrieveField(EnumCode.DHISequence),
            new AdvRetrieveField(EnumCode.ProductElectrified),
            new AdvRetrieveField(EnumCode.HWSetNumber),
            new AdvRetrieveField(EnumCode.HWSetOriginalId),
        };

        public static AdvRetrieveField Get(EnumCode code)
        {
            // SingleOrDefault needs at most one entry per code in All. For an unlisted code a new
            // instance is built on every call, so repeated results are the same object only for
            // listed codes.
            return All.SingleOrDefault(preset => preset.Code == code) ?? new AdvRetrieveField(code);
        }
    }
}
