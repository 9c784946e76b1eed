/*
 * Holds one report's data as plain settable properties, with each opening as an OpeningExportData
 * value and linked-model results grouped by a string key.
 */
using System.Collections.Generic;

namespace SyvoVex.Services
{
    public class RetrieveReport
    {
        public string TransactionDate { get; set; }
        public string OvtProjectName { get; set; }
        public string SubmittedBy { get; set; }
        public string ModelName { get; set; }
        /// <summary>
        /// The counts are strings, and nothing ties them to the lengths of UpdatedOpenings or
        /// NotLocatedOpenings.
        /// </summary>
        public string UpdatedNumber { get; set; }
        public string NotLocatedNumber { get; set; }
        public string ParameterSelected { get; set; }
        public IList<string> SchedulesSelected { get; set; }
        public IList<OpeningExportData> UpdatedOpenings { get; set; }
        public IList<OpeningExportData> NotLocatedOpenings { get; set; }
        /// <summary>
        /// A list of pairs, unlike a dictionary, keeps insertion order and allows repeated keys.
        /// </summary>
        public List<KeyValuePair<string, List<OpeningExportData>>> LinkedModelsUpdated { get; set; }
        public List<KeyValuePair<string, List<OpeningExportData>>> LinkedModelsNotUpdated { get; set; }
        public string DataTransferFile { get; set; }
    }

    /// <summary>
    /// As a struct, each list element is read out as a copy, so setting a property on list[i] does
    /// not compile; replace the whole element instead.
    /// </summary>
    public struct OpeningExportData
    {
        public string ElementId { get; set; }
        public string DoorNumber { get; set; }
        public string HWSetValue { get; set; }
        public string PreviousValue { get; set; }
        public string ModelName { get; set; }
    }
}
