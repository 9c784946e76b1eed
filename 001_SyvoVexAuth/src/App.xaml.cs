/*
 * Main creates an AuthWindow, gives it the embedded icon and runs the WPF dispatcher loop on this
 * STA thread until the window's own code shuts that loop down. The static properties hold the
 * run's settings and its resulting token, and AuthWindow reads OutputTokenToIOStream when it
 * closes.
 */
using System;
using System.Linq;
using System.Windows;

namespace SyvoVex.Auth
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static bool ExecuteSilently { get; set; } = false;
        public static bool IsLogout { get; set; } = false;
        public static bool OutputTokenToIOStream { get; set; } = true;

        /// <summary>
        /// Reads AuthWindow's static token, which stays empty unless a login succeeds.
        /// </summary>
        public static string TokenString => AuthWindow.TokenString;

        // pls do not delete this because of ui component.
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var icon = SyvoVex.Auth.Properties.Resources.sydero;
            App.Current.MainWindow.Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // As the add-in's AuthService starts it: "--silent" (stored refresh token only) or "--logout".
            ExecuteSilently = args.Contains("--silent");
            IsLogout = args.Contains("--logout");
            var win = new AuthWindow();
            var icon = SyvoVex.Auth.Properties.Resources.sydero;
            win.Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // Start the loop only if AuthWindow's startup code has not already shut the dispatcher
            // down.
            if (!System.Windows.Threading.Dispatcher.CurrentDispatcher.HasShutdownFinished)
            {
                System.Windows.Threading.Dispatcher.Run();
            }
        }
    }
}
