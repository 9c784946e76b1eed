/*
 * A project as the web service lists it (GetProjects). Alongside the service's fields it carries a
 * command and flags for the project list.
 */
using System;
using System.Windows.Input;

namespace SyvoVex.Models
{
    public class ProjectModel
    {
        public long Id { get; set; }
        /// <summary>
        /// GetExistingOpenings sends this value as the specId query of the openings request.
        /// </summary>
        public long LastSpecId { get; set; }
        public string Name { get; set; }
        public string OwnerName { get; set; }
        public string Client { get; set; }
        public string ContactFirm { get; set; }
        public string ProjectStatusName { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public DateTime? CreatedOn { get; set; }
        public bool IsCollaborator { get; set; }
        public long OwnerUserId { get; set; }
        public ICommand ViewWarningCommand { get; set; }
        public bool ShowProjectWarning { get; set; }
        public bool IsDataReady { get; set; }
        public bool IsDataOutOfDate { get; set; }
        public string ContactEmail { get; set; }
    }
}
