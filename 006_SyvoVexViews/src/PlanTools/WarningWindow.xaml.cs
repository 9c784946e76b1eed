/*
 * Code-behind that loads the window's XAML, then applies the shared frame via WindowFrameHelper.
 */
using System.Windows;
using System.Windows.Controls;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.PlanTools;

public partial class WarningWindow
{
    public WarningWindow()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow( this );
    }
}
