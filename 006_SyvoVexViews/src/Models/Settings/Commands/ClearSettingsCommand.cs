/*
 * The settings manager's "Active Braledor Data" buttons: each erases, in the active model, the
 * extensible-storage schemas (and all their entities) of the settings it clears. The work runs in
 * Revit's context through the RevitEventHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes.Persistance;
using SyvoVex.Services.Common.Persistance;
using SyvoVex.Views.ExternalEventProcessing;

namespace SyvoVex.Views.Models.Settings.Commands
{
    /// <summary>
    /// Subclasses only choose the schemas; the shared Execute erases them.
    /// </summary>
    public abstract class ClearSettingsCommand : ICommand
    {
        private readonly RevitEventHandler _revitEventHandler;

        protected ClearSettingsCommand(RevitEventHandler revitEventHandler)
        {
            _revitEventHandler = revitEventHandler;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            LoggerService.LogInfo($"SETTINGS: {GetType().Name} execution started");
            // The erasing runs in the handler's callback, which receives the Revit application.
            // The document used is the one active when the callback runs.
            _revitEventHandler.RaiseAsync(app =>
            {
                var document = app.ActiveUIDocument.Document;
                // GetSchemas is called inside the callback, so the schema lookups also run in
                // Revit's context.
                foreach (var schema in GetSchemas())
                {
                    PersistanceService.EraseSchemaAndAllEntities(schema, document);
                }
            });
        }

        protected abstract IEnumerable<Schema> GetSchemas();
    }

    public class ClearSendRetrieveSettingsCommand : ClearSettingsCommand
    {
        public ClearSendRetrieveSettingsCommand(RevitEventHandler revitEventHandler) : base(revitEventHandler) { }

        /// <summary>
        /// Send/retrieve settings span five schemas: three come from static GetSchema calls and two
        /// from new schema instances.
        /// </summary>
        protected override IEnumerable<Schema> GetSchemas() => new[]
        {
            PersistanceSchema.GetSchema(), ImportPersistanceSchema.GetSchema(), PrintPersistanceSchema.GetSchema(),
            new ImportDataPersistanceSchema().GetSchema(), new UserPreferencesPersistanceSchema().GetSchema()
        };
    }

    public class ClearRDRRuleSettingsCommand : ClearSettingsCommand
    {
        public ClearRDRRuleSettingsCommand(RevitEventHandler revitEventHandler) : base(revitEventHandler) { }

        /// <summary>
        /// Two schemas are cleared: the rule settings and the renumbering tool's settings.
        /// </summary>
        protected override IEnumerable<Schema> GetSchemas() => new[] { RDRSettingsPersistanceSchema.GetSchema(), RenumberingToolPersistanceSchema.GetSchema() };
    }

    /// <summary>
    /// Every schema of the add-in's vendor: all settings the add-in keeps in the model.
    /// </summary>
    public class ClearAllSettingsCommand : ClearSettingsCommand
    {
        public ClearAllSettingsCommand(RevitEventHandler revitEventHandler) : base(revitEventHandler) { }

        /// <summary>
        /// Revit's in-memory schema list is filtered on an exact vendor-id match, and ToList fixes
        /// the set before any erasing starts.
        /// </summary>
        protected override IEnumerable<Schema> GetSchemas() => Schema.ListSchemas().Where(s => s.VendorId == "SyvoVex").ToList();
    }
}
