/*
 * An immutable record of the last project used: its id, name and owner email.
 */
namespace SyvoVex.Models
{
    public class LastProjectPersistance
    {
        /// <summary>
        /// A shared placeholder with id 0 and empty strings. With no Equals override, a comparison
        /// against it matches only this same instance.
        /// </summary>
        public static readonly LastProjectPersistance Empty = new LastProjectPersistance(0, string.Empty, string.Empty);

        public LastProjectPersistance(long projectId, string projectName, string projectOwnerEmail)
        {
            ProjectId = projectId;
            ProjectName = projectName;
            ProjectOwnerEmail = projectOwnerEmail;
        }
        public long ProjectId { get; }
        public string ProjectName { get; }
        public string ProjectOwnerEmail { get; }
    }
}
