/*
 * Keeps schedule editor settings as JSON in one string field of a vendor-restricted
 * extensible-storage schema attached to a DataStorage element. GetSchema reuses the registered
 * schema or builds and registers it. GetEntity finds the first DataStorage carrying that schema
 * and, when none exists, creates one in its own transaction. Load deserializes the field and falls
 * back to default settings on any error; Save serializes the settings and writes them back inside
 * a transaction, logging failures without rethrowing.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using SyvoVex.Models;

namespace SyvoVex.Services
{
	public static class ScheduleEditorPersistanceSchema
	{
		public static Schema GetSchema()
		{
			// Finish registers the schema in the session, so after the first build later calls
			// return it from Lookup.
			var schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(schemaGuid);
			if (schema != null)
			{
				return schema;
			}

			var schemaBuilder = new SchemaBuilder(schemaGuid);
			schemaBuilder.SetSchemaName("ZenvatroScheduleEditorPersistance")
				.SetVendorId("SyvoVex")
				.SetReadAccessLevel(AccessLevel.Vendor)
				.SetWriteAccessLevel(AccessLevel.Vendor);

			schemaBuilder.AddSimpleField(scheduleEditorConfigFieldName, typeof(string));

			return schemaBuilder.Finish();
		}

		private static Entity GetEntity(Document document)
		{
			var entity = new FilteredElementCollector(document)
				.OfClass(typeof(DataStorage))
				.Select(ds => ds.GetEntity(GetSchema()))
				.Where(e => e != null && e.IsValid() && e.SchemaGUID == schemaGuid)
				.FirstOrDefault();

			// Creating the storage element changes the document, so even Load can open a
			// transaction here; Save calls this before starting its own transaction for that
			// reason.
			if (entity == null)
			{
				using (Transaction t = new Transaction(document, "Add Braledor ScheduleEditor config to model"))
				{
					t.Start();
					var ds = DataStorage.Create(document);
					entity = new Entity(GetSchema());
					ds.SetEntity(entity);

					t.Commit();
				}
			}

			return entity;
		}

		public static ScheduleEditorSettings Load(Document document)
		{
			try
			{
				var settingsText = GetEntity(document).Get<string>(scheduleEditorConfigFieldName);
				// A newly created entity has no stored JSON, so deserialization yields null and
				// the fallback below returns default settings.
				var settings = JsonConvert.DeserializeObject<ScheduleEditorSettings>(settingsText);

				return settings ?? new ScheduleEditorSettings();
			}
			catch (Exception)
			{
				return new ScheduleEditorSettings();
			}
		}

		public static void Save(Document document, ScheduleEditorSettings settingsValue, IFailuresPreprocessor pp = null)
		{
			try
			{
				var entity = GetEntity(document);
				using (Transaction t = new Transaction(document, "Change Braledor ScheduleEditor config in the model"))
				{
					if (pp != null)
					{
						var fao = t.GetFailureHandlingOptions();
						fao.SetFailuresPreprocessor(pp);
						t.SetFailureHandlingOptions(fao);
					}

					t.Start();
					var settingsJson = JsonConvert.SerializeObject(settingsValue);
					entity.Set(scheduleEditorConfigFieldName, settingsJson);
					// Finds the matching DataStorage again and writes the updated entity onto it;
					// the first match is used, as in GetEntity.
					new FilteredElementCollector(document).OfClass(typeof(DataStorage))
						.Where(ds =>
						{
							var e = ds.GetEntity(GetSchema());

							return e != null && e.IsValid() && e.SchemaGUID == schemaGuid;
						}).FirstOrDefault().SetEntity(entity);

					t.Commit();
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged, so a failed save leaves the model unchanged and the
				// caller is not told.
				LoggerService.LogException(ex);
			}
		}

		public static readonly Guid schemaGuid = new Guid("{952D146B-D2FF-404D-AC0F-BD571222B771}");
		public static readonly string scheduleEditorConfigFieldName = "ZenvatroScheduleEditorConfig";
	}
}
