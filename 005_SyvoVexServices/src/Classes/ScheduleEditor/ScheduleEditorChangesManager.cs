/*
 * Tracks parameter edits made in schedule editing and turns them into an Excel change report. A
 * single shared instance, replaced by Reset, builds up its edit records through AddChange while
 * schedules are being edited. PrepareReport reads those records and builds one sheet per opened
 * schedule that still exists. It then adds a per-parameter summary sheet, a list of all edits and
 * a list of edits that fall in no opened schedule. The sheets are saved to a timestamped file in
 * the user data folder.
 */
using Autodesk.Revit.DB;

using SyvoVex.Models;
using SyvoVex.Models.SEditor;
using SyvoVex.Services.Common;

using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Services.Classes.ScheduleEditor
{
    /// <summary>
    /// Holds the edit state for one session; the sets are filled by callers and by AddChange, and
    /// read only by PrepareReport.
    /// </summary>
    public class ScheduleEditorChangesManager
    {
        public HashSet<int> OpenedScheduleIds { get; set; } = new HashSet<int>();
        public HashSet<int> EditedElements { get; set; } = new HashSet<int>();
        public HashSet<int> EditedParameters { get; set; } = new HashSet<int>();
        public List<ReportValue> ReportValues { get; set; } = new List<ReportValue>();
        public HashSet<ParameterChangeModel> Changes { get; set; } = new HashSet<ParameterChangeModel>();
        /// <summary>
        /// Stays null until Reset runs or a caller assigns it.
        /// </summary>
        public static ScheduleEditorChangesManager Instance { get; set; }

        /// <summary>
        /// Discards every tracked schedule, element, parameter, report value and change by swapping
        /// in a fresh manager.
        /// </summary>
        public static void Reset()
        {
            Instance = new ScheduleEditorChangesManager();
        }

        /// <summary>
        /// Keeps one record per element and parameter pair. OldValue is kept from the first edit
        /// and NewValue from the latest one. For example, editing A to B and then B to C leaves Old
        /// A and New C. Schedule ids from each edit build up in the same record.
        /// </summary>
        public void AddChange(int scheduleId, int elementId, int parameterId, string oldValue, string newValue)
        {
            // The element and parameter ids are added even on repeat edits; the HashSets ignore
            // the duplicates.
            EditedElements.Add(elementId);
            EditedParameters.Add(parameterId);
            var change = Changes.FirstOrDefault(c => c.ElementId == elementId && c.ParameterId == parameterId);
            if (change != null)
            {
                change.ScheduleIds.Add(scheduleId);
                change.NewValue = newValue;
            }
            else
            {
                change = new ParameterChangeModel() {
                    ScheduleIds = new HashSet<int>() { scheduleId },
                    ElementId = elementId,
                    ParameterId = parameterId,
                    OldValue = oldValue,
                    NewValue = newValue
                }; ;
                Changes.Add(change);
            }
        }

        /// <summary>
        /// Returns path to saved file, or null if saving failed.
        /// </summary>
        public string? PrepareReport(Document doc)
        {
            List<ZenvatroTableDataSheet> sheets = new List<ZenvatroTableDataSheet>();
            List<ParameterChangeModel> reportedChanges = new List<ParameterChangeModel>();

            foreach (var scheduleId in OpenedScheduleIds)
            {
                // Every ViewSchedule in the document is scanned for each opened id. Schedules that
                // no longer resolve are skipped and get no sheet.
                var schedule = new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                    .FirstOrDefault(sch => RevitApiHelper.GetIntValue(sch.Id) == scheduleId);
                if (schedule == null)
                    continue;

                var schElements = ScheduleService.GetElementsInSchedule(schedule, true);

                // This query is deferred. It keeps the changes whose parameter is one of this
                // schedule's fields and whose element is one of the schedule's elements.
                var changesInCurrentSchedule = Changes.Where(c => HasParameterId(schedule, c.ParameterId)
                                                               && schElements.Select(el => RevitApiHelper.GetIntValue(el.Id)).Contains(c.ElementId));

                var schName = schedule?.Name;

                ZenvatroTableDataSheet zenvatroTableDataSheet = new ZenvatroTableDataSheet();

                zenvatroTableDataSheet.Name = schName;

                // Only elements with at least one change in this schedule get a row, so unedited
                // elements are left out of the sheet.
                var elements = schElements.Where(el => changesInCurrentSchedule.Any(change => change.ElementId == RevitApiHelper.GetIntValue(el.Id))).ToArray();

                int columnCount = schedule.Definition.GetFieldCount();

                ZenvatroTableData tableData = new ZenvatroTableData();
                // Row 0 holds the field names, so element i sits in row i + 1. That is why the
                // inner loop starts at 1 and indexes elements[elIndex - 1].
                string[,] data = new string[elements.Length + 1, columnCount];

                tableData.Data = data;

                for (int fieldIndex = 0; fieldIndex < tableData.ColumnCount; fieldIndex++)
                {
                    var field = schedule.Definition.GetField(schedule.Definition.GetFieldId(fieldIndex));

                    data[0, fieldIndex] = field.GetName();

                    for (int elIndex = 1; elIndex < tableData.RowCount; elIndex++)
                    {
                        string paramValue;
                        // A field counts as parameter-backed only when it has a parameter id other
                        // than -1. Other fields, such as calculated ones, take the else branch.
                        if (field.ParameterId != null && RevitApiHelper.GetIntValue(field.ParameterId) != -1)
                        {
                            var paramereId = RevitApiHelper.GetIntValue(field.ParameterId);
                            var allPamams = elements[elIndex - 1].Parameters.Cast<Parameter>().ToList();

                            // For family instances, the symbol and type parameters are added after
                            // the instance parameters. FirstOrDefault then picks the instance
                            // value first when the same id appears at several levels.
                            if (elements[elIndex - 1] is FamilyInstance)
                            {
                                var symbolParams = (elements[elIndex - 1] as FamilyInstance)?.Symbol?.Parameters?.Cast<Parameter>();
                                if (symbolParams != null)
                                    allPamams.AddRange(symbolParams);
                                var typeParams = (doc.GetElement(elements[elIndex - 1].GetTypeId()) as ElementType)?.Parameters?.Cast<Parameter>();
                                if (typeParams != null)
                                    allPamams.AddRange(typeParams);
                            }

                            var param = allPamams.Cast<Parameter>().FirstOrDefault(p => RevitApiHelper.GetIntValue(p.Id) == paramereId);

                            paramValue = "Parameter not found";
                            // String parameters are read raw. Other storage types use Revit's
                            // display string, which includes units.
                            if (param != null)
                            {
                                if (param.StorageType == StorageType.String)
                                    paramValue = param.AsString();
                                else
                                    paramValue = param.AsValueString();
                            }
                            else
                            {
                                // When no gathered parameter matches the id, the value is read
                                // through ParameterService using the field's format options.
                                paramValue = ParameterService.GetElementParameterValue(doc, elements[elIndex - 1], new ElementId(paramereId),
                                    field.GetFormatOptions(), true);
                            }

                            var paramChange = Changes.FirstOrDefault(c => c.ElementId == RevitApiHelper.GetIntValue(elements[elIndex - 1].Id) && c.ParameterId == paramereId);

                            // An empty or null value falls back to a stored report value for the
                            // same element and schedule. That value is matched by this field's id,
                            // or by the parameter id when the stored value has no field id.
                            if (string.IsNullOrEmpty(paramValue))
                            {
                                paramValue = ReportValues.FirstOrDefault(v => v.ElementId == RevitApiHelper.GetIntValue(elements[elIndex - 1].Id)
                                && (v.FieldId == field.FieldId && v.FieldId != null
                                    || v.ParameterId != null && RevitApiHelper.GetIntValue(v.ParameterId) == paramereId && v.FieldId == null)
                                && v.ScheduleId == scheduleId)?.Value;
                            }

                            // Edited cells show "C was (A)" when the value differs from the
                            // original. They show just the value when an edit returned it to the
                            // original, and unedited cells show the read value.
                            if (paramChange == null)
                                data[elIndex, fieldIndex] = paramValue;
                            else if (paramChange.NewValue == paramChange.OldValue)
                                data[elIndex, fieldIndex] = paramChange.NewValue ?? "";
                            else
                                data[elIndex, fieldIndex] = $"{paramChange.NewValue} was ({paramChange.OldValue})";
                        }
                        else
                        {
                            // For fields that are not parameter-backed, the only source is a
                            // report value matched by field id, element and schedule. The cell is
                            // empty if none matches.
                            data[elIndex, fieldIndex] = ReportValues.FirstOrDefault(v => v.ElementId == RevitApiHelper.GetIntValue(elements[elIndex - 1].Id)
                                && v.FieldId == field.FieldId && v.FieldId != null && v.ScheduleId == scheduleId)?.Value ?? string.Empty;
                        }
                    }
                }
                zenvatroTableDataSheet.TableData = tableData;
                sheets.Add(zenvatroTableDataSheet);
                // These changes are recorded here so the "Not in schedule edits" sheet can leave
                // out anything already shown in a schedule sheet.
                reportedChanges.AddRange(changesInCurrentSchedule);
            }

            var changesNotInSchedule = Changes.Where(c => !reportedChanges.Contains(c)).ToList();
            // The three summary sheets always follow the per-schedule sheets, in this order.
            sheets.Add(EditsSummaryAsTableDataSheet(doc));
            sheets.Add(ScheduleChangesAsTableDataSheet(Changes.ToList(), doc, "All edits"));
            sheets.Add(ScheduleChangesAsTableDataSheet(changesNotInSchedule, doc, "Not in schedule edits"));

            var docTitle = ParameterService.GetDocumentTitle(doc) ?? string.Empty;
            // The name joins the document title with a timestamp down to ten-thousandths of a
            // second, so repeated reports from the same document get distinct names.
            var finalPath = SafeFilePath.Build(RegistryService.UserDataFolderPath, string.Empty, docTitle,
                $"_changes_summary_{DateTime.Now:yyyy MM dd hh mm ss ffff}", ".xlsx");

            try
            {
                ExcelService.SaveToExcel(sheets, finalPath);
            }
            catch (Exception ex)
            {
                // A failed save is logged and reported to the caller as null rather than thrown.
                LoggerService.LogException(ex);
                LoggerService.LogInfo("Error while saving file " + finalPath);
                return null;
            }

            return finalPath;
        }

        /// <summary>
        /// The table has one row per distinct edited parameter, plus a header, a blank spacer and a
        /// Total row. For example, 5 change records over 2 parameters give 5 rows: header, p1, p2,
        /// blank, "Total 5". The counts are change records, one per element and parameter pair, not
        /// individual edits.
        /// </summary>
        private ZenvatroTableData EditsSummaryAsTableData(Document doc)
        {
            var tableData = new ZenvatroTableData();
            var reportedParameterIdsSet = Changes.Select(c => c.ParameterId).Distinct().ToList();
            var rowCount = reportedParameterIdsSet.Count() + 3;
            var columnCount = 2;
            var data = new string[rowCount, columnCount];
            data[0, 0] = "Parameter";
            data[0, 1] = "No. of Edits";
            int rowIndex = 1;
            var totalChanges = Changes.Count;
            foreach (var parameterId in reportedParameterIdsSet)
            {
                var changesCount = Changes.Where(c => c.ParameterId == parameterId).Count();
                // The name is empty when the id does not resolve to a ParameterElement.
                data[rowIndex, 0] = (doc.GetElement(new ElementId(parameterId)) as ParameterElement)?.GetDefinition()?.Name ?? "";
                data[rowIndex, 1] = $"{changesCount}";
                ++rowIndex;
            }
            data[rowCount - 2, 0] = string.Empty;
            data[rowCount - 2, 1] = string.Empty;
            data[rowCount - 1, 0] = "Total";
            data[rowCount - 1, 1] = $"{totalChanges}";

            tableData.Data = data;

            return tableData;
        }

        private ZenvatroTableDataSheet EditsSummaryAsTableDataSheet(Document doc)
        {
            return new ZenvatroTableDataSheet { Name = "Edit Summary", TableData = EditsSummaryAsTableData(doc) };
        }
        /// <summary>
        /// Lists each given change on its own row under a four-column header. The element is shown
        /// by its mark value, along with the parameter name and the old and new values.
        /// </summary>
        private ZenvatroTableData ScheduleChangesAsTableData(List<ParameterChangeModel> notReportedChanges, Document doc)
        {
            var tableData = new ZenvatroTableData();
            var rowCount = notReportedChanges.Count + 1;
            const int columnCount = 4;
            var data = new string[rowCount, columnCount];
            data[0, 0] = "Element";
            data[0, 1] = "Parameter";
            data[0, 2] = "Old Value";
            data[0, 3] = "New Value";
            int rowIndex = 1;
            foreach (var change in notReportedChanges)
            {
                var currentElement = doc.GetElement(new ElementId(change.ElementId));
                // An element no longer in the document still gets a row with its values, but the
                // element and parameter columns stay empty.
                if (currentElement == null)
                {
                    data[rowIndex, 0] = "";
                    data[rowIndex, 1] = "";
                    data[rowIndex, 2] = change.OldValue ?? "";
                    data[rowIndex, 3] = change.NewValue ?? "";
                    ++rowIndex;
                    continue;
                }
                data[rowIndex, 0] = ParameterService.GetElementMarkParameterValue(doc, currentElement, null, true) ?? "";
                var allPamams = currentElement.Parameters.Cast<Parameter>().ToList();

                // Parameters are gathered from the instance, symbol and type, as in the schedule
                // sheets, so type-level parameter names can be resolved.
                var symbolParams = (currentElement as FamilyInstance)?.Symbol?.Parameters?.Cast<Parameter>();
                if (symbolParams != null)
                    allPamams.AddRange(symbolParams);
                var typeParams = (doc.GetElement(currentElement.GetTypeId()) as ElementType)?.Parameters?.Cast<Parameter>();
                if (typeParams != null)
                    allPamams.AddRange(typeParams);

                var param = allPamams.FirstOrDefault(p => RevitApiHelper.GetIntValue(p.Id) == change.ParameterId);
                data[rowIndex, 1] = param?.Definition?.Name ?? "";
                data[rowIndex, 2] = change.OldValue ?? "";
                data[rowIndex, 3] = change.NewValue ?? "";
                ++rowIndex;
            }

            tableData.Data = data;
            return tableData;
        }

        private ZenvatroTableDataSheet ScheduleChangesAsTableDataSheet(List<ParameterChangeModel> changes, Document doc, string sheetName = "Edits")
        {
            return new ZenvatroTableDataSheet { Name = sheetName, TableData = ScheduleChangesAsTableData(changes, doc) };
        }
        /// <summary>
        /// Returns true when any field of the schedule is bound to the given parameter id. This is
        /// a linear scan of the fields.
        /// </summary>
        private static bool HasParameterId(ViewSchedule schedule, int parameterId)
        {
            var fieldCount = schedule.Definition.GetFieldCount();
            for (int i = 0; i < fieldCount; i++)
            {
                var field = schedule.Definition.GetField(schedule.Definition.GetFieldId(i));
                var currentParameterId = RevitApiHelper.GetIntValue(field.ParameterId);
                if (currentParameterId == parameterId)
                    return true;
            }
            return false;
        }
    }
}
