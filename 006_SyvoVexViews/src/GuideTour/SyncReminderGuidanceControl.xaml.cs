/*
 * Code-behind whose only job is to build the control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour;

public partial class SyncReminderGuidanceControl : UserControl
{
    public SyncReminderGuidanceControl()
    {
        // Loads the XAML layout; without this call the control shows nothing.
        InitializeComponent();
    }
}
