/*
 * Records one parameter edit on an element: its old and new value and the ids of the schedules
 * involved.
 */
using System.Collections.Generic;

namespace SyvoVex.Models.SEditor
{
    public class ParameterChangeModel
    {
        public HashSet<int> ScheduleIds { get; set; }

        public int ParameterId { get; set; }

        public int ElementId { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }
    }
}
