using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// Gives the add-in's windows their shared frame: the shared resources (styles, brushes) merged into the window,
    /// since Revit hosts no WPF application whose resources the windows could find, and the shared window style.
    /// </summary>
    public static class WindowFrameHelper
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        private static readonly Uri SharedResources = new Uri("pack://application:,,,/SyvoVex.Views;component/Resources/SharedResources.xaml");

        public static void CreateFrameToWindow(Window window, bool setTopMost = false)
        {
            window.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = SharedResources });
            window.Style = window.FindResource(typeof(Window)) as Style;
            window.Topmost = setTopMost;
        }

        /// <summary>
        /// SourceInitialized handler of modal windows: removes the minimize and maximize buttons.
        /// </summary>
        public static void ModalWindowSourceInitialized(object sender, EventArgs e)
        {
            var handle = new WindowInteropHelper((Window)sender).Handle;
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
