/*
 * Enables the schedule editor under the same premium rule as the premium tools, and also requires
 * an active view.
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
    public class ScheduleEditorAvailability : IExternalCommandAvailability
    {
        bool _isRevitPremium = false;
    
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            var braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
            try
            {
                // A signed-out user counts as not premium without IsRevitPremium being called. On
                // an exception, the value cached by the previous check stands.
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
            // The && chain stops at the first false, so ActiveUIDocument is read only after the
            // premium and document checks pass. Once ActiveView is non-null, any view type
            // satisfies the last clause.
            return _isRevitPremium && applicationData.IsValidActiveUIDocument() && applicationData.ActiveUIDocument.ActiveView != null && (applicationData.ActiveUIDocument.ActiveView != null || applicationData.ActiveUIDocument.ActiveView is ViewSchedule);
        }
    }
}
