/*
 * A project's details as the web service answers them (IBraledorService.GetProjectDetails).
 */
namespace SyvoVex.Models
{
    public class ProjectDetailsModel
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
