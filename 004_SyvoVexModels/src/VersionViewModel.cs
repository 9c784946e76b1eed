/*
 * Describes a client-app version notice: the assembly version, whether an update is forced, a
 * titled message and when the notice was created.
 */
using System;

namespace SyvoVex.Models
{
    public class VersionViewModel
    {
        public int Id { get; set; }

        public string ClientAppName { get; set; }

        public string AssemblyVersion { get; set; }

        public bool ShouldForceUpdate { get; set; }

        public string MessageTitle { get; set; }

        public string Message { get; set; }

        public DateTime CreatedOn { get; set; }
    }
}
