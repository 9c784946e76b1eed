/*
 * Describes one exported file by its path. Its name, directory, size and type are computed from
 * that path on every read, the last two by querying the disk. It also carries the export outcome,
 * content details, part numbering, and a checkbox state that raises PropertyChanged. Properties
 * with JsonProperty names are written under those snake_case keys, including the computed ones.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace SyvoVex.Models
{
    public class FileViewModel :INotifyPropertyChanged
    {
        public int ProjectFolderId { get; set; } = 1;
        [JsonProperty("path")]
        public string Path { get; set;}
        [JsonProperty("file_name")]
        public string FileName { get { return System.IO.Path.GetFileName(Path); } }
        [JsonProperty("file_directory")]
        public string FileDirectory { get { return System.IO.Path.GetDirectoryName(Path); } }
        /// <summary>
        /// Checks the disk each time it is read, so the warning follows whether the file exists
        /// right now.
        /// </summary>
        public Visibility NotFoundWarningVisibility { get { if (File.Exists(Path)) return Visibility.Collapsed; return Visibility.Visible; } }
        [JsonProperty("file_size")]
        public long FileSize
        {
            get
            {
                // Returns 0 when the file does not exist, instead of throwing.
                if (File.Exists(Path))
                    return new FileInfo(Path).Length;
                else
                    return 0;
            }
        }
        [JsonProperty("file_type")]
        public string FileType
        {
            get
            {
                if (File.Exists(Path))
                {
                    // Extension includes the leading dot. For example "report.csv" gives ".csv",
                    // which is upper-cased to ".CSV" and then stripped to "CSV".
                    string fileExtension = new FileInfo(Path).Extension.ToUpper();

                    return RemoveDotFromFileExtension(fileExtension);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool IsExportSuccessful { get; set; } = false;
        public FileExportFailureType ExportFailureType { get; set; }
        public string Description { get; set; }
        public IList<string> ContentNames { get; set; }
        public FileContentKind ContentKind { get; set; }
        public IList<KeyValuePair<string, int>> ContentBreakdown { get; set; }
        public int PartNumber { get; set; } = 0;
        public int PartsCount { get; set; } = 0;

        [JsonProperty("is_checked")]
        public bool IsChecked
        {
            get { return _isChecked; }
            set { 
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }

        /// <summary>
        /// Drops the first character, the dot that FileInfo.Extension puts first. A file without an
        /// extension gives an empty string, which is returned unchanged.
        /// </summary>
        private string RemoveDotFromFileExtension(string fileExtension)
        {
            if (string.IsNullOrEmpty(fileExtension))
                return fileExtension;
            return fileExtension.Substring(1, fileExtension.Length - 1);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private bool _isChecked;
    }
}
