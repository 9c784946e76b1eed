using Microsoft.Win32;
using System;
using System.IO;

namespace SyvoVex.Services
{
    /// <summary>
    /// Used for accessing system's registry related to the Application
    /// </summary>
    public static class RegistryService
    {
        // Hardcoded registry path
        private const string InstallPathRegistryKey = @"SOFTWARE\Sydero\Braledor";
        private const string UserInstallPathValueName = "InstallPath";
        private const string UserDataPathRegistryKey = @"SOFTWARE\Sydero\Braledor";
        private const string UserDataPathValueName = "UserDataPath";

        private static string BuildConfigurationSubfolder
        {
            get
            {
                return "net8.0";
            }
        }

        /// <summary>
        /// The path to the root folder of MSI installation
        /// </summary>
        public static string InstallFolderPath
        {
            get
            {
                try
                {
                    // If there is MSI then this folder is guaranteed to exist
                    using var openSubKey = Registry.LocalMachine.OpenSubKey(InstallPathRegistryKey);
                    if (openSubKey is not null)
                    {
                        var folderPath = openSubKey.GetValue(UserInstallPathValueName) as string;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            return Path.Combine(folderPath, BuildConfigurationSubfolder);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.LogInfo("RegistryService: failed get InstallFolderPath");
                    LoggerService.LogException(ex);
                }

                return null;
            }
        }

        /// <summary>
        /// The path to the root folder of MSI installation
        /// </summary>
        public static string BaseInstallFolderPath
        {
            get
            {
                try
                {
                    // If there is MSI then this folder is guaranteed to exist
                    using var openSubKey = Registry.LocalMachine.OpenSubKey(InstallPathRegistryKey);
                    if (openSubKey is not null)
                    {
                        var folderPath = openSubKey.GetValue(UserInstallPathValueName) as string;
                        return folderPath;
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.LogInfo("RegistryService: failed get InstallFolderPath");
                    LoggerService.LogException(ex);
                }

                return null;
            }
        }

        /// <summary>
        /// The path to the config folder inside the MSI installation
        /// </summary>
        public static string InstallConfigFolderPath
        {
            get
            {
                // Without the Windows registry there is no MSI install: the add-in's own folder, where the build puts settings.config, holds the config.
                if (!OperatingSystem.IsWindows())
                {
                    return Path.GetDirectoryName(typeof(RegistryService).Assembly.Location);
                }

                try
                {
                    // If there is MSI then this folder is guaranteed to exist
                    using var openSubKey = Registry.LocalMachine.OpenSubKey(InstallPathRegistryKey);
                    if (openSubKey is not null)
                    {
                        var folderPath = openSubKey.GetValue(UserInstallPathValueName) as string;
                        if (!string.IsNullOrEmpty(folderPath))
                        {
                            return Path.Combine(folderPath, ".config");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.LogInfo("RegistryService: failed get InstallFolderPath");
                    LoggerService.LogException(ex);
                }

                return null;
            }
        }

        /// <summary>
        /// The path to the folder where application's data are stored
        /// </summary>
        public static string UserDataFolderPath
        {
            get
            {
                // Without the Windows registry there is no MSI install to name and make the folder: the temp folder holds the data.
                if (!OperatingSystem.IsWindows())
                {
                    return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SyvoVex")).FullName;
                }

                try
                {
                    // If there is MSI then this folder is guaranteed to exist
                    using var openSubKey = Registry.LocalMachine.OpenSubKey(InstallPathRegistryKey);
                    if (openSubKey is not null)
                    {
                        var userDataPath = openSubKey.GetValue(UserDataPathValueName) as string;
                        return userDataPath;
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.LogInfo("RegistryService: failed get UserDataFolderPath");
                    LoggerService.LogException(ex);
                }

                return null;
            }
        }

        /// <summary>
        /// The path to the config folder inside the UserData folder
        /// </summary>
        public static string UserDataConfigFolderPath
        {
            get
            {
                // Without the Windows registry the config folder is made inside the user-data folder, as the MSI makes it.
                if (!OperatingSystem.IsWindows())
                {
                    return Directory.CreateDirectory(Path.Combine(UserDataFolderPath, ".config")).FullName;
                }

                try
                {
                    // If there is MSI then this folder is guaranteed to exist
                    using var openSubKey = Registry.LocalMachine.OpenSubKey(InstallPathRegistryKey);
                    if (openSubKey is not null)
                    {
                        var userDataPath = openSubKey.GetValue(UserDataPathValueName) as string;
                        if (!string.IsNullOrEmpty(userDataPath))
                        {
                            return Path.Combine(userDataPath, ".config");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.LogInfo("RegistryService: failed get UserDataFolderPath");
                    LoggerService.LogException(ex);
                }

                return null;
            }
        }
    }
}
