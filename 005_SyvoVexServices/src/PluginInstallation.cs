/*
 * Holds one plugin installation found in the registry: product subkey name, version, owning user
 * and installation scope.
 */
using System;

namespace SyvoVex.Services
{
    public class PluginInstallation
    {
        public string Product { get; set; }
        public string Version { get; set; }
        public string UserName { get; set; }
        public PluginVersionService.InstallationContexts InstallationContext { get; set; }
    }
}
