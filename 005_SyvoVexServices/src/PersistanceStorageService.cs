/*
 * Stores the add-in's project, schedule and hardware-set choices in an extensible-storage entity
 * of the active document, and keeps a per-user reminder flag as a file. The Application setter
 * caches the document, element provider and storage manager, so it must be assigned before Save is
 * called. Save finds or creates the entity, preloads any per-document config file, then writes the
 * new values inside one document transaction. Errors are logged and rethrown to the caller.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;
using SyvoVex.Services.Abstract;

namespace SyvoVex.Services
{
	public class PersistanceStorageService : IPersistanceStorageService
	{
		public IApplication Application
		{
			get => _application;
			// Reads ActiveDocument on every assignment, so swapping the application rebinds all
			// three cached helpers to the newly active document.
			set
			{
				_application = value;
				_document = _application.ActiveDocument.Document;
				_filteredElementProvider = _application.ActiveDocument.Document.GetFilteredElementProvider();
				_dataStorageManager = _application.ActiveDocument.Document.GetDataStorageManager();
			}
		}

		public void Save(long projectId, string[] scheduleIds, string hardwareSetParameterId, bool doNotShowIntroMessage, ITransactionFailurePreprocessor preprocessor)
		{
			try
			{
				var schema = PersistanceSchema.GetDefaultSchema();
				var entity = _filteredElementProvider.GetEntity(schema.GUID, schema);

				// With no entity for the schema yet in the model, a fresh one is created in data
				// storage before any values are set.
				if (entity == null)
				{
					entity = _dataStorageManager.CreateEntityInDataStorage(schema);
				}

				// The file is named from GetDocumentId and split on '|'; it needs at least three
				// fields, otherwise indexing throws and the catch below logs and rethrows.
				if (File.Exists(Path.Combine(RegistryService.UserDataFolderPath, GetDocumentId() + ".config")))
				{
					var fileData = File.ReadAllText(Path.Combine(RegistryService.UserDataFolderPath, GetDocumentId() + ".config")).Split('|');
					entity.Set(PersistanceSchema.projectIdFieldName, fileData[0]);
					entity.Set(PersistanceSchema.scheduleIdsFieldName, fileData[1]);
					entity.Set(PersistanceSchema.hardwareSetParameterIdFieldName, fileData[2]);
				}

				using (var t = _document.GetTransaction("Change Braledor config in the model"))
				{
					if (preprocessor != null)
					{
						var fao = t.GetFailureHandlingOptions();
						fao.SetFailuresPreprocessor(preprocessor);
						t.SetFailureHandlingOptions(fao);
					}

					t.Start();
					entity.Set(PersistanceSchema.projectIdFieldName, projectId.ToString());
					// Schedule ids are stored as one comma-joined string, e.g. {"12","34"} becomes
					// "12,34".
					entity.Set(PersistanceSchema.scheduleIdsFieldName, string.Join(",", scheduleIds));
					entity.Set(PersistanceSchema.hardwareSetParameterIdFieldName, hardwareSetParameterId);
					_filteredElementProvider.GetDataStorage(schema).SetEntity(entity);

					t.Commit();
				}

				// Only the file's presence acts as the flag: an empty reminder.config is written
				// when the intro message should stay hidden, and an existing one is deleted
				// otherwise.
				if (doNotShowIntroMessage)
				{
					File.WriteAllText(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config"), string.Empty);
				}
				else if (File.Exists(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config")))
				{
					File.Delete(Path.Combine(RegistryService.UserDataFolderPath, "reminder.config"));
				}
			}
			catch (Exception ex)
			{
				LoggerService.LogInfo("PersistanceStorageSave error: " + ex);
				throw;
			}
		}

		/// <summary>
		/// Hashes the project information name with MD5 and uses the 16-byte digest as a Guid, so
		/// the same name always yields the same id; any failure returns the Guid.Empty text instead
		/// of throwing.
		/// </summary>
		private string GetDocumentId()
		{
			try
			{
				using (var md5 = MD5.Create())
				{
					var hash = md5.ComputeHash(Encoding.Default.GetBytes(_document.ProjectInformation.Name));
					var guid = new Guid(hash);
					return guid.ToString();
				}
			}
			catch
			{
				return Guid.Empty.ToString();
			}
		}

		private IFilteredElementProvider _filteredElementProvider;
		private IDataStorageManager _dataStorageManager;
		private IApplication _application;
		private IDocument _document;
	}
}
