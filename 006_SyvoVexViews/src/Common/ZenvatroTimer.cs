using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// Shows the time elapsed since the control was loaded (mm:ss), while it is shown.
    /// </summary>
    public class ZenvatroTimer : TextBlock
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public ZenvatroTimer()
        {
            _timer.Tick += (s, e) => Text = _stopwatch.Elapsed.ToString(@"mm\:ss");
            Loaded += (s, e) => { _stopwatch.Restart(); _timer.Start(); };
            Unloaded += (s, e) => { _timer.Stop(); _stopwatch.Stop(); };
        }
    }
}
