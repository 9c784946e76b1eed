/*
 * Code-behind for a spell-check window. On load it hands its dispatcher and itself to the
 * SpellCheckViewModel. It forces uppercase in the replacement text box when the view model asks.
 * It also passes mouse-wheel scrolling from nested list, rich text and grid controls to an outer
 * ScrollViewer when the inner one has nothing to scroll. Two recursive visual-tree helpers find
 * the inner ScrollViewer by searching children depth-first and the enclosing one by walking up
 * parents. DataContext must already be a SpellCheckViewModel, because the load and text handlers
 * cast it and use it without null checks.
 */
using Microsoft.Win32;
using SyvoVex.Models.Tools.OtherTools;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.OtherTools.SpellChecker;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SyvoVex.Views.OtherTools;

/// <summary>
/// Interaction logic for SpellCheckWindow.xaml
/// </summary>
public partial class SpellCheckWindow : Window
{
    public SpellCheckWindow()
    {
        InitializeComponent();
        // Runs after InitializeComponent, so the window content already exists when the frame
        // helper is applied.
        WindowFrameHelper.CreateFrameToWindow(this, true);
    }

    /// <summary>
    /// Gives outside code access to the rich text box named TextContext in the XAML.
    /// </summary>
    public RichTextBox RichText
    {
        get { return TextContext; }
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Dispatcher currentDisp = spellCheckMainWindow.Dispatcher;
        // The as-cast yields null for any other DataContext type, and the next line then throws.
        var viewModel = this.DataContext as SpellCheckViewModel;
        viewModel.WindowDispatcher = currentDisp;
        viewModel.CurrentWindow = spellCheckMainWindow;
    }

    private void ChangeToTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        var currentTextBox = sender as TextBox;
        var currentText = currentTextBox.Text;
        // The caret is saved first because assigning Text moves it. Assigning Text also re-enters
        // this handler, and on that pass the text is already uppercase.
        var caretIndex = currentTextBox.CaretIndex;
        var myViewModel = this.DataContext as SpellCheckViewModel;
        if (myViewModel.ForceUppercase)
        {
            currentTextBox.Text = currentText.ToUpper();
            currentTextBox.CaretIndex = caretIndex;
            // The item's EditedText is uppercased too, so the stored value matches what the box
            // shows.
            if (myViewModel.CurrentSpellCheckItem != null && myViewModel.CurrentSpellCheckItem.EditedText != null)
            {
                myViewModel.CurrentSpellCheckItem.EditedText = myViewModel.CurrentSpellCheckItem.EditedText.ToUpper();
            }
        }
    }

    /// <summary>
    /// When the list's own ScrollViewer shows no vertical bar, the wheel event is re-raised on the
    /// nearest ScrollViewer above it, so the outer area scrolls. A null from either lookup throws.
    /// </summary>
    private void ListBox_Wheel(object sender, MouseWheelEventArgs e)
    {
        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
        var innerScrollViewer = GetFirstChildByType<ScrollViewer>(sender as DependencyObject);
        if (innerScrollViewer.ComputedVerticalScrollBarVisibility != Visibility.Visible)
        {
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            eventArg.Source = sender;
            ScrollViewer myScrollViewer = GetFirstParentByType<ScrollViewer>(innerScrollViewer);
            myScrollViewer.RaiseEvent(eventArg);
        }
    }

    private void RichTextBox_Wheel(object sender, MouseWheelEventArgs e)
    {
        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
        var innerScrollViewer = GetFirstChildByType<ScrollViewer>(sender as DependencyObject);
        // A ScrollableHeight below 0.01 counts as nothing to scroll. For example, content 200 high
        // in a 200-high viewport gives 0 and the wheel is passed on; the margin absorbs rounding.
        if (innerScrollViewer.ScrollableHeight < 0.01)
        {
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            eventArg.Source = sender;
            ScrollViewer myScrollViewer = GetFirstParentByType<ScrollViewer>(innerScrollViewer);
            myScrollViewer.RaiseEvent(eventArg);
        }
    }

    private void Datagrid_Wheel(object sender, MouseWheelEventArgs e)
    {
        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
        // Same forwarding as ListBox_Wheel, but it logs and returns early when the source is not a
        // DependencyObject or no inner ScrollViewer is found.
        if (!(e.OriginalSource is DependencyObject dependencyObject))
        {
            LoggerService.LogInfo("Datagrid_Wheel: dependencyObject is null.");
            return;
        }

        var innerScrollViewer = GetFirstChildByType<ScrollViewer>(sender as DependencyObject);
        if (innerScrollViewer == null)
        {
            LoggerService.LogInfo("Datagrid_Wheel: scrollview is null.");
            return;
        }

        if (innerScrollViewer.ComputedVerticalScrollBarVisibility != Visibility.Visible)
        {
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            eventArg.Source = sender;
            ScrollViewer myScrollViewer = GetFirstParentByType<ScrollViewer>(innerScrollViewer);
            myScrollViewer.RaiseEvent(eventArg);
        }
    }

    /// <summary>
    /// Recursively walks up the visual tree. It returns the nearest ancestor of type T, never prop
    /// itself, or null once the root is passed.
    /// </summary>
    private T GetFirstParentByType<T>(DependencyObject prop) where T : DependencyObject
    {
        DependencyObject parent = VisualTreeHelper.GetParent(prop);
        if (parent == null)
        {
            return null;
        }
        else
        {
            var parentType = parent as T;
            if (parentType != null)
            {
                return parentType;
            }
            else
            {
                return GetFirstParentByType<T>(parent);
            }
        }
    }

    /// <summary>
    /// Searches depth-first in preorder: each child is tested before its own subtree, and earlier
    /// siblings' subtrees come before later siblings. Returns null when no descendant matches.
    /// </summary>
    private T GetFirstChildByType<T>(DependencyObject prop) where T : DependencyObject
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(prop); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(prop, i);
            if (child is T)
            {
                return (T)child;
            }
            if (child != null)
            {
                T grandChild = GetFirstChildByType<T>(child);
                if (grandChild != null)
                    return grandChild;
            }
        }
        return null;
    }
}
