/*
 * The schedule editor window: hosts the grid control and passes on its events, finds elements by
 * name for the assistance tour and places the assistance popup next to the element it points at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery;
using SyvoVex.Views.PlanTools.ScheduleEditor.AssistanceForDiscovery;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

public partial class ScheduleEditorWindow : Window
{
    public ScheduleEditorWindow()
    {
        InitializeComponent();
        gridControl.UpdateCellValue += (sender, args) => UpdateCellValue?.Invoke(sender, args);
        gridControl.FilterColumnValues += (sender, args) => FilterColumnValues?.Invoke(sender, args);
        gridControl.SaveColumnsWidthValues += (sender, args) => SaveColumnsWidthValues?.Invoke(sender, args);
        Closed += (sender, args) => AssistanceWindow?.Close();
    }

    public event EventHandler<ScheduleEditorGridCellUpdateEventArgs> UpdateCellValue;

    public event EventHandler<Tuple<int, string>> FilterColumnValues;

    public event EventHandler<Dictionary<int, double>> SaveColumnsWidthValues;

    /// <summary>The popup of the assistance tour, opened by the first highlight.</summary>
    public AssistanceForDiscoveryWindow AssistanceWindow { get; private set; }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        WindowFrameHelper.CreateFrameToWindow(this);
    }

    public IEnumerable<DependencyObject> GetElementsByName(string name)
    {
        return this.FindVisualChildren<FrameworkElement>().Where(element => element.Name == name);
    }

    /// <summary>The cell of the grid's shown page at the given row and column.</summary>
    public DependencyObject GetCell(int row, int column)
    {
        var dataGrid = gridControl.dataGrid;
        if (dataGrid.ItemContainerGenerator.ContainerFromIndex(row) is not DataGridRow gridRow)
            return null;
        var presenter = gridRow.FindVisualChildren<DataGridCellsPresenter>().FirstOrDefault();
        return presenter?.ItemContainerGenerator.ContainerFromIndex(column);
    }

    /// <summary>Brings the target into view and places the assistance popup next to it.</summary>
    public void HighlightUIElements(List<UIElement> elements, UIElement target, PopupPosition position)
    {
        if (target == null || DataContext is not ScheduleEditorWindowViewModel viewModel)
            return;

        (target as FrameworkElement)?.BringIntoView();
        viewModel.TargetElement = target;

        if (AssistanceWindow == null)
        {
            AssistanceWindow = new AssistanceForDiscoveryWindow { Owner = this, DataContext = viewModel.AssistancePopupViewModel };
            AssistanceWindow.Show();
        }

        AssistanceWindow.LeftTopCallout.Visibility = position == PopupPosition.TopLeft ? Visibility.Visible : Visibility.Collapsed;
        AssistanceWindow.RightTopCallout.Visibility = position == PopupPosition.TopRight ? Visibility.Visible : Visibility.Collapsed;
        AssistanceWindow.TopCallout.Visibility = position == PopupPosition.Top ? Visibility.Visible : Visibility.Collapsed;
        AssistanceWindow.LeftBottomCallout.Visibility = position == PopupPosition.BottomLeft ? Visibility.Visible : Visibility.Collapsed;
        AssistanceWindow.RightBottomCallout.Visibility = Visibility.Collapsed;

        OnLocationChanged(EventArgs.Empty);
    }
}
