/*
 * Holds fixed values and the file locations the add-in reads and writes. Each config path is built
 * once, during type initialisation, from a folder supplied by RegistryService. A path is null when
 * its folder is null, so callers must check before use.
 */
using System.IO;

namespace SyvoVex.Services
{
    public static class Constants
    {
        /// <summary>
        /// Project id and name used for the offline case.
        /// </summary>
        public class Offline
        {
            public const int ProjectId = -1;
            public const string ProjectName = "Offline Project";
        }

        public static readonly RuntimeEnvironment RuntimeEnvironment = RuntimeEnvironment.Local;
        /// <summary>
        /// Resolves to Autodesk\Revit under the current user's local application data folder.
        /// </summary>
        public static readonly string RevitLocalDataPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"Autodesk\Revit");
        public static readonly string SupportedRevitVersionOldest = "18.0.0.1";
        public static readonly string SupportedRevitVersionOldestStaticSchedule = "22.0";
        public static readonly string SupportedRevitVersionNewest = "27.0";

        /// <summary>
        /// Static initialisers run in declaration order, so these folder fields must stay above the
        /// paths combined from them; moved below, those paths would read null and stay null.
        /// </summary>
        public static readonly string? AppConfigsDirectory = RegistryService.InstallConfigFolderPath;
        public static readonly string? AppSettingsConfig = AppConfigsDirectory is not null ? Path.Combine(AppConfigsDirectory, "settings.config") : null;
        public static readonly string? BraledorParametersConfig = AppConfigsDirectory is not null ? Path.Combine(AppConfigsDirectory, "BraledorParameters.txt") : null;
        public static readonly string? RDRRoomNamesConfig = AppConfigsDirectory is not null ? Path.Combine(AppConfigsDirectory, "RDRRoomNames.txt") : null;

        public static readonly string? OutputDirectory = RegistryService.UserDataFolderPath;

        public static readonly string? UserConfigsDirectory = RegistryService.UserDataConfigFolderPath;
        public static readonly string? CaptureSurveyConfig = UserConfigsDirectory is not null ? Path.Combine(UserConfigsDirectory, "CaptureSurvey.json") : null;
        public static readonly string? ReminderConfig = UserConfigsDirectory is not null ? Path.Combine(UserConfigsDirectory, "reminder.config") : null;
        public static readonly string? RenumberingRulesDefaultConfig = UserConfigsDirectory is not null ? Path.Combine(UserConfigsDirectory, "OVTRDR.config") : null;
        public static readonly string? TokenPath = UserConfigsDirectory is not null ? Path.Combine(UserConfigsDirectory, "refresh-net80.token") : null;
    }
}
