/*
 * Answers element queries against one Revit Document and returns the results wrapped in adaptor
 * types. Single elements are wrapped by reflection using RevitTypesMapper. Schedules and sheet
 * instances are wrapped in lazily evaluated LINQ sequences. Extensible-storage lookups scan the
 * DataStorage elements for an entity of the requested schema, and register that schema through
 * GetRevitSchema if Revit does not know it yet.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;
using SyvoVex.Adaptors.DB;
using SyvoVex.Adaptors.PersistanceDataStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Adaptors
{
    public class FilteredElementProvider : IFilteredElementProvider
    {
        private readonly Document _document;

        public FilteredElementProvider(Document document)
        {
            _document = document;
        }

        public int GetDoorsCategoryId()
        {
            // Casts the built-in category enum to its integer value, without touching the
            // document.
            return (int)BuiltInCategory.OST_Doors;
        }

        public IElement GetElement(int elementId)
        {
            // The id must resolve to an element whose exact runtime type is a key in
            // RevitTypesMapper. The adaptor found there needs a public constructor taking that
            // exact type. For example, a ViewSheet maps to ViewSheetAdaptor and is passed to
            // ViewSheetAdaptor(ViewSheet).
            var rvtElement = _document.GetElement(new ElementId(elementId));
            var rvtElementType = rvtElement.GetType();
            var adaptorType = RevitTypesMapper.GetAdaptorType(rvtElementType);
            var ctor = adaptorType.GetConstructor(new[] { rvtElementType });
            
            return (IElement)ctor.Invoke(new object[] { rvtElement });
        }

        public IEntity GetEntity(Guid guid, SchemaModel schema)
        {
            // GetRevitSchema runs once for each DataStorage reached during enumeration. The first
            // valid entity with a matching schema GUID is wrapped; if none matches, null is
            // returned.
            Entity rvtEntity = new FilteredElementCollector(_document)
                                .OfClass(typeof(DataStorage))
                                .Select(ds => ds.GetEntity(GetRevitSchema(schema)))
                                .FirstOrDefault(e => e != null && e.IsValid() && e.SchemaGUID == schema.GUID);

            if (rvtEntity == null)
            {
                return null;
            }

            return new EntityAdaptor(rvtEntity);
        }

        public IDataStorage GetDataStorage(SchemaModel schema)
        {
            DataStorage rvtDataStorage = new FilteredElementCollector(_document)
                .OfClass(typeof(DataStorage))
                .Cast<DataStorage>()
                .FirstOrDefault(ds => 
                {
                    var entity = ds.GetEntity(GetRevitSchema(schema));

                    return entity != null && entity.IsValid() && entity.SchemaGUID == schema.GUID;
                });

            // A miss is not returned as null here, unlike in GetEntity. The null DataStorage
            // reaches ElementAdaptor's constructor, which throws ArgumentNullException.
            return new DataStorageAdaptor(rvtDataStorage);
        }

        public IEnumerable<IScheduleSheetInstance> GetScheduleSheetInstances()
        {
            // Deferred: the collector runs each time the result is enumerated, and each run
            // creates new adaptors.
            return new FilteredElementCollector(_document)
                        .OfClass(typeof(ScheduleSheetInstance))
                        .Select(si => (ScheduleSheetInstance)si)
                        .Select(si => new ScheduleSheetInstanceAdaptor(si))
                        .Cast<IScheduleSheetInstance>();
        }

        public IEnumerable<IViewSchedule> GetViewSchedules(Func<IViewSchedule, bool> predicate)
        {
            var viewSchedules = new FilteredElementCollector(_document)
                                    .OfClass(typeof(ViewSchedule))
                                    .Select(vs => (ViewSchedule)vs)
                                    .Select(s => new ViewScheduleAdaptor(s));

            // The predicate receives adaptors, so each schedule is wrapped, together with its
            // definition, before it is tested.
            return viewSchedules.Where(predicate);
        }

        private Schema GetRevitSchema(SchemaModel schemaToFind)
        {
            // A schema already registered under the GUID is reused. Otherwise a new schema is
            // built with vendor-only access and one string field for each key of
            // FieldsNameValuePairs.
            var schema = Schema.Lookup(schemaToFind.GUID);
            if (schema != null)
                return schema;

            var schemaBuilder = new SchemaBuilder(schemaToFind.GUID);
            schemaBuilder.SetSchemaName(schemaToFind.SchemaName)
                        .SetVendorId(schemaToFind.VendorId)
                        .SetReadAccessLevel(AccessLevel.Vendor)
                        .SetWriteAccessLevel(AccessLevel.Vendor);

            foreach (var field in schemaToFind.FieldsNameValuePairs)
            {
                schemaBuilder.AddSimpleField(field.Key, typeof(string));
            }

            return schemaBuilder.Finish();
        }
    }
}
