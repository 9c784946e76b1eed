/*
 * Code-behind for the schedule editor settings view; its constructor only loads the layout defined
 * in its XAML.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

/// <summary>
/// Interaction logic for ScheduleEditorSettingsControl.xaml
/// </summary>
public partial class ScheduleEditorSettingsControl : UserControl
{
    #region Constructors

    public ScheduleEditorSettingsControl()
    {
        InitializeComponent();
    }

    #endregion
}
