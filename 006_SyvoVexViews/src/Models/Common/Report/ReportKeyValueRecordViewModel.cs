/*
 * Report row that pairs a Key label with the inherited Value.
 */
namespace SyvoVex.Views.Models.Common.Report
{
    public class ReportKeyValueRecordViewModel : ReportRecordViewModel
    {
        public string Key { get; set; }
    }
}
