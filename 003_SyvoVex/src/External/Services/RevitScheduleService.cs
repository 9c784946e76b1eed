/*
 * Reads door schedules and key schedules from a Revit document and turns them into the plain group
 * and parameter objects the rest of the add-in uses. It also empties, renames or deletes door key
 * schedules that hold hardware parameters. Each method queries the document passed in through its
 * own FilteredElementCollector, and no state is kept between calls. Schedules cross the boundary
 * as UniqueId strings: GetDoorScheduleGroups hands them out and GetParameterGroupsFromSchedules
 * resolves them again. Every method except AnyDoorScheduleExists logs failures and returns an
 * empty, false or partial result instead of throwing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.External.Interfaces;
using Braledor.Services.AdvancedRetrieve.DTOs;
using SyvoVex.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.External.Services
{
    /// <summary>
    /// The class has no fields, so one instance can serve any number of documents.
    /// </summary>
    public class RevitScheduleService : IRevitScheduleService
    {
        /// <summary>
        /// Splits ordinary door schedules into two groups by whether any ScheduleSheetInstance
        /// points at them, with the on-sheet group first. Key schedules and view templates are left
        /// out.
        /// </summary>
        public List<RevitScheduleGroup> GetDoorScheduleGroups(UIApplication uiApplication, Document document)
        {
            // A null uiApplication throws before the try, so the catch below does not swallow it.
            if (uiApplication == null) { throw new ArgumentNullException(nameof(uiApplication)); }

            // A missing document is treated as having no schedules rather than as an error.
            if (document == null) return new List<RevitScheduleGroup>();

            try
            {
                // Obtener todas las schedules de puertas
                var allDoorSchedules = new FilteredElementCollector(document)
                    .OfClass(typeof(ViewSchedule))
                    .Cast<ViewSchedule>()
                    .Where(s => s.Definition.CategoryId == new ElementId(BuiltInCategory.OST_Doors) &&
                               !s.Definition.IsKeySchedule &&
                               !s.IsTemplate)
                    .ToList();

                // Obtener todas las colocaciones de schedules en planos
                var sheetPlacements = new FilteredElementCollector(document)
                    .OfClass(typeof(ScheduleSheetInstance))
                    .Cast<ScheduleSheetInstance>()
                    .ToList();

                // Crear un conjunto de IDs de schedules que están en planos
                var scheduleIdsOnSheets = new HashSet<ElementId>(
                    sheetPlacements.Select(ssi => ssi.ScheduleId));

                // Convertir a RevitSchedule y separar en dos grupos
                var schedulesOnSheets = allDoorSchedules
                    .Where(s => scheduleIdsOnSheets.Contains(s.Id))
                    .Select(s => new RevitSchedule
                    {
                        Id = s.UniqueId,
                        Name = s.Name,
                        IsOnSheet = true
                    })
                    .OrderBy(s => s.Name)
                    .ToList();

                // A schedule placed on several sheets still appears once, because membership is
                // tested against a set of ids. The two lists together hold each collected door
                // schedule exactly once. Id receives the UniqueId string, which
                // GetParameterGroupsFromSchedules later passes to GetElement.
                var schedulesNotOnSheets = allDoorSchedules
                    .Where(s => !scheduleIdsOnSheets.Contains(s.Id))
                    .Select(s => new RevitSchedule
                    {
                        Id = s.UniqueId,
                        Name = s.Name,
                        IsOnSheet = false
                    })
                    .OrderBy(s => s.Name)
                    .ToList();

                // Crear los dos grupos
                return new List<RevitScheduleGroup>
                {
                    new RevitScheduleGroup
                    {
                        // Both groups are returned even when empty, so callers get exactly two
                        // entries on success.
                        GroupName = "Schedules on Sheets",
                        Schedules = schedulesOnSheets
                    },
                    new RevitScheduleGroup
                    {
                        GroupName = "Schedules not on Sheets",
                        Schedules = schedulesNotOnSheets
                    }
                };
            }
            catch (Exception ex)
            {
                // A failure is logged and becomes an empty list, which callers cannot tell apart
                // from a document with no door schedules.
                LoggerService.LogException(ex);
                return new List<RevitScheduleGroup>();
            }
        }

        /// <summary>
        /// Builds one RevitParameterGroup for each id that resolves to a ViewSchedule, keeping the
        /// order of scheduleIds. Ids that no longer resolve, or that resolve to another element
        /// type, are skipped.
        /// </summary>
        public List<RevitParameterGroup> GetParameterGroupsFromSchedules(UIApplication uiApplication, Document document, List<string> scheduleIds)
        {
            if (uiApplication == null) { throw new ArgumentNullException(nameof(uiApplication)); }

            // Null or empty input gives an empty list without touching the document.
            if (document == null || scheduleIds == null || scheduleIds.Count == 0)
                return new List<RevitParameterGroup>();

            try
            {
                var parameterGroups = new List<RevitParameterGroup>();

                foreach (var scheduleId in scheduleIds)
                {
                    // The string overload of GetElement looks the element up by UniqueId, matching
                    // the Id values from GetDoorScheduleGroups.
                    var schedule = document.GetElement(scheduleId) as ViewSchedule;
                    if (schedule == null) continue;

                    // ParameterService supplies the visible and not-visible split. In each pair,
                    // the first item gives the UniqueId and the second gives the display name.
                    var (visible, notVisible) = ParameterService.GetScheduleInstanceParametersGrouped(schedule, document);

                    // Each parameter carries the id of its schedule. A parameter used by two
                    // schedules therefore appears twice, once in each group, with different
                    // ScheduleId values.
                    parameterGroups.Add(new RevitParameterGroup
                    {
                        GroupName = schedule.Name,
                        VisibleParameters = visible.Select(p => new RevitParameter
                        {
                            Id = p.Item1.UniqueId,
                            Name = p.Item2,
                            ScheduleId = scheduleId
                        }).ToList(),
                        NotVisibleParameters = notVisible.Select(p => new RevitParameter
                        {
                            Id = p.Item1.UniqueId,
                            Name = p.Item2,
                            ScheduleId = scheduleId
                        }).ToList()
                    });
                }

                return parameterGroups;
            }
            catch (Exception ex)
            {
                // The whole loop sits in one try, so a failure on one schedule also discards the
                // groups already built for the others.
                LoggerService.LogException(ex);
                return new List<RevitParameterGroup>();
            }
        }

        /// <summary>
        /// Scans key schedules of every category and stops at the first field whose shared
        /// parameter name contains the original-id text. The out values then give that schedule's
        /// name and its key parameter name.
        /// </summary>
        public bool ExistsKeyScheduleWithOriginalIdParameter(UIApplication uiApplication, Document document, out string scheduleName, out string keyScheduleParameterName)
        {
            // The outputs are set before the argument check so they are defined on every return
            // path, including false.
            scheduleName = null;
            keyScheduleParameterName = null;

            if (uiApplication == null) { throw new ArgumentNullException(nameof(uiApplication)); }

            if (document == null) return false;

            try
            {
                // Obtener todas las key schedules
                var keySchedules = new FilteredElementCollector(document)
                    .OfClass(typeof(ViewSchedule))
                    .Cast<ViewSchedule>()
                    .Where(s => s.Definition.IsKeySchedule)
                    .ToList();

                // Search order follows the collector and then the field order, so when several
                // schedules match, only the first one found is reported.
                foreach (var schedule in keySchedules)
                {
                    // Obtener los campos de la key schedule
                    var fieldOrder = schedule.Definition.GetFieldOrder();

                    foreach (var fieldId in fieldOrder)
                    {
                        var field = schedule.Definition.GetField(fieldId);
                        var parameterId = field.ParameterId;

                        // Fields with no backing parameter carry InvalidElementId and are skipped.
                        if (parameterId != ElementId.InvalidElementId)
                        {
                            // Only shared parameters count; any other parameter fails the cast and
                            // is ignored.
                            var paramElement = document.GetElement(parameterId) as SharedParameterElement;
                            if (paramElement != null)
                            {
                                string paramName = paramElement.Name;
                                // Contains is a case-sensitive substring test, so a name with
                                // extra text before or after the phrase also matches.
                                if (paramName.Contains("ZENVATRO Hardware Original Id"))
                                {
                                    scheduleName = schedule.Name;
                                    keyScheduleParameterName = schedule.KeyScheduleParameterName;
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as not found, with both outputs left null.
                LoggerService.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Calls the full overload and discards the names, keeping only the yes or no answer.
        /// </summary>
        public bool ExistsKeyScheduleWithOriginalIdParameter(UIApplication uiApplication, Document document)
        {
            return ExistsKeyScheduleWithOriginalIdParameter(uiApplication, document, out _, out _);
        }

        /// <summary>
        /// Uses the same door-schedule filter as GetDoorScheduleGroups but stops at the first
        /// match. It has no null check or try, so exceptions reach the caller.
        /// </summary>
        public bool AnyDoorScheduleExists(Document document)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Any(s =>
                    s.Definition.CategoryId == new ElementId(BuiltInCategory.OST_Doors) &&
                    !s.Definition.IsKeySchedule &&
                    !s.IsTemplate
                );
        }

        /// <summary>
        /// Finds door key schedules with at least one hardware shared parameter and changes each
        /// one: clearing its fields, clearing and renaming it when it is the active view, or
        /// deleting it. Returns the number of committed changes.
        /// </summary>
        public int DeleteKeySchedulesWithHardwareParameters(UIApplication uiApplication, Document document, string currentScheduleName, bool updatePreviouslyCreated)
        {
            if (uiApplication == null) { throw new ArgumentNullException(nameof(uiApplication)); }

            if (document == null) return 0;

            // Declared outside the try so the inner catch can report how many schedules were
            // already committed.
            int changedSchedulesCount = 0;

            try
            {
                // Obtener todas las key schedules de puertas
                var doorKeySchedules = new FilteredElementCollector(document)
                    .OfClass(typeof(ViewSchedule))
                    .Cast<ViewSchedule>()
                    .Where(s => s.Definition.IsKeySchedule && s.Definition.CategoryId == new ElementId(BuiltInCategory.OST_Doors))
                    .ToList();

                // Parámetros relacionados con hardware
                string[] hardwareParameterIds = new[]
                {
                    "ZENVATRO Hardware Set",
                    "ZENVATRO Hardware Original Id",
                    "ZENVATRO Hardware Products",
                    "ZENVATRO Hardware Elec",
                    "ZENVATRO Hardware Notes",
                    "ZENVATRO Opening URL"
                };

                // Verificar qué key schedules contienen parámetros de hardware
                var schedulesToDelete = new List<ViewSchedule>();

                // A schedule qualifies as soon as one field's shared parameter name contains any
                // of the six names. Both inner loops break at the first hit.
                foreach (var schedule in doorKeySchedules)
                {
                    var fieldOrder = schedule.Definition.GetFieldOrder();
                    bool hasHardwareParameter = false;

                    foreach (var fieldId in fieldOrder)
                    {
                        var field = schedule.Definition.GetField(fieldId);
                        var parameterId = field.ParameterId;

                        if (parameterId != ElementId.InvalidElementId)
                        {
                            var paramElement = document.GetElement(parameterId) as SharedParameterElement;
                            if (paramElement != null)
                            {
                                string paramName = paramElement.Name;
                                foreach (var id in hardwareParameterIds)
                                {
                                    if (paramName.Contains(id))
                                    {
                                        hasHardwareParameter = true;
                                        break;
                                    }
                                }
                                // One hardware field is enough, so the field loop ends here.
                                if (hasHardwareParameter) { break; }
                            }
                        }
                    }

                    if (hasHardwareParameter)
                    {
                        schedulesToDelete.Add(schedule);
                    }
                }

                // Eliminar o actualizar las key schedules encontradas
                if (schedulesToDelete.Count > 0)
                {
                    // One Transaction object is started and committed once per schedule. Each
                    // change is therefore its own undo step, and earlier commits survive a later
                    // failure.
                    using (Transaction transaction = new Transaction(document))
                    {
                        try
                        {
                            foreach (var keySchedule in schedulesToDelete)
                            {
                                transaction.Start("Delete Door Hardware Key Schedule");

                                // When updating with a non-empty current name, every matched
                                // schedule is kept and only emptied of fields, whatever view is
                                // active.
                                if (updatePreviouslyCreated && !string.IsNullOrEmpty(currentScheduleName))
                                {
                                    keySchedule.Definition.ClearFields();
                                }
                                else
                                {
                                    // Verificar si la vista activa es la key schedule
                                    var activeView = uiApplication.ActiveUIDocument.ActiveView;
                                    // The key schedule currently shown in the active view is not
                                    // deleted; it is emptied and renamed to currentScheduleName
                                    // instead.
                                    if (activeView.Id == keySchedule.Id)
                                    {
                                        // Borrar todos los campos y renombrar la schedule
                                        keySchedule.Definition.ClearFields();
                                        keySchedule.Name = currentScheduleName;
                                    }
                                    else
                                    {
                                        // No es la vista activa, eliminar la key schedule completamente
                                        document.Delete(keySchedule.Id);
                                    }
                                }

                                transaction.Commit();
                                // The count rises only after Commit returns. For example, three
                                // matches with a failure on the second give a result of 1.
                                changedSchedulesCount++;
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerService.LogException(ex);
                            // Only the schedule being processed is rolled back, since its
                            // transaction is the only one open.
                            if (transaction.HasStarted())
                            {
                                transaction.RollBack();
                            }
                            // Returns the partial count, unlike the outer catch, which returns 0.
                            return changedSchedulesCount;
                        }
                    }
                }

                return changedSchedulesCount;
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                // Failures while collecting or inspecting schedules happen before any transaction,
                // so nothing has changed and 0 is returned.
                return 0;
            }
        }
    }
}
