/*
 * Code-behind for a schedule-editing DataGrid that turns user gestures into calls on its
 * ScheduleEditorGridViewModel and into events raised to the host. Committed cell edits go out
 * through UpdateCellValue and header filter text through FilterColumnValues. Before reloads and
 * filter changes, the current column widths are pushed out through SaveColumnsWidthValues, and
 * ApplyColumnWidth restores them from the view model after its layout is applied. Header input
 * boxes feed multi-column apply and the saving and loading of input sets, while a dialog path
 * edits one column at the current cell. Two index fields track the last row checked or unchecked,
 * so Ctrl and Ctrl+Shift clicks can toggle single rows or ranges.
 */
using SyvoVex.Services;
using SyvoVex.Services.Classes.ScheduleEditor;
using SyvoVex.Views.Common;
using SyvoVex.Views.Extensions;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.Warnings;
using SyvoVex.Views.Utilities;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using MenuItem = System.Windows.Controls.MenuItem;
using RichTextBox = System.Windows.Controls.RichTextBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using UserControlWindow = System.Windows.Window;

namespace SyvoVex.Views.PlanTools.ScheduleEditor
{
  /// <summary>
  /// Interaction logic for ScheduleEditorGridControl.xaml
  /// </summary>
  public partial class ScheduleEditorGridControl : UserControl
  {
    /// <summary>
    /// Set while MenuItem_Click and MultiEdit run, so DataGrid_CellGotFocus does not open an
    /// in-cell edit while CommitEdit and the dialog move focus.
    /// </summary>
    private bool _multiEdit = false;
    /// <summary>
    /// Re-entrancy guard: a nested CellEditEnding raised while the handler runs, for example
    /// through its own CancelEdit call, returns at once instead of raising UpdateCellValue again.
    /// </summary>
    private bool _isCellEditEndingInProcess = false;

    /// <summary>
    /// Raised once per ending TextBox or CheckBox cell edit with (display index, row index, value);
    /// a handler can set Cancel to revert the cell.
    /// </summary>
    public event EventHandler<ScheduleEditorGridCellUpdateEventArgs> UpdateCellValue;
    /// <summary>
    /// Row index of the row last checked, or -1. After every update at most one of this and
    /// _lastUnCheckedIndex is not -1, and together they give the anchor and target state of a
    /// Ctrl+Shift range.
    /// </summary>
    private int _lastCheckedIndex = -1;
    private int _lastUnCheckedIndex = -1;

    public ScheduleEditorGridControl()
    {
      InitializeComponent();
    }

    #region TestMethods

    /// <summary>
    /// Runs once the template exists. It finds a Button at fixed child positions in the grid
    /// template and hides it by zero opacity, which keeps it in layout. It then fits columns to
    /// their header labels and subscribes to the view model's reload and layout events. Removing
    /// each handler before adding it leaves exactly one subscription when Loaded fires again, as it
    /// does when the control is re-added to the tree.
    /// </summary>
    private void DataGrid_Loaded( object sender, System.Windows.RoutedEventArgs e )
    {
      var childGrid = VisualTreeHelper.GetChild( VisualTreeHelper.GetChild( dataGrid, 0 ), 0 );
      if( childGrid == null )
      {
        return;
      }
      if( VisualTreeHelper.GetChild( childGrid, 0 ) is not Grid grid )
      {
        return;
      }

      if( VisualTreeHelper.GetChild( grid, 0 ) is Button btn )
      {
        btn.Background = new SolidColorBrush( Colors.Red );
        btn.Opacity = 0;
      }

      // Widths are fitted before the handlers are attached, so the first reload saves the fitted
      // widths.
      FitColumnWidthToHeaderLabelWidth();
      ScheduleEditorGridViewModel viewModel = DataContext as ScheduleEditorGridViewModel;
      viewModel.BeforeDataReload -= OnBeforeDataReload;
      viewModel.BeforeDataReload += OnBeforeDataReload;
      viewModel.AfterLayoutApplied -= OnAfterLayoutApplied;
      viewModel.AfterLayoutApplied += OnAfterLayoutApplied;
    }

    /// <summary>
    /// Pushes the current widths out before the view model reloads its data, so widths the user
    /// resized are captured before the columns change.
    /// </summary>
    private void OnBeforeDataReload( object? senderObj, EventArgs args )
    {
      SaveColumnsWidthValues?.Invoke( this, GetColumnsActualWidth() );
    }

    /// <summary>
    /// Called after the view model applies its layout, which is the point where ColumnsWidth can be
    /// read back onto the columns.
    /// </summary>
    private void OnAfterLayoutApplied( object? sender, EventArgs e )
    {
      this.ApplyColumnWidth();
    }

    /// <summary>
    /// Sets each column whose header holds a TextBlock named ColumnName to the label's measured
    /// text width plus padding. The padding is a fixed 17 plus the actual width of the Border two
    /// levels above the neutral sort arrow, or 0 when that chain is missing. Example: an 80-wide
    /// label with a 20-wide arrow border gives 80 + 17 + 20 = 117.
    /// </summary>
    private void FitColumnWidthToHeaderLabelWidth()
    {
      foreach( var dgColumn in dataGrid.Columns )
      {
        var columnHeader = dgColumn.GetColumnHeaderFromColumn( dataGrid );
        var textBlock = columnHeader.GetFirstChildByName<TextBlock>( "ColumnName" );
        if( textBlock != null )
        {
          var stackPanel = columnHeader.GetFirstChildByName<ContentControl>( "SortArrowNeutral" )?.Parent as StackPanel;
          var border = stackPanel?.Parent as Border;
          var woodthDifferennce = border?.ActualWidth ?? 0;
          const double margin = 10 + 7; //menu + textBox
          var extraWidth = margin + woodthDifferennce;
          Typeface tf = new( textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch );
          // The text is measured with the TextBlock's own font settings and the display's
          // pixels-per-dip, so the width matches the drawn label.
          var ft = new FormattedText( textBlock.Text, Thread.CurrentThread.CurrentCulture, textBlock.FlowDirection, tf, textBlock.FontSize, textBlock.Foreground, VisualTreeHelper.GetDpi( textBlock ).PixelsPerDip );
          dgColumn.Width = new DataGridLength( ft.Width + extraWidth );
        }
      }
    }

