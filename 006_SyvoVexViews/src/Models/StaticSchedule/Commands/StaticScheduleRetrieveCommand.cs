/*
 * Builds or refreshes a Revit key schedule of hardware sets for doors from the newest retrieval
 * file of a project, then fills its rows with set data. Execute hands Retrieve to the Revit event
 * handler. Retrieve reads the file through the Excel reader and keeps the first converted entry
 * whose model validates. It then ensures the hardware shared parameters exist and reuses a key
 * schedule that already has the Original Id parameter, or creates one, rebuilding its fields. A
 * second transaction matches rows to sets by Original Id, deletes unmatched rows and inserts and
 * fills a row for each remaining set. The shared StaticScheduleConfig carries options in and
 * counts out, and ConfigUpdated announces each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Models.StaticSchedule;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Common;
using SyvoVex.Views.ExternalEventProcessing;

namespace SyvoVex.Views.Models.StaticSchedule.Commands
{
    /// <summary>
    /// WPF command whose whole work runs in Retrieve, scheduled through the Revit event handler
    /// rather than called directly from the UI thread.
    /// </summary>
    public class StaticScheduleRetrieveCommand : ICommand
    {
        /// <summary>
        /// Shared state: holds the user's schedule and data options that Retrieve reads, and
        /// receives the counters, failure flag and report flag that Retrieve writes back for
        /// listeners of ConfigUpdated.
        /// </summary>
        private readonly StaticScheduleConfig _config;
        /// <summary>
        /// Supplies the project's retrieval files, parses product JSON for the Products column, and
        /// records the final metric.
        /// </summary>
        private readonly IBraledorService _braledorService;
        private readonly RevitEventHandler _revitEventHandler;
        /// <summary>
        /// Built once from the configuration passed to the constructor and used only to turn the
        /// newest retrieval file into data for the hardware set model.
        /// </summary>
        private readonly ExcelServiceReader _excelServiceReader;

        public event EventHandler? CanExecuteChanged;

        /// <summary>
        /// The command is always enabled, so nothing here checks whether a run is already in
        /// progress.
        /// </summary>
        public bool CanExecute(object? parameter) => true;

        public StaticScheduleRetrieveCommand(StaticScheduleConfig staticScheduleConfig, IBraledorService braledorService, RevitEventHandler revitEventHandler, IConfigurationManager configuration)
        {
            _config = staticScheduleConfig;
            _braledorService = braledorService;
            _revitEventHandler = revitEventHandler;
            _excelServiceReader = new ExcelServiceReader(configuration);
        }

        /// <summary>
        /// Turns a JSON array of hardware products into a list; a JSON literal null deserializes to
        /// null, which the null-coalescing operator replaces with an empty list.
        /// </summary>
        public IList<AdvRetrieveHardwareProduct> ParseHardwareProducts(string? productsStr)
        {
            return JsonConvert.DeserializeObject<List<AdvRetrieveHardwareProduct>>(productsStr) ?? [];
        }

        /// <summary>
        /// Raised with the config as sender after parameters are created, after the schedule
        /// update, on failure, and once more at the end when the report is ready.
        /// </summary>
        public event EventHandler? ConfigUpdated;

        public void Execute(object? parameter)
        {
            // The lambda runs inside the event handler's callback, which is where the Revit
            // document can be changed in transactions; the returned config is the result handed
            // back by RaiseAsync.
            _revitEventHandler.RaiseAsync<StaticScheduleConfig>((application) =>
            {
                Retrieve(application);
                return _config;
            });
        }

        /// <summary>
        /// Does the whole import in order: pick the file, parse and validate the sets, ensure
        /// shared parameters, create or rebuild the key schedule, then update its rows. The metric
        /// and report flag after the try block run whether the import succeeded or threw.
        /// </summary>
        private void Retrieve(UIApplication application)
        {
            try
            {
                var doc = application.ActiveUIDocument.Document;

                // Sorting happens in place on the returned list, so the list must be mutable.
                var files = _braledorService.GetRevitRetrievalFiles(_config.ProjectId);

                // Compares b to a so the list ends up newest first; a missing CreatedOn counts as
                // DateTime.MinValue and sinks to the end. For example, files dated March and May
                // and one undated end up May, March, undated.
                files.Sort((a, b) => DateTime.Compare(b.CreatedOn ?? default, a.CreatedOn ?? default));

                // Only the newest file is read; each converted entry becomes a hardware set model,
                // and the first that passes IsDataValid is kept. If none passes, hwsets is null
                // and the schedule is left untouched.
                var hwsets = _excelServiceReader.ExcelToCSV(_braledorService, _config.ProjectId, files.FirstOrDefault().Id)
                    .Select(s => new HWSetsScheduleModel(s.Value))
                    .FirstOrDefault(m => m.IsDataValid());

                if (hwsets is not null)
                {
                    // Taken before CreateHWParameters so the difference between the two counts
                    // shows how many parameters this run added.
                    var documentSps = ParameterService.GetDocumentHWParameters(doc);
                    var shareParameters = ParameterService.CreateHWParameters(doc);
                    // For example, if the document already held 2 hardware parameters and the full
                    // set is 6, this records 4 created; a newly created key schedule adds one more
                    // later.
                    _config.ParametersCreated = shareParameters.Count - documentSps.Count;
                    ConfigUpdated?.Invoke(_config, EventArgs.Empty);

                    ViewSchedule? schedule = null;
                    var scheduleReused = false;
                    // A schedule may need fields cleared and re-added, so all structural edits sit
                    // in one transaction committed before rows are touched; on an exception, the
                    // using block disposes the uncommitted transaction, which Revit rolls back.
                    using (Transaction TransactionCreateSchedule = new Transaction(doc, "Create HW Schedule"))
                    {
                    TransactionCreateSchedule.Start();
                    // The Original Id parameter is the marker used to recognise a schedule built
                    // by this command earlier.
                    var originalIdParameterId = shareParameters.First(p => p.Name.Contains("Original Id")).Id.GetIntValue();
                    // Searches every schedule for a key schedule with any field bound to the
                    // Original Id parameter; the first such schedule is reused, otherwise schedule
                    // stays null and a new one is created below.
                    schedule = new FilteredElementCollector(doc)
                        .OfClass(typeof(ViewSchedule)).OfType<ViewSchedule>()
                        .FirstOrDefault(s => s.Definition.IsKeySchedule &&
                                             s.Definition.GetFieldOrder().Any(id =>
                                                 s.Definition.GetField(id).ParameterId.GetIntValue() == originalIdParameterId));


                        SharedParameterElement? shareParameter = null;

                        if (schedule != null)
                        {
                            // When the user chose to keep the existing schedule, its name and key
                            // parameter name are left unchanged; otherwise they are overwritten
                            // with the requested names.
                            if (!_config.UseExistingSchedule)
                            {
                                //Renomear a tabela de acordo com o que o usuário especificou
                                if (schedule.Name != _config.ScheduleCreationOptions.ScheduleName)
                                {
                                    schedule.Name = _config.ScheduleCreationOptions.ScheduleName;
                                }
                                if (schedule.KeyScheduleParameterName != _config.ScheduleCreationOptions.ParameterName)
                                {
                                    schedule.KeyScheduleParameterName = _config.ScheduleCreationOptions.ParameterName;
                                }
                            }

                            // Salvar estilo de coluna
                            var columnCache = new PropertyCache<ScheduleField>(o => o.ParameterId.GetIntValue().ToString());
                            // The cache keys each field by its parameter id as text, so a field
                            // re-added below with the same parameter can take back the cached
                            // values through ApplyCache.
                            if (_config.UseExistingSchedule)
                            {
                                foreach (var columnId in schedule.Definition.GetFieldOrder())
                                {
                                    var column = schedule.Definition.GetField(columnId);
                                    // Width, heading, orientation, alignment, format and style are
                                    // recorded before ClearFields removes them.
                                    columnCache.CacheProperties(column,
                                        nameof(column.GridColumnWidth),
                                        nameof(column.SheetColumnWidth),
                                        nameof(column.ColumnHeading),
                                        nameof(column.HeadingOrientation),
                                        nameof(column.HorizontalAlignment),
                                        nameof(column.GetFormatOptions),
                                        nameof(column.GetStyle));

                                }
                            }

                            // All fields are removed and re-added in a fixed order, so the column
                            // set always follows the current data options rather than whatever the
                            // schedule had before.
                            schedule.Definition.ClearFields();
                            // Marks this run as an update, which decides between SchedulesUpdated
                            // and SchedulesCreated after the row transaction commits.
                            scheduleReused = true;
                            // The key name column is re-added hidden; the set number is written
                            // into it for each row later and shown through the visible Hardware
                            // Set column.
                            schedule.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.REF_TABLE_ELEM_NAME)).IsHidden = true;
                            shareParameter = shareParameters.First(p => p.Name.Contains("Original Id"));
                            // Original Id stays hidden but must be present, both for the row
                            // matching below and for the schedule lookup on the next run.
                            schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = true;
                            shareParameter = shareParameters.First(p => p.Name.Contains("Hardware Set"));
                            schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = false;

                            // Options at indices 2 through 11 of the first set's list are the
                            // per-product details; the Products column is added only if at least
                            // one of them is selected.
                            if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().GetRange(2,10).Exists(p => p.Value))
                            {
                                shareParameter = shareParameters.First(p => p.Name.Contains("Products"));
                                schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = false;
                            }

                            // Looks for the Electrified option only after the first 12 entries, so
                            // an Electrified key among the product details at indices 2 through 11
                            // is not the one used here.
                            if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().Skip(12).First(p => p.Key == "Electrified").Value)
                            {
                                shareParameter = shareParameters.First(p => p.Name.Contains("Elec"));
                                schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = false;
                            }

                            // One Notes column holds both texts, so it is added when either
                            // Hardware Set Notes or Operational Description is selected.
                            if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Hardware Set Notes").Value ||
                                _config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Operational Description").Value)
                            {
                                shareParameter = shareParameters.First(p => p.Name.Contains("Notes"));
                                schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = false;
                            }

                            // Runs after every field has been re-added, so cached styles land on
                            // the new fields with matching parameter ids; fields with no cached
                            // entry stay as added.
                            if (_config.UseExistingSchedule)
                            {
                                foreach (var columnId in schedule.Definition.GetFieldOrder())
                                {
                                    var column = schedule.Definition.GetField(columnId);
                                    columnCache.ApplyCache(column);
                                }
                            }
                        }

                        if (schedule == null)
                        {
                            // A new key schedule for the Doors category already has its key name
                            // field at index 0, which is hidden just below.
                            schedule = ViewSchedule.CreateKeySchedule(doc, Category.GetCategory(doc, BuiltInCategory.OST_Doors).Id);
                            schedule.Name = _config.ScheduleCreationOptions.ScheduleName;
                            schedule.KeyScheduleParameterName = _config.ScheduleCreationOptions.ParameterName;
                            // Creating a key schedule also creates its key parameter, so it counts
                            // as one more created parameter.
                            _config.ParametersCreated += 1;                            
                            schedule.Definition.GetField(0).IsHidden = true;
                            shareParameter = shareParameters.First(p => p.Name.Contains("Original Id"));
                            schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = true;
                            shareParameter = shareParameters.First(p => p.Name.Contains("Hardware Set"));
                            // The fields added from here repeat the rebuild sequence above, so
                            // both paths produce the same column layout for the same options.
                            schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = false;

                            if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().GetRange(2, 10).Exists(p => p.Value))
                            {
                                shareParameter = shareParameters.First(p => p.Name.Contains("Products"));
                                schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = false;
                            }

                            if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().Skip(12).First(p => p.Key == "Electrified").Value)
                            {
                                shareParameter = shareParameters.First(p => p.Name.Contains("Elec"));
                                schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = false;
                            }

                            if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Hardware Set Notes").Value ||
                                _config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Operational Description").Value)
                            {
                                shareParameter = shareParameters.First(p => p.Name.Contains("Notes"));
                                schedule.Definition.AddField(ScheduleFieldType.Instance, shareParameter.Id).IsHidden = false;
                            }
                        }

                        TransactionCreateSchedule.Commit();
                    }

                    // The active view is switched between the two transactions, while no
                    // transaction is open.
                    application.ActiveUIDocument.ActiveView = schedule;

                    // Row edits sit in their own transaction, after the field layout is committed.
                    using (Transaction TransactionSchedule = new Transaction(doc, "Update HW Schedule"))
                    {
                        TransactionSchedule.Start();
                        if (schedule != null)
                        {
                            // The body section is where new key rows are inserted further down.
                            var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
                            // Collecting with the schedule's id returns the key elements, one per
                            // existing row.
                            var instances = new FilteredElementCollector(doc, schedule.Id).ToElements();
                            var guid = shareParameters.First(p => p.Name.Contains("Original Id"));
                            // Starts as every set in the file; each set matched to an existing row
                            // or written to a new row is removed, so what remains is what still
                            // needs a row.
                            var allHwSets = new HashSet<HWSetsScheduleModel.HWSet>(hwsets.HWSets.Values);
                            // Ids of rows already filled, so the second pass after row insertion
                            // touches only the newly inserted rows.
                            var scheduledIds = new HashSet<int>();
                            foreach (var instance in instances)
                            {
                                // Reads each row's Original Id to decide whether the row still
                                // corresponds to a set in the file.
                                var parameter = instance.GetParameterByDefintion(guid.GetDefinition(), guid.GuidValue);
                                var paramValue = ParameterService.GetElementParameterValue(instance.Document, instance, parameter.Id);
                                if (hwsets.HWSets.ContainsKey(paramValue))
                                {
                                    var hw = hwsets.HWSets[paramValue];
                                    // The key name of a kept row is reset to the set number from
                                    // the file.
                                    ParameterService.GetElementParameter(doc, instance, new ElementId(BuiltInParameter.REF_TABLE_ELEM_NAME)).Set(hw.Number);
                                    foreach (var p in shareParameters)
                                    {
                                        var internalParameter = instance.GetParameterByDefintion(p.GetDefinition(), p.GuidValue);
                                        if (p.Name.Contains("Products"))
                                        {                                            
                                            // Matched rows get the product text exactly as stored
                                            // on the set, without the per-option formatting used
                                            // for new rows.
                                            internalParameter.Set(hw.Products);
                                        }
                                        else if (p.Name.Contains("Hardware Set"))
                                        {
                                            internalParameter.Set(hw.Number);
                                        }
                                    }
                                    allHwSets.Remove(hw);
                                    scheduledIds.Add(instance.Id.GetIntValue());
                                }
                                else
                                {
                                    // A row whose Original Id is not in the file is deleted, so
                                    // sets removed from the source disappear from the schedule.
                                    doc.Delete(instance.Id);
                                }
                            }
                            // Only sets that matched no existing row are counted, so HWSetsCount
                            // and ElecHWSetsCount describe the rows added in this run.
                            var rows = allHwSets.Count;
                            _config.HWSetsCount = rows;
                            _config.ElecHWSetsCount = allHwSets.Count(s => s.Electrified == "Yes");
                            _config.HWSetProductsCount = 0;
                            // Each insertion goes after the current last row, so for 3 unmatched
                            // sets 3 rows are appended at the end of the body.
                            for (var i = 0; i < rows; i++)
                            {
                                tableData.InsertRow(tableData.LastRowNumber + 1);
                            }
                            // Regeneration makes the inserted rows' key elements visible to the
                            // collector that follows.
                            doc.Regenerate();
                            foreach (var instance in (new FilteredElementCollector(doc, schedule.Id)).ToElements())
                            {
                                // Skips rows filled in the first pass; each new row takes
                                // whichever remaining set First returns, and that set is then
                                // removed so no set fills two rows.
                                if (!scheduledIds.Contains(instance.Id.GetIntValue()))
                                {
                                    var hw = allHwSets.First();
                                    ParameterService.GetElementParameter(doc, instance, new ElementId(BuiltInParameter.REF_TABLE_ELEM_NAME)).Set(hw.Number);
                                    foreach (var p in shareParameters)
                                    {
                                        var internalParameter = instance.GetParameterByDefintion(p.GetDefinition(), p.GuidValue);
                                        // New rows need their Original Id written so later runs
                                        // can match them.
                                        if (p.Name.Contains("Original Id"))
                                        {
                                            internalParameter.Set(hw.OriginalId);
                                        }
                                        else if (p.Name.Contains("Products"))
                                        {                                            
                                            // Builds one text block per set from its parsed
                                            // product list, using only the selected detail options
                                            // in list order.
                                            if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().GetRange(2,10).Exists(p => p.Value))
                                            {
                                                var stringBuilder = new StringBuilder();
                                                // Product counts are summed across all new rows;
                                                // HWSetProductsCount was reset to zero above.
                                                _config.HWSetProductsCount += _braledorService.ParseHardwareProducts(hw.Products).Count;
                                                foreach (var product in _braledorService.ParseHardwareProducts(hw.Products))
                                                {
                                                    var lineBuilder = "";
                                                    foreach (var kvp in _config.DataOptionsSelection.DataOptionsBySets.Values.First().GetRange(2, 10))                                                   
                                                    {
                                                        // Unselected options add nothing, so a product line
                                                        // holds only the chosen values, each followed by a
                                                        // space.
                                                        if (!kvp.Value)
                                                            continue;

                                                        switch (kvp.Key)
                                                        {
                                                            case "Quantity":
                                                                lineBuilder += ($"{product.quantity} ");
                                                                break;
                                                            case "Unit of Measure":
                                                                lineBuilder += $"{product.uom} ";
                                                                break;
                                                            case "Description":
                                                                lineBuilder += $"{product.description} ";
                                                                break;
                                                            case "Catalog Number":
                                                                lineBuilder += $"{product.catalogNumber} ";
                                                                break;
                                                            case "Manufacture Finish":
                                                                lineBuilder += $"{product.finish} ";
                                                                break;
                                                            case "Manufacturer":
                                                                lineBuilder += $"{product.manufacturer} ";
                                                                break;
                                                            case "Product Notes":
                                                                // Product Notes writes both the product's notes and
                                                                // its hardware set product notes.
                                                                lineBuilder += $"{product.notes} ";
                                                                lineBuilder += $"{product.hardwareSetProductNotes} ";
                                                                break;
                                                            case "Category":
                                                                lineBuilder += $"{product.category} ";
                                                                break;
                                                            case "Electrified":
                                                                lineBuilder += ($"{product.electrified} ");
                                                                break;
                                                            case "DHI Sequence":
                                                                lineBuilder += $"{product.dhiSequence} ";
                                                                break;
                                                        }
                                                    }
                                                    stringBuilder.AppendLine($"{lineBuilder}\n");
                                                }
                                                var stringValue = stringBuilder.ToString();
                                                internalParameter.Set(stringValue);
                                            }                                            
                                        }
                                        if (p.Name.Contains("Notes"))
                                        {
                                            // The Notes text is written only when at least one of
                                            // the two note options is selected.
                                            if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Hardware Set Notes").Value ||
                                            _config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Operational Description").Value)
                                            {
                                                var stringBuilder = new StringBuilder();
                                                if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Hardware Set Notes").Value)
                                                {
                                                    // Each selected part gets a label and an extra line
                                                    // break, so Remarks and Operational Description
                                                    // appear as separate paragraphs.
                                                    stringBuilder.AppendLine($"Remarks: {hw.Remarks}\n");
                                                }
                                                if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Operational Description").Value)
                                                {
                                                    stringBuilder.AppendLine($"Operational Description: {hw.OperationalDescription}\n");
                                                }
                                                var stringValue = stringBuilder.ToString();
                                                if (!string.IsNullOrEmpty(stringValue))
                                                {
                                                    internalParameter.Set(stringValue);
                                                }
                                            }                                                
                                        }
                                        // The Electrified parameter is written only when its
                                        // option is selected; a parameter not handled here falls
                                        // through to the Hardware Set check.
                                        if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().Skip(12).First(p => p.Key == "Electrified").Value &&
                                        p.Name.Contains("Elec"))
                                        {
                                            // Yes becomes 1 and any other value 0; empty,
                                            // whitespace-only or [BLANK] values leave the
                                            // parameter unset.
                                            if (!string.IsNullOrWhiteSpace(hw.Electrified) && hw.Electrified != "[BLANK]")
                                            internalParameter.Set(hw.Electrified == "Yes" ? 1 : 0);
                                        }
                                        else if (p.Name.Contains("Hardware Set"))
                                        {
                                            internalParameter.Set(hw.Number);
                                        }
                                    }
                                    allHwSets.Remove(hw);
                                    scheduledIds.Add(instance.Id.GetIntValue());
                                }
                            }

                            // Starts from 3 as a fixed base and adds one for each shared parameter
                            // whose name matches a written column. For example, with both note
                            // options and Electrified selected and one parameter each named with
                            // Notes, Elec and Hardware Set, the total is 6.
                            _config.ParametersUpdated = 3;
                            foreach (var p in shareParameters)
                            {
                                if (p.Name.Contains("Notes"))
                                {
                                    if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Hardware Set Notes").Value ||
                                    _config.DataOptionsSelection.DataOptionsBySets.Values.First().First(p => p.Key == "Operational Description").Value)
                                    {
                                        _config.ParametersUpdated += 1;
                                    }                                    
                                }
                                if (_config.DataOptionsSelection.DataOptionsBySets.Values.First().Skip(12).First(p => p.Key == "Electrified").Value &&
                                p.Name.Contains("Elec"))
                                {
                                    _config.ParametersUpdated += 1;
                                }
                                // This check is separate from the ones above, so a parameter whose
                                // name matches more than one condition is counted for each.
                                if (p.Name.Contains("Hardware Set"))
                                {
                                    _config.ParametersUpdated += 1;
                                }
                            }
                            TransactionSchedule.Commit();
                            // Exactly one of the two schedule counters is set, depending on
                            // whether an existing schedule was rebuilt.
                            if (scheduleReused) 
                            {
                                _config.SchedulesUpdated = 1;
                            }
                            else
                            {
                                _config.SchedulesCreated = 1;
                            }

                            ConfigUpdated?.Invoke(_config, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception during the import marks the run as failed, and the listeners are
                // told before the exception is logged.
                _config.Failures = 1;
                ConfigUpdated?.Invoke(_config, EventArgs.Empty);
                LoggerService.LogException(e);
            }

            // Logged on both the success and the failure path, with the counters as a JSON object;
            // counters not reached before a failure keep whatever values they held.
            _braledorService.LogMetric(new BaseMetricLogItemViewModel
            {
                MetricDescription = "Static Schedule Done",
                MetricValue = JsonConvert.SerializeObject(new
                {
                    _config.ParametersCreated,
                    _config.ParametersUpdated,
                    _config.SchedulesCreated,
                    _config.SchedulesUpdated,
                    UseExisting = _config.UseExistingSchedule.ToString(),
                    DetailLevel = _config.DataOptionsSelection.DetailLevel
                }),
                ProjectId = _config.Project.Id
            });

            // Set last, after every counter is final, so listeners can treat this flag as the end
            // of the run.
            _config.IsReportReady = true;
            ConfigUpdated?.Invoke(_config, EventArgs.Empty);
        }
    }
}
