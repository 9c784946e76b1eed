/*
 * Static helpers for Revit commands: a reflection property read, main window handle lookup,
 * dialogs about leftover older installations and premium activation, and a sync-to-central prompt
 * gate for workshared documents. The two dialog helpers catch and log every exception, so a
 * failure in them does not stop the caller. TryPromptSyncIfNeeded asks NeedSync first, then hands
 * off to the sync reminder and folds its two results into a nullable bool.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes;
using SyvoVex.Views.Account;
using SyvoVex.Views.Common;
using SyvoVex.Views.Import.Children;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Account;
using SyvoVex.Views.Models.Common;
using System.Windows;
using SyvoVex.Views.Models.Common.Commands;

namespace SyvoVex
{
    internal static class CommandHelper
    {
        /// <summary>
        /// Reads a public instance property by name; throws if src is null or no such property
        /// exists, since GetProperty then returns null.
        /// </summary>
        public static object GetPropValue(object src, string propName)
        {
            return src.GetType().GetProperty(propName).GetValue(src, null);
        }

        
        public static IntPtr GetMainWindowHandleForCommand(ExternalCommandData commandData)
        {
            var mainWindowHandle = IntPtr.Zero;
            if (Version.Parse(ServiceManager.RevitBuildVersion) < Version.Parse("19.0.0.1"))
            {
                mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            }
            else
            {
                // This is a code that uses reflection to access the Revit API.
                mainWindowHandle = (IntPtr)GetPropValue(commandData.Application, "MainWindowHandle");
            }

            return mainWindowHandle;
        }

        /// <summary>
        /// Shows the conflict dialog only when an older user installation is found; just the first
        /// found version is logged, and the single CANCEL button is wired to the view model's close
        /// command.
        /// </summary>
        internal static void WarnIfOldVersionDetected()
        {
            try
            {
                var previousInstallations = PluginVersionService.DetectOldUserInstallations();
                if (previousInstallations.Any())
                {
                    LoggerService.LogInfo($"Older version of the Braledor4Revit plugin has been detected. Version: {previousInstallations.First().Version}");
                    var messageWindow = new ZenvatroMessageWindowViewModel
                    {
                        Header = $"Previous installation of"+Environment.NewLine+"Braledor detected", 
                        RightButtonText = "CANCEL", 
                        LeftButtonText = null, 
                        IsLeftButtonOutlineEnabled = false, 
                        IsRightButtonEnabled = true,
                        Content = new LearnMoreExternalMessageControl
                        {
                            Text = "An installation/update conflict may"+Environment.NewLine+"have occured during the latest"+Environment.NewLine+"update." ,
                            ExternalHyperlink = "https://support.example/hc/en-us/articles/5581555138964-Braledor-for-Revit-Message-Previous-installation-of-Braledor-detected-"
                        }
                    };
                    messageWindow.RightButtonCommand = messageWindow.CloseCommand;
                    ZenvatroMessageWindow.ShowDialog(messageWindow);
                }
            }
            catch (Exception e)
            {
                LoggerService.LogException(e);
            }
        }

        /// <summary>
        /// Shows the activation dialog only if the user is signed in, has premium and the reminder
        /// config has PremiumAcknowledgment set; the config is loaded only after both service
        /// checks pass.
        /// </summary>
        public static void ShowPremiumAcknowledged()
        {
            try
            {
                var braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();

                if (braledorService.IsSignedIn())
                {
                    if (braledorService.IsRevitPremium())
                    {
                        var reminderConfig = ReminderConfigFile.LoadConfig(Constants.ReminderConfig, null);

                        if (reminderConfig.PremiumAcknowledgment)
                        {
                            var model = new PremiumActivatedViewModel { Acknowledged = true };
                            var messageWindow = new ZenvatroMessageWindowViewModel
                            {
                                RightButtonText = "CONTINUE",
                                Header = "Premium features\nactivated!",
                                Content = new PremiumActivatedControl { DataContext = model },
                                RightButtonCommand = new Command(objArg => (objArg as Window)?.Close())
                            };
                            ZenvatroMessageWindow.ShowDialog(messageWindow);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerService.LogException(e);
            }
        }

        /// <summary>
        /// True only for workshared documents whose settings enable the sync reminder; if either
        /// check fails it returns false.
        /// </summary>
        public static bool NeedSync(Document document)
        {
            var revitDocService = new RevitDocService(document);
            SettingsManagerModel settings = SettingsManager.Get(document);

            if (!revitDocService.IsWorkshared() || !settings.ReminderSettings.ShowSyncReminder)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when no sync is needed, null when the reminder reports no token source was
        /// created, and otherwise the reminder's canSynch value, so callers must tell false from
        /// null.
        /// </summary>
        public static bool? TryPromptSyncIfNeeded(
            ExternalCommandData commandData,
            Document document,
            string header,
            IntPtr mainWindowHandle = default,
            string skipButtonTooltipOverride = null,
            bool needReload = true)
        {
            if (!NeedSync(document))
            {
                return false;
            }

            LoggerService.LogInfo("Asking to Sync model");
            var (tokenSourceCreated, canSynch) = SyncToCentralCommand.ShowSyncReminderWithStatus(
                commandData.Application,
                document,
                needReload: needReload,
                header,
                mainWindowHandle,
                skipButtonTooltipOverride);
            return tokenSourceCreated ? (bool?)canSynch : null;
        }
    }
}