    /// <summary>
    /// Carries (display index, filter text) and is raised on each change of a header filter box.
    /// </summary>
    public event EventHandler<Tuple<int, string>> FilterColumnValues;
    /// <summary>
    /// Carries a map from display index to rendered width. It is raised before actions that reload
    /// or refilter the grid, so the host can keep the widths.
    /// </summary>
    public event EventHandler<Dictionary<int, double>> SaveColumnsWidthValues;
    /// <summary>
    /// Walks up from the filter box's templated parent to the DataGridColumnHeader that owns it; if
    /// there is none, nothing is raised. Widths are saved before the filter event so they are
    /// captured before the host reacts to the filter.
    /// </summary>
    private void TextBox_TextChanged( object sender, TextChangedEventArgs e )
    {
      if( sender is not TextBox textBox ) return;

      var filterValue = textBox.Text;

      DependencyObject dependencyObject = textBox.TemplatedParent;
      while( dependencyObject is not DataGridColumnHeader )
      {
        if( dependencyObject == null )
        {
          return;
        }

        dependencyObject = VisualTreeHelper.GetParent( dependencyObject );
      }

      var columnIndex = ( dependencyObject as DataGridColumnHeader ).Column.DisplayIndex;
      this.SaveColumnsWidthValues?.Invoke( this, this.GetColumnsActualWidth() );
      this.FilterColumnValues?.Invoke( this, new Tuple<int, string>( columnIndex, filterValue ) );
    }

    /// <summary>
    /// Recursive upward walk that starts at the parent of prop, so prop itself is never returned.
    /// Returns null once the root is passed without a match.
    /// </summary>
    private T GetFirstParentByType<T>( DependencyObject prop ) where T : DependencyObject
    {
      DependencyObject parrentProp = VisualTreeHelper.GetParent( prop );
      if( parrentProp == null )
      {
        return null;
      }

      if( parrentProp is T type )
      {
        return type;
      }

      return this.GetFirstParentByType<T>( parrentProp );
    }

    /// <summary>
    /// Depth-first, left-to-right search for a descendant of type T. Children that are not T are
    /// searched recursively. A T child is returned when its Name equals childName, or at once when
    /// childName is null or empty. A T child with another name is not searched below, so a match
    /// nested inside a non-matching T is never found. Returns null when nothing matches.
    /// </summary>
    public T GetFirstChildByName<T>( DependencyObject parent, string childName ) where T : DependencyObject
    {
      if( parent == null )
      {
        return null;
      }

      T childrenObject = null;
      int childrens = VisualTreeHelper.GetChildrenCount( parent );
      for( int i = 0; i < childrens; i++ )
      {
        var children = VisualTreeHelper.GetChild( parent, i );

        if( children as T == null )
        {
          childrenObject = this.GetFirstChildByName<T>( children, childName );
          if( childrenObject != null )
          {
            break;
          }
          continue;
        }

        if( !string.IsNullOrEmpty( childName ) )
        {
          var frameworkElement = children as FrameworkElement;
          if( frameworkElement != null && frameworkElement.Name == childName )
          {
            childrenObject = ( T )children;
            break;
          }
          continue;
        }

        childrenObject = ( T )children;
        break;
      }

      return childrenObject;
    }

    /// <summary>
    /// Runs GetFirstChildByName on each direct child of parent, so it gives at most one match per
    /// direct child's subtree, in child order; parent itself is not tested.
    /// </summary>
    public List<T> GetAllChildByName<T>( DependencyObject parent, string childName ) where T : DependencyObject
    {
      if( parent == null )
      {
        return null;
      }

      List<T> list = new();

      T childrenObject = null;
      int childrens = VisualTreeHelper.GetChildrenCount( parent );
      for( int i = 0; i < childrens; i++ )
      {
        var children = VisualTreeHelper.GetChild( parent, i );

        childrenObject = this.GetFirstChildByName<T>( children, childName );
        if( childrenObject != null )
        {
          list.Add( childrenObject );
        }
      }
      return list;
    }

    // MultiEdit
    private void DataGrid_CellGotFocus( object sender, System.Windows.RoutedEventArgs e )
    {
      // Starts editing as soon as a data cell gets focus, so one click is enough to type. It steps
      // aside when Left Ctrl is held on a cell, which leaves the click to row check toggling, and
      // while the dialog edit path runs.
      if( Keyboard.IsKeyDown( Key.LeftCtrl ) && e.OriginalSource.GetType() == typeof( DataGridCell ) )
      {
        return;
      }
      if( _multiEdit )
      {
        return;
      }

      // The type is compared exactly, so only focus arriving on the cell itself, not on an element
      // inside it, starts an edit.
      if( e.OriginalSource.GetType() == typeof( DataGridCell ) )
      {
        var dataGridCell = e.OriginalSource as DataGridCell;
        int currentRowIndex = DataGridRow.GetRowContainingElement( dataGridCell ).GetIndex();
        ScheduleEditorGridViewModel control = dataGridCell.FindAncestor<ScheduleEditorGridControl>().DataContext as ScheduleEditorGridViewModel;
        ZenvatroRvtScheduleEditorColumn[] columns = control.VisibleColumnsCache;
        // Display index minus one maps a grid column into VisibleColumnsCache, whose entries start
        // at the grid's second column. The first column gives -1 and skips the partly read-only
        // test.
        int columnIndex = ( e.OriginalSource as DataGridCell ).Column.DisplayIndex - 1;
        if( columnIndex >= 0 && columns[ columnIndex ].PartlyReadonly )
        {
          // For partly read-only columns the view model decides per row. When it returns null, the
          // cell's own IsReadOnly decides, and a read-only answer leaves the cell unedited.
          if( control.IsReadOnlyInPartlyReadonlyColumn(
            columns[ ( e.OriginalSource as DataGridCell ).Column.DisplayIndex - 1 ],
            currentRowIndex
            ) ?? ( e.OriginalSource as DataGridCell ).IsReadOnly )
          {
            return;
          }
        }

        DataGrid grid = ( DataGrid )sender;
        bool isBegin = false;
        // A BeginEdit failure is logged and treated as no edit started.
        try
        {
          isBegin = grid.BeginEdit( e );
        }
        catch( Exception ex )
        {
          LoggerService.LogInfo( "DataGrid_CellGotFocus DataGrid BeginEdit error: " + ex.Message );
        }
        if( isBegin )
        {
          ( e.OriginalSource as DataGridCell ).IsSelected = true;
          // Focus moves to the first Control inside the cell, so keystrokes go to the editing
          // element rather than to the cell.
          var element = this.GetFirstChildByType<Control>( e.OriginalSource as DataGridCell );
          if( element != null )
          {
            element.Focus();
          }
        }
      }
    }

