/*
 * Runs the room-to-door renumbering (RDR) command. First it checks host version support and that
 * the active view, or any view placed on an active sheet, holds doors. If the active view is a
 * sheet, the user is asked to open a plan first, and the user may also choose to sync with
 * central. The window work sits in one delegate, so it runs either at once or after the sync. That
 * delegate builds the RDR window with its view model and, when the settings ask for it, a guide
 * tour window docked to the window's right edge. Errors are logged and reported as Failed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views;
using SyvoVex.Views.GuideTour;
using SyvoVex.Views.PlanTools;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Common.Commands;
using SyvoVex.Views.Models.PlanTools;
using SyvoVex.Views.Models.GuideTour.RDR;
using SyvoVex.Views.Models.GuideTourSettings;
using RDN;

namespace SyvoVex.Commands;

/// <summary>
/// Read-only mode: Execute itself cannot start transactions on the document.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
[Regeneration(RegenerationOption.Manual)]
public class RenumberDoorsCommand : IExternalCommand
{
    /// <summary>
    /// Resolved when the command is created. It is used by the window-closed handler and handed to
    /// the view model, while Execute resolves its own instance for the other calls.
    /// </summary>
    protected readonly IBraledorService _braledorService;

    public RenumberDoorsCommand()
    {
        _braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
    }

    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            var braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
            var configurationManager = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IConfigurationManager>();

            // Taken first so that the dialogs below can be owned by the host's main window.
            var mainWindowHandle = CommandHelper.GetMainWindowHandleForCommand(commandData);
            braledorService.LogCommandStartExecutionMetric("RDR");

            // An unsupported version ends as Cancelled, after the start metric has already been
            // logged.
            if (!Startup.IsCurrentRevitVersionSupported()) { return Result.Cancelled; }
            LoggerService.LogInfo("RDR: execution started");
            CommandHelper.WarnIfOldVersionDetected();

            // Get the active document from command data
            var document = commandData.Application.ActiveUIDocument?.Document;
            var selectedViews = new List<View>();
            // Add active view
            selectedViews.Add(commandData.Application.ActiveUIDocument.ActiveView);

            // On a sheet, the view of each placed viewport is checked too, so doors that appear
            // only in the sheet's plans still count.
            if (commandData.Application.ActiveUIDocument.ActiveView is ViewSheet currentViewSheet)
            {
                var viewports = currentViewSheet.GetAllViewports();
                var viewIds = viewports.Select(obj => document.GetElement(obj) as Viewport).Select(viewport => viewport.ViewId);
                var views = viewIds.Select(vid => document.GetElement(vid) as View);

                foreach (var itemView in views)
                {
                    selectedViews.Add(itemView);
                }
            }

            var isHasDoorsInView = false;
            foreach (var itemView in selectedViews)
            {
                // The || short-circuits, so once one view has doors, no collector is built for the
                // remaining views.
                isHasDoorsInView = isHasDoorsInView ||
                                    new FilteredElementCollector(document, itemView.Id)
                                                    .OfClass(typeof(FamilyInstance))
                                                    .OfCategory(BuiltInCategory.OST_Doors).Any();
            }

            // Returning Cancelled here means no window is opened when none of the views shows a
            // door.
            if (!isHasDoorsInView)
            {
                MessageBox.Show("No door components are found in this view.");
                return Result.Cancelled;
            }

            // Disable ghosting for alert message windows.
            BaseCommand.DisableProcessWindowsGhosting();

            // Open plan view if current view is sheet.
            var currentUiDocument = commandData.Application.ActiveUIDocument;
            if (currentUiDocument?.ActiveView is ViewSheet)
            {
                var viewModel = new OpenPlanViewModel(currentUiDocument);
                var viewControl = new OpenPlanWindow()
                {
                    DataContext = viewModel
                };
                // Sets the native owner handle so the dialog stays above the host; here it is the
                // process main window handle, not mainWindowHandle.
                var dialog = new WindowInteropHelper(viewControl)
                {
                    Owner = Process.GetCurrentProcess().MainWindowHandle
                };
                viewControl.ShowDialog();

                // If there is no chosen view, stop here
                if (currentUiDocument?.ActiveView is ViewSheet)
                {
                    return Result.Succeeded;
                }
            }

            GuideTourView guideTourView = null;
            // Null means the user cancelled the prompt; otherwise the value says whether to sync
            // before opening the window.
            var syncToCentral = CommandHelper.TryPromptSyncIfNeeded(commandData, document, "Room to Door Renumbering", mainWindowHandle);
            if (!syncToCentral.HasValue)
            {
                // Cancel flow: do not run or load RDR.
                return Result.Succeeded;
            }

            var shouldSyncToCentral = syncToCentral.Value;
            // guideTourView is captured from the enclosing scope, so if the delegate runs twice,
            // the tour window created on the first run is reused.
            Action executeRdr = () =>
            {
                var rdrWindow = new MainWindow();
                // The duration is always logged as 0, whatever time the window was open.
                rdrWindow.Closed += (s, e) => this._braledorService.LogCommandDurationMetric("RDR", 0);

                if (guideTourView is null && GuideTourSettings.Default.IsShowGuideTourOnRDRView == true)
                {
                    guideTourView = new GuideTourView();
                    guideTourView.WindowStartupLocation = WindowStartupLocation.Manual;
                }

                if (GuideTourSettings.Default.IsShowGuideTourOnRDRView == true)
                {
                    // The initial 510 offset is replaced as soon as the window is resized or
                    // moved. Example: Left 100 and Width 600 put the tour at Left 708, just beyond
                    // the right edge.
                    guideTourView.Left = rdrWindow.Left + 510;
                    guideTourView.Top = rdrWindow.Top;
                    rdrWindow.SizeChanged += (sender, args) =>
                    {
                        var window = sender as Window;
                        guideTourView.Left = window.Left + window.Width + 8;
                        guideTourView.Top = window.Top;
                    };
                    rdrWindow.LocationChanged += (sender, args) =>
                    {
                        var window = sender as Window;
                        guideTourView.Left = window.Left + window.Width + 8;
                        guideTourView.Top = window.Top;
                    };
                }

                // The view model gets true only when the user is both signed in and premium.
                var isSignedIn = braledorService.IsSignedIn() && braledorService.IsRevitPremium();
                // The using block disposes the view model only after ShowDialog returns, that is,
                // after the window has closed.
                using (var viewModel = new RDNViewModel(commandData.Application, rdrWindow, configurationManager, isSignedIn, _braledorService))
                {
                    viewModel.CloseButtonCommand = new Command(
                        o =>
                        {
                            // The window closes only after the user confirms; declining leaves the
                            // session open.
                            if (IsUserApproveCancelation(rdrWindow))
                            {
                                (o as Window)?.Close();
                            }
                        },
                        null);

                    rdrWindow.DataContext = viewModel;

                    var dialog = new WindowInteropHelper(rdrWindow)
                    {
                        Owner = mainWindowHandle
                    };

                    if (GuideTourSettings.Default.IsShowGuideTourOnRDRView == true)
                    {
                        guideTourView.DataContext = new AutoApplyWorkflowGuidanceWelcomeViewModel(viewModel);
                        viewModel.GuideTourViewModel = guideTourView.DataContext as AutoApplyWorkflowGuidanceWelcomeViewModel;

                        // Set the owner of this window to be the window handle of guide tour window
                        var dialogGuideTourDialog = new WindowInteropHelper(rdrWindow);
                        // Forces the RDR window to create its native handle before it becomes the
                        // WPF owner of the tour window, which then stays above it and closes with
                        // it.
                        dialogGuideTourDialog.EnsureHandle();
                        guideTourView.Owner = rdrWindow;
                    }

                    rdrWindow.ShowDialog();
                }
            };

            if (shouldSyncToCentral)
            {
                // The same delegate is passed for both callbacks, so the window opens after the
                // sync whichever callback is taken.
                SyncToCentralCommand.RunAfterRevitSync(
                    commandData.Application,
                    document,
                    executeRdr,
                    executeRdr);
            }
            else
            {
                executeRdr();
            }
            // Reached once the window has closed, or once the run has been handed to the sync.
            return Result.Succeeded;

        }
        catch (Exception ex)
        {
            BaseCommand.Log(ex);
            return Result.Failed;
        }
    }

    /// <summary>
    /// Returns true only when the user confirms cancelling in the shared confirmation dialog.
    /// </summary>
    private bool IsUserApproveCancelation(Window parentWindow)
    {
        return Views.Common.WindowConfirmDialogHelper.IsUserApproveCancelation(
            parentWindow,
            "Cancel RDR Process",
            "Would you like to cancel the room to door renumbering process and close the session?");
    }
}
