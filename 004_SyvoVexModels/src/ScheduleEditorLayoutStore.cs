/*
 * Container for all saved schedule-editor layouts, starting empty.
 */
using System.Collections.Generic;

namespace SyvoVex.Models
{
    public class ScheduleEditorLayoutStore
    {
        public IList<ScheduleEditorLayout> Layouts { get; set; } = new List<ScheduleEditorLayout>();
    }
}