    /// <summary>
    /// Depth-first search that returns the first descendant of type T, excluding prop itself, and
    /// tests each child before its own subtree; returns null when none is found.
    /// </summary>
    private T GetFirstChildByType<T>( DependencyObject prop ) where T : DependencyObject
    {
      for( int i = 0; i < VisualTreeHelper.GetChildrenCount( prop ); i++ )
      {
        DependencyObject child = VisualTreeHelper.GetChild( prop, i );

        if( child != null && child is T dependencyObject )
        {
          return dependencyObject;
        }

        T childOfChild = this.GetFirstChildByType<T>( child );

        if( childOfChild != null )
        {
          return childOfChild;
        }
      }

      return null;
    }

    //MultiEdit
    private void MenuItem_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      // Commits any open edit so the table holds current values before the dialog reads the cell.
      // The row index is the item's position in Items, which is -1 if the item is not there.
      _multiEdit = true;
      dataGrid.CommitEdit();
      var dataGridCellInfo = dataGrid.CurrentCell;
      int columnIndex = dataGridCellInfo.Column.DisplayIndex;
      int rowIndex = dataGrid.Items.IndexOf( dataGridCellInfo.Item );
      MultiEdit( rowIndex, columnIndex );
      _multiEdit = false;
    }

    /// <summary>
    /// Opens a modal input dialog for one column, prefilled with the current cell value and
    /// offering the column's distinct non-empty string values as suggestions. Confirming passes the
    /// value to OnUpdateColumnsValues for that column. After the dialog closes, the current cell
    /// moves one step in the direction the dialog reports, clamped to the grid edges, and becomes
    /// the only selected cell.
    /// </summary>
    private void MultiEdit( int rowIndex, int columnIndex )
    {
      // Column 0 has no editable parameter, and a negative row means the current item was not
      // found, so both cases return without a dialog.
      if( columnIndex == 0 || rowIndex < 0 )
      {
        return;
      }

      this.SaveColumnsWidthValues?.Invoke( this, this.GetColumnsActualWidth() );

      var viewModel = this.dataGrid.DataContext as ScheduleEditorGridViewModel;
      // When the settings show linked model data, rows holding such data are not edited.
      if( viewModel.Settings.ShowLinkedModelData && viewModel.RowContainsLinkedModelData(rowIndex) )
        return;

      InputDialogViewModel dialogViewModel = new InputDialogViewModel();
      // The page table row and ItemArray are indexed by the grid positions, so grid row order and
      // display index must match the table's row and column order.
      dialogViewModel.CurrentValue = Convert.ToString( viewModel.PageViewData.Table.Rows[ rowIndex ].ItemArray[ columnIndex ] );
      dialogViewModel.HeaderLabel = this.dataGrid.Columns[ columnIndex ].Header as string;
      string parameterName = string.Empty;
      // If the parameter name lookup throws, the error is logged and the dialog gets an empty
      // name.
      try
      {
        parameterName = ( this.DataContext as ScheduleEditorGridViewModel ).GetColumnParameterName( columnIndex );
      }
      catch( System.Exception ex )
      {
        LoggerService.LogInfo( "GetColumnParameterName error: " + ex.Message );
      }
      dialogViewModel.ParameterName = parameterName;
      dialogViewModel.ForceCAPSlock = ( this.DataContext as ScheduleEditorGridViewModel ).Settings.ForceCAPSlock ? CharacterCasing.Upper : CharacterCasing.Normal;
      // Suggestions take this column from every table row, keep only non-empty strings and drop
      // duplicates. Non-string cells such as numbers are removed by OfType.
      dialogViewModel.PreviousValues = ( this.DataContext as ScheduleEditorGridViewModel ).PageViewData.Table.Select().AsEnumerable().Select( r => r.ItemArray[ columnIndex ] ).OfType<string>().Where( s => !string.IsNullOrEmpty( s ) ).Distinct().ToList();
      dataGrid.CurrentItem = null; // for dataGrid.CurrentCell to be updated

      InputDialogWindow view = new InputDialogWindow();

      // The update command applies the dialog value to this column and then closes the window.
      dialogViewModel.UpdateCommand = new Command( o =>
      {
        viewModel.OnUpdateColumnsValues( new List<Tuple<int, object>> { new Tuple<int, object>( columnIndex, o ) } );
        view.Close();
      } );

      view.Owner = UserControlWindow.GetWindow( this );
      view.DataContext = dialogViewModel;
      view.ShowDialog();
      _multiEdit = false;
      // Example: from row 3, column 5 in a 6-column grid, Right gives min(6, 5) = 5 and stays on
      // the same cell, and Left from column 1 gives max(0, 0) = 0. Any other direction leaves
      // CurrentCell as it is after CurrentItem was cleared, and the IsValid check then avoids
      // selecting an invalid cell.
      switch( dialogViewModel.DirectionAfterClose )
      {
        case Direction.Left:
          {
            dataGrid.CurrentCell = new DataGridCellInfo( dataGrid.Items[ rowIndex ], dataGrid.Columns[ Math.Max( columnIndex - 1, 0 ) ] );
            break;
          }
        case Direction.Right:
          {
            dataGrid.CurrentCell = new DataGridCellInfo( dataGrid.Items[ rowIndex ], dataGrid.Columns[ Math.Min( columnIndex + 1, dataGrid.Columns.Count - 1 ) ] );
            break;
          }
        case Direction.Bottom:
          {
            dataGrid.CurrentCell = new DataGridCellInfo( dataGrid.Items[ Math.Min( rowIndex + 1, dataGrid.Items.Count - 1 ) ], dataGrid.Columns[ columnIndex ] );
            break;
          }
      }

      dataGrid.SelectedCells.Clear();
      if( dataGrid.CurrentCell.IsValid )
      {
        dataGrid.SelectedCells.Add( dataGrid.CurrentCell );
      }
    }

