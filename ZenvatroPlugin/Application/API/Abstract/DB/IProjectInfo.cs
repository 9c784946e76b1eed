/*
 * Exposes a read-only Name for project information.
 */
namespace ZenvatroPlugin.Application.API.Abstract.DB;

public interface IProjectInfo
{
    string Name { get; }
}
