/*
 * Declares a disposable storage entity whose fields are set by name.
 */
using System;

namespace ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;

/// <summary>An extensible-storage entity.</summary>
public interface IEntity : IDisposable
{
    void Set<FieldType>(string fieldName, FieldType value);
}
