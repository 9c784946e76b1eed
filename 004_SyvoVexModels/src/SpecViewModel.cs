/*
 * Carries a spec's id, its project id and its version number.
 */
namespace SyvoVex.Models
{
    public class SpecViewModel
    {
        public long Id { get; set; }
        public int ProjectId { get; set; }
        public int VersionNumber { get; set; }
    }
}
