namespace ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;

/// <summary>A data storage element holding entities.</summary>
public interface IDataStorage : IElement
{
    void SetEntity(IEntity entity);
}
