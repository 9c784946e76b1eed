/*
 * Keeps the parameter tree view's text controls and headers sized to fit it. The tree's Loaded and
 * SizeChanged handlers pass the sender, while the LayoutUpdated handler, hooked in OnLoad, passes
 * the named SelectParameterTreeview. All three reach one helper, which resizes the text controls
 * before the headers.
 */
using System.Windows;
using System.Windows.Controls;
using SyvoVex.Views.Extensions;

namespace SyvoVex.Views.Import.Children
{
    public partial class SelectParameterControl : UserControl
    {
        /// <summary>
        /// Padding passed with the "Select Parameters" label when the tree's text controls are
        /// resized.
        /// </summary>
        private readonly int treeViewTextControllPadding = 150;
        /// <summary>
        /// Padding passed when the tree's headers are resized.
        /// </summary>
        private readonly int treeViewHeaderTextPadding = 50;

        public SelectParameterControl()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // LayoutUpdated fires after every layout pass, so the resize also follows content
            // changes, not only size changes.
            SelectParameterTreeview.LayoutUpdated += SelectParameterTreeview_LayoutUpdated;
        }

        private void SelectParameterTreeview_LayoutUpdated(object sender, System.EventArgs e)
        {
            UpdateSizeOfFieldNamesTextControls(SelectParameterTreeview);
        }

        /// <summary>
        /// The parameter is typed as object because the resize extensions are called on it
        /// directly, so event senders pass through without a cast.
        /// </summary>
        private void UpdateSizeOfFieldNamesTextControls(object treeViewControl)
        {
            treeViewControl.ResizeRetrieveTreeViewControl(treeViewTextControllPadding, "Select Parameters");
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
