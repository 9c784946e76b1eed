/*
 * Drives the final report step of the stepped retrieve flow. It takes a RetrieveConfig at
 * construction and, once SetRetrieveReportData is called with a RetrieveReport, exposes the
 * outcome as a tree of report records for binding. ReportRecords stays null until that call, and
 * each call replaces the whole collection and raises PropertyChanged so the view rebinds. The step
 * flags and visibilities are constants that block navigation and leave Report and Close as the
 * only buttons shown. The info and help commands open resizable modal windows owned by the window
 * passed as the command parameter.
 */
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Import;
using SyvoVex.Views.Import.Children;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Common.Report;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SyvoVex.Views.Models.Import
{
    public class ReportViewModel : IRetrieveStepViewModel, IStepViewModel, INotifyPropertyChanged
    {
        private readonly RetrieveConfig _config;
        private ObservableCollection<ReportRecordViewModel> _reportRecords;

        public ReportViewModel(RetrieveConfig config)
        {
            // A null config is rejected here because DescriptionText reads Config.OnlineProcess
            // without a null check.
            _config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public RetrieveConfig Config => _config;

        /// <summary>
        /// OnlineProcess picks the subtitle: true names the online service as the data source,
        /// false names the local folder.
        /// </summary>
        public string DescriptionText => Config.OnlineProcess
            ? "Summary of data being retrieved from Braledor."
            : $"Summary of data being retrieved from the local folder.";

        public ICommand InfoCommand
        {
            get
            {
                // A new Command is built on every read of this property. The parameter is cast
                // with as, so a parameter that is not a Window gives a null owner instead of an
                // exception.
                return new Command(o =>
                {
                    var window = new ReportInfoWindow();
                    var ownerWindow = o as Window;
                    ViewService.ShowDialogWindow(window, ResizeMode.CanResize, ownerWindow);
                });
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                return new Command(o =>
                {
                    var window = new ReportHelpWindow();
                    var ownerWindow = o as Window;
                    ViewService.ShowDialogWindow(window, ResizeMode.CanResize, ownerWindow);
                });
            }
        }

        public ObservableCollection<ReportRecordViewModel> ReportRecords
        {
            get => _reportRecords;
            set
            {
                _reportRecords = value;
                OnPropertyChanged(nameof(ReportRecords));
            }
        }

        /// <summary>
        /// All three flags are constant false, so the host cannot move forward, back or skip from
        /// this step.
        /// </summary>
        public bool CanNext => false;

        public bool CanPrevious => false;

        public bool SkipStep => false;

        public Visibility NextVisibility => Visibility.Collapsed;

        public Visibility PreviousVisibility => Visibility.Collapsed;

        public Visibility CancelVisibility => Visibility.Collapsed;

        public Visibility SkipVisibility => Visibility.Collapsed;

        /// <summary>
        /// Of the buttons listed here, only Report and Close are visible; every other button and
        /// the preferences checkbox are collapsed.
        /// </summary>
        public Visibility ReportVisibility => Visibility.Visible;

        public Visibility CloseVisibility => Visibility.Visible;

        public Visibility AddProjectVisibility => Visibility.Collapsed;

        public Visibility RetrieveVisibility => Visibility.Collapsed;

        public Visibility UserPreferencesCheckBoxVisibility => Visibility.Collapsed;

        /// <summary>
        /// Builds the report in a fixed order: a Retrieval Data group, then a Linked Model(s)
        /// group, then a top-level data transfer row. The argument must not be null, and
        /// UpdatedOpenings, NotLocatedOpenings and SchedulesSelected must be non-null, because
        /// their Count and string.Join are read without guards.
        /// </summary>
        public void SetRetrieveReportData(RetrieveReport retrieveReport)
        {
            ReportRecords = new ObservableCollection<ReportRecordViewModel>()
        {
            new HierarchicalReportRecordViewModel()
            {
                Value = "Retrieval Data",
                SubRecords = new ObservableCollection<ReportRecordViewModel>()
                {
                    new ReportKeyValueRecordViewModel()
                    {
                        // The counts come straight from list sizes, so three updated openings show
                        // as "3", and SchedulesSelected is joined with one name per line.
                        Key = "Date of Transaction",
                        Value = retrieveReport.TransactionDate
                    },
                    new ReportKeyValueRecordViewModel()
                    {
                        Key = "Braledor Project Name",
                        Value = retrieveReport.OvtProjectName
                    },
                    new ReportKeyValueRecordViewModel()
                    {
                        Key = "Submited by",
                        Value = retrieveReport.SubmittedBy
                    },
                    new ReportKeyValueRecordViewModel()
                    {
                        Key = "Active Model Name",
                        Value = retrieveReport.ModelName
                    },
                    new ReportKeyValueRecordViewModel()
                    {
                        Key = "Openings Updated",
                        Value = retrieveReport.UpdatedOpenings.Count.ToString()
                    },
                    new ReportKeyValueRecordViewModel()
                    {
                        Key = "Openings Not Located",
                        Value = retrieveReport.NotLocatedOpenings.Count.ToString()
                    },
                    new ReportKeyValueRecordViewModel()
                    {
                        Key = "Parameter Selected",
                        Value = retrieveReport.ParameterSelected
                    },
                    new ReportKeyValueRecordViewModel()
                    {
                        Key = "Schedules Selected",
                        Value = string.Join(Environment.NewLine, retrieveReport.SchedulesSelected)
                    },
                }
            },
            new HierarchicalReportRecordViewModel()
            {
                Value = "Linked Model(s)",
                SubRecords = new ObservableCollection<ReportRecordViewModel>()
                {
                    new ReportKeyValueRecordViewModel()
                    {
                        // Sums the Count of each element's Value; for example, two entries holding
                        // 2 and 5 items give "7". Null inner lists add nothing and an empty
                        // collection gives "0", but a null collection makes ?. short-circuit the
                        // whole chain, so the shown value is null.
                        Key = "Updated",
                        Value = retrieveReport.LinkedModelsUpdated?.Sum(x => x.Value?.Count).ToString()
                    },
                    new ReportKeyValueRecordViewModel()
                    {
                        Key = "Not Updated",
                        Value = retrieveReport.LinkedModelsNotUpdated?.Sum(x => x.Value?.Count).ToString()
                    }
                }
            },
            new ReportKeyValueRecordViewModel()
            {
                Key = "Data transfer selected",
                Value = retrieveReport.DataTransferFile
            }
        };

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the ReportRecords setter raises this event in this class; the other properties are
        /// constant or derived once from the config.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {

            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
