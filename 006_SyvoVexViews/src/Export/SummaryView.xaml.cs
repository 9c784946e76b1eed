/*
 * Shows an export summary in a framed, styled window, and builds that summary's data from an
 * export configuration. SimpleExportDataSummary copies project, model, sheet set, sheet and file
 * details out of an ExportConfig once, in its constructor. It replaces missing collections with
 * empty lists and a missing main model title with an empty string. The constructor sets the door,
 * curtain wall panel, deleted door and failure counters to zero, and they stay settable.
 * TotalNumberOfOpenings is recomputed from the door and panel counts on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models;

namespace SyvoVex.Views.Export
{
    /// <summary>
    /// Interaction logic for SummaryView.xaml
    /// </summary>
    public partial class SummaryView : Window
    {
        public SummaryView()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
            // Applies the style keyed by the Window type explicitly, because WPF does not give a
            // Window subclass the implicit Window style on its own.
            this.Style = (System.Windows.Style)this.FindResource(typeof(Window));
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    
    /// <summary>
    /// Summary of one export run. The constructor fills the configuration-derived members, and
    /// callers can set the counters and timings afterwards.
    /// </summary>
    public class SimpleExportDataSummary : IExportDataSummary
    {
        private ExportConfig _config;

        public string ProjectName { get; }

        public long ProjectId { get; }

        public string UserName { get; }

        public string DateAsString { get; set; }

        public List<string> LinkedModels { get; set; }

        public string MainModel { get; set; }

        public List<string> SheetSets { get; set; }

        public List<SheetExportData> Sheets { get; set; }

        public List<FileViewModel> AdditionalFiles { get; set; }

        public string ProjectNote { get; set; }

        public string HardwareSetParameter { get; set; }

        public FileViewModel ScheduleDataFile { get; set; }

        /// <summary>
        /// Derived on every read: for example, 12 doors plus 3 curtain wall panels gives 15
        /// openings.
        /// </summary>
        public int TotalNumberOfOpenings => TotalNumberOfDoors + TotalNumberOfCurtainWallPanels;

        public int NumberDeletedDoorsDetected { get; set; }

        public int PDFFilesSubmitted { get; set; }

        public int ModelsCount { get; set; }

        public int DrawingSheetsCount { get; set; }

        public int FailuresCount { get; set; }

        public int BlockedFilesCount { get; set; }

        public TimeSpan TimeElapsed { get; set; }

        public int TotalNumberOfDoors { get; set; }

        public int TotalNumberOfCurtainWallPanels { get; set; }

        public List<IScheduleExportDataSummary> Schedules { get; } = new List<IScheduleExportDataSummary>();

        public List<FileViewModel> PDFFilesGenerated { get; set; } = new List<FileViewModel>();

        public TimeSpan SchedulesTimeElapsed { get; set; } = new TimeSpan();

        public TimeSpan SheetsTimeElapsed { get; set; } = new TimeSpan();

        public TimeSpan SendingTimeElapsed { get; set; } = new TimeSpan();

        public SimpleExportDataSummary(string mainModelTitle, ExportConfig config)
        {
            _config = config;
            // A null config is rejected with an ArgumentException that carries no message, before
            // any of its members are read.
            if(_config == null)
            {
                throw new ArgumentException();
            }

            // Without a project, the name becomes empty and ProjectId keeps its default of 0.
            if(_config.Project != null)
            {
                ProjectName = _config.Project.Name;
                ProjectId = _config.Project.Id;
            }
            else
            {
                ProjectName = string.Empty;
            }

            UserName = Environment.UserName;
            // Taken from the local clock at construction and formatted as a four-digit year, a
            // comma, then two-digit month and day separated by a space.
            DateAsString = DateTime.Now.ToString("yyyy, MM dd");
            
            MainModel = mainModelTitle;
            if(MainModel == null)
            {
                MainModel = string.Empty;
            }

            LinkedModels = new List<string>();
            if(config.Models != null)
            {
                // Keeps every config model name except the main model title. Except also removes
                // duplicate names, so two models with the same name are listed once.
                LinkedModels = config.Models
                    .Select(model => model.Name)
                    .Except(new List<string>() { MainModel })
                    .ToList();
            }

            
            if (config.SheetSetNames != null)
            {
                // The config's list is assigned by reference, not copied, so later changes to it
                // also show in the summary.
                SheetSets = config.SheetSetNames;
            }
            else
            {
                SheetSets = new List<string> ();
            }

            Sheets = new List<SheetExportData>();
            if (config.Sheets != null)
            {
                // Each sheet is reduced to its name and its export success flag.
                Sheets = config.Sheets
                        .Select(sheet =>
                        {
                            return new SheetExportData()
                            {
                                Name = sheet.Name,
                                IsExportSuccessful = sheet.IsExportSuccessful
                            };
                        })
                        .ToList();
            }

            // ToList builds a new list at construction, so later additions to the config's
            // selection do not reach this list.
            AdditionalFiles = config.GetSelectedFiles().ToList();
            ProjectNote = config.Comment;
            HardwareSetParameter = config.HardwareSetParameterId;
            TotalNumberOfCurtainWallPanels = 0;
            TotalNumberOfDoors = 0;
            NumberDeletedDoorsDetected = 0;
            
            // The main model is counted even when its title is empty. For example, three config
            // models, one of which matches the main title, give 2 linked models and a ModelsCount
            // of 3.
            ModelsCount = LinkedModels.Count + 1; // + 1 == main model
            DrawingSheetsCount = Sheets.Count;
            FailuresCount = 0;
        }
    }
}
