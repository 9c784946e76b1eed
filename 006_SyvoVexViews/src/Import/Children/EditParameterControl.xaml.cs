/*
 * Lets the user reorder checked field parameters in a tree view by dragging them, and keeps the
 * tree's text controls sized to its width. A left press on a Border whose data is a checked
 * FieldParameterViewModel starts a move drag that carries the enclosing TreeViewItem. A drop finds
 * the TreeViewItem under the pointer and asks the EditParameterViewModel in DataContext to move
 * the source item's view model relative to the target's. Resizing runs when the tree loads, when
 * its size changes, and after every layout pass once OnLoad has subscribed.
 */
#region

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyvoVex.Views.Extensions;
using SyvoVex.Views.Models.Import;

#endregion

namespace SyvoVex.Views.Import.Children;

/// <summary>
///     EditParameterControl.xaml 的交互逻辑
/// </summary>
public partial class EditParameterControl : UserControl
{
    private readonly int treeViewHeaderTextPadding = 50;
    private readonly int treeViewTextControllPadding = 150;

    public EditParameterControl()
    {
        InitializeComponent();
    }

    private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The press must land on the Border itself, so clicks on content inside the border do not
        // start a drag.
        if (sender is Border && (sender as Border).DataContext is FieldParameterViewModel)
            if (e.OriginalSource == sender)
            {
                var treeViewItem = (e.OriginalSource as UIElement).FindAncestor<TreeViewItem>();
                if ((sender as Border).DataContext is FieldParameterViewModel fieldParameterViewModel &&
                    fieldParameterViewModel.IsChecked)
                {
                    // DoDragDrop blocks until the drag ends, so the feedback handler is attached
                    // only for that one drag and removed afterwards; otherwise each drag would
                    // stack another handler.
                    treeViewItem.GiveFeedback += Bd_GiveFeedback;
                    Mouse.SetCursor(new Cursor(new MemoryStream(Properties.Resources.cursor)));
                    DragDrop.DoDragDrop(treeViewItem, treeViewItem, DragDropEffects.Move);
                    treeViewItem.GiveFeedback -= Bd_GiveFeedback;
                }
            }
    }

    private void TreeView_Drop(object sender, DragEventArgs e)
    {
        // The payload is the TreeViewItem passed to DoDragDrop, so drops carrying other data yield
        // null and are ignored.
        var sourceTreeViewItem = e.Data.GetData(typeof(TreeViewItem)) as TreeViewItem;
        var targetTreeViewItem = (e.OriginalSource as UIElement).FindAncestor<TreeViewItem>();
        if (sourceTreeViewItem == null || targetTreeViewItem == null) return;
        (DataContext as EditParameterViewModel).MoveItems(targetTreeViewItem.DataContext as FieldParameterViewModel,
            sourceTreeViewItem.DataContext as FieldParameterViewModel);
    }

    /// <summary>
    /// Marking the event handled stops WPF from restoring its default drag cursors, so the custom
    /// cursor stays visible for the whole drag.
    /// </summary>
    private void Bd_GiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
        Mouse.SetCursor(new Cursor(new MemoryStream(Properties.Resources.cursor)));
        e.Handled = true;
    }

    private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
    {
        if (sender is TreeViewItem item)
        {
            item.BringIntoView();
            e.Handled = true;
        }
    }

    private void OnLoad(object sender, RoutedEventArgs e)
    {
        // LayoutUpdated fires after each layout pass, so the sizes are recomputed whenever items
        // change, for example when a node expands.
        SelectParameterTreeview.LayoutUpdated += SelectParameterTreeview_LayoutUpdated;
    }

    private void SelectParameterTreeview_LayoutUpdated(object sender, EventArgs e)
    {
        UpdateSizeOfFieldNamesTextControls(SelectParameterTreeview);
    }

    /// <summary>
    /// Both resize helpers take the same tree: first its text controls with the larger padding,
    /// then its headers with the smaller one.
    /// </summary>
    private void UpdateSizeOfFieldNamesTextControls(object treeViewControl)
    {
        treeViewControl.ResizeRetrieveTreeViewControl(treeViewTextControllPadding, "Edit parameter");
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
