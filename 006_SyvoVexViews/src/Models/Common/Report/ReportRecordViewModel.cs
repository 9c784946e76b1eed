/*
 * Base report row holding the single text Value that reports display.
 */
namespace SyvoVex.Views.Models.Common.Report
{
    public class ReportRecordViewModel
    {
        public string Value { get; set; }
    }
}
