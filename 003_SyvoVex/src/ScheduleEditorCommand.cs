/*
 * Runs the Schedule Editor command as a loop: each pass picks a schedule (the active one on the
 * first pass, otherwise through a selection dialog), copies the selected schedules, shows the
 * editor on the copy, then saves settings and deletes the copies. The loop repeats while either
 * the blank-schedule prompt, the open-schedule command or the editor's view model asks to
 * continue, so one run can edit several schedules in turn. While guidance is enabled, the editor
 * window's highlight and popup handlers follow the view model's current assistance step. A sync
 * counter, the distinct schedule ids, the columns made visible and a stopwatch are collected
 * across all passes and sent as one exit metric in the finally block, even when the command
 * returns early or fails.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes.ScheduleEditor;
using SyvoVex.Services.Common;
using SyvoVex.Views;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.Warnings;
using SyvoVex.Views.PlanTools.ScheduleEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using CheckBox = System.Windows.Controls.CheckBox;
using Point = System.Windows.Point;
using Visibility = System.Windows.Visibility;
using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;

namespace SyvoVex.Commands;

/// <summary>
/// Manual transaction mode means the command opens its own transactions, as DeleteTemporaryCopies
/// does for its deletions.
/// </summary>
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
[Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
public class ScheduleEditorCommand : BaseCommand, IExternalCommand
{
    /// <summary>
    /// Static, so the value outlives a single command run, although Execute resets it from the
    /// guide tour settings at the start of each run.
    /// </summary>
    private static bool _doNotShowAgain = false;

    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Counts central syncs that happen while the command runs; the counter is reported as
        // TotalSyncTimes in the exit metric.
        int countOfSyncs = 0;
        // add the event handler with anonymous function    
        EventHandler<DocumentSynchronizedWithCentralEventArgs> documentSynchronizedWithCentralEventExecuted = (sender, args) =>
        {
            countOfSyncs++;
        };
        // Summed over every editor pass of this run and reported as ColumnsMadeVisibleCountInRun.
        int columnsMadeVisibleCount = 0;
        // Stays null unless the loop finishes normally, which makes ReportAvailable false in the
        // exit metric after a failure or an early return.
        string reportPath = null;
        // Stays null on the unsupported-version return, so the metric falls back to an elapsed
        // time of 0.
        Stopwatch analyticsStopWatch = null;
        // A set, so a schedule edited in several passes is counted once in
        // MaxScheduleEditorSelectedNumber.
        HashSet<int> scheduleIds = new HashSet<int>();

        try
        {
            // Subscribed before anything else so syncs during the whole run are counted; the
            // finally block unsubscribes it on every exit path.
            commandData.Application.Application.DocumentSynchronizedWithCentral += documentSynchronizedWithCentralEventExecuted;

            // track command usage
            _braledorService.LogCommandStartExecutionMetric("Schedule Editor");

            // Returning here still runs the finally block, so an exit metric is logged for
            // unsupported versions too.
            if (!Startup.IsCurrentRevitVersionSupported())
                return Result.Cancelled;

            LoggerService.LogInfo("ScheduleEditor: execution started");

            CommandHelper.WarnIfOldVersionDetected();

            // Clears the change tracker shared through ScheduleEditorChangesManager.Instance, so
            // reports and metrics cover only this run.
            ScheduleEditorChangesManager.Reset();

            // if user ran the command from a schedule, pre-select the current schedule
            ViewSchedule currentSchedule = null;
            IEnumerable<ViewSchedule> currentSchedules = null;
            ViewScheduleWrapper viewScheduleWrapper = null;
            ScheduleEditorLayout selectedLayout = null;
            List<ViewScheduleWrapper> unusedScheduleWrappers = null;
            // Only a normal schedule view is pre-selected; templates, key schedules and any other
            // active view leave currentSchedule null, which makes the first pass open the
            // selection dialog.
            if (commandData.Application.ActiveUIDocument.ActiveView is ViewSchedule activeSchedule
                && !activeSchedule.IsTemplate
                && !activeSchedule.Definition.IsKeySchedule
               )
            {
                currentSchedule = activeSchedule;
                currentSchedules = new List<ViewSchedule>() { currentSchedule };
            }

            // The persisted flag is overwritten straight away by the guide tour setting, so the
            // guide tour setting decides whether guidance is shown at the start of a run.
            ScheduleEditorSettings settings = ScheduleEditorPersistanceSchema.Load(commandData.Application.ActiveUIDocument.Document);
            settings.DoNotShowAssistanceGuidanceAgain = !Views.Models.GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnSchedulEditorView;
            _doNotShowAgain = settings.DoNotShowAssistanceGuidanceAgain;

            analyticsStopWatch = Stopwatch.StartNew();
            bool continueAfterClose;
            // Each pass edits one main schedule; the body runs at least once, and
            // continueAfterClose decides whether another pass follows.
            do
            {
                // Reset at the top of every pass so a continue request from the previous pass is
                // not carried over.
                continueAfterClose = false;

                // True on the first pass when no schedule was pre-selected, and on every later
                // pass because currentSchedule is cleared at the bottom of the loop.
                if (currentSchedule == null)
                {
                    SelectScheduleView selectScheduleView = new SelectScheduleView();
                    SelectScheduleViewModel selectScheduleModel = new SelectScheduleViewModel(commandData.Application, new ViewService());
                    selectScheduleView.DataContext = selectScheduleModel;
                    var helper = new WindowInteropHelper(selectScheduleView);
                    // Makes the Revit main window the owner of the dialog.
                    helper.Owner = Process.GetCurrentProcess().MainWindowHandle;

                    DisableProcessWindowsGhosting();

                    selectScheduleView.ShowDialog();

                    // Values are overwritten only when the dialog produced them; if the dialog is
                    // closed without a choice, currentSchedule stays null, the editing block is
                    // skipped and the loop ends.
                    if (selectScheduleModel.SelectedSchedules.Any()) currentSchedules = selectScheduleModel.SelectedSchedules;
                    if (selectScheduleModel.SelectedSchedule != null) currentSchedule = selectScheduleModel.SelectedSchedule;
                    selectedLayout = selectScheduleModel.SelectedLayout;
                }

                // With no schedule chosen nothing else runs in this pass, and because
                // continueAfterClose is still false the loop exits.
                if (currentSchedule != null)
                {
                    // Records every selected schedule in the shared tracker and in the local set
                    // used for the metric.
                    foreach (var s in currentSchedules)
                    {
                        ScheduleEditorChangesManager.Instance.OpenedScheduleIds.Add(s.Id.GetIntValue());
                        scheduleIds.Add(s.Id.GetIntValue());
                    }

                    LoggerService.LogInfo($"ScheduleEditor: selected schedule {currentSchedule?.Name}");

                    ViewSchedule viewSchedule = currentSchedule;
                    // The editor works on a copy; the original stays in the wrapper so it can be
                    // made active again after editing.
                    ViewSchedule copy = ScheduleService.CopySchedule(viewSchedule);

                    viewScheduleWrapper = new ViewScheduleWrapper
                    {
                        OriginalSchedule = viewSchedule,
                        Copy = copy
                    };

                    // The other selected schedules also get copies, so every schedule passed to
                    // the editor is a copy.
                    var unusedSchedules = currentSchedules.Except(new List<ViewSchedule> { currentSchedule });
                    unusedScheduleWrappers = unusedSchedules.Select(schedule => new ViewScheduleWrapper
                    {
                        OriginalSchedule = schedule,
                        Copy = ScheduleService.CopySchedule(schedule)
                    }).ToList();

                    // Shows the copy in Revit while the editor is open; the original is made
                    // active again after the editor closes, before the copies are deleted.
                    commandData.Application.ActiveUIDocument.ActiveView = copy;

                    // After this line the list holds every wrapper, main one included, and it is
                    // passed to the view model in that form; DeleteTemporaryCopies depends on this
                    // when it removes the main wrapper before its loop.
                    unusedScheduleWrappers.Add(viewScheduleWrapper);

                    // Set by the Closed event so the code further down does not call ShowDialog on
                    // a window that has already closed, which WPF rejects.
                    bool isSEClosed = false;
                    ScheduleEditorWindow window = new ScheduleEditorWindow();
                    window.Closed += (o, e) =>
                    {
                        isSEClosed = true;
                    };
                    BorrowedPreprocessor borrowedPreprocessor = new BorrowedPreprocessor(window);
                    ScheduleEditorWindowViewModel editorWindowModel = new ScheduleEditorWindowViewModel(
                        viewScheduleWrapper, unusedScheduleWrappers, borrowedPreprocessor, new ViewService());
                    // Passes the current opt-out state to the popup; its value is read back after
                    // the editor closes and saved.
                    editorWindowModel.AssistancePopupViewModel.DoNotShowAgain = settings.DoNotShowAssistanceGuidanceAgain;
                    // selectedLayout is only set by the selection dialog, so a schedule
                    // pre-selected from the active view passes whatever selectedLayout currently
                    // holds.
                    editorWindowModel.EditorGridModel.ApplyLayout(selectedLayout);

                    // All guidance wiring (step highlighting, popup positioning, skip handling and
                    // the filter lookup) is set up only when the user has not opted out.
                    if (!_doNotShowAgain)
                    {
                        editorWindowModel.AssistancePopupViewModel.PropertyChanged += (sender, args) =>
                        {
                            // Reacts only when the assistance step changes; other property changes
                            // of the popup model are ignored.
                            if (args.PropertyName == nameof(editorWindowModel.AssistancePopupViewModel.StepViewModel))
                            {
                                List<DependencyObject> highlightElements = new List<DependencyObject>();
                                highlightElements.AddRange(window.GetElementsByName(editorWindowModel.AssistancePopupViewModel.HighlightElementsName));
                                var highlightUiElements = highlightElements.Cast<UIElement>().ToList();

                                switch (editorWindowModel.AssistancePopupViewModel.StepViewModel)
                                {
                                    // For the filters and multi-edit row steps the second named
                                    // element is passed as the scroll target.
                                    case FiltersViewModel model:
                                        window.HighlightUIElements(highlightUiElements, highlightUiElements.Skip(1).First(), editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                        break;
                                    case MultiEditRowViewModel viewModel:
                                        window.HighlightUIElements(highlightUiElements, highlightUiElements.Skip(1).First(), editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                        break;
                                    // Highlights at most 6 rows and ticks the checkboxes of the
                                    // first 3 of them, so the step shows rows that are already
                                    // selected.
                                    case SelectRowsViewModel viewModel:
                                        highlightUiElements =
                                            highlightUiElements.Take(Math.Min(6, highlightUiElements.Count)).ToList();

                                        for (int i = 0; i < Math.Min(3, highlightUiElements.Count); i++)
                                        {
                                            highlightUiElements[i].FindVisualChildren<CheckBox>().First().IsChecked =
                                                true;
                                        }

                                        // The index is 1 when there are several elements and 0
                                        // when there is one, so a single element targets itself;
                                        // with no elements Min(1, -1) is -1, Skip returns
                                        // everything and FirstOrDefault gives null.
                                        window.HighlightUIElements(
                                            highlightUiElements,
                                            highlightUiElements.Skip(Math.Min(1, highlightUiElements.Count - 1)).FirstOrDefault(),
                                            editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition
                                        );
                                        break;
                                    // Highlights up to 4 named elements plus a grid of cells: rows
                                    // 0 to limit-1 and columns 0 to limitEdit-1, scrolling to the
                                    // last cell of row 0; for example 10 named elements and 8
                                    // visible columns give limit 4 and limitEdit 6, so 24 cells
                                    // are added (28 elements in total) and the scroll target is
                                    // cell (0, 5).
                                    case EditMultipleViewModel model:
                                        var limit = Math.Min(highlightElements.Count, 4);
                                        highlightElements =
                                            highlightElements.Take(limit).ToList();
                                        var visibleColumns = editorWindowModel.EditorGridModel.GetVisibleColumns().Count();
                                        var limitEdit = Math.Min(visibleColumns, 6);

                                        DependencyObject scrollToElement =
                                            highlightElements.First();
                                        for (int i = 0; i < limit; i++)
                                        {
                                            for (int j = 0; j < limitEdit; j++)
                                            {
                                                highlightElements.Add(window.GetCell(i, j));
                                                if (i == 0 && j == limitEdit - 1)
                                                {
                                                    scrollToElement = highlightElements.Last();
                                                }
                                            }
                                        }

                                        highlightUiElements = highlightElements.Cast<UIElement>().ToList();

                                        window.HighlightUIElements(highlightUiElements, scrollToElement as UIElement, editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                        break;
                                    // Keeps only the first named element and adds cells (0,0) and
                                    // (0,1); the last one, cell (0,1), is the scroll target.
                                    case EditValueViewModel model:
                                        highlightElements =
                                            highlightElements.Take(1).ToList();
                                        highlightElements.Add(window.GetCell(0, 0));
                                        highlightElements.Add(window.GetCell(0, 1));

                                        highlightUiElements = highlightElements.Cast<UIElement>().ToList();
                                        window.HighlightUIElements(highlightUiElements, highlightUiElements.Last(), editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                        break;
                                    // Any other step highlights all named elements and scrolls to
                                    // the last of them.
                                    default:
                                        window.HighlightUIElements(highlightUiElements, highlightUiElements.Last(), editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                        break;
                                }
                            }
                        };

                        // Does the same per-step highlighting as the step-change handler, but on
                        // resize, so the highlight is redrawn after a size change; SkipCommand
                        // removes it.
                        SizeChangedEventHandler sizeChangedHandler = (sender, args) =>
                        {
                            List<DependencyObject> highlightElements = new List<DependencyObject>();
                            highlightElements.AddRange(window.GetElementsByName(editorWindowModel.AssistancePopupViewModel.HighlightElementsName));
                            var highlightUiElements = highlightElements.Cast<UIElement>().ToList();

                            switch (editorWindowModel.AssistancePopupViewModel.StepViewModel)
                            {
                                case FiltersViewModel model:
                                    window.HighlightUIElements(highlightUiElements, highlightUiElements.Skip(1).First(), editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                    break;
                                case MultiEditRowViewModel viewModel:
                                    window.HighlightUIElements(highlightUiElements, highlightUiElements.Skip(1).First(), editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                    break;
                                case SelectRowsViewModel viewModel:
                                    highlightUiElements =
                                        highlightUiElements.Take(Math.Min(6, highlightUiElements.Count)).ToList();

                                    for (int i = 0; i < Math.Min(3, highlightUiElements.Count); i++)
                                    {
                                        highlightUiElements[i].FindVisualChildren<CheckBox>().First().IsChecked =
                                            true;
                                    }

                                    window.HighlightUIElements(
                                        highlightUiElements,
                                        highlightUiElements.Skip(Math.Min(1, highlightUiElements.Count - 1)).FirstOrDefault(),
                                        editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition
                                    );
                                    break;
                                case EditMultipleViewModel model:
                                    var limit = Math.Min(highlightElements.Count, 4);
                                    highlightElements =
                                        highlightElements.Take(limit).ToList();
                                    var visibleColumns = editorWindowModel.EditorGridModel.GetVisibleColumns().Count();
                                    var limitEdit = Math.Min(visibleColumns, 6);

                                    DependencyObject scrollToElement =
                                        highlightElements.First();
                                    for (int i = 0; i < limit; i++)
                                    {
                                        for (int j = 0; j < limitEdit; j++)
                                        {
                                            highlightElements.Add(window.GetCell(i, j));

                                            if (i == 0 && j == limitEdit - 1)
                                            {
                                                scrollToElement = highlightElements.Last();
                                            }
                                        }
                                    }

                                    highlightUiElements = highlightElements.Cast<UIElement>().ToList();

                                    window.HighlightUIElements(highlightUiElements, scrollToElement as UIElement, editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                    break;
                                case EditValueViewModel model:
                                    highlightElements =
                                        highlightElements.Take(1).ToList();
                                    highlightElements.Add(window.GetCell(0, 0));
                                    highlightElements.Add(window.GetCell(0, 1));

                                    highlightUiElements = highlightElements.Cast<UIElement>().ToList();
                                    window.HighlightUIElements(highlightUiElements, highlightUiElements.Last(), editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                    break;
                                default:
                                    window.HighlightUIElements(highlightUiElements, highlightUiElements.Last(), editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition);
                                    break;
                            }
                        };
                        window.SizeChanged += sizeChangedHandler;

                        // Places the assistance popup next to the step's target element whenever
                        // the editor window moves; SkipCommand removes it.
                        EventHandler locationChangedHandler = (sender, args) =>
                        {
                            var targetElement = editorWindowModel.TargetElement;

                            if (targetElement == null)
                                return;

                            var mainWindow = sender as Window;
                            // The element's top-left corner in window coordinates; adding the
                            // window's Left and Top turns it into the screen position the popup
                            // needs.
                            Point screenCoordinates =
                                targetElement.TransformToAncestor(mainWindow)
                                    .Transform(new Point(0, 0));

                            // TopLeft puts the popup to the left of the target with a 4-pixel gap
                            // and its bottom edge 56 pixels below the target's top.
                            if (editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition == PopupPosition.TopLeft)
                            {
                                window.AssistanceWindow.Left = mainWindow.Left + screenCoordinates.X - 4 - window.AssistanceWindow.ActualWidth;
                                window.AssistanceWindow.Top = mainWindow.Top + screenCoordinates.Y + 56 - window.AssistanceWindow.ActualHeight;
                            }
                            else if (editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition == PopupPosition.TopRight)
                            {
                                window.AssistanceWindow.Left = mainWindow.Left + screenCoordinates.X + targetElement.RenderSize.Width + 4;
                                window.AssistanceWindow.Top = mainWindow.Top + screenCoordinates.Y + 56 - window.AssistanceWindow.ActualHeight;
                            }
                            else if (editorWindowModel.AssistancePopupViewModel.StepViewModel.MessagePosition == PopupPosition.Top)
                            {
                                window.AssistanceWindow.Left = mainWindow.Left + screenCoordinates.X + targetElement.RenderSize.Width / 2 - 126;
                                window.AssistanceWindow.Top = mainWindow.Top + screenCoordinates.Y + targetElement.RenderSize.Height + 4;
                            }
                            else
                            {
                                window.AssistanceWindow.Left = mainWindow.Left + screenCoordinates.X + targetElement.RenderSize.Width + 4;
                                window.AssistanceWindow.Top = mainWindow.Top + screenCoordinates.Y - 24;
                            }
                        };
                        window.LocationChanged += locationChangedHandler;

                        // Ends the guidance: removes the resize and move handlers, hides the
                        // guidance area, unticks every checkbox in the elements named
                        // checkBoxCellGrid (including the ones the select-rows step ticked) and
                        // closes the popup.
                        editorWindowModel.AssistancePopupViewModel.SkipCommand = new Command(_ =>
                        {
                            window.SizeChanged -= sizeChangedHandler;
                            window.LocationChanged -= locationChangedHandler;

                            editorWindowModel.AssistanceForDiscoveryVisibility = Visibility.Hidden;

                            var highlightUiElements = window.GetElementsByName("checkBoxCellGrid").Cast<UIElement>().ToList();
                            for (int i = 0; i < highlightUiElements.Count; i++)
                            {
                                highlightUiElements[i].FindVisualChildren<CheckBox>().First().IsChecked =
                                    false;
                            }

                            window.AssistanceWindow?.Close();
                        }, null);
                        // Finishing the tour and skipping it do the same cleanup.
                        editorWindowModel.AssistancePopupViewModel.DoneCommand = editorWindowModel.AssistancePopupViewModel.SkipCommand;

                        // A static lookup shared by the grid control, set only while guidance is
                        // enabled; the index is 1-based, so with 3 visible columns index 3 reads
                        // column [2], while index 0 or 4 returns an empty string.
                        ScheduleEditorGridControl.GetFilterByColumnIndexFunc = columnIndex =>
                        {
                            if (columnIndex - 1 < 0 ||
                                editorWindowModel.EditorGridModel.GetVisibleColumns().Count() < columnIndex)
                                return string.Empty;
                            return editorWindowModel.EditorGridModel.GetVisibleColumns()[columnIndex - 1].Filter?.FilterExpression ?? string.Empty;
                        };
                    }


                    // Shows a warning when several type parameters are edited at once and passes
                    // the user's choice back to the grid model through the event args.
                    editorWindowModel.EditorGridModel.MultipleTypeParameterEditing +=
                        (_,
                            args) =>
                        {
                            var model = new EditingMultipleTypeParametersWarningViewModel();
                            ViewService.ShowDialog<ZenvatroMessageWindow>(model, resizeMode: ResizeMode.NoResize, owner: window);

                            args.ContinueAfterClose = model.ContinueAfterClose;
                        };

                    // Builds the report from the shared change tracker; the file is opened when
                    // its extension has an associated program, otherwise the user gets a message
                    // about the saved file; nothing happens when PrepareReport returns null.
                    editorWindowModel.Report += (sender, args) =>
                    {
                        editorWindowModel.EditorGridModel.PrepareEditsReport();
                        var file = ScheduleEditorChangesManager.Instance.PrepareReport(commandData.Application.ActiveUIDocument.Document);
                        if (file != null)
                        {
                            if (SystemService.HasAssociatedProgram(Path.GetExtension(file)))
                            {
                                ProcessHelper.StartProcess(file);
                            }
                            else
                            {
                                Messages.ShowSaveFileMessage(file);
                            }
                        }
                    };

                    // A schedule with a grand total of 0 gets a prompt: CONTINUE only closes the
                    // prompt and the editor still opens, while CANCEL sets continueAfterClose,
                    // which skips the editor and makes the next pass show the selection dialog.
                    if (editorWindowModel.EditorGridModel.GrandTotal == 0)
                    {
                        var model = new ZenvatroMessageWindowViewModel();
                        model.Header = "Blank Schedule";
                        model.IsRightButtonEnabled = true;
                        model.LeftButtonText = "CANCEL";
                        model.RightButtonText = "CONTINUE";
                        model.RightButtonCommand = model.CloseCommand;
                        model.LeftButtonCommand = new Command(o =>
                        {
                            continueAfterClose = true;
                            (o as Window)?.Close();
                        }, null);
                        model.Message = $"The schedule is blank. Choose{Environment.NewLine}a different schedule.";

                        ViewService.ShowDialog<ZenvatroMessageWindow>(model, resizeMode: ResizeMode.NoResize);
                    }

                    // Skipped after CANCEL on the blank-schedule prompt; the copies are still
                    // cleaned up below.
                    if (!continueAfterClose)
                    {
                        // Saves an Excel report of the pass if the changes are complete, then
                        // closes the editor window passed as the parameter and asks the loop for
                        // another pass.
                        editorWindowModel.OpenScheduleCommand = new Command(o =>
                        {
                            editorWindowModel.EditorGridModel.PrepareReport();
                            if (editorWindowModel.EditorGridModel.Changes.IsComplete())
                            {
                                DateTime dateTime = DateTime.UtcNow;
                                // Uses the first two characters of the Revit build version and the
                                // UTC time without zero padding, so 9:05:03 becomes 9-5-3 in the
                                // name; a null build version leaves just Revit before the
                                // underscore.
                                string fileName = $"Revit{ServiceManager.RevitBuildVersion?.Substring(0, 2)}" +
                                                  $"_Schedule_Editor_Report_{dateTime.Month}-{dateTime.Day}-{dateTime.Year}" +
                                                  $"_{dateTime.Hour}-{dateTime.Minute}-{dateTime.Second}" +
                                                  @".xlsx";

                                ExcelService.SaveToExcel(editorWindowModel.EditorGridModel.Changes.AsDataSheets(),
                                    Path.Combine(Constants.OutputDirectory, fileName));
                            }

                            var windowToClose = o as Window;
                            continueAfterClose = true;
                            windowToClose.Close();
                        }, null);

                        // Cell edits, column filters and column width changes from the window go
                        // straight to the grid model.
                        window.UpdateCellValue +=
                            editorWindowModel.EditorGridModel.OnUpdateCellValue;

                        window.FilterColumnValues += (sender, tuple) =>
                        {
                            editorWindowModel.EditorGridModel.ApplyFilter(tuple.Item1, tuple.Item2);
                        };

                        window.SaveColumnsWidthValues +=
                            editorWindowModel.EditorGridModel.OnSaveColumnsWidthValues;

                        // Set after every handler and command is in place, so bindings pick up the
                        // finished view model.
                        window.DataContext = editorWindowModel;

                        if (!isSEClosed)
                        {
                            var helper = new WindowInteropHelper(window)
                            {
                                Owner = Process.GetCurrentProcess().MainWindowHandle
                            };

                            window.Visibility = Visibility.Visible;
                            window.ShowDialog();
                        }
                    }

                    // OR-ed so a continue request from the blank prompt or the open-schedule
                    // command is not cleared when the view model does not ask to continue.
                    continueAfterClose |= editorWindowModel.ContinueAfterClose;
                    _doNotShowAgain = editorWindowModel.AssistancePopupViewModel.DoNotShowAgain;

                    // The settings are loaded from the document again before the flag is set and
                    // saved.
                    settings = ScheduleEditorPersistanceSchema.Load(commandData.Application.ActiveUIDocument.Document);
                    settings.DoNotShowAssistanceGuidanceAgain = editorWindowModel.AssistancePopupViewModel.DoNotShowAgain;
                    Views.Models.GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnSchedulEditorView =
                        !editorWindowModel.AssistancePopupViewModel.DoNotShowAgain;

                    ScheduleEditorPersistanceSchema.Save(commandData.Application.ActiveUIDocument.Document, settings,
                        borrowedPreprocessor);

                    // Makes the original schedule active again before its copies are deleted.
                    commandData.Application.ActiveUIDocument.ActiveView = currentSchedule;

                    DeleteTemporaryCopies(commandData.Application.ActiveUIDocument.Document, viewScheduleWrapper, unusedScheduleWrappers);

                    columnsMadeVisibleCount += editorWindowModel.ColumnsMadeVisibleCount;
                }

                // Cleared so that the next pass, if there is one, starts with the selection
                // dialog.
                currentSchedule = null;
            }
            while (continueAfterClose);

            LoggerService.LogInfo("ScheduleEditor: finished");

            // get final report the report path
            reportPath = ScheduleEditorChangesManager.Instance.PrepareReport(commandData.Application.ActiveUIDocument.Document);
            analyticsStopWatch.Stop();

            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            // Returning Failed still runs the finally block, so failed runs are reported too.
            Log(ex);

            return Result.Failed;
        }
        finally
        {
            // Unsubscribed on every exit path so the counter lambda is not called after the
            // command has finished.
            commandData.Application.Application.DocumentSynchronizedWithCentral -= documentSynchronizedWithCentralEventExecuted;

            // track exit
            BaseMetricLogItemViewModel metric = new BaseMetricLogItemViewModel()
            {
                MetricDescription = "Schedule Editor Exited"
            };
            // Values are read with null-safe fallbacks because this runs after early returns and
            // exceptions too, when the stopwatch or the tracker's collections may be null.
            metric.MetricValue = JsonConvert.SerializeObject(new
            {
                IsSignedIn = _braledorService.IsSignedIn(),
                Username = Environment.UserName,
                RevitVersion = ServiceManager.RevitBuildVersion,
                PluginVersion = ServiceManager.ZenvatroPluginVersion,
                MaxScheduleEditorSelectedNumber = scheduleIds.Count,
                ColumnsMadeVisibleCountInRun = columnsMadeVisibleCount,
                TotalEditedElementsForSpreadsheet = ScheduleEditorChangesManager.Instance?.EditedElements?.Count ?? 0,
                TotalChangesForSpreadsheet = ScheduleEditorChangesManager.Instance?.Changes?.Count ?? 0,
                TotalSyncTimes = countOfSyncs,
                ElapsedTime = analyticsStopWatch?.Elapsed.TotalSeconds ?? 0,
                ReportAvailable = (reportPath != null && File.Exists(reportPath))
            });
            // Logged once per command run, after all passes have ended.
            _braledorService.LogMetric(metric);
        }
    }

    /// <summary>Deletes the working copy and the unfiltered copy of each schedule the editor was opened with.</summary>
    internal static void DeleteTemporaryCopies(Document document, ViewScheduleWrapper viewScheduleWrapper, List<ViewScheduleWrapper> unusedScheduleWrappers)
    {
        using Transaction deleteCopy = new Transaction(
            document,
            "Delete temporary schedule copies"
        );
        // All deletions share one transaction and are committed together at the end.
        deleteCopy.Start();

        // The main copy is deleted first and its wrapper is removed from the list, because the
        // list also holds the main wrapper; without the removal the loop below would delete the
        // same copy a second time. This changes the caller's list.
        document.Delete(viewScheduleWrapper.Copy.Id);
        unusedScheduleWrappers.Remove(viewScheduleWrapper);
        // UnfilteredCopy is optional and is deleted only when it is set.
        if (viewScheduleWrapper.UnfilteredCopy != null)
        {
            document.Delete(viewScheduleWrapper.UnfilteredCopy.Id);
        }

        // Each remaining wrapper comes from the other selected schedules; its unfiltered copy, if
        // any, and its working copy are deleted.
        foreach (var unusedScheduleWrapper in unusedScheduleWrappers)
        {
            if (unusedScheduleWrapper.UnfilteredCopy is not null)
            {
                document.Delete(unusedScheduleWrapper.UnfilteredCopy.Id);
            }

            document.Delete(unusedScheduleWrapper.Copy.Id);
        }

        // Nothing is deleted unless this commit is reached; the using declaration disposes the
        // transaction when the method returns.
        deleteCopy.Commit();
    }
}
