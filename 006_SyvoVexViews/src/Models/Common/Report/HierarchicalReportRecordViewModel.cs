/*
 * Report row that holds further report rows, so reports can nest.
 */
using System.Collections.ObjectModel;

namespace SyvoVex.Views.Models.Common.Report
{
    public class HierarchicalReportRecordViewModel : ReportRecordViewModel
    {
        public ObservableCollection<ReportRecordViewModel> SubRecords { get; set; }
    }
}