    /// <summary>
    /// Converts an ending edit into UpdateCellValue with (display index, row index, text or
    /// nullable checked state). Only TextBox and CheckBox editors raise the event. When a handler
    /// sets Cancel, the end is cancelled and CancelEdit reverts the cell.
    /// </summary>
    private void DataGrid_CellEditEnding( object sender, DataGridCellEditEndingEventArgs e )
    {
      if( _isCellEditEndingInProcess )
        return;

      try
      {
        _isCellEditEndingInProcess = true;
        ScheduleEditorGridCellUpdateEventArgs args = null;
        if( e.EditingElement != null && e.EditingElement is TextBox )
        {
          args = new ScheduleEditorGridCellUpdateEventArgs( new Tuple<int, int, object>( e.Column.DisplayIndex, e.Row.GetIndex(), ( e.EditingElement as TextBox ).Text ) );
          this.UpdateCellValue?.Invoke( this, args );
        }
        else if( e.EditingElement != null && e.EditingElement is CheckBox )
        {
          args = new ScheduleEditorGridCellUpdateEventArgs( new Tuple<int, int, object>( e.Column.DisplayIndex, e.Row.GetIndex(), ( e.EditingElement as CheckBox ).IsChecked ) );
          this.UpdateCellValue?.Invoke( this, args );
        }

        if( args?.Cancel == true )
        {
          e.Cancel = true;
          ( sender as DataGrid ).CancelEdit( DataGridEditingUnit.Cell );
        }
      }
      finally
      {
        // The guard is reset in finally, so an exception from a handler does not leave later edits
        // blocked.
        _isCellEditEndingInProcess = false;
      }
    }


    //MultiEdit /Reset Filters
    private void DataGrid_CellEdited( object sender, DataGridPreparingCellForEditEventArgs e )
    {
      // Applies the ForceCAPSlock setting to each TextBox editor as it is prepared.
      // CharacterCasing affects only typed input, so existing text is not changed.
      if( e.EditingElement != null && e.EditingElement is TextBox )
      {
        ( e.EditingElement as TextBox ).CharacterCasing = ( this.DataContext as ScheduleEditorGridViewModel ).Settings.ForceCAPSlock ? CharacterCasing.Upper : CharacterCasing.Normal;
      }
    }

    //Reset Filters
    private void ClearFiltersButtonClick( object sender, RoutedEventArgs e )
    {
      // Saves widths, runs the view model's clear command and then empties every header box named
      // FilterTextBox. Each box that had text raises TextChanged, and so FilterColumnValues, with
      // an empty filter.
      this.SaveColumnsWidthValues?.Invoke( this, this.GetColumnsActualWidth() );
      ( this.DataContext as ScheduleEditorGridViewModel ).ClearFiltersCommand.Execute( null );

      foreach( var dgColumn in dataGrid.Columns )
      {
        var columnHeader = dgColumn.GetColumnHeaderFromColumn( dataGrid );
        if( columnHeader != null )
        {
          foreach( var filterTextBox in columnHeader.GetVisualChildCollection<TextBox>() )
          {
            if( filterTextBox.Name != "FilterTextBox" )
              continue;
            filterTextBox.Text = null;
          }
        }
      }
    }

    //Reset ColumnFilters
    private void ClearFilterButtonClick( object sender, RoutedEventArgs e )
    {
      // Clears only the filter box in the header that owns the clicked button. The resulting
      // TextChanged raises the filter event for that one column.
      if( sender is not Button ) return;

      DependencyObject dependencyObject = ( ( FrameworkElement )sender ).TemplatedParent;
      while( dependencyObject is not DataGridColumnHeader )
      {
        if( dependencyObject == null )
        {
          return;
        }

        dependencyObject = VisualTreeHelper.GetParent( dependencyObject );
      }

      var columnHeader = dependencyObject as DataGridColumnHeader;
      this.SaveColumnsWidthValues?.Invoke( this, this.GetColumnsActualWidth() );
      foreach( var filterTextBox in columnHeader.GetVisualChildCollection<TextBox>() )
      {
        if( filterTextBox.Name != "FilterTextBox" )
          continue;
        filterTextBox.Text = null;
      }
    }

    /// <summary>
    /// Keys are display indexes, which are unique within a grid, so Add never meets a duplicate.
    /// ActualWidth is the rendered width.
    /// </summary>
    private Dictionary<int, double> GetColumnsActualWidth()
    {
      Dictionary<int, double> columnsWidth = new Dictionary<int, double>();
      foreach( var dgColumn in dataGrid.Columns )
      {
        columnsWidth.Add( dgColumn.DisplayIndex, dgColumn.ActualWidth );
      }
      return columnsWidth;
    }

    /// <summary>
    /// Keys saved as display indexes are used as positions in Columns, so they line up while
    /// display order equals collection order. A null ColumnsWidth or a missing view model leaves
    /// the widths unchanged.
    /// </summary>
    private void ApplyColumnWidth()
    {
      Dictionary<int, double> columnsWidth = ( this.DataContext as ScheduleEditorGridViewModel )?.ColumnsWidth;
      if( columnsWidth != null )
        foreach( var key in columnsWidth.Keys )
          this.dataGrid.Columns[ key ].Width = new DataGridLength( columnsWidth[ key ] );
    }

    /// <summary>
    /// Collects the InputTextBox value of each header from the second column on, skipping read-only
    /// table columns and empty boxes, and applies all of them in one OnUpdateColumnsValues call.
    /// When more than one value is collected and any of them targets a column of Type kind, a
    /// warning dialog asks whether to continue; declining closes the popup without applying
    /// anything.
    /// </summary>
    private void ApplyAllButton_Click( object sender, RoutedEventArgs e )
    {
      var valuesToApply = new List<Tuple<int, object>>();
      bool allParametersAreSharedTypes = false;
      foreach( var dgColumn in dataGrid.Columns.Skip( 1 ) )
      {
        var columnHeader = dgColumn.GetColumnHeaderFromColumn( dataGrid );
        TextBox filterTextBox = null;
        foreach( var tBox in columnHeader.GetVisualChildCollection<TextBox>() )
        {
          if( tBox.Name != "InputTextBox" )
            continue;
          filterTextBox = tBox;
          break;
        }

        var valueToApply = filterTextBox.Text;
        var columnIndex = columnHeader.Column.DisplayIndex;
        // The table column is looked up by display index, so header order must match the DataView
        // table's column order.
        var column = ( this.dataGrid.ItemsSource as DataView ).Table.Columns[ columnIndex ];
        if( !column.ReadOnly && !string.IsNullOrEmpty( valueToApply ) )
        {

          var schViewModel = this.DataContext as ScheduleEditorGridViewModel;

          // Ordinal - 1 maps to VisibleColumnsCache, following the first-column offset. Once any
          // collected column is of Type kind, the flag stays true.
          allParametersAreSharedTypes = allParametersAreSharedTypes || schViewModel.VisibleColumnsCache[ column.Ordinal - 1 ].Type == ZenvatroRvtScheduleEditorColumnType.Type;

          valuesToApply.Add( new Tuple<int, object>( columnIndex, valueToApply ) );
        }
      }

      if( valuesToApply.Count > 1 & allParametersAreSharedTypes )
      {
        EditingMultipleTypeParametersWarningViewModel warningViewModel = new EditingMultipleTypeParametersWarningViewModel();
        ViewService.ShowDialog<ZenvatroMessageWindow>( warningViewModel, ResizeMode.NoResize, System.Windows.Window.GetWindow( this ) );

        if( !warningViewModel.ContinueAfterClose )
        {
          this.TogglePopupButton.IsChecked = false;
          return;
        }
      }

      ( this.dataGrid.DataContext as IScheduleEditorGridViewModel ).OnUpdateColumnsValues( valuesToApply );
      this.TogglePopupButton.IsChecked = false;
    }

