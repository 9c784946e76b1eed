/*
 * Code-behind for the window; its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;

namespace SyvoVex.Views.PlanTools.ScheduleEditor.AssistanceForDiscovery;

/// <summary>
/// Interaction logic for AssistanceForDiscoveryWindow.xaml
/// </summary>
public partial class AssistanceForDiscoveryWindow : Window
{
    public AssistanceForDiscoveryWindow()
    {
        InitializeComponent();
    }
}
