/*
 * Reads and builds door schedules in a Revit document. It creates a door schedule with a fixed
 * column set and collects the host and linked elements a schedule shows. It also finds the
 * elements behind one body row, counts rows, reads cell text and copies a schedule with its
 * filters. Several methods change a schedule inside a transaction or sub-transaction and then roll
 * it back, so they can measure the changed table while leaving the document as it was. The
 * sub-transaction variants need a transaction that is already open, while the others open their
 * own.
 */
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Services
{
    /// <summary>
    /// Stateless helpers; every method works only on the schedule or document passed in.
    /// </summary>
    public static class ScheduleService
    {
        /// <summary>
        ///     Create door schedule, select desired parameters
        /// </summary>
        public static ViewSchedule Create(Document document)
        {
            // The whole creation runs in one transaction: on any exception it is logged and rolled
            // back, and null is returned instead of a half-built schedule.
            using (var tran = new Transaction(document))
            {
                try
                {
                    // Existing schedules are gathered before the new one exists, so the name check
                    // below compares only against schedules that were already in the document.
                    var schedules = new FilteredElementCollector(document)
                        .OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().ToList();

                    // The order of this list becomes the column order. It mixes named built-in
                    // parameters with ones cast from integer values, and any id that has no
                    // matching schedulable field on door schedules is skipped without error.
                    var parameters = new List<ElementId>
                    {
                        new ElementId(BuiltInParameter.ALL_MODEL_MARK),
                        new ElementId((BuiltInParameter)(-1001405)),
                        new ElementId((BuiltInParameter)(-1001300)),
                        new ElementId((BuiltInParameter)(-1001301)),
                        new ElementId((BuiltInParameter)(-1001302)),
                        new ElementId((BuiltInParameter)(-1001206)),
                        new ElementId(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM),
                        new ElementId((BuiltInParameter)(-1002062)),
                        new ElementId((BuiltInParameter)(-1012100)),
                        new ElementId((BuiltInParameter)(-1001006)),
                        new ElementId((BuiltInParameter)(-1001207)),
                        new ElementId((BuiltInParameter)(-1010103)),
                        new ElementId((BuiltInParameter)(-1010105)),
                        new ElementId((BuiltInParameter)(-1001210)),
                        new ElementId((BuiltInParameter)(-1001209)),
                        new ElementId((BuiltInParameter)(-1006900)),
                        new ElementId((BuiltInParameter)(-1006901)),
                        new ElementId((BuiltInParameter)(-1007721)),
                        new ElementId((BuiltInParameter)(-1007726))
                    };

                    // Starting here, inside the try, means a failure in CreateSchedule or in
                    // adding a field leads to the rollback in the catch.
                    tran.Start("Creating Door Schedule");

                    var schedule =
                        ViewSchedule.CreateSchedule(document, new ElementId(BuiltInCategory.OST_Doors));

                    var scheduleName = "DOORS - BRALEDOR";
                    var increment = 1;
                    // Names are compared without regard to case. For example, if "X" and "x (1)"
                    // already exist, the loop tries "X (1)", then settles on "X (2)".
                    while (schedules.Any(s =>
                        string.Equals(scheduleName, s.Name, StringComparison.CurrentCultureIgnoreCase)))
                        scheduleName = $"DOORS - BRALEDOR ({increment++})";

                    schedule.Name = scheduleName;


                    // Keeps only the schedulable fields whose parameter id is in the list, so
                    // every id in the list gives at most one column.
                    var sortedList = schedule.Definition.GetSchedulableFields()
                        .Where(field => parameters.Any(p => p.Equals(field.ParameterId))).ToList();

                    // Sorts by position in the list. For example, a field matching the third id
                    // comes after one matching the first id, whatever order GetSchedulableFields
                    // returned them in.
                    sortedList.Sort((a, b) =>
                        parameters.IndexOf(a.ParameterId).CompareTo(parameters.IndexOf(b.ParameterId)));

                    foreach (var field in sortedList) schedule.Definition.AddField(field);

                    // Turns on linked-file elements only where the definition allows it, because
                    // setting the flag otherwise would throw and roll back the whole creation.
                    if (schedule.Definition.CanIncludeLinkedFiles()) schedule.Definition.IncludeLinkedFiles = true;
                    tran.Commit();
                    return schedule;
                }
                catch (Exception ex)
                {
                    // Logging comes before the rollback so the exception is recorded even if the
                    // rollback itself fails.
                    LoggerService.LogException(ex);
                    tran.RollBack();
                }

                return null;
            }
        }

        /// <summary>
        ///     Get a list of door schedules from the document
        /// </summary>
        public static IEnumerable<ViewSchedule> GetDoorSchedules(Document document)
        {
            // Keeps door schedules that are neither key schedules nor templates. The query is
            // lazy, so the collector runs again each time the result is enumerated.
            return new FilteredElementCollector(document)
                .OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                .Where(s =>
                    s.Definition.CategoryId == new ElementId(BuiltInCategory.OST_Doors)
                    && s.Definition.IsKeySchedule == false && !s.IsTemplate);
        }

        /// <summary>
        ///     get elements that are shown in schedule
        /// </summary>
        public static IEnumerable<Element> GetElementsInSchedule(ViewSchedule schedule, bool needTransaction = false)
        {
            // GET RVT LINKS
            var revitLinkList = new FilteredElementCollector(schedule.Document, schedule.Id)
                .OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                .Where(instance => instance.GetLinkDocument() != null && !instance.IsHidden(schedule)).ToList();

            // GET ELEMENTS FROM CURRENT ACTIVE DOCUMENT
            var elements = new FilteredElementCollector(schedule.Document, schedule.Id)
                .OfCategory((BuiltInCategory)RevitApiHelper.GetIntValue(schedule.Definition.CategoryId))
                .ToList();

            // FOR EVERY RVTLINK TYPE
            var linksByType = revitLinkList.GroupBy(i => i.GetTypeId());
            // Host elements come from a collector scoped to the schedule view, while link
            // instances are grouped by link type because instances of one type share a link
            // document. That document is therefore queried once per group.
            foreach (var type in linksByType)
            {
                // GET THE DESIGN OPTION FROM RVT LINK
                var activeDesignOptionId = DesignOption.GetActiveDesignOptionId(type.FirstOrDefault()
                    .GetLinkDocument());
                // Only link elements in the link document's active design option pass. Elements
                // must also pass the phase check against this schedule and have a model bounding
                // box.
                var designOptionFilter = new ElementDesignOptionFilter(activeDesignOptionId);

                // GET ALL ELEMENTS OF THE RVT LINK DOCUMENT, FILTER BY PHASE AND DESIGN OPTIONS
                var linkElements = new FilteredElementCollector(type.FirstOrDefault().GetLinkDocument())
                    .OfCategory((BuiltInCategory)RevitApiHelper.GetIntValue(schedule.Definition.CategoryId))
                    .ToList()
                    .Where(e => ElementFilter.DoesPassPhaseFilter(e, schedule, type.FirstOrDefault(), needTransaction))
                    .Where(e => e?.get_BoundingBox(null) != null)
                    .Where(e => designOptionFilter.PassesFilter(e))
                    .ToList();

                // ADD ELEMENTS TO CURRENT Element LIST
                foreach (var _ in type) elements.AddRange(linkElements);
            }

            // CAST AS IEnumerable<Element>
            return elements.Cast<Element>();
        }

        /// <summary>
        /// Works like GetElementsInSchedule, except that host elements are limited to family
        /// instances and the link elements come from FilteringService.GetFilteredElements for the
        /// first instance of each link type.
        /// </summary>
        public static IEnumerable<Element> GetElementsInScheduleWithFilters(ViewSchedule schedule)
        {
            // GET RVT LINKS
            var revitLinkList = new FilteredElementCollector(schedule.Document, schedule.Id)
                .OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                .Where(instance => instance.GetLinkDocument() != null && !instance.IsHidden(schedule)).ToList();

            // GET ELEMENTS FROM CURRENT ACTIVE DOCUMENT
            var familyInstances = new FilteredElementCollector(schedule.Document, schedule.Id)
                .OfClass(typeof(FamilyInstance))
                .OfCategory((BuiltInCategory)RevitApiHelper.GetIntValue(schedule.Definition.CategoryId))
                .ToList().Cast<FamilyInstance>().ToList();

            // FOR EVERY RVTLINK TYPE
            var linksByType = revitLinkList.GroupBy(i => i.GetTypeId());
            // As above, each group's elements are added once for every link instance of that type.
            foreach (var type in linksByType)
            {
                // GET FILTERED ELEMENTS OF THE RVT LINK DOCUMENT
                var linkElements = FilteringService.GetFilteredElements(type.FirstOrDefault(), schedule)
                    .Where(f => f?.get_BoundingBox(null) != null).ToList();

                // ADD ELEMENTS TO CURRENT Element LIST
                foreach (var _ in type) familyInstances.AddRange(linkElements);
            }

            // CAST AS IEnumerable<Element>
            return familyInstances.Cast<Element>();
        }

        /// <summary>
        ///     Get the elements shown on a schedule row, using sub transactions
        /// </summary>
        public static List<Element> GetElementsOnScheduleRowSub(ViewSchedule schedule, int rowIndex)
        {
            // The null check follows, so doc is only used once schedule is known to be non-null.
            var doc = schedule?.Document;

            if (schedule == null)
                return null;

            var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
            // Fields are read in display order, which is what lets the visible-field count below
            // line up with cell column indexes.
            var fields = schedule.Definition.GetFieldOrder().Select(f => schedule.Definition.GetField(f));

            ElementId elementId = null;
            var rvtIdParameterIndex = -1;
            ScheduleField rvtIdField = null;

            // Only visible fields are counted, because GetCellText columns match displayed
            // columns. For example, with fields A, hidden B and the id field, the id column index
            // is 1.
            foreach (var field in fields)
                if (!field.IsHidden)
                {
                    rvtIdParameterIndex++;
                    // The check needs the id parameter from ParameterService to be present and to
                    // match a field; otherwise the loop ends with rvtIdField still null.
                    if (field.ParameterId == ParameterService.ElementIdParameterId &&
                        ParameterService.ElementIdParameterId != null)
                    {
                        rvtIdField = field;
                        break;
                    }
                }

            // Try to obtain the element from the schedule
            if (rvtIdField != null)
            {
                // The cell text is taken as an element id. When the cell is empty, elementId stays
                // null and the difference method below runs.
                var text =
                    schedule.GetCellText(
                        SectionType.Body,
                        rowIndex,
                        rvtIdParameterIndex);

                if (!string.IsNullOrEmpty(text))
                    elementId = new ElementId((long)Convert.ToInt32(text));
            }

            // A single element read from the id column is returned directly, without touching the
            // document.
            if (elementId != null)
                return new List<Element> { doc.GetElement(elementId) };


            // Use the difference method
            var documentBeforeValues = new FilteredElementCollector(doc, schedule.Id).ToElementIds().ToList();
            // The difference method compares the element ids visible in the schedule before and
            // after the row is removed. The ids that disappear are the elements that row
            // represented.
            var elements = new List<Element>();
            List<ElementId> documentAfterValues = null;

            // Both levels are sub-transactions, so the caller must already have an open
            // transaction. The outer one is rolled back, which undoes the row removal.
            using (var transaction = new SubTransaction(doc))
            {
                transaction.Start();
                // If RemoveRow throws, only the inner scope is rolled back. Nothing disappears,
                // and the method returns an empty list.
                using (var subTransaction = new SubTransaction(doc))
                {
                    try
                    {
                        subTransaction.Start();
                        tableData.RemoveRow(rowIndex);
                        subTransaction.Commit();
                    }
                    catch
                    {
                        subTransaction.RollBack();
                    }
                }

                // The after-state is read while the removal is still in effect, before the outer
                // rollback restores the elements.
                documentAfterValues = new FilteredElementCollector(doc, schedule.Id).ToElementIds().ToList();

                transaction.RollBack();

                // For example, before {10, 11, 12} and after {10, 12} gives the element with id
                // 11.
                foreach (var elementId2 in documentBeforeValues)
                    if (!documentAfterValues.Contains(elementId2))
                        elements.Add(doc.GetElement(elementId2));
            }

            return elements;
        }


        /// <summary>
        ///     Get the elements shown on a schedule row
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="rowIndex"></param>
        /// <param name="ignoreSortingAndGrouping"></param>
        public static List<Element> GetElementsOnScheduleRow(ViewSchedule schedule, int rowIndex,
            bool ignoreSortingAndGrouping = false)
        {
            // Returns null for a null schedule. Otherwise it returns one element taken from the id
            // column, or the row-difference result, which may be empty.
            var doc = schedule?.Document;

            if (schedule == null)
                return null;

            var elementId = TryGetElementIdFromSchedule(schedule, rowIndex);
            if (elementId != null)
                return new List<Element> { doc.GetElement(elementId) };

            // This path opens its own Transaction, so unlike GetElementsOnScheduleRowSub it cannot
            // run while another transaction is open.
            return GetElementsByRowDifference(doc, schedule, rowIndex, ignoreSortingAndGrouping);
        }

        /// <summary>
        /// Returns null when no visible field matches the id parameter, or when the id cell of that
        /// row is empty.
        /// </summary>
        private static ElementId TryGetElementIdFromSchedule(ViewSchedule schedule, int rowIndex)
        {
            var fields = schedule.Definition.GetFieldOrder().Select(f => schedule.Definition.GetField(f));
            var rvtIdParameterIndex = -1;
            // The column index counts visible fields only, in display order, to match the columns
            // GetCellText uses.
            foreach (var field in fields)
                if (!field.IsHidden)
                {
                    rvtIdParameterIndex++;
                    if (field.ParameterId == ParameterService.ElementIdParameterId &&
                        ParameterService.ElementIdParameterId != null)
                    {
                        var cellText = schedule.GetCellText(SectionType.Body, rowIndex, rvtIdParameterIndex);
                        if (string.IsNullOrEmpty(cellText))
                            break;
                        return new ElementId((long)Convert.ToInt32(cellText));
                    }
                }

            return null;
        }

        /// <summary>
        /// The result lists the elements whose ids are in the schedule before the row is removed
        /// but not after it; the document itself is left unchanged.
        /// </summary>
        private static List<Element> GetElementsByRowDifference(Document doc, ViewSchedule schedule, int rowIndex, bool ignoreSortingAndGrouping)
        {
            var documentBeforeValues = new FilteredElementCollector(doc, schedule.Id).ToElementIds().ToList();
            var documentAfterValues = GetRemainingElementsAfterRowRemoval(doc, schedule, rowIndex, ignoreSortingAndGrouping);

            var elements = new List<Element>();
            foreach (var elementId in documentBeforeValues)
                if (!documentAfterValues.Contains(elementId))
                    elements.Add(doc.GetElement(elementId));

            return elements;
        }

        /// <summary>
        /// Row removal happens inside a transaction that is always rolled back. Only the list of
        /// surviving ids taken in between outlives the method.
        /// </summary>
        private static List<ElementId> GetRemainingElementsAfterRowRemoval(Document doc, ViewSchedule schedule, int rowIndex, bool ignoreSortingAndGrouping)
        {
            List<ElementId> remainingIds = null;
            var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);

            using (var transaction = new Transaction(doc, "GetElementsOnScheduleRow transaction"))
            {
                transaction.Start();

                // When asked, sorting and grouping are flattened first, so rowIndex refers to the
                // flattened, header-free row layout rather than the one the user sees.
                if (ignoreSortingAndGrouping)
                    IgnoreSortingAndGrouping(schedule);

                // A failing RemoveRow is rolled back in this inner scope, which leaves
                // remainingIds equal to the before-state and gives an empty difference.
                using (var subTransaction = new SubTransaction(doc))
                {
                    try
                    {
                        subTransaction.Start();
                        tableData.RemoveRow(rowIndex);
                        subTransaction.Commit();
                    }
                    catch
                    {
                        subTransaction.RollBack();
                    }
                }

                // Read before the rollback, while the removed row's elements are still gone.
                remainingIds = new FilteredElementCollector(doc, schedule.Id).ToElementIds().ToList();

                // The rollback undoes both the flattening and the removal, and failure messages
                // are cleared after it.
                transaction.RollBack(transaction.GetFailureHandlingOptions().SetClearAfterRollback(true));
            }

            return remainingIds;
        }

        /// <summary>
        /// Reads one column's text for every body row. The result has one entry per row, including
        /// any header, footer or blank rows the body holds.
        /// </summary>
        public static string[] GetColumnValuesAsText(ViewSchedule schedule, int columnIndex)
        {
            if (schedule == null)
                return null;

            var doc = schedule.Document;
            var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
            var values = new string[tableData.NumberOfRows];

            for (var i = 0; i < tableData.NumberOfRows; i++)
                values[i] = schedule.GetCellText(SectionType.Body, i, columnIndex);

            return values;
        }

        /// <summary>
        /// The array is sized to the whole body, and only the listed rows are filled. For example,
        /// rows {0, 2} in a four-row body give [t0, null, t2, null].
        /// </summary>
        public static string[] GetRowColumnValuesAsText(ViewSchedule schedule, int columnIndex, IEnumerable<int> rows)
        {
            if (schedule == null)
                return null;

            var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
            var values = new string[tableData.NumberOfRows];
            foreach (var row in rows)
                values[row] = schedule.GetCellText(SectionType.Body, row, columnIndex);

            return values;
        }

        /// <summary>
        /// A null field id gives null instead of being passed to the definition.
        /// </summary>
        public static ScheduleField GetField(ViewSchedule schedule, ScheduleFieldId fieldId)
        {
            if (fieldId == null)
                return null;

            return schedule.Definition.GetField(fieldId);
        }

        /// <summary>
        /// Counts body rows as they would be with sorting and grouping flattened, when asked. The
        /// changes are made inside a transaction that is then rolled back, so the schedule is left
        /// unchanged.
        /// </summary>
        public static int GetNumberOfRows(ViewSchedule schedule, bool ignoreSortingAndGrouping = false)
        {
            int numberOfRowsBefore;
            using (var transaction = new Transaction(schedule.Document, "GetNumberOfRows transaction"))
            {
                transaction.Start();
                if (ignoreSortingAndGrouping)
                    IgnoreSortingAndGrouping(schedule);

                var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
                numberOfRowsBefore = tableData.NumberOfRows;

                // The row count is read before this rollback, so it reflects the temporary
                // changes.
                transaction.RollBack(transaction.GetFailureHandlingOptions().SetClearAfterRollback(true));
            }

            return numberOfRowsBefore;
        }

        /// <summary>
        /// Same as GetNumberOfRows but with a sub-transaction, so the caller must already have an
        /// open transaction.
        /// </summary>
        public static int GetNumberOfRowsSub(ViewSchedule schedule, bool ignoreSortingAndGrouping = false)
        {
            int numberOfRowsBefore;

            using (var transaction = new SubTransaction(schedule.Document))
            {
                transaction.Start();
                if (ignoreSortingAndGrouping)
                    IgnoreSortingAndGrouping(schedule);

                var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
                numberOfRowsBefore = tableData.NumberOfRows;

                transaction.RollBack();
            }

            return numberOfRowsBefore;
        }

        /// <summary>
        /// The count excludes grouping headers and footers, blank lines and the grand total. It
        /// also itemizes every instance, then subtracts rowsOffset.
        /// </summary>
        public static int GetGrandTotal(ViewSchedule schedule, int rowsOffset = 2)
        {
            int numberOfRowsBefore;
            using (var transaction = new Transaction(schedule.Document, "GetNumberOfRows transaction"))
            {
                transaction.Start();

                // Flattening and itemizing both have to happen before the body is measured; all of
                // it is undone by the rollback below.
                IgnoreSortingAndGrouping(schedule);
                schedule.Definition.IsItemized = true;

                var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
                numberOfRowsBefore = tableData.NumberOfRows;

                transaction.RollBack(transaction.GetFailureHandlingOptions().SetClearAfterRollback(true));
            }

            // For example, 12 body rows with the default offset of 2 gives 10.
            return numberOfRowsBefore - rowsOffset;
        }

        /// <summary>
        /// Changes the schedule definition, so it must be called inside an open transaction or
        /// sub-transaction. Every caller in this class rolls the change back afterwards.
        /// </summary>
        public static void IgnoreSortingAndGrouping(ViewSchedule schedule)
        {
            var sortGroups = new List<ScheduleSortGroupField>();

            foreach (var scheduleSortGroupField in schedule.Definition.GetSortGroupFields())
            {
                var newSortField = new ScheduleSortGroupField();
                newSortField.FieldId = scheduleSortGroupField.FieldId;
                newSortField.SortOrder = scheduleSortGroupField.SortOrder;
                // Each sort field keeps its field and sort order but loses its header, footer and
                // blank line, so sorting stays while the grouping rows disappear.
                newSortField.ShowHeader = false;
                newSortField.ShowFooter = false;
                newSortField.ShowBlankLine = false;

                sortGroups.Add(newSortField);
            }

            // The copies are built first because the existing fields cannot be edited in place:
            // the list is cleared and then refilled in the same order.
            schedule.Definition.ClearSortGroupFields();

            foreach (var item in sortGroups)
                schedule.Definition.AddSortGroupField(item);

            // With the grand total off and the data refreshed, the body table holds only element
            // rows when it is read next.
            schedule.Definition.ShowGrandTotal = false;
            schedule.RefreshData();
        }

        /// <summary>
        /// Returns the enum member's name, and an empty string for any value not listed.
        /// </summary>
        public static string GetScheduleFilterTypeAsString(ScheduleFilterType filterType)
        {
            switch (filterType)
            {
                case ScheduleFilterType.BeginsWith:
                    return "BeginsWith";
                case ScheduleFilterType.Contains:
                    return "Contains";
                case ScheduleFilterType.EndsWith:
                    return "EndsWith";
                case ScheduleFilterType.Equal:
                    return "Equal";
                case ScheduleFilterType.GreaterThan:
                    return "GreaterThan";
                case ScheduleFilterType.GreaterThanOrEqual:
                    return "GreaterThanOrEqual";
                case ScheduleFilterType.HasNoValue:
                    return "HasNoValue";
                case ScheduleFilterType.HasParameter:
                    return "HasParameter";
                case ScheduleFilterType.HasValue:
                    return "HasValue";
                case ScheduleFilterType.Invalid:
                    return "Invalid";
                case ScheduleFilterType.IsAssociatedWithGlobalParameter:
                    return "IsAssociatedWithGlobalParameter";
                case ScheduleFilterType.IsNotAssociatedWithGlobalParameter:
                    return "IsNotAssociatedWithGlobalParameter";
                case ScheduleFilterType.LessThan:
                    return "LessThan";
                case ScheduleFilterType.LessThanOrEqual:
                    return "LessThanOrEqual";
                case ScheduleFilterType.NotBeginsWith:
                    return "NotBeginsWith";
                case ScheduleFilterType.NotContains:
                    return "NotContains";
                case ScheduleFilterType.NotEndsWith:
                    return "NotEndsWith";
                case ScheduleFilterType.NotEqual:
                    return "NotEqual";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The value kind is tested in a fixed order. An element id gives that element's name, or
        /// null when no document is given or the element is missing. A null value gives null, and
        /// an unmatched kind gives an empty string.
        /// </summary>
        public static string GetScheduleFilterValueAsString(ScheduleFilter filter, Document document = null)
        {
            if (filter.IsDoubleValue)
                return Convert.ToString(filter.GetDoubleValue());

            if (filter.IsElementIdValue)
                return document?.GetElement(filter.GetElementIdValue())?.Name;

            if (filter.IsIntegerValue)
                return Convert.ToString(filter.GetIntegerValue());

            if (filter.IsStringValue)
                return filter.GetStringValue();

            if (filter.IsNullValue)
                return null;

            return string.Empty;
        }

        /// <summary>
        /// Source and target are the same document, so the copy is made in the schedule's own
        /// document.
        /// </summary>
        public static ViewSchedule CopySchedule(ViewSchedule schedule)
        {
            var app = schedule.Document.Application;
            var sourceDoc = schedule.Document;
            var targetDoc = schedule.Document;

            var viewsInNewDoc = new FilteredElementCollector(targetDoc);
            var viewFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewSchedule) });
            viewsInNewDoc.WherePasses(viewFilter);
            viewsInNewDoc.WhereElementIsViewIndependent();

            // The original filters are read before duplicating, and then set on the copy in their
            // original order.
            var orig_filters = schedule.Definition.GetFilters();
            var schedule_new = DuplicateViewUtils.DuplicateSchedule(sourceDoc, schedule, targetDoc);

            using (var trans = new Transaction(targetDoc, "Copy Filters"))
            {
                trans.Start();

                try
                {
                    // Clearing first keeps any filters the duplicate already carries from being
                    // added a second time.
                    schedule_new.Definition.ClearFilters();
                    foreach (var old_filter in orig_filters)
                        schedule_new.Definition.AddFilter(old_filter);

                    // Regeneration runs before Commit. If it or adding a filter throws, the error
                    // is logged and the filter changes are rolled back, but the duplicate is still
                    // returned.
                    schedule_new.Document.Regenerate();

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    LoggerService.LogException(ex);
                    trans.RollBack();
                }
            }

            return schedule_new;
        }

        /// <summary>
        /// Copies the text of every body cell into a rows × columns array. For example, a 3 × 4
        /// body gives data[0..2, 0..3].
        /// </summary>
        public static ZenvatroTableData ScheduleToTableData(ViewSchedule schedule)
        {
            var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
            var rows = tableData.NumberOfRows;
            var columns = tableData.NumberOfColumns;
            var data = new string[rows, columns];
            for (var row = 0; row < rows; row++)
                for (var column = 0; column < columns; column++)
                    data[row, column] = schedule.GetCellText(SectionType.Body, row, column);

            return new ZenvatroTableData { Data = data };
        }
    }
}
