/*
 * Bridges Revit's availability check to an ICommandAvailability of type T. Each call creates a new
 * T and passes it the service provider and a wrapped Application; the selected categories are not
 * used.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZenvatroPlugin.Application.API.Abstract.Commands;

namespace SyvoVex.Adaptors.UI
{
    internal class CommandAvailability<T> : IExternalCommandAvailability where T : class, ICommandAvailability, new() 
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            var availability = new T();

            return availability.IsCommandAvailable(DependencyStorage.Instance.ZenvatroPluginServiceProvider, new Application(applicationData));
        }
    }
}