    /// <summary>
    /// Builds one MultilineInputValue per non-empty header InputTextBox and opens the save dialog
    /// with them. colIndex advances once per InputTextBox, so with one such box per header it walks
    /// VisibleColumnsCache in step with the grid from the second column on. Shared parameters keep
    /// their GUID, and others get Guid.Empty and are matched by name. A header with no generated
    /// container ends the method without opening the dialog.
    /// </summary>
    private void SaveAllButton_Click( object sender, RoutedEventArgs e )
    {
      ScheduleEditorGridViewModel viewModel = ( this.dataGrid.DataContext as ScheduleEditorGridViewModel );
      IList<MultilineInputValue> valuesToSave = new List<MultilineInputValue>();

      int colIndex = 0;
      foreach( var dgColumn in dataGrid.Columns.Skip( 1 ) )
      {
        var columnHeader = dgColumn.GetColumnHeaderFromColumn( dataGrid );
        if( columnHeader == null ) return;

        foreach( var tBox in columnHeader.GetVisualChildCollection<TextBox>() )
        {
          if( tBox.Name != "InputTextBox" )
            continue;

          if( !string.IsNullOrEmpty( tBox.Text ) )
          {
            var zenvatroCol = viewModel.VisibleColumnsCache[ colIndex ];
            var param = zenvatroCol.RvtParameter;
            valuesToSave.Add( new MultilineInputValue()
            {
              GUID = param.IsShared ? param.GUID : Guid.Empty,
              Name = param.Definition.Name,
              Type = zenvatroCol.Type.ToString(),
              Value = tBox.Text
            } );
          }
          colIndex++;
        }
      }

      this.NavigateToSaveUserControl( valuesToSave, viewModel.MainScheduleName );
      this.TogglePopupButton.IsChecked = false;
    }

    /// <summary>
    /// Hosts the save control in a modal window that shows only Save and Cancel. The window closes
    /// only when the view model's Save returns true. When the saved changes affect the editor, the
    /// saved values are first loaded back into the header boxes through LoadAll.
    /// </summary>
    private void NavigateToSaveUserControl( IList<MultilineInputValue> valuesToSave, string scheduleName )
    {
      Models.PlanTools.ScheduleEditor.MultilineInputSessionSaveViewModel viewModel = new Models.PlanTools.ScheduleEditor.MultilineInputSessionSaveViewModel( valuesToSave, scheduleName );
      MultilineInputSessionSaveControl userControl = new MultilineInputSessionSaveControl
      {
        DataContext = viewModel
      };

      CommonHostWindow hostWindow = new CommonHostWindow
      {
        Title = "Schedule Editor",
        DataContext = new CommonHostWindowControlViewModel()
        {
          Content = userControl,
          BetaHeaderTextVisibility = System.Windows.Visibility.Collapsed,
          CloseGhostButtonVisibility = System.Windows.Visibility.Collapsed,
          CloseButtonVisibility = System.Windows.Visibility.Collapsed,
          CancelButtonVisibility = System.Windows.Visibility.Visible,
          ApplyButtonVisibility = System.Windows.Visibility.Collapsed,
          PrevButtonVisibility = System.Windows.Visibility.Collapsed,
          OpenButtonVisibility = System.Windows.Visibility.Collapsed,
          SaveButtonVisibility = System.Windows.Visibility.Visible,
          LoadButtonVisibility = System.Windows.Visibility.Collapsed,
          CloseCommand = new Command( o =>
              {
                ( o as UserControlWindow )?.Close();
              } ),
          SaveCommand = new Command( o =>
              {
                if( viewModel.Save(o) )
                {
                  if ( viewModel.ChangesAffectScheduleEditor )
                  {
                    LoadAll(viewModel.ValuesToSave.Select(i => i.ToModel()).ToList());
                  }

                  ( o as UserControlWindow )?.Close();
                }
              } ),
        }
      };

      hostWindow.ShowDialog();
    }

    private void LoadAllButton_Click( object sender, RoutedEventArgs e )
    {
      // The callback runs only when the user loads a set. It fills the header input boxes and
      // closes the popup.
      this.NavigateToLoadUserControl((values) =>
      {
        LoadAll(values);
        this.TogglePopupButton.IsChecked = false;
      });
    }

    /// <summary>
    /// For each header's InputTextBox, takes the first value whose GUID matches a shared parameter,
    /// or whose name matches otherwise, and writes it into the box. Boxes with no match or no
    /// parameter keep their text. The first header without a generated container stops the loop, so
    /// later boxes stay as they are.
    /// </summary>
    private void LoadAll(List<MultilineInputValue> values)
    {
      var viewModel = ( this.dataGrid.DataContext as ScheduleEditorGridViewModel );

        int colIndex = 0;
        foreach( var dgColumn in dataGrid.Columns.Skip( 1 ) )
        {
          var columnHeader = dgColumn.GetColumnHeaderFromColumn( dataGrid );
          if( columnHeader == null ) return;

          foreach( var tBox in columnHeader.GetVisualChildCollection<TextBox>() )
          {
            if( tBox.Name != "InputTextBox" )
              continue;

            var parameter = viewModel.VisibleColumnsCache[ colIndex ].RvtParameter;
            if( parameter != null )
            {
              var value = parameter.IsShared ?
              values.FirstOrDefault( r => parameter.GUID == r.GUID ) :
              values.FirstOrDefault( r => parameter.Definition.Name == r.Name );

              if( value != null )
                tBox.Text = value.Value;
            }

            colIndex++;
          }
        }

    }

