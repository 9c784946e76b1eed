/*
 * Persists the names of schedules that were submitted before.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SyvoVex.Models
{
    public class ExportConfigPersistenceDataModel
    {
        public List<string> PreviouslySubmittedSchedules { get; set; } = new List<string>();
    }
}
