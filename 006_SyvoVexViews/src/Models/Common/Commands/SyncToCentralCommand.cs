/*
 * Reminds the user to synchronize a workshared Revit document with central and coordinates what
 * runs after that choice. ShowSyncReminderWithStatus gets a SyncViewModel from GetSyncViewModel,
 * places it in a modal message window with a guidance window docked to its right, and reports
 * whether to continue and whether SYNC was chosen. PostCommand only queues Revit's own sync
 * command, so callers use RunAfterRevitSync to wait for the synchronized event on the same
 * document path, or for a cancellation decided by counting idle ticks. RunAfterRevitIdle defers a
 * continuation to the next Idling event. All continuations go through SafeInvoke, which logs
 * exceptions and swallows them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using SyvoVex.Services.Classes;
using SyvoVex.Models;
using SyvoVex.Services;
using Exception = System.Exception;
using SyvoVex.Views.Common;
using SyvoVex.Views.GuideTour;
using SyvoVex.Views.Models.GuideTour;

namespace SyvoVex.Views.Models.Common.Commands
{
    /// <summary>
    /// Command for binding in the UI; each settable input raises CanExecuteChanged so bound
    /// controls query CanExecute again.
    /// </summary>
    public class SyncToCentralCommand : ICommand
    {
        private IViewService _view = null;
        private Autodesk.Revit.DB.Document _doc = null;
        private string _header = null;
        
        public event EventHandler CanExecuteChanged;

        public IViewService View
        {
            get => _view;
            set
            {
                _view = value;
                OnUpdateView();
            }
        }

        public Autodesk.Revit.DB.Document Doc
        {
            get => _doc;
            set
            {
                _doc = value;
                OnUpdateView();
            }
        }

        /// <summary>
        /// Not part of CanExecute, so unlike the other properties its setter raises no
        /// CanExecuteChanged.
        /// </summary>
        public bool NeedReload { get; set; } = false;

        public string Header
        {
            get => _header;
            set
            {
                _header = value;
                OnUpdateView();
            }
        }

        private void OnUpdateView()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }

        public bool CanExecute(object parameter)
        {
            // A document that is not workshared has no central model, so the command stays
            // disabled for it, as it does while any input is still null.
            return View != null && Doc != null && Doc.IsWorkshared && Header != null;
        }

        public void Execute(object parameter)
        {
            // The parameter is ignored and the result of the reminder is dropped, so Execute only
            // shows the dialog and possibly queues the sync. No main window handle is passed, so
            // the dialog gets no native owner.
            var uiApp = GetUiApp();
            
            ShowSyncReminder(uiApp, Doc, NeedReload, Header);
        }

        /// <summary>
        /// Shows the sync reminder dialog and returns whether the workflow should continue.
        /// </summary>
        /// <param name="uiApp">UIApplication instance.</param>
        /// <param name="document">The document to check.</param>
        /// <param name="needReload">Whether the sync requires a reload after syncing.</param>
        /// <param name="header">The plugin/workflow name for the reminder message.</param>
        public static bool ShowSyncReminder(
            UIApplication uiApp,
            Autodesk.Revit.DB.Document document,
            bool needReload,
            string header,
            IntPtr mainWindowHandle = default,
            string skipButtonTooltipOverride = null)
        {
            // Keeps only the continue flag from the status tuple.
            return ShowSyncReminderWithStatus(uiApp, document, needReload, header, mainWindowHandle, skipButtonTooltipOverride).ContinueSavePublishing;
        }

        /// <summary>
        /// Shows the sync reminder and returns detailed results about continue/sync outcomes.
        /// </summary>
        public static (bool ContinueSavePublishing, bool SyncPosted) ShowSyncReminderWithStatus(
            UIApplication uiApp,
            Autodesk.Revit.DB.Document document,
            bool needReload,
            string header,
            IntPtr mainWindowHandle = default,
            string skipButtonTooltipOverride = null)
        {
            LoggerService.LogInfo($"SYNC REMINDER: ShowSyncReminder called. Header='{header}', NeedReload={needReload}, HasMainWindowHandle={mainWindowHandle != IntPtr.Zero}");

            // This service is only used by the sync command to show a warning if queuing the sync
            // throws.
            var viewService = new SyvoVex.Views.Common.ViewService();
            var syncModel = GetSyncViewModel(viewService, document, needReload, header, uiApp);

            // Only null keeps the default tooltip; an empty string still replaces it.
            if (skipButtonTooltipOverride != null)
            {
                syncModel.SkipButtonTooltipText = skipButtonTooltipOverride;
            }

            // The window's buttons forward their parameter unchanged to the view model's commands,
            // which close it as a Window. If a command is unset, the ?. means the click does
            // nothing.
            var windowModel = new ZenvatroMessageWindowViewModel
            {
                Header = "Synchronization Reminder",
                LeftButtonText = "SKIP",
                RightButtonText = "SYNC",
                LeftButtonCommand = new Command(o => syncModel.SkipCommand?.Execute(o)),
                RightButtonCommand = new Command(o => syncModel.SyncCommand?.Execute(o)),
                ContentViewModel = syncModel
            };

            var window = new SyvoVex.Views.Common.ZenvatroMessageWindow
            {
                DataContext = windowModel
            };
            
            // Set owner to Revit main window so dialog appears on top
            if (mainWindowHandle != IntPtr.Zero)
            {
                // Gives the WPF dialog a native Win32 owner so it stays above that window.
                var wih = new System.Windows.Interop.WindowInteropHelper(window);
                wih.Owner = mainWindowHandle;
            }

            // The guidance window is optional; any failure while building it is logged, the
            // reference is cleared, and the reminder still shows without it.
            GuideTourView guideTourView = null;
            try
            {
                guideTourView = new GuideTourView
                {
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    DataContext = new SyncReminderGuidanceViewModel()
                };

                // Docks the guide 8 units to the right of the dialog with the same top. For
                // example, Left 100 and Width 400 put the guide's Left at 508.
                EventHandler updatePosition = (_, _) =>
                {
                    guideTourView.Left = window.Left + window.Width + 8;
                    guideTourView.Top = window.Top;
                };

                // The guide follows both resizing and moving of the dialog.
                window.SizeChanged += (s, e) => updatePosition(s, e);
                window.LocationChanged += (s, e) => updatePosition(s, e);

                var windowHelper = new System.Windows.Interop.WindowInteropHelper(window);
                // WPF refuses as Owner a window that has no native handle yet; creating the handle
                // here lets the unshown dialog own the guide.
                windowHelper.EnsureHandle();
                guideTourView.Owner = window;

                // Sets the first position directly, because no size or location event may fire
                // before the dialog appears.
                updatePosition(window, EventArgs.Empty);
                // The guide is shown once the dialog has loaded, while ShowDialog is already
                // running.
                window.Loaded += (s, e) => guideTourView?.Show();
            }
            catch (Exception ex)
            {
                LoggerService.LogInfo($"Failed to create sync reminder guidance: {ex.Message}");
                guideTourView = null;
            }

            LoggerService.LogInfo("SYNC REMINDER: Showing ZenvatroMessageWindow dialog.");
            // Blocks until the dialog closes through SKIP, SYNC, X or Esc.
            window.ShowDialog();

            // If the window is closed without pressing a button (e.g., X or Esc), treat it as SKIP so the workflow continues.
            if (!syncModel.SyncRequested && !syncModel.NextStep)
            {
                syncModel.NextStep = true;
                LoggerService.LogInfo("SYNC REMINDER: Closed without button selection; continuing workflow without posting sync.");
            }

            // SyncRequested is set as soon as SYNC is pressed, before PostCommand is tried, so
            // this reports the user's choice.
            bool syncPosted = syncModel.SyncRequested;
            LoggerService.LogInfo($"SYNC REMINDER: Dialog closed. NextStep={syncModel.NextStep}, SyncRequested={syncModel.SyncRequested}, SyncPosted={syncPosted}");
            // For example, SYNC gives (true, true), and SKIP or closing the window gives (true,
            // false).
            return (syncModel.NextStep, syncPosted);
        }

        /// <summary>
        /// Schedules <paramref name="onContinue"/> to run on the next Revit
        /// <see cref="UIApplication.Idling"/> event.
        ///
        /// If <paramref name="application"/> is null, <paramref name="onContinue"/>
        /// is executed synchronously.
        /// </summary>
        public static void RunAfterRevitIdle(UIApplication application, Action onContinue)
        {
            // With no continuation there is nothing to schedule, so nothing is subscribed.
            if (onContinue == null)
            {
                LoggerService.LogInfo("SYNC IDLE: RunAfterRevitIdle called with null onContinue; returning.");
                return;
            }

            if (application == null)
            {
                LoggerService.LogInfo("SYNC IDLE: UIApplication is null; running continuation synchronously.");
                SafeInvoke(onContinue);
                return;
            }

            LoggerService.LogInfo("SYNC IDLE: Subscribing one-shot Idling handler.");
            EventHandler<IdlingEventArgs> handler = null;
            // The handler variable is declared first so the lambda can refer to itself. It
            // detaches before it calls the continuation, so it runs once even though Idling fires
            // over and over.
            handler = (_, _) =>
            {
                LoggerService.LogInfo("SYNC IDLE: Idling event fired; unsubscribing and invoking continuation.");
                try { application.Idling -= handler; }
                catch (Exception ex) { LoggerService.LogInfo($"SYNC IDLE: Failed to unsubscribe from Idling: {ex.Message}"); }
                SafeInvoke(onContinue);
            };

            try
            {
                application.Idling += handler;
                LoggerService.LogInfo("SYNC IDLE: Successfully subscribed to Idling.");
            }
            catch (Exception ex)
            {
                // If Idling can't be subscribed, the continuation still runs, only without
                // waiting.
                LoggerService.LogInfo($"SYNC IDLE: Failed to subscribe to Idling, running continuation synchronously: {ex.Message}");
                SafeInvoke(onContinue);
            }
        }

        /// <summary>
        /// Runs <paramref name="onContinue"/> on the next Revit
        /// <see cref="UIApplication.Idling"/> tick after the document
        /// (matched by its path name) has been synchronized with central.
        ///
        /// If no sync completes after the sync dialog was seen, or no sync
        /// dialog or sync start is detected within a number of idle ticks,
        /// <paramref name="onCancelled"/> is invoked instead.
        /// </summary>
        public static void RunAfterRevitSync(
            UIApplication application,
            Autodesk.Revit.DB.Document document,
            Action onContinue,
            Action onCancelled = null)
        {
            LoggerService.LogInfo("SYNC WAIT: RunAfterRevitSync called.");

            if (onContinue == null)
            {
                LoggerService.LogInfo("SYNC WAIT: onContinue is null; returning.");
                return;
            }

            // Sync events come from the Application, while dialog and idling events come from the
            // UIApplication, so both are needed.
            Autodesk.Revit.ApplicationServices.Application ctrlApp = application?.Application;
            if (application == null || ctrlApp == null || document == null)
            {
                LoggerService.LogInfo("SYNC WAIT: UIApplication/Document is null; running continuation synchronously.");
                SafeInvoke(onContinue);
                return;
            }

            // The path is read once, up front, and used to tell this document's sync apart from
            // another open document's. An empty path turns off that filter.
            var ownerPath = TryGetPathName(document);
            LoggerService.LogInfo(
                $"SYNC WAIT: Watching for sync on document path='{ownerPath}'. HasOnCancelled={onCancelled != null}");

            // Tracking state for the idle-based timeout.
            var completed = false;
            // Shared by the four handlers below; since every handler runs on Revit's UI thread,
            // plain locals are enough.
            var syncDialogSeen = false;
            var syncStarted = false;
            var idleAfterDialogClosed = 0;
            var totalIdleTicks = 0;

            EventHandler<DocumentSynchronizedWithCentralEventArgs>           onSynced       = null;
            EventHandler<DocumentSynchronizingWithCentralEventArgs>        onSyncing      = null;
            EventHandler<DialogBoxShowingEventArgs>                        onDialogShowing = null;
            EventHandler<IdlingEventArgs>                                  onIdling       = null;

            // Closes over the handler variables, so it removes whichever of them were already
            // assigned and subscribed. Errors while detaching are ignored so cleanup never throws.
            Action unsubscribeAll = () =>
            {
                try
                {
                    ctrlApp.DocumentSynchronizedWithCentral -= onSynced;
                    ctrlApp.DocumentSynchronizingWithCentral -= onSyncing;
                    application.DialogBoxShowing -= onDialogShowing;
                    application.Idling -= onIdling;
                }
                catch (Exception) { }
            };

            // Marks that Revit actually began a sync, which switches the idle logic from the hard
            // timeout to the short cancel window.
            onSyncing = (_, _) =>
            {
                LoggerService.LogInfo("SYNC WAIT: DocumentSynchronizingWithCentral fired. Sync has started.");
                syncStarted = true;
            };

            onSynced = (_, args) =>
            {
                LoggerService.LogInfo($"SYNC WAIT: DocumentSynchronizedWithCentral fired. completed={completed}");
                // Guards against a late event after the wait has already ended through success or
                // cancellation.
                if (completed) return;

                // The synced document counts as ours when either path is empty; only two non-empty
                // paths that differ are rejected, compared without regard to case.
                if (!string.IsNullOrEmpty(ownerPath))
                {
                    var syncedPath = TryGetPathName(args.Document);
                    LoggerService.LogInfo($"SYNC WAIT: Comparing paths. OwnerPath='{ownerPath}', SyncedPath='{syncedPath}'");
                    if (!string.IsNullOrEmpty(syncedPath) &&
                        !string.Equals(syncedPath, ownerPath, StringComparison.OrdinalIgnoreCase))
                    {
                        LoggerService.LogInfo("SYNC WAIT: Different document synchronized; still waiting for ours.");
                        return;
                    }
                }

                // Flagged before unsubscribing so that any event still in flight returns at once.
                completed = true;
                unsubscribeAll();
                LoggerService.LogInfo("SYNC WAIT: Our document synchronized successfully. Deferring continuation to next Idling tick.");

                // Defer the continuation to the next Idling tick.
                RunAfterRevitIdle(application, onContinue);
            };

            onDialogShowing = (_, args) =>
            {
                // Dialog ids are matched by substring, so any id containing either fragment marks
                // the sync dialog as seen.
                var dialogId = args?.DialogId;
                LoggerService.LogInfo($"SYNC WAIT: DialogBoxShowing fired. DialogId='{dialogId}'");
                if (!string.IsNullOrEmpty(dialogId) &&
                    (dialogId.IndexOf("Synchroniz", StringComparison.OrdinalIgnoreCase) >= 0 ||
                     dialogId.IndexOf("SaveToCentral", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    syncDialogSeen = true;
                    LoggerService.LogInfo("SYNC WAIT: Sync dialog detected as showing.");
                }
            };

            // Each idle tick either counts toward a cancel or toward the hard timeout; a
            // synchronized event for our document ends the wait first.
            onIdling = (_, _) =>
            {
                if (completed) return;
                totalIdleTicks++;

                // Once the dialog or a sync start has been seen, the second idle tick without a
                // synchronized event means cancellation. For example, dialog seen, then tick one
                // gives a count of 1 and returns, and tick two gives 2 and cancels.
                if (syncDialogSeen || syncStarted)
                {
                    // Require two idle ticks before declaring a cancel.
                    idleAfterDialogClosed++;
                    LoggerService.LogInfo($"SYNC WAIT: Idling tick after sync dialog closed. idleAfterDialogClosed={idleAfterDialogClosed}, syncStarted={syncStarted}");
                    if (idleAfterDialogClosed < 2) return;

                    completed = true;
                    unsubscribeAll();
                    LoggerService.LogInfo("SYNC WAIT: Sync dialog closed without committing a sync; treating as cancellation.");
                    if (onCancelled != null)
                    {
                        LoggerService.LogInfo("SYNC WAIT: Invoking onCancelled callback.");
                        SafeInvoke(onCancelled);
                    }
                    else
                    {
                        LoggerService.LogInfo("SYNC WAIT: No onCancelled callback provided; workflow silently aborted.");
                    }
                    return;
                }

                // Hard timeout: if no sync dialog or sync start has been observed
                // within N idle ticks, fall back to the cancellation callback.
                const int maxIdleTicksWithoutDialog = 10;
                // Reached only while neither flag is set. For example, ticks 1 to 9 pass quietly
                // and tick 10 cancels. The count includes every tick since subscribing.
                if (totalIdleTicks >= maxIdleTicksWithoutDialog)
                {
                    completed = true;
                    unsubscribeAll();
                    LoggerService.LogInfo($"SYNC WAIT: Reached {maxIdleTicksWithoutDialog} idle ticks without detecting sync dialog or sync start. Treating as no-sync (fallback cancellation).");
                    if (onCancelled != null)
                    {
                        LoggerService.LogInfo("SYNC WAIT: Invoking onCancelled callback (fallback).");
                        SafeInvoke(onCancelled);
                    }
                    else
                    {
                        LoggerService.LogInfo("SYNC WAIT: No onCancelled callback provided; workflow silently aborted (fallback).");
                    }
                }
            };

            // If any subscription throws, unsubscribeAll removes those already added, and the
            // continuation runs at once instead of being lost.
            try
            {
                ctrlApp.DocumentSynchronizedWithCentral += onSynced;
                ctrlApp.DocumentSynchronizingWithCentral += onSyncing;
                application.DialogBoxShowing += onDialogShowing;
                application.Idling += onIdling;
                LoggerService.LogInfo("SYNC WAIT: Successfully subscribed to DocumentSynchronizedWithCentral, DocumentSynchronizingWithCentral, DialogBoxShowing, and Idling. Now waiting for sync to complete.");
            }
            catch (Exception ex)
            {
                LoggerService.LogInfo($"SYNC WAIT: Failed to subscribe, running continuation synchronously: {ex.Message}");
                unsubscribeAll();
                SafeInvoke(onContinue);
            }
        }

        /// <summary>
        /// PathName can throw on a document in a bad state; that case and a null document both give
        /// null, which turns off the path filter.
        /// </summary>
        private static string TryGetPathName(Autodesk.Revit.DB.Document document)
        {
            try { return document?.PathName; }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Used for every continuation and cancel callback so an exception never escapes into
        /// Revit's event dispatch; the message and stack trace go to the log. Callers check the
        /// action for null first.
        /// </summary>
        private static void SafeInvoke(Action action)
        {
            try
            {
                LoggerService.LogInfo("SYNC INVOKE: Invoking continuation action.");
                action.Invoke();
                LoggerService.LogInfo("SYNC INVOKE: Continuation action completed successfully.");
            }
            catch (Exception ex)
            {
                LoggerService.LogInfo($"SYNC INVOKE: Continuation action threw: {ex.Message}\n{ex.StackTrace}");
            }
        }

        private UIApplication GetUiApp()
        {
            // Instance commands take the application from the shared service rather than from a
            // caller.
            return SyvoVex.Services.RevitService.Application;
        }

        /// <summary>
        /// Creates the view model for the sync reminder UI.
        /// </summary>
        /// <param name="viewService">The ViewService instance.</param>
        /// <param name="document">The document to check for sync.</param>
        /// <param name="needReload">Whether the sync requires a reload after syncing.</param>
        /// <param name="uiApp">UIApplication instance for command posting.</param>
        /// <returns>The SyncViewModel instance.</returns>
        public static SyncViewModel GetSyncViewModel(IViewService viewService, Autodesk.Revit.DB.Document document, bool needReload, string header, UIApplication uiApp = null)
        {
            // With no saved settings the reminder counts as enabled, so DoNotShowThisOptionAgain
            // starts as false.
            var settings = Services.Classes.SettingsManager.Get(document);
            var syncModel = new SyncViewModel(null, header, needReload)
            {
                SkipButtonTooltipText = "Select the Braledor Project",
                SyncButtonTooltipText = "Synchronize Now",
                DoNotShowThisOptionAgain = !(settings?.ReminderSettings.ShowSyncReminder ?? true)
            };

            // The flags are set before the window closes and before anything is queued, so
            // ShowSyncReminderWithStatus sees the choice even if a later step throws.
            syncModel.SyncCommand = new Command(parentWindow =>
            {
                try
                {
                    Services.LoggerService.LogInfo("Sync process started.");

                    syncModel.NextStep = true;
                    syncModel.SyncRequested = true;

                    (parentWindow as Window)?.Close();

                    // A caller-supplied application wins; the shared service is the fallback.
                    var application = uiApp ?? Services.RevitService.Application;
                    if (application != null)
                    {
                        // This postable command opens Revit's synchronize dialog instead of
                        // syncing silently, which is the dialog RunAfterRevitSync watches for. It
                        // runs only after control returns to Revit.
                        var commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.SynchronizeAndModifySettings);
                        if (commandId != null && application.CanPostCommand(commandId))
                        {
                            application.PostCommand(commandId);
                        }
                        else
                        {
                            Services.LoggerService.LogInfo("SynchronizeAndModifySettings command is not currently postable.");
                        }
                    }
                    else
                    {
                        Services.LoggerService.LogInfo("UIApplication is not available; skipping PostCommand.");
                    }
                }
                catch (Exception exception)
                {
                    // A failure is logged and shown as a warning with a NEXT button, but the flags
                    // stay set, so the caller still sees SYNC as chosen.
                    Services.LoggerService.LogInfo($"Sync Error: {exception.Message}");

                    var errorViewModel = new ZenvatroMessageWindowViewModel
                    {
                        RightButtonText = "NEXT",
                        Message = exception.Message,
                        Header = "Synchronize Error",
                        RightButtonCommand = new Command(w => (w as Window)?.Close())
                    };
                    viewService.ShowWarning(errorViewModel, parentWindow as Window);
                }
            });

            // Skip sets only NextStep, so the caller continues without waiting for a sync.
            syncModel.SkipCommand = new Command(parentWindow =>
            {
                (parentWindow as Window)?.Close();
                syncModel.NextStep = true;
                Services.LoggerService.LogInfo("Sync process skipped.");
            });

            // Each toggle of the checkbox is saved at once. Settings are read again just before
            // saving so the write starts from the current stored values, not the copy loaded when
            // the dialog opened.
            syncModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(syncModel.DoNotShowThisOptionAgain))
                {
                    settings = SettingsManager.Get(document);
                    settings.ReminderSettings.ShowSyncReminder = !syncModel.DoNotShowThisOptionAgain;
                    SettingsManager.Save(settings, document);
                }
            };

            return syncModel;
        }
    }
}
