namespace ZenvatroPlugin.Application.API.Abstract.Commands;

public enum CommandResult
{
    Succeeded,
    Failed,
    Cancelled
}

/// <summary>A command the host runs with a new instance each time.</summary>
public interface ICommand
{
    CommandResult Execute(IApplication application);
}
