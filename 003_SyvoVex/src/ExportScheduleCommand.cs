/*
 * Revit command that collects the document's exportable schedules and opens the Export Schedules
 * window on them. The view model does the writing and lists what it wrote in ExportedFiles. The
 * folder picker is passed in as a function, so the view model only ever receives a path or null.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Services;
using SyvoVex.Views.Models.OtherTools;
using SyvoVex.Views.OtherTools;
using System;
using System.Linq;
using System.Windows.Interop;

namespace SyvoVex;

/// <summary>
/// Export: the user picks schedules of the document, how they go into workbooks and the folder; each
/// workbook is written there.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class ExportScheduleCommand : BaseCommand, IExternalCommand
{
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		try
		{
			_braledorService.LogCommandStartExecutionMetric("Export Schedules");
			IntPtr mainWindowHandleForCommand = CommandHelper.GetMainWindowHandleForCommand(commandData);
			if (!Startup.IsCurrentRevitVersionSupported() || !CanProceed(commandData.Application.Application))
			{
				return Result.Cancelled;
			}
			LoggerService.LogInfo("ExportSchedule: execution started");
			CommandHelper.WarnIfOldVersionDetected();
			Document document = commandData.Application.ActiveUIDocument.Document;
			// Templates, title block revision schedules and internal keynote schedules are left
			// out. The query is deferred, so it runs only when the view model enumerates it.
			var schedules = new FilteredElementCollector(document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
				.Where(s => !s.IsTemplate && !s.IsTitleblockRevisionSchedule && !s.IsInternalKeynoteSchedule);

			ExportScheduleWindowViewModel viewModel = new ExportScheduleWindowViewModel(schedules, () =>
			{
				// Returns null when the user closes the dialog without choosing a folder.
				var dialog = new Microsoft.Win32.OpenFolderDialog();
				return dialog.ShowDialog() == true ? dialog.FolderName : null;
			});
			ExportScheduleView view = new ExportScheduleView { DataContext = viewModel };
			new WindowInteropHelper(view).Owner = mainWindowHandleForCommand;
			view.ShowDialog();

			LoggerService.LogInfo($"ExportSchedule: {viewModel.ExportedFiles.Count} workbook(s) written.");
			// Reached only on success, so a cancelled or failed run logs no duration.
			_braledorService.LogCommandDurationMetric("Export Schedules");
			return Result.Succeeded;
		}
		catch (Exception ex)
		{
			Log(ex);
			return Result.Failed;
		}
	}
}
