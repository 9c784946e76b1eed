/*
 * Code-behind for the schedule editor introduction view; its constructor only loads the
 * XAML-defined content and nothing more.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

/// <summary>
/// Interaction logic for ScheduleEditorIntroductionControl.xaml
/// </summary>
public partial class ScheduleEditorIntroductionControl : UserControl
{
   #region Constructors

   public ScheduleEditorIntroductionControl()
   {
      InitializeComponent();
   }

   #endregion
}
