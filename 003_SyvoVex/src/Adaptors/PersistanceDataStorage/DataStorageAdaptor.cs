/*
 * Wraps a Revit DataStorage element so that an extensible-storage entity can be stored on it.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;
using SyvoVex.Adaptors.DB;

namespace SyvoVex.Adaptors.PersistanceDataStorage
{
    internal class DataStorageAdaptor : ElementAdaptor, IDataStorage
    {
        private readonly DataStorage _dataStorage;

        public DataStorageAdaptor(DataStorage dataStorage)
            : base(dataStorage)
        {
            _dataStorage = dataStorage;
        }

        public void SetEntity(IEntity entity)
        {
            var entityAdaptor = entity as EntityAdaptor;

            // The entity must be an EntityAdaptor. Its Revit entity is written to the element,
            // which needs an open transaction.
            _dataStorage.SetEntity(entityAdaptor.RevitEntity);
        }
    }
}
