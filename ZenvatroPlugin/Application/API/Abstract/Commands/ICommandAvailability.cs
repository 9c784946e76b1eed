using System;

namespace ZenvatroPlugin.Application.API.Abstract.Commands;

/// <summary>Tells the host whether a command can run now.</summary>
public interface ICommandAvailability
{
    bool IsCommandAvailable(IServiceProvider serviceProvider, IApplication application);
}
