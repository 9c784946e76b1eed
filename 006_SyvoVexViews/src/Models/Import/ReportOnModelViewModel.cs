/*
 * Holds one model's entry in a retrieval report tree: its name, type, last update time, a status
 * flag, and three lists that sort its openings by outcome.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SyvoVex.Views.Models.Import
{
    public class ReportOnModelViewModel : TreeViewNode
    {
        public string ModelName { get; set; } = string.Empty;
        public ModelType ModelType { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        /// <summary>
        /// DateTime.MinValue, the default for an unset time, shows as a dash placeholder; any later
        /// time is formatted with the current culture's default format.
        /// </summary>
        public string LastUpdateDateTimeLine => LastUpdateDateTime > DateTime.MinValue ? LastUpdateDateTime.ToString() : "   - ";
        public bool Status { get; set; }
        public List<ReportOpeningViewModel> UpdatedOpenings { get; set; }
        public List<ReportOpeningViewModel> NotUpdatedOpenings { get; set; }
        public List<ReportOpeningViewModel> NotLocatedOpenings { get; set; }
    }
}
