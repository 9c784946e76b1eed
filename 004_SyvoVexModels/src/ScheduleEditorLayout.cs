/*
 * Describes one saved schedule-editor layout: a name, the save time, the chosen schedule ids, a
 * category and the column settings to restore. Each new instance gets a fresh GUID string as its
 * Id.
 */
using System;
using System.Collections.Generic;

namespace SyvoVex.Models
{
    public class ScheduleEditorLayout
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }

        public DateTime SavedAt { get; set; }

        public string DateString => SavedAt.ToString("yyyy-MM-dd HH:mm");

        public IList<int> ScheduleIds { get; set; } = new List<int>();

        public int CategoryId { get; set; }

        public string CategoryName { get; set; }

        public ScheduleEditorScheduleSettingInfo ColumnSettings { get; set; } = new ScheduleEditorScheduleSettingInfo();
    }
}
