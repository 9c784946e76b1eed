/*
 * Decides availability for the schedule editor command. It needs a premium, signed-in user and an
 * active view. The premium result is looked up through the dependency container on each call and
 * saved in an instance field.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using System;

namespace SyvoVex.Commands.Availability
{
    public class ScheduleEditorAvailability : IExternalCommandAvailability
    {
        /// <summary>
        /// This flag starts false, so the command stays unavailable until a check succeeds. A
        /// failed check leaves the earlier value in place.
        /// </summary>
        private bool _isRevitPremium;
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // The premium status is kept in a flag, so the last known value is used when the check fails.
            try
            {
                var _braledorService = DependencyStorage.Instance.ZenvatroPluginServiceProvider.GetService<IBraledorService>();
                // IsRevitPremium is only called after IsSignedIn returns true, because && stops at
                // the first false.
                var isRevitPremium = _braledorService.IsSignedIn() && _braledorService.IsRevitPremium();
                if (_isRevitPremium != isRevitPremium)
                {
                    _isRevitPremium = isRevitPremium;
                }
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }

            return _isRevitPremium && applicationData.ActiveUIDocument != null &&
                applicationData.ActiveUIDocument.ActiveView != null &&
                (applicationData.ActiveUIDocument.ActiveView != null ||
                    applicationData.ActiveUIDocument.ActiveView is ViewSchedule);
        }
    }
}
