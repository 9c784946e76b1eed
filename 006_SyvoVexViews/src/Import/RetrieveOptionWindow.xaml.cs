/*
 * A framed window that, once loaded, asks its RetrieveOptionViewModel to run the sign-in check
 * every second until the window closes.
 */
#region

using System;
using System.Windows;
using System.Windows.Threading;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Import;

#endregion

namespace SyvoVex.Views.Import;

/// <summary>
///     RetrieveOptionWindow.xaml 的交互逻辑
/// </summary>
public partial class RetrieveOptionWindow : Window
{
    public RetrieveOptionWindow()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow(this, true);
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        var dispatcherTimer = new DispatcherTimer();
        dispatcherTimer.Tick += dispatcherTimer_Tick;
        dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
        dispatcherTimer.Start();
        // The dispatcher keeps a running timer alive, so without this stop the ticks would keep
        // calling the view model after the window is gone.
        Closed += (_, _) => dispatcherTimer.Stop();
    }

    private void dispatcherTimer_Tick(object sender, EventArgs e)
    {
        (DataContext as RetrieveOptionViewModel).DoIsSignedInCheck();
    }
}
