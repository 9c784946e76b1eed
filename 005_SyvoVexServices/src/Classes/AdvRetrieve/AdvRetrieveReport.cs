/*
 * Data for one retrieve report: when and by whom it was submitted, the project, model and
 * schedules chosen, openings updated or not located with their counts held as strings, and
 * linked-model openings not updated, grouped under string keys.
 */
using System.Collections.Generic;

namespace SyvoVex.Services.Classes.AdvRetrieve
{
    public class AdvRetrieveReport
    {
        public string TransactionDate { get; set; }

        public string ZenvatroProjectName { get; set; }

        public string SubmittedBy { get; set; }

        public string ModelName { get; set; }
        
        public string UpdatedNumber { get; set; }
        
        public string NotLocatedNumber { get; set; }

        public IList<string> SchedulesSelected { get; set; }

        public IList<AdvRetrieveOpeningData> UpdatedOpenings { get; set; }

        public IList<AdvRetrieveOpeningData> NotLocatedOpenings { get; set; }

        public List<KeyValuePair<string, List<AdvRetrieveOpeningData>>> LinkedModelsNotUpdated { get; set; }
    }
}
