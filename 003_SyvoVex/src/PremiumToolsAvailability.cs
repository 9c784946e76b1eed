/*
 * Enables premium tools only when a valid active UI document exists and the service reports both
 * sign-in and premium status. The service is re-queried on each check.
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
    public class PremiumToolsAvailability : IExternalCommandAvailability
    {
        bool _isRevitPremium = false;

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            try
            {
                var braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
                // IsRevitPremium is called only after IsSignedIn returns true. A failure in either
                // call leaves the previously cached value in place.
                var isRevitPremium = braledorService.IsSignedIn() && braledorService.IsRevitPremium();
                if (_isRevitPremium != isRevitPremium)
                {
                    _isRevitPremium = isRevitPremium;
                }
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }

            return applicationData.IsValidActiveUIDocument() && _isRevitPremium;
        }
    }
}
