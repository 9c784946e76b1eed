/*
 * Record for one opening in a retrieve report: its element id, door number, source model name and
 * the parameter changes, each holding a parameter with its old and new value.
 */
using System.Collections.Generic;

namespace SyvoVex.Services.Classes.AdvRetrieve
{
    public class AdvRetrieveOpeningData
    {
        public string ElementId { get; set; }

        public string DoorNumber { get; set; }

        public List<AdvRetrieveParameterChange> Changes { get; set; }

        public string ModelName { get; set; }
    }

    public class AdvRetrieveParameterChange
    {
        public string Parameter { get; set; }

        public string NewValue { get; set; }

        public string OldValue { get; set; }
    }
}
