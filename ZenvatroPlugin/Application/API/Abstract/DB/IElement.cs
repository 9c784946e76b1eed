/*
 * Exposes an element's links to other elements as int ids (owner view, level, group, assembly,
 * created and demolished phases) alongside its name, pin and validity state.
 */
using System;

namespace ZenvatroPlugin.Application.API.Abstract.DB;

/// <summary>An element of a document; element ids are ints.</summary>
public interface IElement
{
    int Id { get; }
    string Name { get; set; }
    bool IsValidObject { get; }
    int DemolishedPhaseId { get; set; }
    int CreatedPhaseId { get; set; }
    int OwnerViewId { get; }
    bool ViewSpecific { get; }
    int AssemblyInstanceId { get; }
    int LevelId { get; }
    bool IsTransient { get; }
    string UniqueId { get; }
    int GroupId { get; }
    Guid VersionGuid { get; }
    bool Pinned { get; set; }
}
