/*
 * Code-behind for the save-table content view; its constructor only loads the layout declared in
 * its XAML file.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

/// <summary>
/// Interaction logic for ScheduleEditorSaveTableControl.xaml
/// </summary>
public partial class ScheduleEditorSaveTableControl : UserControl
{
   #region Constructors

   public ScheduleEditorSaveTableControl()
   {
      InitializeComponent();
   }

   #endregion
}
