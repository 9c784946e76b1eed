/*
 * Models a shared parameter file as groups of parameter definitions, readable only through these
 * interfaces.
 */
using System.Collections.Generic;

namespace ZenvatroPlugin.Application.API.Abstract.DB;

/// <summary>A shared parameter file.</summary>
public interface IDefinitionFile
{
    IEnumerable<IDefinitionGroup> Groups { get; }
}

public interface IDefinitionGroup
{
    IEnumerable<IDefinition> Definitions { get; }
}

/// <summary>A parameter definition.</summary>
public interface IDefinition
{
}
