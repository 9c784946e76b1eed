/*
 * Reports availability from one static flag shared by all instances, ignoring the application data
 * and the selected categories.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;

namespace SyvoVex
{
    public class GuideTourAvailability : IExternalCommandAvailability
    {
        static bool _isGuideTourAvailable = false;

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return _isGuideTourAvailable;
        }
    }
}
