/*
 * Drives a three-step export window: a selection step, a save step showing the chosen schedules
 * and settings, and a settings step reached from the save step. CurrentStep is the one step shown,
 * and each switch calls that step's Refresh so it redraws from its current data. Save asks the
 * injected folder chooser for a folder, writes the workbooks through the static Export and keeps
 * their paths in ExportedFiles for the caller to read after the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes.Extensions;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.OtherTools
{
    /// <summary>
    /// The Export Schedules window: pick schedules, choose how they go into workbooks (combined, separate,
    /// by category), choose the folder, and write each workbook with the schedules' headings and rows.
    /// </summary>
    public class ExportScheduleWindowViewModel : INotifyPropertyChanged
    {
        private readonly Func<string> _chooseFolder;
        private IExportSchedulesStepViewModel _currentStep;

        public event PropertyChangedEventHandler PropertyChanged;

        public ExportScheduleWindowViewModel(IEnumerable<ViewSchedule> schedules, Func<string> chooseFolder)
        {
            _chooseFolder = chooseFolder;
            SelectStep = new SelectExportSchedulesViewModel(schedules.Select(s => new ExportScheduleViewModel(s)).OrderByAlphaNumeric(s => s.Name));
            SettingsStep = new ExportSchedulesSettingsViewModel();
            // The save step starts with an empty schedule list and is given a command that opens
            // the settings step; Next fills its schedules later.
            SaveStep = new SaveSchedulesControlViewModel(new Command(_ => CurrentStep = SettingsStep), new List<ExportScheduleViewModel>(), SettingsStep);
            CurrentStep = SelectStep;

            NextCommand = new Command(_ =>
            {
                // The save step gets a copy of the current selection each time Next runs, so a
                // later change on the selection step reaches it only through another Next.
                SaveStep.Schedules = SelectStep.SelectedSchedules.ToList();
                SaveStep.Refresh();
                CurrentStep = SaveStep;
            }, _ => SelectStep.PreviousButtonEnabled);
            PreviousCommand = new Command(_ => CurrentStep = SelectStep);
            BackCommand = new Command(_ =>
            {
                // Returning from settings takes PreSelectedSettings when it is set, and otherwise
                // keeps the current settings.
                SaveStep.SelectedSettings = SaveStep.PreSelectedSettings ?? SaveStep.SelectedSettings;
                SaveStep.Refresh();
                CurrentStep = SaveStep;
            }, _ => SettingsStep.PreviousButtonEnabled);
            SaveCommand = new Command(window =>
            {
                var folder = _chooseFolder();
                // An empty or null folder means the choice was cancelled: nothing is written and
                // the window stays open.
                if (string.IsNullOrEmpty(folder)) return;
                ExportedFiles = Export(SaveStep.Schedules.Select(s => s.Schedule), SaveStep.SelectedSettings, folder);
                (window as Window)?.Close();
            });
            CancelCommand = new Command(window => (window as Window)?.Close());
        }

        public SelectExportSchedulesViewModel SelectStep { get; }
        public ExportSchedulesSettingsViewModel SettingsStep { get; }
        public SaveSchedulesControlViewModel SaveStep { get; }

        public IExportSchedulesStepViewModel CurrentStep
        {
            get => _currentStep;
            set { _currentStep = value; _currentStep.Refresh(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentStep))); }
        }

        public ICommand NextCommand { get; }
        public ICommand PreviousCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>The workbooks written by Save.</summary>
        public List<string> ExportedFiles { get; private set; } = new List<string>();

        /// <summary>
        /// Writes the schedules into workbooks in the folder: all in one (Combined), one a schedule (Separate)
        /// or one a category (By Category), each schedule a sheet of its headings and rows.
        /// </summary>
        public static List<string> Export(IEnumerable<ViewSchedule> schedules, string settings, string folder)
        {
            var list = schedules.ToList();
            // Any settings value other than the two named ones falls through to Combined, which
            // groups by document title plus " Schedules", so schedules from two documents end up
            // in two workbooks.
            IEnumerable<IGrouping<string, ViewSchedule>> workbooks = settings switch
            {
                ExportSchedulesSettingsViewModel.SeparatelySettingsName => list.GroupBy(s => s.Name),
                ExportSchedulesSettingsViewModel.ByCategorySettingsName => list.GroupBy(s => Category.GetCategory(s.Document, s.Definition.CategoryId)?.Name ?? "Schedules"),
                _ => list.GroupBy(s => ParameterService.GetDocumentTitle(s.Document) + " Schedules"),
            };

            var files = new List<string>();
            foreach (var workbook in workbooks)
            {
                // The group key becomes the file name after ExcelService.Sanitize; with
                // Separately, two schedules of the same name share one key and so one workbook,
                // and By Category uses "Schedules" when the category is not found.
                var fileName = Path.Combine(folder, ExcelService.Sanitize(workbook.Key) + ".xlsx");
                LoggerService.LogInfo($"ExportSchedule: writing {fileName}");
                // Sheets are numbered from 1 in the order of the schedules within the workbook,
                // each filled with that schedule's table data.
                ExcelService.SaveToExcel(workbook.Select((s, i) => new ZenvatroTableDataSheet
                {
                    Name = ExcelService.PrepareSheetName(i + 1, s.Name),
                    TableData = ScheduleService.ScheduleToTableData(s)
                }).ToList(), fileName);
                files.Add(fileName);
            }
            // Paths come back in group order; an empty schedule list writes nothing and returns an
            // empty list.
            return files;
        }
    }
}
