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
            Unloaded += OnUnloaded;
        }

        private Dispatcher _workerDispatcher;

        private string _animatedLogoStoryboardXamlString;

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _workerDispatcher?.InvokeShutdown();
            _workerDispatcher = null;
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
            _animatedLogoStoryboardXamlString = XamlWriter.Save(FindResource("AnimatedLogoStoryboard"));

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
            Storyboard storyBoard = XamlReader.Parse(_animatedLogoStoryboardXamlString) as Storyboard;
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
            _workerDispatcher = Dispatcher.CurrentDispatcher;
            _autoResetEvent.Set();
            visualTargetPresentationSource.RootVisual = CreateAnimatedLogo();
            // Runs this thread's message loop so the storyboard keeps ticking; the loop is shut
            // down when the control is unloaded.
            Dispatcher.Run();
        }

        public string AnimatedLogoXamlString { get; } = null;
    }
}
