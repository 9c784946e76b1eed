/*
 * Code-behind that loads the window's XAML and then applies the shared frame through
 * WindowFrameHelper.
 */
using System.Windows;
using System.Windows.Controls;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

public partial class MarkParameterInfoWindow
{
    public MarkParameterInfoWindow()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow( this );
    }
}
