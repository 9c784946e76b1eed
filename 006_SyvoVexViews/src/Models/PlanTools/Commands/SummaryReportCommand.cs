/*
 * Builds an Excel summary of room number, room name and door mark changes. The user picks a path
 * in a save dialog, SaveToExcel lays the changes out in a string grid whose columns depend on
 * which change kinds the summary view model shows, ExcelService writes that grid, and the file is
 * then opened if the system has a program for it. Both property setters raise CanExecuteChanged so
 * bound controls recheck CanExecute. The document and summary model must both be set before
 * Execute, since the file name uses the document title and the grid reads RvtChanges.
 */
using System;
using System.IO;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Microsoft.Win32;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.Models.PlanTools.Commands;

    /// <summary>
    /// Command to generate a summary report of room door changes based on the
    /// View model. Saves the report as an Excel file.
    /// </summary>
public class SummaryReportCommand : ICommand
{
    private Document _document;
    private SummaryChangeReportViewModel? _summaryModel;

    public event EventHandler? CanExecuteChanged;
    public Document RvtDocument
    {
        get => _document;
        set
        {
            _document = value;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Null whenever the summary model is null, so CanExecute also needs the model to carry a
    /// non-null change set.
    /// </summary>
    private RvtChanges? RvtChanges => _summaryModel?.RvtChanges;

    public SummaryChangeReportViewModel? ReportSummaryModel
    {
        get => _summaryModel;
        set
        {
            _summaryModel = value;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Determines whether the command can execute.
    /// </summary>
    /// <param name="parameter">Optional execution parameter</param>
    /// <returns><c>true</c> if the command can execute; otherwise, <c>false</c>.</returns>
    public bool CanExecute(object? parameter)
    {
        return RvtDocument is not null && ReportSummaryModel is not null && RvtChanges is not null;
    }

    /// <summary>
    /// Executes the command to generate and save the report.
    /// </summary>
    /// <param name="parameter">Optional execution parameter</param>
    public void Execute(object? parameter)
    {
        LoggerService.LogInfo("RDR: SummaryReportCommand execution started");

        SaveFileDialog saveFileDialog = new SaveFileDialog
        {
            DefaultExt = ".xlsx",
            Filter = "Excel files|*.xlsx|All files|*.*",
            FileName = $"{ParameterService.GetDocumentTitle(RvtDocument)}_ZenvatroRDR Report.xlsx"
        };

        // ShowDialog returns a nullable bool, so a cancelled or closed dialog writes nothing.
        if (saveFileDialog.ShowDialog() == true)
        {
            try
            {
                SaveToExcel(saveFileDialog.FileName);
            }
            catch
            {
                // Any exception while writing, such as the target file being locked, is shown with
                // only the file name, owned by the parameter when it is a Window, and the method
                // returns without opening the file.
                ZenvatroMessageWindow.ShowFileErrorMessage(Path.GetFileName(saveFileDialog.FileName),
                    parameter as System.Windows.Window);
                return;
            }

            if (SystemService.HasAssociatedProgram(saveFileDialog.FileName))
            {
                ProcessHelper.StartProcess(saveFileDialog.FileName);
            }
        }
    }

    private void SaveToExcel(string fileName)
    {
        var summaryModel = ReportSummaryModel;

        // One row per entry of the longest change list, plus a header row; with 2 room number, 3
        // room name and 5 mark changes this gives 6 rows.
        int rows =
            Math.Max(RvtChanges.RoomNameChanges.Count,
                Math.Max(RvtChanges.MarkNumberChanges.Count, RvtChanges.RoomNumberChanges.Count)) + 1;
        // The width is fixed at 6, so kinds that are not shown leave the trailing columns null,
        // and ExcelService is always told 6 columns.
        var data = new string[rows, 6];
        // Shown kinds are packed from the left; with only names and marks shown, names go to
        // columns 0–1 and marks to 2–3.
        int cols = 0;
        if (summaryModel.ShowRoomNumberChanges)
        {
            data[0, cols++] = $"Room Number Previous";
            data[0, cols++] = $"Room Number New";
        }

        if (summaryModel.ShowRoomNameChanges)
        {
            data[0, cols++] = $"Room Name (Previous)";
            data[0, cols++] = $"Room Name (New)";
        }

        if (summaryModel.ShowDoorMarkChanges)
        {
            data[0, cols++] = $"Door Mark (Previous)";
            // The last pair needs no increment because nothing follows it.
            data[0, cols] = $"Door Mark (New)";
        }

        // Data row i holds entry i-1 of each list.
        for (int i = 1; i < rows; i++)
        {
            cols = 0;
            if (summaryModel.ShowRoomNumberChanges)
            {
                // When this list runs out, cols still skips two so that later kinds stay in their
                // header's columns, leaving blank cells.
                if (RvtChanges.RoomNumberChanges.Count >= i)
                {
                    data[i, cols++] = RvtChanges.RoomNumberChanges[i - 1].Prev;
                    data[i, cols++] = RvtChanges.RoomNumberChanges[i - 1].New;
                }
                else cols += 2;
            }

            if (summaryModel.ShowRoomNameChanges)
            {
                if (RvtChanges.RoomNameChanges.Count >= i)
                {
                    data[i, cols++] = RvtChanges.RoomNameChanges[i - 1].Prev;
                    data[i, cols++] = RvtChanges.RoomNameChanges[i - 1].New;
                }
                else cols += 2;
            }

            // Door marks are the last pair, so a shorter list needs no skip.
            if (summaryModel.ShowDoorMarkChanges && RvtChanges.MarkNumberChanges.Count >= i)
            {
                data[i, cols++] = RvtChanges.MarkNumberChanges[i - 1].Prev;
                data[i, cols++] = RvtChanges.MarkNumberChanges[i - 1].New;
            }
        }
            
        ExcelService.SaveToExcel(rows, 6, data, fileName);
    }
}
