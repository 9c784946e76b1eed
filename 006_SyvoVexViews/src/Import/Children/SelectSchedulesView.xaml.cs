/*
 * Hosts the schedule tree view. On load it asks its view model to build the tree nodes and then
 * hooks LayoutUpdated. The Loaded, SizeChanged and LayoutUpdated handlers all route to one helper,
 * which resizes only the tree's headers, not its text controls.
 */
using System.Windows;
using System.Windows.Controls;
using SyvoVex.Views.Extensions;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.Import;

namespace SyvoVex.Views.Import.Children
{
    public partial class SelectSchedulesView : UserControl
    {
        /// <summary>
        /// Padding passed to the header resize.
        /// </summary>
        private readonly int treeViewHeaderTextPadding = 150;

        public SelectSchedulesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The DataContext must be a SelectSchedulesViewModel; otherwise the as-cast yields null
        /// and the call throws.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            (DataContext as SelectSchedulesViewModel).LoadScheduleTreeViewNodes();
            // The nodes are built before this hook, so later layout passes can size their headers.
            SelectSchedulesTreeview.LayoutUpdated += SelectParameterTreeview_LayoutUpdated;
        }

        private void SelectParameterTreeview_LayoutUpdated(object sender, System.EventArgs e)
        {
            UpdateSizeOfFieldNamesTextControls(SelectSchedulesTreeview);
        }

        /// <summary>
        /// Takes object so the SizeChanged and Loaded senders pass straight to the extension.
        /// </summary>
        private void UpdateSizeOfFieldNamesTextControls(object treeViewControl)
        {
            treeViewControl.ResizeRetrieveTreeViewHeaders(treeViewHeaderTextPadding);
        }

        private void SelectParameterTreeview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSizeOfFieldNamesTextControls(sender);
        }

        private void SelectParameterTreeview_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateSizeOfFieldNamesTextControls(sender);
        }
    }
}
