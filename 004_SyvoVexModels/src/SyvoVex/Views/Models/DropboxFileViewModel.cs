/*
 * Holds one listed file's id, name and dates for a WPF view, plus derived display strings and a
 * visibility that shows only when an import record is attached.
 */
using System;
using System.Linq;
using System.Windows;

namespace SyvoVex.Views.Models
{
    public class DropboxFileViewModel
    {
        public DropboxFileViewModel(string fileName, long id, DateTime modifiedOn)
        {
            Name = fileName;
            Id = id;
            ModifiedOn = modifiedOn;
        }
        public string ShortFileDateName
        {
            // The constructor does not set CreatedOn; while it is null the date part formats as
            // empty, giving e.g. "Plan ()".
            get { return string.Format("{0} ({1:MMMM dd, yyyy hh:mm tt})", ShortFileName, CreatedOn); }
        }

        public string ShortFileName
        {
            // Keeps the text before the first hyphen, trimmed: "Plan A - rev2.pdf" gives "Plan A";
            // a name without a hyphen comes back whole, and a null Name throws.
            get { return Name.Split('-').FirstOrDefault()?.Trim(); }
        }

        public long Id { get; set; }
        public string Name { get; set; }

        private DateTime? _createdOn { get; set; }
        public DateTime? CreatedOn
        {
            // Stored as given and converted to local time on each read.
            get { return _createdOn?.ToLocalTime(); }
            set { _createdOn = value; }
        }

        public ImportOpeningFileViewModel ImportOpeningFile { get; set; }
        public bool HasBeenImported { get { return ImportOpeningFile != null; } }
        public Visibility HasBeenImportedVisibility { get {
                return HasBeenImported ? Visibility.Visible : Visibility.Collapsed;
            } }

        public int ProjectFolderId { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }

    public class ImportOpeningFileViewModel
    {
        public long Id { get; set; }
    }
}
