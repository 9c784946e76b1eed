/*
 * Enables a command only while the Braledor service reports a signed-in user. The service is
 * looked up from the shared provider on each availability check.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;

namespace SyvoVex
{
    public class CreateProjectAvailability : IExternalCommandAvailability
    {
        /// <summary>
        /// Keeps the last known result. If the lookup throws, the previous answer is returned
        /// rather than being reset to false.
        /// </summary>
        bool _isSignedIn = false;

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            try
            {
                var braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
                _isSignedIn = braledorService.IsSignedIn();
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }

            return _isSignedIn;
        }
    }
}
