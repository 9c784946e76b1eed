/*
 * The extra-files step of Send: files added through the file dialog or dropped on the list go into
 * the configuration's Files, checked; a path that is no file, or is there already, is left out.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.Export
{
    public class FileSelectionViewModel : INotifyPropertyChanged
    {
        public FileSelectionViewModel(CommonConfig config)
        {
            Config = config;
        }

        public CommonConfig Config { get; }

        public ObservableCollection<FileViewModel> Files => Config.Files;

        public ICommand AddCommand => new Command(_ =>
        {
            var dialog = new OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() == true)
            {
                AddFiles(dialog.FileNames);
            }
        });

        /// <summary>Removes the files left unchecked.</summary>
        public ICommand ClearCommand => new Command(_ =>
        {
            foreach (var file in Files.Where(file => !file.IsChecked).ToList())
            {
                Files.Remove(file);
            }
            OnPropertyChanged(nameof(Files));
        });

        public ICommand ClearAllCommand => new Command(_ =>
        {
            Files.Clear();
            OnPropertyChanged(nameof(Files));
        });

        /// <summary>Adds the paths that are files not yet in the list.</summary>
        public void AddFiles(IEnumerable<string> paths)
        {
            var result = new FileFilteredCollection();
            foreach (var path in paths)
            {
                var file = new FileViewModel { Path = path, IsChecked = true };
                if (!File.Exists(path) || Files.Concat(result.Passed).Any(added => string.Equals(added.Path, path, System.StringComparison.OrdinalIgnoreCase)))
                {
                    result.Failed.Add(file);
                    LoggerService.LogInfo($"SEND: file not added [{path}]");
                    continue;
                }

                result.Passed.Add(file);
            }

            foreach (var file in result.Passed)
            {
                Files.Add(file);
            }

            OnPropertyChanged(nameof(Files));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
