/*
 * Plays the logo animation on its own STA thread so it keeps moving while the host's UI thread is
 * busy. The constructor saves the designed logo as XAML text. On load, a worker thread parses its
 * own copy of that text, starts the storyboard and runs a dispatcher loop. Meanwhile the UI thread
 * waits for the worker's signal, then places the shared HostVisual in the wrapper.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SyvoVex.Services;

namespace SyvoVex.Views.Common
{
    public partial class AnimatedLogo: UserControl
    {
        /// <summary>
        /// Static, so all instances share one signal; each Set releases one waiting UI thread.
        /// </summary>
        private static AutoResetEvent _autoResetEvent = new (false);

        public AnimatedLogo()
        {
            InitializeComponent();
            // WPF objects belong to the thread that created them, so the worker gets the logo as
            // text it can parse into its own objects.
            AnimatedLogoXamlString = XamlWriter.Save(AnimatedLogoOrigin);
            Loaded+= OnLoaded;
        }

        /// <summary>
        /// Событие загрузки контрола
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AnimatedLogoVisualWrapper.Child = CreateAnimatedLogoOnWorkerThread();
            }
            catch (Exception exception)
            {
                LoggerService.LogException(exception);
            }
        }

        /// <summary>
        /// Функция для создания контрола на другом потоке
        /// </summary>
        private HostVisual CreateAnimatedLogoOnWorkerThread()
        {
            HostVisual hostVisual = new HostVisual();

            Thread newWindowThread = new Thread(AnimatedLogoWorkerThread);
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            newWindowThread.Start(hostVisual);

            _autoResetEvent.WaitOne();

            return hostVisual;
        }

        /// <summary>
        /// Создание самого контрола
        /// </summary>
        private FrameworkElement CreateAnimatedLogo()
        {
            Canvas animatedLogo = XamlReader.Parse(AnimatedLogoXamlString) as Canvas;
            Storyboard storyBoard = FindResource("AnimatedLogoStoryboard") as Storyboard;
            animatedLogo.Visibility = Visibility.Visible;
            animatedLogo.BeginStoryboard(storyBoard);
            return animatedLogo;
        }

        /// <summary>
        /// Метод рабочего потока создания контрола
        /// </summary>
        private void AnimatedLogoWorkerThread(object arg)
        {
            VisualTargetPresentationSource visualTargetPresentationSource = new VisualTargetPresentationSource((HostVisual)arg);
            _autoResetEvent.Set();
            visualTargetPresentationSource.RootVisual = CreateAnimatedLogo();
            // Runs this thread's message loop so the storyboard keeps ticking; as a background
            // thread it ends with the process.
            Dispatcher.Run();
        }

        public string AnimatedLogoXamlString { get; } = null;
    }
}
