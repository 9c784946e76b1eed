/*
 * Saves an export summary to an Excel workbook chosen in a save dialog, then opens the file when
 * Windows has a program for its type. A click metric is logged first through an optional service,
 * tagged with a source label. Any failure in saving or opening shows a file error window owned by
 * the parameter's window.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Input;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.Common;
using SyvoVex.Services.Common;

namespace SyvoVex.Views.Models.Export.Commands
{
    public class ReportCommand : ICommand
    {
        private readonly IBraledorService? _braledorService;
        private readonly string _source;

        public IExportDataSummary Data { get; }

        /// <summary>
        /// Uses no metric service and the Send source.
        /// </summary>
        public ReportCommand(IExportDataSummary data) : this(data, null, "Send") { }

        public ReportCommand(IExportDataSummary data, IBraledorService? braledorService, string source)
        {
            Data = data;
            _braledorService = braledorService;
            _source = source ?? "Send";
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            try
            {
                // Metric failures are swallowed so they never stop the report from being saved; a
                // null Data logs project id 0.
                _braledorService?.LogReportClickMetric(_source, Data?.ProjectId ?? 0);
            }
            catch { }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel Files|*.xlsx";

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    ExcelService.SaveToExcel(Data, saveFileDialog.FileName);
                    // A null result from the association check counts as no program, so the file
                    // is saved but not opened.
                    if (saveFileDialog.FileName != null && SystemService.HasAssociatedProgram(saveFileDialog.FileName) == true)
                    {
                        ProcessHelper.NavigateByUrl(saveFileDialog.FileName);
                    }
                }
                catch
                {
                    ZenvatroMessageWindow.ShowFileErrorMessage(Path.GetFileName(saveFileDialog.FileName), parameter as System.Windows.Window);
                }
            }
        }
    }
}
