using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.Revit.DB;
using SyvoVex.Services.Common;
using SyvoVex.Services.Send;

namespace SyvoVex.Services;

/// <summary>
/// Provides a service for filtering Revit elements based on given schedule.
/// </summary>
public static class FilteringService
{
    /// <summary>
    /// How often to check for cancellation during the element iteration loop.
    /// </summary>
    private const int CancellationCheckInterval = 50;
    
    /// <summary>
    /// Gets the filtered elements based on the provided schedule and returns a collection of family instances.
    /// </summary>
    /// <param name="instance">The Revit link instance.</param>
    /// <param name="schedule">The schedule to filter elements on.</param>
    /// <returns>A list of FamilyInstance objects.</returns>
    public static IList<FamilyInstance> GetFilteredElements(RevitLinkInstance instance, ViewSchedule schedule, CancellationToken cancellationToken = default)
    {
        var unfilteredFeis = new FilteredElementCollector(instance.GetLinkDocument())
            .OfCategory((BuiltInCategory) RevitApiHelper.GetIntValue(schedule.Definition.CategoryId))
            .OfClass(typeof(FamilyInstance))
            .Cast<FamilyInstance>()
            .Where(familyInstance => familyInstance.SuperComponent == null || 
                                     RevitApiHelper.GetIntValue(familyInstance.SuperComponent.Category.Id) !=
                                     RevitApiHelper.GetIntValue(schedule.Definition.CategoryId))
            .Where(f => f?.get_BoundingBox(null) != null)
            .ToList();
        
        var phasePairs = new List<Tuple<string, string>>();
        if (typeof(RevitLinkType).Assembly.GetName().Version < Version.Parse("19.0.0.0"))
        {
            phasePairs = ElementFilter.GetPhasePairs(schedule);
        }

        var filteredElements = new List<FamilyInstance>();

        // Check cancellation inside the filtering loop so long-running RFA filtering can be interrupted quickly.
        for (var i = 0; i < unfilteredFeis.Count; i++)
        {
            if (i % CancellationCheckInterval == 0 && cancellationToken.IsCancellationRequested)
            {
                SendCancellationLog.ObserveAndThrow(cancellationToken, $"filtering linked elements: {i} of {unfilteredFeis.Count}");
            }

            var filter = new ElementFilter(instance, schedule, unfilteredFeis[i], phasePairs);
            if (filter.DoesPass())
            {
                filteredElements.Add(filter.GetElement());
            }
        }
        return filteredElements;
    }
}
