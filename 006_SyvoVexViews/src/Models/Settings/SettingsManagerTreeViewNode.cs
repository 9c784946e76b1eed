/*
 * Models a category or sub-category node in the settings tree: a header with text and visibility
 * flags, child rows or nested nodes in DataOptionsViewModels, and expanded and enabled states that
 * raise PropertyChanged for the bound tree view.
 */
using Autodesk.Revit.DB;
using SyvoVex.Services.Classes;
using SyvoVex.Views.Models.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Command = SyvoVex.Views.Models.Common.Command;

namespace SyvoVex.Views.Models.Settings
{
    public class SettingsManagerTreeViewNode : TreeViewNode, INotifyPropertyChanged
    {
        private bool _isExpanded;
        /// <summary>
        /// Starts false, unlike option rows, whose IsEnabled starts true.
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// Holds option view models or further SettingsManagerTreeViewNode instances; the settings
        /// window nests Base Features and Premium Features under Workflow Guidance this way.
        /// </summary>
        public ObservableCollection<TreeViewNode> DataOptionsViewModels { get; set; }
        public string Name { get; set; }
        public string TooltipText { get; set; }
        public string DescriptionText { get; set; } = string.Empty;
        public string SubDescriptionText { get; set; } = string.Empty;
        public string DescriptionSmallText { get; set; } = string.Empty;
        public Visibility SubDescriptionTextVisibility { get; set; } = Visibility.Hidden;
        /// <summary>
        /// No initializer, so it defaults to Visible, as NameVisibility does.
        /// </summary>
        public Visibility DescriptionTextVisibility { get; set; }
        public Visibility DescriptionSmallTextVisibility { get; set; } = Visibility.Hidden;
        public Visibility PlaceholderVisibility { get; set; } = Visibility.Hidden;
        public Visibility NameVisibility { get ; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsExpanded"));
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabled"));
            }
        }
    }
}
