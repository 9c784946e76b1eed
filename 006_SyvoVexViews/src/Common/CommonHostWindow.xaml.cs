using System;
using System.Windows;

namespace SyvoVex.Views.Common;

/// <summary>
/// A framed window hosting one user control with the buttons its CommonHostWindowControlViewModel shows.
/// </summary>
public partial class CommonHostWindow : Window
{
    public CommonHostWindow()
    {
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        WindowFrameHelper.CreateFrameToWindow(this);
    }
}
