/*
 * Runs a Revit command that first checks for doors in the active view, or on a sheet in the sheet
 * and every view placed on it. When doors exist, it may show a sync dialog, then ask the user to
 * open a plan if a sheet is still active, and finally shows the main window bound to an
 * RDNViewModel. Each dialog is modal, so the steps run strictly in that order and any of them can
 * end the command early. When the guide tour setting is on, a GuideTourView stays docked to the
 * right of whichever dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.GuideTour;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Common.Commands;
using SyvoVex.Views.Models.GuideTour.RDR;
using SyvoVex.Views.Models.GuideTourSettings;
using SyvoVex.Views.Models.PlanTools;
using SyvoVex.Views.PlanTools;
using RDN;

namespace SyvoVex
{
    /// <summary>
    /// Main entry point of RDN command
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RenumberDoorsCommand : IExternalCommand
    {
        /// <summary>
        /// Probe the current version and execute the command
        /// </summary>
        /// <param name="commandData">Command data from Revit</param>
        /// <param name="message">Return error message</param>
        /// <param name="elements">Element set for failure information</param>
        /// <returns>Success or failure</returns>

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Any exception anywhere in the flow is logged and reported to Revit as Failed instead
            // of propagating.
            try
            {
                // The handle is captured once and reused as the owner of the sync dialog and the
                // main window.
                var mainWindowHandle = CommandHelper.GetMainWindowHandleForCommand(commandData);
                // The start metric is recorded before the version check, so unsupported versions
                // still log a start and then return Cancelled.
                BraledorService.LogCommandStartExecutionMetric("RDR");
                if (!Startup.IsCurrentRevitVersionSupported())
                {
                    return Result.Cancelled;
                }
                LoggerService.LogInfo("RDR: execution started");
                CommandHelper.WarnIfOldVersionDetected();

                Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument?.Document;

                // The active view is always the first entry; for a sheet, the list grows to the
                // sheet plus each placed view.
                var views = new List<View> { commandData.Application.ActiveUIDocument.ActiveView };


                if (commandData.Application.ActiveUIDocument.ActiveView is ViewSheet)
                {
                    // Each viewport id is resolved to its Viewport, then its ViewId to a View, so
                    // a sheet with two viewports yields three views in total.
                    foreach(var view in (commandData.Application.ActiveUIDocument.ActiveView as ViewSheet).GetAllViewports().Select
                        (obj => ((doc.GetElement(obj) as Viewport).ViewId)).Select(viewId => doc.GetElement(viewId) as View))
                    {
                        views.Add(view);
                    }

                }

                var hasDoor = false;

                // The || short-circuits, so once a door is found the remaining views are not
                // collected; a collector scoped to a view id finds only doors in that view.
                foreach (var view in views)
                    hasDoor = hasDoor || new FilteredElementCollector(doc, view.Id)
                        .OfClass(typeof(FamilyInstance))
                        .OfCategory(BuiltInCategory.OST_Doors)
                        .Any();

                if (!hasDoor)
                {
                    System.Windows.MessageBox.Show("No door components are found in this view.");
                    return Result.Cancelled;
                }

                // The guide tour is created early so it can accompany the sync dialog; it is
                // recreated later if that step discards it.
                GuideTourView view2 = null;
                if (GuideTourSettings.Default.IsShowGuideTourOnRDRView)
                {
                    view2 = new GuideTourView
                    {
                        WindowStartupLocation = System.Windows.WindowStartupLocation.Manual,
                    };
                }

                if (CommandHelper.NeedSync(doc))
                {
                    LoggerService.LogInfo("Asking to Sync model");

                    var syncViewModel = SyncToCentralCommand.GetSyncViewModel(new ViewService(), doc, false, "Room & Door Numbering");
                    syncViewModel.SkipButtonTooltipText = string.Empty;

                    SyncView sView = new SyncView(syncViewModel);

                    // Setting Owner through WindowInteropHelper parents the WPF dialog to Revit's
                    // native window.
                    var wih = new System.Windows.Interop.WindowInteropHelper(sView);
                    wih.Owner = mainWindowHandle;




                    if (GuideTourSettings.Default.IsShowGuideTourOnRDRView)
                    {

                        view2.DataContext = new RDRWorkflowGuidanceWelcomeViewModel();
                        // This is only the initial placement; the two handlers then keep the tour
                        // 8 units right of the sync window's right edge and aligned to its top.
                        view2.Left = sView.Left + 408;
                        view2.Top = sView.Top;

                        sView.SizeChanged += (sender, args) =>
                        {
                            Window window = sender as Window;
                            view2.Left = window.Left + window.Width + 8;
                            view2.Top = window.Top;
                        };
                        sView.LocationChanged += (sender, args) =>
                        {
                            Window window = sender as Window;
                            view2.Left = window.Left + window.Width + 8;
                            view2.Top = window.Top;
                        };

                        // WPF refuses an Owner window that has no native handle yet, so the handle
                        // is created before the sync window is shown.
                        new System.Windows.Interop.WindowInteropHelper(sView).EnsureHandle();
                        view2.Owner = sView;

                    }
                    // This blocks until the sync dialog closes; the tour reference is then dropped
                    // so a fresh one is built for the main window.
                    sView.ShowDialog();
                    view2 = null;
                    // When the user does not continue past sync, the command ends as Succeeded
                    // rather than Cancelled.
                    if (!syncViewModel.NextStep)
                    {
                        return Result.Succeeded;
                    }
                }


                var uidoc = commandData.Application.ActiveUIDocument;
                BaseCommand.DisableProcessWindowsGhosting();

                // A sheet cannot be worked on directly, so any tour is closed and the user is
                // asked to open a plan first.
                if (uidoc?.ActiveView is ViewSheet)
                {
                    view2?.Close();
                    view2 = null;

                    var model = new OpenPlanViewModel(uidoc);
                    var dlg = new OpenPlanWindow
                    {
                        DataContext = model
                    };
                    new System.Windows.Interop.WindowInteropHelper(dlg)
                    {
                        // This dialog's owner comes from the current process's main window handle,
                        // not from mainWindowHandle.
                        Owner = Process.GetCurrentProcess().MainWindowHandle
                    };

                    dlg.ShowDialog();

                    // ActiveView is read again after the dialog; if it is still a sheet, the user
                    // did not switch and the command stops, otherwise it continues with the new
                    // view.
                    if (uidoc?.ActiveView is ViewSheet)
                    {
                        return Result.Succeeded;
                    }

                }


                // The window is created before the tour is positioned so that its Left and Top can
                // be read.
                var mw = new MainWindow();

                // The tour is rebuilt here when the sync or sheet step has set it to null.
                if (view2 == null && GuideTourSettings.Default.IsShowGuideTourOnRDRView)
                {
                    view2 = new GuideTourView
                    {
                        WindowStartupLocation = System.Windows.WindowStartupLocation.Manual,
                    };
                }

                if (GuideTourSettings.Default.IsShowGuideTourOnRDRView)
                {
                    view2.Left = mw.Left + 510;
                    view2.Top = mw.Top;

                    mw.SizeChanged += (sender, args) =>
                    {
                        Window window = sender as Window;
                        view2.Left = window.Left + window.Width + 8;
                        view2.Top = window.Top;
                    };
                    mw.LocationChanged += (sender, args) =>
                    {
                        Window window = sender as Window;
                        view2.Left = window.Left + window.Width + 8;
                        view2.Top = window.Top;
                    };
                }

                // The using block disposes the view model once the main window closes.
                using (RDNViewModel viewModel = new RDNViewModel(commandData.Application))
                {
                    mw.DataContext = viewModel;
                    var wih = new System.Windows.Interop.WindowInteropHelper(mw);
                    wih.Owner = mainWindowHandle;

                    if (GuideTourSettings.Default.IsShowGuideTourOnRDRView)
                    {

                        view2.DataContext = new AutoApplyWorkflowGuidanceWelcomeViewModel(viewModel);
                        // The view model keeps a reference to the tour's view model so the two can
                        // interact.
                        viewModel.GuideTourViewModel = view2.DataContext as AutoApplyWorkflowGuidanceWelcomeViewModel;
                        new System.Windows.Interop.WindowInteropHelper(mw).EnsureHandle();
                        view2.Owner = mw;
                    }

                    // This blocks until the main window closes; the result is Succeeded whatever
                    // the user did there.
                    mw.ShowDialog();
                }
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                BaseCommand.Log(ex);
                return Result.Failed;
            }
        }
    }
}
