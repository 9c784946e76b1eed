/*
 * Code-behind for sheet selection. It stops list-box items from scrolling their container and
 * opens view-more hyperlinks through ProcessHelper. It also resizes the sheets tree view's text on
 * load, on resize and on each layout pass, calling ResizeRetrieveTreeViewControl with padding 40
 * and the "Sheets Selection" label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using SyvoVex.Services.Common;
using SyvoVex.Views.Extensions;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for SheetsSelectionControl.xaml
    /// </summary>
    public partial class SheetsSelectionControl : UserControl
    {
        #region Public Constructors

        public SheetsSelectionControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Private Methods

        private void ListBox_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // this avoids scrolling inside the listbox (the item list)
            e.Handled = true;
        }

        private void NavigateToViewMore(object sender, RequestNavigateEventArgs e)
        {
            // AbsoluteUri passes the full URI string, and marking the event handled stops it from
            // routing on to other navigation handlers.
            ProcessHelper.NavigateByUrl(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // After load, each layout pass of the tree also triggers a resize.
            this.SelectSheetsTreeview.LayoutUpdated += this.SelectParameterTreeview_LayoutUpdated;
        }

        private void SelectParameterTreeview_LayoutUpdated(object sender, EventArgs e)
        {
            // WPF does not raise LayoutUpdated with the tree view as sender, so the field is used.
            UpdateSizeOfFieldNamesTextControls(this.SelectSheetsTreeview);
        }
        private void UpdateSizeOfFieldNamesTextControls(object treeViewControl)
        {
            treeViewControl.ResizeRetrieveTreeViewControl(40, "Sheets Selection");
        }

        private void SelectParameterTreeview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSizeOfFieldNamesTextControls(sender);
        }


        private void SelectParameterTreeview_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateSizeOfFieldNamesTextControls(sender);
        }

        #endregion
    }
}
