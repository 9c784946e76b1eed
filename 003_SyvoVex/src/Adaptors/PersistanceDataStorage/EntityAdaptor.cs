/*
 * Wraps a Revit extensible-storage Entity, exposing field writes and the underlying entity to
 * DataStorageAdaptor.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;
using System;

namespace SyvoVex.Adaptors.PersistanceDataStorage
{
    internal class EntityAdaptor : IEntity
    {
        private readonly Entity _entity;
        public EntityAdaptor(Entity entity)
        {
            _entity = entity;
        }

        public Entity RevitEntity
        {
            get
            {
                return _entity;
            }
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }

        public void Set<FieldType>(string fieldName, FieldType value)
        {
            // Only this entity object changes until DataStorageAdaptor.SetEntity stores it.
            // Schemas built by GetRevitSchema hold only string fields.
            _entity.Set(fieldName, value);
        }
    }
}
