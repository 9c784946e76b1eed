/*
 * An opening (door) as the web service keeps it: the model it came from (ExchangeTypeId), the Revit
 * element it came from (ExchangeElementId) and the values shown for it.
 */
namespace SyvoVex.Models
{
    public class OpeningViewModel
    {
        public string ExchangeTypeId { get; set; }

        public string ExchangeElementId { get; set; }

        /// <summary>The opening's element across models: "{model id}:{element unique id}".</summary>
        public string RevitId => $"{ExchangeTypeId}:{ExchangeElementId}";

        public string MarkNumber { get; set; }

        public string DoorNumber { get; set; }

        public string Building { get; set; }

        public string Level { get; set; }

        public string Area { get; set; }
    }
}