    /// <summary>
    /// Load is enabled only while the view model has a selected value. It passes the loaded values
    /// to onLoad and then closes the window.
    /// </summary>
    private void NavigateToLoadUserControl( Action<List<MultilineInputValue>> onLoad )
    {
      var viewModel = new Models.PlanTools.ScheduleEditor.MultilineInputSessionLoadViewModel();
      MultilineInputSessionLoadControl userControl = new MultilineInputSessionLoadControl
      {
        DataContext = viewModel,
      };


      CommonHostWindow hostWindow = new CommonHostWindow
      {
        Title = "Schedule Editor",
        DataContext = new CommonHostWindowControlViewModel()
        {
          Content = userControl,
          BetaHeaderTextVisibility = System.Windows.Visibility.Collapsed,
          CloseGhostButtonVisibility = System.Windows.Visibility.Collapsed,
          CloseButtonVisibility = System.Windows.Visibility.Collapsed,
          CancelButtonVisibility = System.Windows.Visibility.Visible,
          ApplyButtonVisibility = System.Windows.Visibility.Collapsed,
          PrevButtonVisibility = System.Windows.Visibility.Collapsed,
          OpenButtonVisibility = System.Windows.Visibility.Collapsed,
          SaveButtonVisibility = System.Windows.Visibility.Collapsed,
          LoadButtonVisibility = System.Windows.Visibility.Visible,
          CloseCommand = new Command( o =>
              {
                ( o as UserControlWindow )?.Close();
              } ),
          LoadCommand = new Command( o =>
              {
                onLoad(viewModel.Load());
                ( o as UserControlWindow )?.Close();
              },
              o =>
              {
                return viewModel.SelectedValue != null;
              }
              ),
        }
      };

      hostWindow.ShowDialog();
    }

    private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
    {

    }

    private void DG_ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {

    }

    /// <summary>
    /// Right-clicking an enabled, editable cell selects it, focuses it and starts editing it, which
    /// makes it the CurrentCell that MenuItem_Click reads. Focus then moves to the first Control
    /// inside the cell.
    /// </summary>
    private void DataGrid_MouseRightButtonDown( object sender, MouseButtonEventArgs e )
    {
      DataGridCell dependencyObject = ( e.MouseDevice.DirectlyOver as UIElement ).FindAncestor<DataGridCell>();
      if( dependencyObject != null && dependencyObject.IsEnabled && !dependencyObject.IsReadOnly )
      {
        dependencyObject.IsSelected = true;
        dependencyObject.Focus();
        DataGrid dataGridToControl = ( DataGrid )sender;
        dataGridToControl.BeginEdit( e );
        dataGridToControl.CurrentCell = new DataGridCellInfo( dependencyObject );
        dependencyObject.IsSelected = true;
        Control currentContent = this.GetFirstChildByType<Control>( dependencyObject );
        if( currentContent != null )
        {
          currentContent.Focus();
        }
      }
    }

    /// <summary>
    /// Static, so one value is shared by every instance of the control.
    /// </summary>
    public static Func<int, string> GetFilterByColumnIndexFunc { get; set; }
    #region HotKeys

    /// <summary>
    /// With Left Ctrl held, a click in a row toggles that row's first CheckBox instead of selecting
    /// it, and records the row as last checked or unchecked. Ctrl+Shift applies the last toggle's
    /// state to every row from that row to the clicked one, inclusive, skipping disabled
    /// checkboxes. The event is marked handled so the grid does not also process the click.
    /// </summary>
    private void dataGridRow_PreviewMouseLeftButtonDown( object? sender, RoutedEventArgs e )
    {
      if( e.OriginalSource is not DependencyObject mousePressDependencyObject )
      {
        return;
      }
      if( Keyboard.IsKeyDown( Key.LeftCtrl ) && mousePressDependencyObject != null )
      {
        var row = this.GetFirstParentByType<DataGridRow>( mousePressDependencyObject );
        if( row == null )
        {
          e.Handled = true;
          return;
        }

        var currentRowIndex = row.GetIndex();

        if( Keyboard.IsKeyDown( Key.LeftShift ) )
        {
          // A range repeats the last action, checking if a row was last checked and unchecking
          // otherwise. Example: with row 2 last checked, a Ctrl+Shift click on row 6 checks rows 2
          // through 6. When neither index is set, nothing changes.
          var isChecked = _lastCheckedIndex == -1 ? false : true;
          var lastIndex = isChecked ? _lastCheckedIndex : _lastUnCheckedIndex;
          if( lastIndex != -1 && lastIndex != currentRowIndex )
          {
            var grid = this.GetFirstParentByType<DataGrid>( row );
            var firstIndex = lastIndex < currentRowIndex ? lastIndex : currentRowIndex;
            var lastindex = lastIndex < currentRowIndex ? currentRowIndex : lastIndex;
            for( var i = firstIndex; i <= lastindex; i++ )
            {
              // The loop stops at the first row without a generated container, so a range reaching
              // unrealized rows ends there.
              var headerRow = grid.ItemContainerGenerator.ContainerFromIndex( i ) as DataGridRow;
              if( headerRow == null )
              {
                break;
              }

              var currentRowCheckBox = this.GetFirstChildByType<CheckBox>( headerRow );
              if( currentRowCheckBox.IsEnabled )
                currentRowCheckBox.IsChecked = isChecked;
            }
          }
        }
        else
        {
          var checkbox = this.GetFirstChildByType<CheckBox>( row );
          if( checkbox == null )
            return;

          if( checkbox.IsEnabled )
          {
            // Setting IsChecked raises the CheckBox's Checked or Unchecked event; this method does
            // not call the view model itself.
            checkbox.IsChecked = !checkbox.IsChecked;
            if( checkbox.IsChecked == true )
            {
              _lastCheckedIndex = currentRowIndex;
              _lastUnCheckedIndex = -1;
            }
            else
            {
              _lastCheckedIndex = -1;
              _lastUnCheckedIndex = currentRowIndex;
            }
          }
        }
        e.Handled = true;
      }
    }

