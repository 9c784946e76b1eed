/*
 * Holds the chosen detail level and, for each level name, the on/off state of every retrieve
 * field, keyed by the field's display name.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Models
{
    public class AdvRetrieveDataOptionsSelectionModel
    {
        public string DetailLevel { get; set; }
        public Dictionary<string, List<KeyValuePair<string, bool>>> DataOptionsBySets { get; set; }

        /// <summary>
        /// DetailLevel must be a key of DataOptionsBySets. The first pair whose key equals the
        /// field's Name gives the value, and false is returned when the field is not listed.
        /// </summary>
        public bool GetOptionValue(AdvRetrieveField.EnumCode fieldCode)
        {
            if (DataOptionsBySets[DetailLevel].Exists(pair => pair.Key == AdvRetrieveField.Get(fieldCode).Name))
                return DataOptionsBySets[DetailLevel]
                    .First(pair => pair.Key == AdvRetrieveField.Get(fieldCode).Name).Value;
            return false;
        }
    }
}
