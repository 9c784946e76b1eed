/*
 * Keeps the schedule tree view's text sized by calling the ResizeRetrieveTreeViewControl extension
 * when the tree loads, is resized or is laid out again. Each call uses the same padding and the
 * "Select Schedules" label.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SyvoVex.Views.Extensions;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for SelectSchedulesView.xaml
    /// </summary>
    public partial class SelectSchedulesView : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Padding passed to every resize call in this control.
        /// </summary>
        private readonly int treeViewTextControllPadding = 170;

        #endregion

        #region Public Constructors

        public SelectSchedulesView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Private Methods

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Once subscribed here, every later layout pass of the tree also runs the resize.
            this.SelectSchedulesTreeview.LayoutUpdated += this.SelectParameterTreeview_LayoutUpdated;
        }

        private void SelectParameterTreeview_LayoutUpdated(object sender, EventArgs e)
        {
            // Uses the field rather than the sender, because WPF does not raise LayoutUpdated with
            // the tree view as its sender.
            UpdateSizeOfFieldNamesTextControls(this.SelectSchedulesTreeview);
        }
        private void UpdateSizeOfFieldNamesTextControls(object treeViewControl)
        {
            treeViewControl.ResizeRetrieveTreeViewControl(treeViewTextControllPadding, "Select Schedules");
        }

        private void SelectParameterTreeview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The sender here is the element that raised the event, which may not be the field's
            // tree view.
            UpdateSizeOfFieldNamesTextControls(sender);
        }

        private void SelectParameterTreeview_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateSizeOfFieldNamesTextControls(sender);
        }

        #endregion

    }
}
