/*
 * Code-behind whose constructor only loads this control's XAML-defined components, adding no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

public partial class AssistanceForDiscoveryControl
{
    public AssistanceForDiscoveryControl()
    {
        InitializeComponent();
    }
}
