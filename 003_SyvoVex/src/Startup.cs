using System;
using SyvoVex.Services;
using SyvoVex.Views.Update;

namespace SyvoVex
{
    public partial class Startup
    {
        /// <summary>
        /// The first Revit version of the generation this build is made for (.NET 8).
        /// </summary>
        private static readonly Version FirstSupportedRevitVersion = new Version(25, 0);

        public static bool IsCurrentRevitVersionSupported()
        {
            return Version.TryParse(ServiceManager.RevitBuildVersion, out var revitVersion) && revitVersion >= FirstSupportedRevitVersion;
        }

        /// <summary>
        /// Tells the user that a newer version of the add-in is available.
        /// </summary>
        public static void NotifyOnUpdates(Autodesk.Revit.ApplicationServices.Application application)
        {
            if (Version.TryParse(ServiceManager.ZenvatroPluginNewestVersion, out var newest)
                && Version.TryParse(ServiceManager.ZenvatroPluginVersion, out var current)
                && newest > current)
            {
                LoggerService.LogInfo($"Version {newest} is available; this is {current} in Revit {application.VersionNumber}.");
                new UpdatePopupWindow().ShowDialog();
            }
        }
    }
}
