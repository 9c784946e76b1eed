using System;
using SyvoVex.Services;
using SyvoVex.Views.Update;

namespace SyvoVex
{
    public partial class Startup
    {
        /// <summary>
        /// Whether the Revit this runs in lies between the oldest and the newest supported versions (Constants).
        /// </summary>
        public static bool IsCurrentRevitVersionSupported()
        {
            return Version.TryParse(ServiceManager.RevitBuildVersion, out var revitVersion)
                && revitVersion >= Version.Parse(Constants.SupportedRevitVersionOldest)
                && revitVersion.Major <= Version.Parse(Constants.SupportedRevitVersionNewest).Major;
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
