using ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;

namespace ZenvatroPlugin.Application.API.Abstract;

/// <summary>Creates and saves extensible-storage entities of one document.</summary>
public interface IDataStorageManager
{
    IEntity CreateEntityInDataStorage(SchemaModel schema);
    void SaveEntityInDataStorage(IEntity entity);
}
