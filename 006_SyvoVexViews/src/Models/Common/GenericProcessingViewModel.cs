/*
 * Binds a progress window to a value, a range, a header and description text, and raises
 * PropertyChanged from every setter. While ReportPercentage is on, each Value change rewrites
 * DescriptionText as a percentage. Close raises Closing first and cancels the shared token only if
 * no handler set AbortClosing. Work code polls Cancellation to learn that the window went away.
 * TerminateRequested forwards to the optional handler given at construction.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace SyvoVex.Views.Models.Common
{
    public class GenericProcessingViewModel : INotifyPropertyChanged
    {
        private int _value;
        private int _minimum;
        private int _maximum;
        private string _descriptionText;
        private string _headerText;
        private Visibility _processingViewVisibility;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// One source per instance that is never recreated, so once Close cancels it, Cancellation
        /// stays cancelled for this model's lifetime.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        public bool ReportPercentage { get; set; } = true;
        public Action _terminateRequested;
        public event EventHandler<GenericProcessingViewEventArgs> Closing;
        /// <summary>
        /// The close button starts hidden; callers must set CloseButtonVisibility to expose it.
        /// </summary>
        private Visibility _closeButtonVisibility = Visibility.Collapsed;
        public GenericProcessingViewModel(Action terminateRequestedHandler = null)
        {
            _terminateRequested = terminateRequestedHandler;
        }

        /// <summary>
        /// The backing value is itself a public property, so writing it directly skips the change
        /// notification that IsIndeterminate raises.
        /// </summary>
        public bool _isIndeterminate { get; set; }
        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set
            {
                _isIndeterminate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsIndeterminate)));
            }
        }
        public Visibility ProcessingViewVisibility
        {
            get => _processingViewVisibility;
            set
            {
                _processingViewVisibility = value;
                PropertyChanged?.Invoke(this,
                    new PropertyChangedEventArgs(nameof(ProcessingViewVisibility)));
            }
        }
        public int Value
        {
            get => _value;
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                // The percentage text uses the current Maximum, so set Maximum before Value or the
                // text is computed against the old range.
                if (ReportPercentage)
                {
                    ReportPercentageInDescription();
                }
            }
        }
        public int Minimum
        {
            get => _minimum;
            set
            {
                _minimum = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Minimum)));
            }
        }
        public int Maximum
        {
            get => _maximum;
            set
            {

                _maximum = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Maximum)));
            }
        }
        public string DescriptionText
        {
            get => _descriptionText;
            set
            {
                _descriptionText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DescriptionText)));
            }
        }
        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HeaderText)));
            }
        }
        public CancellationToken Cancellation
        {
            get => _cancellationTokenSource.Token;
        }

        public ICommand CloseCommand
        {
            // Each read builds a new Command; the parameter is expected to be the window, and any
            // other argument is ignored.
            get => new Command(arg =>
            {
                (arg as Window)?.Close();
            });
        }
        public Visibility CloseButtonVisibility {
            get => _closeButtonVisibility;
            set
            {
                _closeButtonVisibility = value;
                PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(nameof(CloseButtonVisibility)));
            }
        }
        public void TerminateRequested()
        {
            if (_terminateRequested != null)
            {
                _terminateRequested();
            }
        }
        public void Close(object arg)
        {
            var args = new GenericProcessingViewEventArgs
            {
                ProgressWindow = arg as Window
            };

            Closing?.Invoke(this, args);

            // A vetoing handler leaves the token uncancelled, so running work continues.
            if (args.AbortClosing)
            {
                return;
            }

            _cancellationTokenSource.Cancel();
        }
        public void ReportPercentageInDescription()
        {
            // Integer division truncates. For example, Value 25 and Maximum 200 give 2500 / 200 =
            // 12, so the text is "25 of 200 (12% Complete)". A Maximum of 0 shows 0% instead of
            // dividing by zero.
            DescriptionText = $"{Value} of {Maximum} ({(Maximum == 0 ? 0 : Value * 100 / Maximum)}% Complete)";
        }
        public void ResetValue(
             int maximum = 100,
                int minimum = 0,
                int value = 0,
                string description = "Please wait.")
        {
            // Maximum is assigned before Value so any percentage text uses the new range.
            // DescriptionText is assigned last, so it replaces the text that the Value setter just
            // wrote.
            Maximum = maximum;
            Minimum = minimum;
            Value = value;
            DescriptionText = description;
        }
    }
}
