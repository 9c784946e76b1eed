/*
 * Registers the add-in's services with a Microsoft dependency injection container, mapping each
 * interface to its implementation. Every registration is a singleton, so the container creates at
 * most one instance of each and shares it with all consumers. Register must run before the service
 * provider is built for these mappings to take effect.
 */
using Microsoft.Extensions.DependencyInjection;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Cache;
using SyvoVex.Services.Common.Persistance;
using SyvoVex.Services.Wrappers;

namespace SyvoVex.Services
{
    public class DependencyRegistrator
    {
        public static void Register(IServiceCollection serviceCollection, string assemblyLocation)
        {
            // Fully qualified to select the IConfigurationManager interface from the Zenvatro
            // plugin namespace.
            _ = serviceCollection.AddSingleton<ZenvatroPlugin.Application.API.Abstract.Services.IConfigurationManager, XmlSettingsConfigurationManager>();
            _ = serviceCollection.AddSingleton<IBraledorRestClient, BraledorRestClientNet8>();
            _ = serviceCollection.AddSingleton<IAuthService, Classes.AuthService>();
            _ = serviceCollection.AddSingleton<IScheduleProviderService, ScheduleProviderService>();
            _ = serviceCollection.AddSingleton<IPersistanceStorageService, PersistanceStorageService>();
            _ = serviceCollection.AddSingleton<IBraledorService, BraledorService>();
            _ = serviceCollection.AddSingleton<IProcessWrapper, ProcessWrapper>();
            _ = serviceCollection.AddSingleton<IBraledorProjectsCache, BraledorProjectsCache>();
            _ = serviceCollection.AddSingleton<IUserPreferencesPersistanceService, UserPreferencesPersistanceService>();
        }
    }
}