    /// <summary>
    /// Releasing Left Ctrl clears the range anchor, so a Ctrl+Shift range needs a new toggle first.
    /// </summary>
    private void UserControl_KeyUp( object sender, KeyEventArgs e )
    {
      if( e.Key == Key.LeftCtrl )
      {
        this._lastCheckedIndex = -1;
        this._lastUnCheckedIndex = -1;
      }
    }

    #endregion HotKeys

    #region ApplyCell/CheckBoxAll/SortingColumns

    /// <summary>
    /// Applies the value in the button's Tag to the owning header's column when that table column
    /// is writable, then closes the header's popup by unchecking its TogglePopupButton.
    /// </summary>
    private void ApplyButton_Click( object sender, RoutedEventArgs e )
    {
      var button = sender as Button;
      object cellValue = button.Tag;
      var view = this.dataGrid.ItemsSource as DataView;
      var columnHeader = ( button.TemplatedParent as UIElement ).FindAncestor<DataGridColumnHeader>();
      if( !view.Table.Columns[ columnHeader.Column.DisplayIndex ].ReadOnly )
      {
        ( this.dataGrid.DataContext as IScheduleEditorGridViewModel ).OnUpdateColumnsValues( new List<Tuple<int, object>> { new Tuple<int, object>( columnHeader.Column.DisplayIndex, cellValue ) } );
      }

      columnHeader.FindVisualChildren<FrameworkElement>().Where( tb => tb.Name == "TogglePopupButton" ).Cast<ToggleButton>().First().IsChecked = false;
    }

    /// <summary>
    /// Stores one column's value for its parameter. A MultilineInputModel is created, any record
    /// for the same parameter (by GUID when shared, by name otherwise) is removed, the Tag text is
    /// added and the model is saved. The header popup then closes.
    /// </summary>
    private void SaveButton_Click( object sender, RoutedEventArgs e )
    {
      var button = sender as Button;
      var cellValue = button.Tag as string;
      MultilineInputModel viewModel = new MultilineInputModel( "" );
      var schViewModel = this.dataGrid.DataContext as ScheduleEditorGridViewModel;
      var columnHeader = ( button.TemplatedParent as UIElement ).FindAncestor<DataGridColumnHeader>();
      var param = schViewModel.VisibleColumnsCache[ columnHeader.Column.DisplayIndex - 1 ].RvtParameter;
      viewModel.InputRecords.RemoveAll( r => param.IsShared ? r.GUID == param.GUID : r.Name == param.Definition.Name );
      viewModel.InputRecords.Add( new MultilineInputValue()
      {
        GUID = param.IsShared ? param.GUID : Guid.Empty,
        Name = param.Definition.Name,
        Value = cellValue
      } );
      viewModel.Save();

      columnHeader.FindVisualChildren<FrameworkElement>().Where( tb => tb.Name == "TogglePopupButton" ).Cast<ToggleButton>().First().IsChecked = false;
    }

    /// <summary>
    /// Looks up the stored record for this header's parameter and puts its value, or an empty
    /// string when there is none, into the button's Tag. A column without a parameter leaves Tag
    /// unchanged.
    /// </summary>
    private void LoadButton_Click( object sender, RoutedEventArgs e )
    {
      var button = sender as Button;
      MultilineInputModel viewModel = new MultilineInputModel( "" );
      var schViewModel = this.dataGrid.DataContext as ScheduleEditorGridViewModel;
      var columnHeader = ( button.TemplatedParent as UIElement ).FindAncestor<DataGridColumnHeader>();
      var param = schViewModel.VisibleColumnsCache[ columnHeader.Column.DisplayIndex - 1 ].RvtParameter;

      if( param != null )
      {
        var record = param.IsShared ?
          viewModel.InputRecords.FirstOrDefault( r => param.GUID == r.GUID ) :
          viewModel.InputRecords.FirstOrDefault( r => param.Definition.Name == r.Name );
        button.Tag = record?.Value ?? string.Empty;
      }

      columnHeader.FindVisualChildren<FrameworkElement>().Where( tb => tb.Name == "TogglePopupButton" ).Cast<ToggleButton>().First().IsChecked = false;
    }

    /// <summary>
    /// Passes a row checkbox change to the view model by row index and makes that row the anchor
    /// for Ctrl+Shift ranges; a change with no DataGridRow above it is ignored.
    /// </summary>
    private void CheckBox_Checked( object sender, RoutedEventArgs e )
    {
      var mousePressDependencyObject = e.OriginalSource as DependencyObject;

      var row = this.GetFirstParentByType<DataGridRow>( mousePressDependencyObject );

      if( row != null )
      {
        var currentRowIndex = row.GetIndex();
        _lastCheckedIndex = currentRowIndex;
        _lastUnCheckedIndex = -1;
        ( this.dataGrid.DataContext as ScheduleEditorGridViewModel ).CheckRow( currentRowIndex );
      }
    }

    /// <summary>
    /// Mirror of CheckBox_Checked: the row becomes the unchecked anchor and the view model unchecks
    /// it.
    /// </summary>
    private void CheckBox_Unchecked( object sender, RoutedEventArgs e )
    {
      var mousePressDependencyObject = e.OriginalSource as DependencyObject;

      var row = this.GetFirstParentByType<DataGridRow>( mousePressDependencyObject );

      if( row != null )
      {
        var currentRowIndex = row.GetIndex();
        _lastCheckedIndex = -1;
        _lastUnCheckedIndex = currentRowIndex;
        ( this.dataGrid.DataContext as ScheduleEditorGridViewModel ).UncheckRow( currentRowIndex );
      }
    }

    /// <summary>
    /// Commits the current row edit before rows change and clears the range anchors. It then checks
    /// all rows unless all are already checked; a null AllRowsChecked counts as not all checked, so
    /// everything is checked.
    /// </summary>
    private void CheckBoxAll_Clicked( object sender, RoutedEventArgs e )
    {
      dataGrid.CommitEdit( DataGridEditingUnit.Row, true );
      _lastCheckedIndex = -1;
      _lastUnCheckedIndex = -1;
      var viewModel = ( this.dataGrid.DataContext as ScheduleEditorGridViewModel );

      viewModel.SetRowsSelection( !viewModel.AllRowsChecked.GetValueOrDefault() );
    }

