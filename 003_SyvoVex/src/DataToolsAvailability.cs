/*
 * Enables data tools whenever Revit has a valid active UI document. Each availability check also
 * refreshes the ribbon icons when the sign-in state or the dark-theme flag has changed.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes.Extensions;

namespace SyvoVex
{
    public class DataToolsAvailability : IExternalCommandAvailability
    {
        /// <summary>
        /// Holds the last sign-in state this instance saw. Because it starts at false, the first
        /// signed-in check triggers an icon update.
        /// </summary>
        bool _isSignedIn = false;

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            try
            {
                var braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
                var isSignedIn = braledorService.IsSignedIn();
                if (_isSignedIn != isSignedIn)
                {
                    Startup.UpdateAllButtonIcons(applicationData, isSignedIn);
                    _isSignedIn = isSignedIn;
                }

                // Check if the Revit version is greater than or equal to 2024
                bool isTaskDialogDefaultIcon = int.Parse(applicationData.Application.VersionNumber) >= 2024 && UIThemeManager.CurrentTheme == UITheme.Dark;
                // The flag is true only for Revit 2024 or later in the dark theme; for example,
                // version 2023 in dark gives false. A change flips the shared Startup flag and
                // redraws the icons, so one call can redraw twice.
                if (isTaskDialogDefaultIcon != Startup.IsCurrentDark)
                {
                    Startup.IsCurrentDark = !Startup.IsCurrentDark;
                    Startup.UpdateAllButtonIcons(applicationData, isSignedIn);
                }
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }

            // Sign-in and theme only affect the icons; the result depends solely on the active
            // document.
            return applicationData.IsValidActiveUIDocument();
        }
    }
}
