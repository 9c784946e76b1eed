/*
 * Groups report tree children under an optional name, header and description, and turns each into
 * a WPF Visibility so the view can hide the empty parts. Each visibility is worked out from the
 * current values every time it is read.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SyvoVex.Views.Models.Import
{
    public class ReportOpeningTreeViewNode : TreeViewNode
    {
        public ObservableCollection<TreeViewNode> Openings { get; set; }
        public string Name { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }

        public Visibility OpeningsVisibility
        {
            get
            {
                // Collapsed when the list is null or holds only other node kinds, such as nested
                // group nodes; a single ReportOpeningViewModel child is enough to make it visible.
                if (Openings == null || !Openings.Any(o => o is ReportOpeningViewModel))
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        public Visibility HeaderVisibility
        {
            get
            {
                // Null and empty strings both collapse, but a whitespace-only header still counts
                // as present and shows; the name and description checks below follow the same
                // rule.
                if (!string.IsNullOrEmpty(Header))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility NameVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility DescriptionVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(Description))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }
    }
}
