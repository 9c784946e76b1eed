/*
 * Shows a progress window on a dedicated STA thread with its own dispatcher, so the window stays
 * responsive while the caller's thread does the work. Start builds the model once, launches that
 * thread and blocks until the window is wired up. With PerformDelay, a second thread reveals the
 * window only after Delay milliseconds. StopProccesingView closes the window through its
 * dispatcher. A lock shared with the delayed reveal keeps a stopped window from being shown. When
 * the window thread ends, the model is closed, which cancels its token.
 */
using SyvoVex.Services;
using SyvoVex.Views.Common;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SyvoVex.Views.Models.Common
{
    public class GenericProcessingWindowRunner : IDisposable
    {
        private GenericProcessingWindow _progressWindow;
        private Window _owner;
        /// <summary>
        /// Serializes the delayed show against StopProccesingView, so the show thread never touches
        /// a window that stop has already nulled.
        /// </summary>
        private object _lockObject = new object();
        private GenericProcessingViewModel _model;
        private ManualResetEvent _manualResetEvent = new ManualResetEvent(false);
        public Action _terminateRequestedHandler;
        /// <summary>
        /// Milliseconds to wait before showing the window; used only when PerformDelay is true.
        /// </summary>
        public int Delay { get; set; } = 3000;

        public GenericProcessingWindowRunner(bool performDelay = true, Action terminateRequestedHandler = null)
        {
            PerformDelay = performDelay;
            _terminateRequestedHandler = terminateRequestedHandler;
        }

        public GenericProcessingWindowRunner(Window owner, bool performDelay = true,
            Action terminateRequestedHandler = null)
        {
            PerformDelay = performDelay;
            _owner = owner;
            _terminateRequestedHandler = terminateRequestedHandler;
        }

        public GenericProcessingViewModel Model => _model;

        public bool PerformDelay { get; set; }

        public GenericProcessingViewModel Start(
            string header = "Processing in progress.",
            int maximum = 100,
            int minimum = 0,
            int value = 0,
            string description = "Please wait."
        )
        {
            // A runner never clears _model, so later Start calls return the first model without
            // opening another window.
            if (_model != null)
            {
                return _model;
            }

            _model = new GenericProcessingViewModel(_terminateRequestedHandler)
            {
                HeaderText = header,
            };
            // A -1 in either bound means progress is indeterminate, and percentage text is
            // disabled because no range is set.
            if (maximum == -1 || minimum == -1)
            {
                _model.ReportPercentage = false;
                _model.IsIndeterminate = true;
            }
            else
            {
                _model.Maximum = maximum;
                _model.Minimum = minimum;
            }
            _model.Value = value;
            _model.DescriptionText = description;
            _manualResetEvent?.Dispose();
            _manualResetEvent = new ManualResetEvent(false);
            Thread progressShowThread = new Thread(() =>
            {
                try
                {
                    _progressWindow = new GenericProcessingWindow();
                    if (_owner != null)
                    {
                        _progressWindow.Owner = _owner;
                    }
                    _progressWindow.DataContext = _model;
                    if (PerformDelay)
                    {
                        // Content stays collapsed until the delay elapses, so work that finishes
                        // sooner never shows the window.
                        _model.ProcessingViewVisibility = Visibility.Collapsed;
                        var progressShowTreadExtra = new Thread(() =>
                        {
                            Thread.Sleep(Delay);
                            lock (_lockObject)
                            {
                                // A null window means StopProccesingView already ran, so the
                                // window is not shown.
                                if (_progressWindow != null)
                                {
                                    _model.ProcessingViewVisibility = Visibility.Visible;
                                    _progressWindow.Dispatcher.Invoke(() => _progressWindow.Show());
                                }
                            }
                        });
                        progressShowTreadExtra.Start();
                    }
                    else
                    {
                        _progressWindow?.Show();
                    }

                    // Shutting down this thread's dispatcher when the window closes lets
                    // Dispatcher.Run return, and the thread ends.
                    _progressWindow.Closed += (object sender, EventArgs args) =>
                    {
                        _progressWindow.Dispatcher.InvokeShutdown();
                    };
                    // The signal comes before Dispatcher.Run because Run blocks until shutdown,
                    // and Start is waiting on this event.
                    _manualResetEvent.Set();

                    //  Make sure the dispatcher starts
                    Dispatcher.Run();
                }
                catch (Exception ex)
                {
                    LoggerService.LogException(ex);
                    Dispatcher.CurrentDispatcher?.InvokeShutdown();
                }
                finally
                {
                    // Runs however the thread exits. Close raises Closing and, unless a handler
                    // aborts, cancels the model's token so the work learns the window is gone.
                    Model.Close(null);
                }
            });

            progressShowThread.SetApartmentState(ApartmentState.STA);
            progressShowThread.Start();

            // If the thread throws before signalling, Start returns the model only after this
            // 60-second timeout.
            _manualResetEvent.WaitOne(60_000);

            return _model;
        }

        public void StopProccesingView()
        {
            lock (_lockObject)
            {
                // Releases any waiter before the event is disposed below.
                _manualResetEvent?.Set();

                // Once the dispatcher is shutting down, the window has already closed, and Invoke
                // could no longer run the close.
                if (_progressWindow != null && !_progressWindow.Dispatcher.HasShutdownStarted)
                {
                    _progressWindow?.Dispatcher.Invoke(() =>
                    {
                        _progressWindow.Close();
                    });
                }

                // Nulled so a second stop, through Dispose for instance, skips the event calls
                // thanks to the null-conditional operators.
                _manualResetEvent?.Dispose();
                _manualResetEvent = null;
                _progressWindow = null;
            }
        }
        public void Dispose()
        {
            StopProccesingView();
        }
    }
}
