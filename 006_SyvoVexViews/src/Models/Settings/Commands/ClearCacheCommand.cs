/*
 * Deletes the add-in's temporary files from the user data folder. The configuration files (the
 * .config folder and *.config files) are required and remain; files in use are skipped.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using SyvoVex.Services;

namespace SyvoVex.Views.Models.Settings.Commands
{
    public class ClearCacheCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public event EventHandler FilesDeleted;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            LoggerService.LogInfo("SETTINGS: ClearCacheCommand execution started");
            var configFolder = RegistryService.UserDataConfigFolderPath;
            var files = new DirectoryInfo(RegistryService.UserDataFolderPath).EnumerateFiles("*", SearchOption.AllDirectories)
                .Where(f => f.Extension != ".config" && !f.FullName.StartsWith(configFolder + Path.DirectorySeparatorChar))
                .ToList();
            foreach (var file in files)
            {
                try
                {
                    file.Delete();
                }
                catch (IOException ex)
                {
                    LoggerService.LogException(ex);
                }
            }

            FilesDeleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
