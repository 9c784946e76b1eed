/*
 * Code-behind for the schedule editor help view; its constructor only loads the layout defined in
 * XAML.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

/// <summary>
/// Interaction logic for ScheduleEditorHelpControl.xaml
/// </summary>
public partial class ScheduleEditorHelpControl : UserControl
{
    #region Constructors

    public ScheduleEditorHelpControl()
    {
        InitializeComponent();
    }

    #endregion

}
