/*
 * Gives Revit commands a shared base: the constructor pulls services from the plugin's service
 * provider, and CanProceed gates a command run behind a version hook, an update check and a
 * sign-in attempt. CanProceed calls the overridable RevitVersionSupported first. It then resets
 * login data and refreshes version info before reading them, so the order of its steps matters.
 * Failures go to static helpers that log, report a metric and open an error report window.
 * CopyLink builds an unsent HTML mail as a file on disk and opens it with its associated program
 * or, failing that, the shell Open With dialog.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using ZenvatroPlugin;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Cache;
using SyvoVex.Services.Common;
using SyvoVex.Services.Common.Persistance;
using SyvoVex.Services.Wrappers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using SyvoVex.Views.Account;
using SyvoVex.Views.Common;
using SyvoVex.Views.ErrorReport;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Account;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.ErrorReport;
using SyvoVex.Views.Models.Common.Commands;

namespace SyvoVex
{
    /// <summary>
    /// Base for commands; subclasses reach the resolved services through the protected fields.
    /// </summary>
    public class BaseCommand
    {
        protected readonly IBraledorService _braledorService;
        protected readonly IConfigurationManager _configurationManager;
        protected readonly IScheduleProviderService _scheduleProviderService;
        protected readonly IPersistanceStorageService _persistanceStorageService;
        protected readonly IProcessWrapper _processWrapper;
        protected readonly IAuthService _authService;
        protected readonly IBraledorProjectsCache _braledorProjectsCache;
        protected readonly IUserPreferencesPersistanceService _userPreferencesPersistanceService;

        /// <summary>
        /// Resolves each service from the shared provider at construction, so the provider must be
        /// set up before any command is created. GetService returns null for an unregistered type,
        /// which leaves that field null.
        /// </summary>
        public BaseCommand()
        {
            _braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
            _configurationManager = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IConfigurationManager>();
            _scheduleProviderService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IScheduleProviderService>();
            _persistanceStorageService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IPersistanceStorageService>();
            _processWrapper = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IProcessWrapper>();
            _authService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IAuthService>();
            _braledorProjectsCache = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorProjectsCache>();
            _userPreferencesPersistanceService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IUserPreferencesPersistanceService>();
        }

        /// <summary>
        /// Hook for subclasses; the base accepts every version, and returning false makes
        /// CanProceed fail before any service is called.
        /// </summary>
        protected virtual bool RevitVersionSupported()
        {
            return true;
        }

        /// <summary>
        /// Builds a default one-button dialog whose OK closes the window passed as the command
        /// parameter, then leaves the comparison to the overload below.
        /// </summary>
        protected virtual bool WarnIfRevitVersionNotSupported(string currentVersion, string supportedVersion)
        {
            var model = new ZenvatroMessageWindowViewModel
            {
                RightButtonText = "OK",
                Header = "Not Supported",
                Message = $"The selected feature is no longer supported in Revit version {currentVersion}.",
                RightButtonCommand = new Command(objArg => (objArg as Window)?.Close())
            };

            return WarnIfRevitVersionNotSupported(model, currentVersion, supportedVersion);
        }

        protected bool WarnIfRevitVersionNotSupported(ZenvatroMessageWindowViewModel model, string currentVersion, string supportedVersion)
        {
            // System.Version compares part by part as numbers, so "9.0" < "10.0" holds where a
            // string compare would not; with "2022.1" against "2023.0" the dialog is shown and
            // false returned. Parse throws on text that is not a version.
            if (Version.Parse(currentVersion) < Version.Parse(supportedVersion))
            {
                ZenvatroMessageWindow.ShowDialog(model);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shown while a browser sign-in is pending; the dialog is modal, so CanProceed checks
        /// sign-in again only after the user closes it.
        /// </summary>
        private void ShowLoginInProgressMessage()
        {
            var view = new SignInView();
            var viewModel = new SignInViewModel(_braledorService, _authService);
            viewModel.LeftButtonText = "CLOSE";
            viewModel.RightButtonText = "RESTART SIGN-IN";
            viewModel.Message =
                "A browser window has been opened \nfor you to log into your Braledor\nAccount.\n\n" +
                "Once you've logged in, you'll be\nbrought back to this page.\n\n" +
                "If you prefer not to sign-in, you can\nsimply close this popup and continue.\n\n" +
                "If you can't find a browser window, use\nthe \"Restart sign-in\" button.";
            viewModel.Header = "Check Your Browser";
            view.DataContext = viewModel;
            view.ShowDialog();
        }

        /// <summary>
        /// Returns true only when the version hook passes, version info was fetched, no required
        /// update exists and the user ends up signed in.
        /// </summary>
        public bool CanProceed(Autodesk.Revit.ApplicationServices.Application app)
        {
            if (RevitVersionSupported())
            {
                // Login data is reset and version info refreshed before the checks below, so they
                // read fresh state for this run.
                _braledorService.ResetLoginData();
                ServiceManager.RefreshVersionInfo();
                Startup.NotifyOnUpdates(app);

                // A null versions list means the fetch failed; the command stops and the error
                // report opens.
                if (ServiceManager.VersionInfo.Versions == null)
                {
                    LoggerService.LogInfo("Versions list is null. An error occurred while communicating with Braledor.");
                    ShowReportWindow();

                    return false;
                }

                if (ServiceManager.RequiredUpdatesAvailable)
                {
                    ShowUpdateAvailableWarning();
                    return false;
                }

                // Sign-in escalates in steps: a silent refresh-token login first, then the
                // interactive browser prompt, with IsSignedIn checked again after each so later
                // steps are skipped once one succeeds.
                if (!_braledorService.IsSignedIn())
                {
                    _braledorService.LoginWithRefreshTokenOnly();
                }

                if (!_braledorService.IsSignedIn())
                {
                    ShowLoginInProgressMessage();
                }

                // Closing the sign-in prompt without logging in leaves the user signed out, which
                // stops the command here.
                if (!_braledorService.IsSignedIn())
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Modal dialog: CANCEL closes the window passed as parameter, while DOWNLOAD opens the
        /// installation guide page and leaves the dialog open.
        /// </summary>
        private void ShowUpdateAvailableWarning()
        {
            var commonWarning = new ZenvatroMessageWindow();
            var viewModel = new ZenvatroMessageWindowViewModel();
            viewModel.LeftButtonText = "CANCEL";
            viewModel.RightButtonText = "DOWNLOAD";
            viewModel.Message = "Download and install the latest version in order to proceed.";
            viewModel.Header = "Update Available";
            viewModel.LeftButtonCommand = new Command(o =>
            {
                (o as Window)?.Close();
            });
            viewModel.RightButtonCommand = new Command(_ =>
            {
                ProcessHelper.NavigateByUrl("https://support.example/hc/en-us/articles/4413210793748-Braledor-for-Revit-Plugin-Installation-Guide");
            });
            commonWarning.DataContext = viewModel;
            commonWarning.ShowDialog();
        }

        /// <summary>
        /// HTML body for the draft mail; quotes are doubled because this is a verbatim string, and
        /// the ampersand is written as an HTML entity.
        /// </summary>
        private static readonly string mailHtmlBody = @"
<html>
    <head></head>
    <body>
        <div>For your convenience, you can find the latest Braledor for Revit ReadMe &amp; Installation Guides below. <br /><br />
            <a href=""https://support.example/hc/en-us/articles/4413307804564"">Braledor Revit README</a> <br />
            <a href = ""https://support.example/hc/en-us/articles/4413210793748-Braledor-for-Revit-Plugin-Installation-Guide"" > Braledor Revit Installation Guide</a><br /><br />
                Sincerely,<br />
                <b>Braledor for Revit Team</b>
        </div>
    </body>
</html>";

        /// <summary>
        /// Copies a link to the clipboard, then makes a draft mail file: the message is written to
        /// disk instead of sent, the sender and recipient header lines are blanked, and the file is
        /// opened so a mail client can show it.
        /// </summary>
        public static void CopyLink()
        {
            Clipboard.SetDataObject("https://content.example/content/Braledor_Revit_README.html");
            MailMessage message = new MailMessage();
            message.From = new MailAddress("sender@mail.example", "Account2");
            message.To.Add(new MailAddress("recipient@mail.example", "Account1"));
            message.Subject = "Braledor for Revit ReadMe & Installation Guides";
            message.Body = mailHtmlBody;
            message.IsBodyHtml = true;

            message.Priority = MailPriority.Normal;
            // X-Unsent: 1 asks mail clients that honor it to open the file as an unsent draft
            // rather than a received message.
            message.Headers.Add("X-Unsent", "1");

            // A fresh GUID-named folder holds just this one message, so First() below finds it
            // without knowing the generated file name.
            var randomFolderPath = Path.Combine(RegistryService.UserDataFolderPath, Guid.NewGuid().ToString());
            Directory.CreateDirectory(randomFolderPath);

            // With SpecifiedPickupDirectory, Send writes the message as a file into the pickup
            // folder and opens no network connection.
            var smtp = new SmtpClient("smtp.example");
            smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
            smtp.PickupDirectoryLocation = randomFolderPath;
            smtp.Send(message);

            var emlFilePath = Directory.GetFiles(randomFolderPath).First();
            var emlContents = File.ReadAllLines(emlFilePath);
            var processedEmlContents = new List<string>();
            // Lines starting with X-Sender, X-Receiver, From or To keep only their header name, so
            // the draft opens with empty address fields; every other line is copied unchanged.
            foreach (var fileLine in emlContents)
            {
                if (fileLine.StartsWith("X-Sender:"))
                    processedEmlContents.Add("X-Sender:");
                else if (fileLine.StartsWith("X-Receiver:"))
                    processedEmlContents.Add("X-Receiver:");
                else if (fileLine.StartsWith("From:"))
                    processedEmlContents.Add("From:");
                else if (fileLine.StartsWith("To:"))
                    processedEmlContents.Add("To:");
                else
                    processedEmlContents.Add(fileLine);
            }

            // FileMode.Create truncates the file, so the edited lines fully replace the original
            // content.
            using (StreamWriter sw = new StreamWriter(new FileStream(emlFilePath, FileMode.Create)))
            {
                foreach (var processedLine in processedEmlContents)
                {
                    sw.WriteLine(processedLine);
                }
            }

            try
            {
                // Opens the file through its associated program; if that throws, the error is
                // logged and the shell Open With dialog is shown instead.
                ProcessHelper.NavigateByUrl(emlFilePath);
            }
            catch (Exception exe)
            {
                LoggerService.LogInfo("Process.Start failed");
                LoggerService.LogException(exe);

                // A zero handle gives the dialog no owner window; the flags let the user register
                // a handler and then run the file, and the returned result code is ignored.
                var myptr = IntPtr.Zero;
                tagOPENASINFO openInfo = new tagOPENASINFO();
                openInfo.cszFile = emlFilePath;
                openInfo.cszClass = string.Empty;
                openInfo.oaifInFlags = tagOPEN_AS_INFO_FLAGS.OAIF_ALLOW_REGISTRATION | tagOPEN_AS_INFO_FLAGS.OAIF_EXEC;
                SHOpenWithDialog(myptr, ref openInfo);
            }
        }

        /// <summary>
        /// Sequential Unicode layout matching the shell structure that SHOpenWithDialog takes by
        /// reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct tagOPENASINFO
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string cszFile;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string cszClass;
            [MarshalAs(UnmanagedType.I4)]
            public tagOPEN_AS_INFO_FLAGS oaifInFlags;
        }
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHOpenWithDialog(IntPtr hWndParent, ref tagOPENASINFO oOAI);

        //Handle Ghost Revit Window.
        [DllImport("user32.dll")]
        public static extern void DisableProcessWindowsGhosting();

        /// <summary>
        /// Flags combine with bitwise OR; CopyLink passes ALLOW_REGISTRATION with EXEC, that is 0x1
        /// | 0x4 = 0x5.
        /// </summary>
        [Flags]
        private enum tagOPEN_AS_INFO_FLAGS
        {
            OAIF_ALLOW_REGISTRATION = 0x00000001, // Show "Always" checkbox
            OAIF_REGISTER_EXT = 0x00000002, // Perform registration when user hits OK
            OAIF_EXEC = 0x00000004, // Execute file after registering
            OAIF_FORCE_REGISTRATION = 0x00000008, // Force the Always button on
            OAIF_HIDE_REGISTRATION = 0x00000020, // Hide the Always check box
            OAIF_URL_PROTOCOL = 0x00000040, // cszFile has no meaning, cszClass is the name of the URL protocol
            OAIF_FILE_IS_URI = 0x00000080, // the location pointed to by cszFile is a URI
        }

        /// <summary>
        /// Logs the exception, then tries to report a failure metric; the null-conditional calls
        /// skip that when the provider or service is missing, and any error from reporting is
        /// logged and swallowed so the user still sees a message.
        /// </summary>
        public static void Log(Exception e)
        {
            LoggerService.LogException(e);
            try
            {
                DependencyStorage.Instance.ZenvatroPluginServiceProvider?.GetService<IBraledorService>()?.LogCommandFailureMetric("Command", e);
            }
            catch (Exception metricsError)
            {
                LoggerService.LogException(metricsError);
            }

            // The app settings file tells an installed plugin that failed (error report window)
            // from one whose installation files are gone (plain message box).
            if (File.Exists(Constants.AppSettingsConfig))
                ShowReportWindow();
            else
                MessageBox.Show("We cannot find the plugin installation files. Check if the plugin was uninstalled by another user on this machine",
                                "Plugin cannot be found",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
        }

        /// <summary>
        /// Resolves the service on each call, so it works from static code; the report window is
        /// modal.
        /// </summary>
        public static void ShowReportWindow()
        {
            var braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
            new ErrorReportView()
            {
                DataContext = new ErrorReportViewModel(braledorService)
            }.ShowDialog();
        }

    }
}
