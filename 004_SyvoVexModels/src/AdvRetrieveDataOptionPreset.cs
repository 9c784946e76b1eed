/*
 * Defines the fixed set of retrieve-detail presets, each pairing an EnumCode with its display
 * name, and lets callers look one up by code or by name.
 */
using System.Collections.Generic;

namespace SyvoVex.Models
{
    public class AdvRetrieveDataOptionPreset
    {
        public enum EnumCode
        {
            DescriptiveDetail,
            FullDetail,
            UserDefined,
            // The names the Advanced Retrieve and Static Schedule view models give the same presets.
            StructuralAnalysis = DescriptiveDetail,
            Full = FullDetail,
            Custom = UserDefined,
            ScheduleAdvRetrieveDataOptionPreset = DescriptiveDetail,
            FullDetailAdvRetrieveDataOptionPreset = FullDetail,
            CustomDataOptionPreset = UserDefined
        }

        public const string DescriptiveDetail = "Descriptive Detail";
        public const string UserDefined = "User Defined";
        public const string FullDetail = "Full Detail";

        /// <summary>
        /// Private, so instances come only from All or from the fallback in Get. A code outside the
        /// enum gets the name "None".
        /// </summary>
        private AdvRetrieveDataOptionPreset(EnumCode set)
        {
            switch (set)
            {
                case EnumCode.DescriptiveDetail: Name = DescriptiveDetail;
                    break;
                case EnumCode.FullDetail: Name = FullDetail;
                    break;
                case EnumCode.UserDefined: Name = UserDefined;
                    break;
                default: Name = "None";
                    break;
            }
            Code = set;
        }


        public string Name { get; private set; }
        public EnumCode Code { get; private set; }

        /// <summary>
        /// One shared instance per code, in enum order, and lookups return these same objects.
        /// </summary>
        public static List<AdvRetrieveDataOptionPreset> All { get; } =
            new List<AdvRetrieveDataOptionPreset>
            {
                new AdvRetrieveDataOptionPreset(EnumCode.DescriptiveDetail),
                new AdvRetrieveDataOptionPreset(EnumCode.FullDetail),
                new AdvRetrieveDataOptionPreset(EnumCode.UserDefined),
            };

        public static AdvRetrieveDataOptionPreset Get(EnumCode set)
        {
            // Returns the shared instance, or a fresh unlisted one for a code not in All, so this
            // overload never returns null.
            return All.Find(preset => preset.Code == set) ?? new AdvRetrieveDataOptionPreset(set);
        }
        
        public static AdvRetrieveDataOptionPreset Get(string setName)
        {
            // An exact, case-sensitive name match that returns null when no preset has that name.
            return All.Find(preset => preset.Name == setName);
        }
    }
}
