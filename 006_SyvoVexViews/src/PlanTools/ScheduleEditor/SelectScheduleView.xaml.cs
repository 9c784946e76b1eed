using System;
using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

/// <summary>
/// The schedule editor's first window: the introduction, then the choice of schedules or of a saved table.
/// </summary>
public partial class SelectScheduleView : Window
{
    public SelectScheduleView()
    {
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        WindowFrameHelper.CreateFrameToWindow(this);
    }
}
