/*
 * One metric entry to log: the project id plus a metric value and its description.
 */
namespace SyvoVex.Models
{
    public class BaseMetricLogItemViewModel
    {
        public long ProjectId { get; set; }
        public string MetricValue { get; set; }
        public string MetricDescription { get; set; }
    }
}