    /// <summary>
    /// Sets AnyMultiEditInput from two checks. A change counts when it adds text and its offset
    /// minus removed length is positive: typing at offset 3 gives 3 - 0 = 3 and counts, while the
    /// first character at offset 0 does not. Otherwise every header InputTextBox from the second
    /// column is scanned, and any non-empty box sets the flag, so it is false only when all are
    /// empty.
    /// </summary>
    private void InputTextBox_TextChanged( object sender, TextChangedEventArgs e )
    {
      var anyRealTextChanges = false;
      foreach( var change in e.Changes )
      {
        if( change.AddedLength > 0 && ( change.Offset - change.RemovedLength > 0 ) )
        {
          anyRealTextChanges = true;
          break;
        }
      }

      if( !anyRealTextChanges )
      {
        foreach( var column in dataGrid.Columns.Skip( 1 ) )
        {
          var columnHeader = column.GetColumnHeaderFromColumn( this.dataGrid );
          foreach( var child in columnHeader.GetVisualChildCollection<TextBox>() )
          {
            if( child.Name != "InputTextBox" )
              continue;

            if( !string.IsNullOrEmpty( child.Text ) )
            {
              anyRealTextChanges = true;
              break;
            }
          }
          if( anyRealTextChanges )
            break;
        }
      }

      ( this.dataGrid.DataContext as ScheduleEditorGridViewModel ).AnyMultiEditInput = anyRealTextChanges;
    }

    /// <summary>
    /// Sorts when a header is clicked. A header that shows neither an up nor a down arrow resets
    /// the existing sort first, while an already sorted header goes straight to Sort with its
    /// display index. Every arrow in the header row is then reset to neutral, and the clicked
    /// header's arrows are set from the new sort direction.
    /// </summary>
    private void Border_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
    {
      //header
      var mousePressDependencyObject = e.OriginalSource as DependencyObject;

      var columnHeader = this.GetFirstParentByType<DataGridColumnHeader>( mousePressDependencyObject );

      if( columnHeader != null )
      {
        if( IsNotSortedColumn(columnHeader))
        {
          (this.DataContext as ScheduleEditorGridViewModel).Sorting.ResetSorting();
        }

        (this.DataContext as ScheduleEditorGridViewModel).Sorting.Sort(columnHeader.DisplayIndex);

        var headerCellsPanel = this.GetFirstParentByType<DataGridCellsPanel>( columnHeader );

        ResetAllArrows( headerCellsPanel );
        this.SortArrowsToggle( columnHeader );
      }
    }

    /// <summary>
    /// In each header under parent, hides the up and down arrows and shows the neutral one.
    /// </summary>
    private void ResetAllArrows( DependencyObject parent )
    {
      var lUpChildren = this.GetAllChildByName<ContentControl>( parent, "SortArrowUp" );
      var lDownChildren = this.GetAllChildByName<ContentControl>( parent, "SortArrowDown" );
      var lNeutralChildren = this.GetAllChildByName<ContentControl>( parent, "SortArrowNeutral" );

      foreach( ContentControl upChild in lUpChildren )
      {
        upChild.Visibility = Visibility.Collapsed;
      }
      foreach( ContentControl downChild in lDownChildren )
      {
        downChild.Visibility = Visibility.Collapsed;
      }
      foreach( ContentControl neutralChild in lNeutralChildren )
      {
        neutralChild.Visibility = Visibility.Visible;
      }
    }

    /// <summary>
    /// Reads the direction from the last space-separated word of the view's Sort string: DESC shows
    /// the down arrow, ASC shows the up arrow and an empty Sort shows the neutral one. Example: a
    /// Sort ending in "DESC" shows down. Any other last word, such as a column name with no
    /// direction, leaves the arrows unchanged.
    /// </summary>
    private void SortArrowsToggle( DependencyObject parent )
    {
      var upChild = this.GetFirstChildByName<ContentControl>( parent, "SortArrowUp" );
      var downChild = this.GetFirstChildByName<ContentControl>( parent, "SortArrowDown" );
      var neutralChild = this.GetFirstChildByName<ContentControl>( parent, "SortArrowNeutral" );

      var sort = (this.DataContext as ScheduleEditorGridViewModel).PageViewData.Sort;
      switch( !string.IsNullOrEmpty( sort ) ? sort.Split(' ').ToList().LastOrDefault() : string.Empty )
      {
        case "DESC":
          {
            downChild.Visibility = Visibility.Visible;
            upChild.Visibility = Visibility.Collapsed;
            neutralChild.Visibility = Visibility.Collapsed;
            break;
          }
        case "":
          {
            downChild.Visibility = Visibility.Collapsed;
            upChild.Visibility = Visibility.Collapsed;
            neutralChild.Visibility = Visibility.Visible;
            break;
          }
        case "ASC":
          {
            downChild.Visibility = Visibility.Collapsed;
            upChild.Visibility = Visibility.Visible;
            neutralChild.Visibility = Visibility.Collapsed;
            break;
          }
      }
    }

    /// <summary>
    /// True when neither the up nor the down arrow of the header is visible, which is the state
    /// ResetAllArrows and an empty sort leave.
    /// </summary>
    private bool IsNotSortedColumn( DependencyObject parent )
    {
      var upChild = this.GetFirstChildByName<ContentControl>( parent, "SortArrowUp" );
      var downChild = this.GetFirstChildByName<ContentControl>( parent, "SortArrowDown" );
      return upChild.Visibility != Visibility.Visible && downChild.Visibility != Visibility.Visible;
    }

    /// <summary>
    /// Empties the first InputTextBox in each header from the second column on; the break stops
    /// after one box per header.
    /// </summary>
    private void ClearInputButtonClick( object sender, RoutedEventArgs e )
    {
      foreach( var dgColumn in dataGrid.Columns.Skip( 1 ) )
      {
        var columnHeader = dgColumn.GetColumnHeaderFromColumn( dataGrid );

        foreach( var tBox in columnHeader.GetVisualChildCollection<TextBox>() )
        {
          if( tBox.Name != "InputTextBox" )
            continue;
          tBox.Clear();
          break;
        }
      }
    }

    /// <summary>
    /// When the sender becomes visible and is a Button, it takes keyboard focus; becoming hidden
    /// does nothing.
    /// </summary>
    private void Border_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      if( ( e.NewValue as bool? ) ?? false )
        ( sender as Button )?.Focus();
    }
    #endregion ApplyCell/CheckBoxAll/SortingColumns

    #endregion TestMethods
  }
}
