// Stand-in for Revit's API (schedules: Autodesk.Revit.DB.ViewSchedule, ScheduleDefinition, fields, filters,
// sorting/grouping, TableData). The table is computed from the document: the schedule shows the elements of
// its category that pass its filters; the body holds a heading row, a blank row, then one row per element
// (itemized) or per group of equal sort/group values. Removing a body row deletes its elements, as in Revit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ScheduleFieldType { Instance, ElementType, Count, ViewBased, Formula, ProjectInfo, Material, FromRoom, ToRoom, MaterialQuantity, RevitLinkInstance, RevitLinkType, StructuralMaterial, Space, Analytical, Percentage, Room }
    public enum ScheduleFilterType { Invalid, Equal, NotEqual, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual, Contains, NotContains, BeginsWith, NotBeginsWith, EndsWith, NotEndsWith, HasParameter, HasValue, HasNoValue, IsAssociatedWithGlobalParameter, IsNotAssociatedWithGlobalParameter }
    public enum ScheduleSortOrder { Ascending, Descending }
    public enum SectionType { None = -1, Header, Body, Summary, Footer }
    public enum CellType { Blank, Text, Parameter, ParameterText, CustomField, CombinedParameter, Inherited }
    public enum ExportTextQualifier { None, Quote, DoubleQuote }
    public enum ExportColumnHeaders { None, OneRow, MultipleRows }

    public partial class SchedulableField
    {
        public SchedulableField() { }
        public SchedulableField(ScheduleFieldType fieldType, ElementId parameterId) { FieldType = fieldType; ParameterId = parameterId; }
        public ScheduleFieldType FieldType { get; set; }
        public ElementId ParameterId { get; set; } = ElementId.InvalidElementId;
        /// <summary>Stand-in only: the parameter's name, used as the column heading.</summary>
        internal string Name { get; set; }
        public string GetName(Document document) => Name ?? ScheduleDefinition.ParameterName(document, ParameterId, FieldType);
    }

    public partial class ScheduleField
    {
        private bool _hidden;
        private FormatOptions _format = new FormatOptions();
        internal ScheduleField(ScheduleDefinition owner, ScheduleFieldId id, SchedulableField source) { Owner = owner; FieldId = id; Source = source; ColumnHeading = source.GetName(owner.Schedule.Document); }
        internal ScheduleDefinition Owner { get; }
        internal SchedulableField Source { get; }
        public ScheduleFieldId FieldId { get; }
        public int FieldIndex => Owner.GetFieldOrder().IndexOf(FieldId);
        public ScheduleFieldType FieldType => Source.FieldType;
        public ElementId ParameterId => Source.ParameterId;
        public string ColumnHeading { get; set; }
        public bool IsCalculatedField => FieldType == ScheduleFieldType.Formula || FieldType == ScheduleFieldType.Percentage;
        /// <summary>
        /// Always false in this stub, and GetCombinedParameters always gives an empty list, unlike
        /// Revit, where a field built from combined parameters reports true and lists its
        /// parameters.
        /// </summary>
        public bool IsCombinedParameterField => false;
        public IList<TableCellCombinedParameterData> GetCombinedParameters() => new List<TableCellCombinedParameterData>();
        public bool IsHidden { get => _hidden; set { bool old = _hidden; Owner.Schedule.Document?.Record(() => _hidden = old); _hidden = value; } }
        public string GetName() => Source.GetName(Owner.Schedule.Document);
        public SchedulableField GetSchedulableField() => Source;
        public bool HasSchedulableField => true;
        public FormatOptions GetFormatOptions() => _format;
        public void SetFormatOptions(FormatOptions options) { var old = _format; Owner.Schedule.Document?.Record(() => _format = old); _format = options; }
    }

    public partial class TableCellCombinedParameterData
    {
        public ElementId ParamId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class ScheduleFilter
    {
        private readonly object _value;
        public ScheduleFilter() { }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType) { FieldId = fieldId; FilterType = filterType; }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, string value) : this(fieldId, filterType) { _value = value; }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, int value) : this(fieldId, filterType) { _value = value; }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, double value) : this(fieldId, filterType) { _value = value; }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, ElementId value) : this(fieldId, filterType) { _value = value; }
        public ScheduleFieldId FieldId { get; set; }
        public ScheduleFilterType FilterType { get; set; }
        public bool IsStringValue => _value is string;
        public bool IsIntegerValue => _value is int;
        public bool IsDoubleValue => _value is double;
        public bool IsElementIdValue => _value is ElementId;
        public bool IsNullValue => _value == null;
        public string GetStringValue() => _value as string;
        public int GetIntegerValue() => _value is int i ? i : 0;
        public double GetDoubleValue() => _value is double d ? d : 0;
        public ElementId GetElementIdValue() => _value as ElementId;

        /// <summary>Does a parameter (null when the element has none) pass this filter?</summary>
        internal bool Passes(Parameter parameter)
        {
            switch (FilterType)
            {
                case ScheduleFilterType.HasParameter: return parameter != null;
                case ScheduleFilterType.HasValue: return parameter != null && parameter.HasValue && parameter.AsValueString() != "";
                case ScheduleFilterType.HasNoValue: return parameter == null || !parameter.HasValue || parameter.AsValueString() == "";
            }
            if (parameter == null) return false;
            if (_value is string s) return new FilterStringRule(null, FilterStringRule.Evaluator(FilterType), s).Matches(parameter) != Negated;
            if (_value is int i) return new FilterIntegerRule(null, FilterNumericRuleEvaluator.For(FilterType), i).Matches(parameter) != Negated;
            if (_value is double d) return new FilterDoubleRule(null, FilterNumericRuleEvaluator.For(FilterType), d, 1e-6).Matches(parameter) != Negated;
            if (_value is ElementId id) return (parameter.AsElementId() == id) != Negated;
            return false;
        }

        private bool Negated => FilterType is ScheduleFilterType.NotEqual or ScheduleFilterType.NotContains or ScheduleFilterType.NotBeginsWith or ScheduleFilterType.NotEndsWith;
    }

    public partial class ScheduleSortGroupField
    {
        public ScheduleSortGroupField() { }
        public ScheduleSortGroupField(ScheduleFieldId fieldId, ScheduleSortOrder sortOrder = ScheduleSortOrder.Ascending) { FieldId = fieldId; SortOrder = sortOrder; }
        public ScheduleFieldId FieldId { get; set; }
        public ScheduleSortOrder SortOrder { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowBlankLine { get; set; }
    }

    public partial class ScheduleDefinition
    {
        private List<ScheduleField> _fields = new List<ScheduleField>();
        private List<ScheduleFilter> _filters = new List<ScheduleFilter>();
        private List<ScheduleSortGroupField> _sortGroups = new List<ScheduleSortGroupField>();
        private bool _itemized = true, _grandTotal, _includeLinks;
        private int _nextFieldId;

        internal ScheduleDefinition(ViewSchedule schedule, ElementId categoryId) { Schedule = schedule; CategoryId = categoryId; }
        internal ViewSchedule Schedule { get; }
        public ElementId CategoryId { get; }
        public bool IsKeySchedule { get; set; }
        public bool IsItemized { get => _itemized; set { Change(); _itemized = value; } }
        public bool ShowGrandTotal { get => _grandTotal; set { Change(); _grandTotal = value; } }
        public bool IncludeLinkedFiles { get => _includeLinks; set { Change(); _includeLinks = value; } }
        /// <summary>
        /// True for every schedule in this stub, whereas Revit answers per schedule, and some
        /// schedules, such as key schedules, cannot include linked elements.
        /// </summary>
        public bool CanIncludeLinkedFiles() => true;

        public int GetFieldCount() => _fields.Count;
        public IList<ScheduleFieldId> GetFieldOrder() => _fields.Select(f => f.FieldId).ToList();
        public ScheduleField GetField(int index) => index >= 0 && index < _fields.Count ? _fields[index] : throw new Exceptions.ArgumentException("The index is out of range.");
        public ScheduleField GetField(ScheduleFieldId fieldId) => _fields.FirstOrDefault(f => f.FieldId.Equals(fieldId)) ?? throw new Exceptions.ArgumentException("The field is not in the schedule.");
        public ScheduleFieldId GetFieldId(int index) => GetField(index).FieldId;
        public bool IsValidFieldId(ScheduleFieldId fieldId) => _fields.Any(f => f.FieldId.Equals(fieldId));

        /// <summary>Every parameter some element of the category has, as instance and as type fields, and Count.</summary>
        public IList<SchedulableField> GetSchedulableFields()
        {
            var doc = Schedule.Document;
            var instances = doc.Elements.Where(e => !(e is ElementType) && e.Category?.Id == CategoryId).ToList();
            var result = new List<SchedulableField> { new SchedulableField(ScheduleFieldType.Count, ElementId.InvalidElementId) { Name = "Count" } };
            void Add(IEnumerable<Element> elements, ScheduleFieldType type)
            {
                foreach (var p in elements.SelectMany(e => e.GetOrderedParameters()))
                    if (!result.Any(r => r.FieldType == type && r.ParameterId == p.Id)) result.Add(new SchedulableField(type, p.Id) { Name = p.Definition.Name });
            }
            Add(instances, ScheduleFieldType.Instance);
            Add(instances.Select(e => doc.GetElement(e.GetTypeId())).Where(t => t != null).Distinct(), ScheduleFieldType.ElementType);
            return result;
        }

        public ScheduleField AddField(SchedulableField field) => InsertField(field, _fields.Count);
        public ScheduleField AddField(ScheduleFieldType fieldType, ElementId parameterId) => AddField(new SchedulableField(fieldType, parameterId));
        public ScheduleField InsertField(SchedulableField field, int index)
        {
            Change();
            var added = new ScheduleField(this, new ScheduleFieldId(_nextFieldId++), field);
            _fields.Insert(index, added);
            return added;
        }
        public void RemoveField(ScheduleFieldId fieldId) { Change(); _fields.RemoveAll(f => f.FieldId.Equals(fieldId)); _filters.RemoveAll(f => f.FieldId.Equals(fieldId)); _sortGroups.RemoveAll(f => f.FieldId.Equals(fieldId)); }

        internal void CopyFrom(ScheduleDefinition source)
        {
            _fields = source._fields.Select(f => new ScheduleField(this, f.FieldId, f.Source) { ColumnHeading = f.ColumnHeading }).ToList();
            (_filters, _sortGroups, _nextFieldId) = (source._filters.ToList(), source._sortGroups.ToList(), source._nextFieldId);
            (_itemized, _grandTotal, _includeLinks, IsKeySchedule) = (source._itemized, source._grandTotal, source._includeLinks, source.IsKeySchedule);
        }

        public IList<ScheduleFilter> GetFilters() => _filters.ToList();
        public int GetFilterCount() => _filters.Count;
        public void AddFilter(ScheduleFilter filter) { if (!IsValidFieldId(filter.FieldId)) throw new Exceptions.ArgumentException("The filter's field is not in the schedule."); Change(); _filters.Add(filter); }
        public void ClearFilters() { Change(); _filters.Clear(); }
        public IList<ScheduleSortGroupField> GetSortGroupFields() => _sortGroups.ToList();
        public int GetSortGroupFieldCount() => _sortGroups.Count;
        /// <summary>
        /// Unlike AddFilter here, this accepts a sort/group field without checking that its field
        /// is in the schedule, while Revit rejects one whose field is not.
        /// </summary>
        public void AddSortGroupField(ScheduleSortGroupField field) { Change(); _sortGroups.Add(field); }
        public void ClearSortGroupFields() { Change(); _sortGroups.Clear(); }

        /// <summary>Records the definition's state so that a roll-back restores it (throws outside a transaction).</summary>
        private void Change()
        {
            if (Schedule.Document == null) return;
            var (fields, filters, sorts, itemized, total, links) = (_fields.ToList(), _filters.ToList(), _sortGroups.ToList(), _itemized, _grandTotal, _includeLinks);
            Schedule.Document.Record(() => (_fields, _filters, _sortGroups, _itemized, _grandTotal, _includeLinks) = (fields, filters, sorts, itemized, total, links));
        }

        /// <summary>The parameter a field of this type reads for an element.</summary>
        internal Parameter FieldParameter(Element element, ScheduleField field)
        {
            var owner = field.FieldType switch
            {
                ScheduleFieldType.ElementType => Schedule.Document.GetElement(element.GetTypeId()),
                ScheduleFieldType.ProjectInfo => element.Document.ProjectInformation,
                ScheduleFieldType.FromRoom => (element as FamilyInstance)?.FromRoom,
                ScheduleFieldType.ToRoom => (element as FamilyInstance)?.ToRoom,
                _ => element,
            };
            return owner?.GetOrderedParameters().FirstOrDefault(p => p.Id == field.ParameterId);
        }

        internal string CellText(IList<Element> elements, ScheduleField field)
        {
            if (field.FieldType == ScheduleFieldType.Count) return elements.Count.ToString();
            var values = elements.Select(e => FieldParameter(e, field)?.AsValueString() ?? "").Distinct().ToList();
            return values.Count == 1 ? values[0] : "";
        }

        internal static string ParameterName(Document document, ElementId id, ScheduleFieldType type)
        {
            if (type == ScheduleFieldType.Count) return "Count";
            if (document?.GetElement(id) is ParameterElement pe) return pe.GetDefinition().Name;
            var p = document?.Elements.SelectMany(e => e.GetOrderedParameters()).FirstOrDefault(x => x.Id == id);
            return p?.Definition.Name ?? (Enum.IsDefined(typeof(BuiltInParameter), (int)id.Value) ? ((BuiltInParameter)id.Value).ToString() : id.ToString());
        }

        /// <summary>The elements the schedule shows.</summary>
        internal IEnumerable<Element> Select(IEnumerable<Element> elements)
            => elements.Where(e => !(e is ElementType) && e.Category?.Id == CategoryId && Owns(e) && _filters.All(f => f.Passes(FieldParameter(e, GetField(f.FieldId)))));

        /// <summary>The body rows after the heading rows: elements grouped (when not itemized) and sorted by the sort/group fields.</summary>
        internal List<List<Element>> Rows()
        {
            var elements = Select(Schedule.Document.Elements).ToList();
            var visible = _sortGroups.Select(s => (GetField(s.FieldId), s.SortOrder)).ToList();
            string Key(IList<Element> e) => string.Join("\u0001", visible.Select(v => CellText(e, v.Item1)));
            var rows = IsItemized ? elements.Select(e => new List<Element> { e }).ToList()
                : elements.GroupBy(e => Key(new[] { e })).Select(g => g.ToList()).ToList();
            IOrderedEnumerable<List<Element>> ordered = rows.OrderBy(r => 0);
            foreach (var (field, order) in visible)
                ordered = order == ScheduleSortOrder.Ascending ? ordered.ThenBy(r => CellText(r, field), StringComparer.Ordinal) : ordered.ThenByDescending(r => CellText(r, field), StringComparer.Ordinal);
            return ordered.ToList();
        }
    }

    public partial class TableSectionData
    {
        private readonly ViewSchedule _schedule;
        private readonly SectionType _section;
        internal TableSectionData(ViewSchedule schedule, SectionType section) { _schedule = schedule; _section = section; }
        public int FirstRowNumber => 0;
        public int FirstColumnNumber => 0;
        public int LastRowNumber => NumberOfRows - 1;
        public int LastColumnNumber => NumberOfColumns - 1;
        public int NumberOfRows => _schedule.Table(_section).Count;
        public int NumberOfColumns => _schedule.Table(_section).FirstOrDefault()?.Length ?? 0;
        public string GetCellText(int row, int column) => _schedule.GetCellText(_section, row, column);
        public CellType GetCellType(int row, int column) => _section != SectionType.Body ? CellType.Text : row == 1 ? CellType.Blank : row >= 2 ? CellType.Parameter : CellType.Text;
        public bool CanRemoveRow(int row) => _section == SectionType.Body && row >= 2 && row < NumberOfRows;

        /// <summary>Removes a body row: deletes the elements shown on it.</summary>
        public void RemoveRow(int row)
        {
            if (!CanRemoveRow(row)) throw new Exceptions.ArgumentException("The row cannot be removed.");
            _schedule.Document.Delete(_schedule.Definition.Rows()[row - 2].Select(e => e.Id).ToList());
        }
    }

    public partial class TableData
    {
        private readonly ViewSchedule _schedule;
        internal TableData(ViewSchedule schedule) { _schedule = schedule; }
        public int NumberOfSections => 4;
        public TableSectionData GetSectionData(SectionType section) => new TableSectionData(_schedule, section);
        public TableSectionData GetSectionData(int section) => GetSectionData((SectionType)section);
    }

    public partial class ViewScheduleExportOptions
    {
        public string FieldDelimiter { get; set; } = "\t";
        public ExportTextQualifier TextQualifier { get; set; } = ExportTextQualifier.DoubleQuote;
        public ExportColumnHeaders ColumnHeaders { get; set; } = ExportColumnHeaders.OneRow;
        public bool HeadersFootersBlanks { get; set; } = true;
        public bool Title { get; set; } = true;
    }

    public partial class ViewSchedule
    {
        private ScheduleDefinition _definition;
        public ScheduleDefinition Definition => _definition ??= new ScheduleDefinition(this, ElementId.InvalidElementId);
        public bool IsTitleblockRevisionSchedule { get; set; }
        public bool IsInternalKeynoteSchedule { get; set; }

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            var schedule = new ViewSchedule { Name = Category.GetCategory(document, categoryId).Name + " Schedule" };
            schedule._definition = new ScheduleDefinition(schedule, categoryId);
            return document.Create(schedule);
        }

        internal override IEnumerable<Element> GetShownElements() => Definition.Select(Document.Elements);

        public TableData GetTableData() => new TableData(this);

        /// <summary>A copy of the schedule (its fields, filters and sorting) in the target document.</summary>
        internal ViewSchedule Duplicate(Document target)
        {
            var copy = new ViewSchedule { Name = Name + " Copy" };
            var definition = copy._definition = new ScheduleDefinition(copy, Definition.CategoryId);
            definition.CopyFrom(Definition);
            return target.Add(copy);
        }
        /// <summary>
        /// Empty in this stub, while Revit refreshes the schedule's data; here Table rebuilds every
        /// cell from the document on each read anyway.
        /// </summary>
        public void RefreshData() { }

        /// <summary>Rows of a section: the header holds the title; the body holds the headings, a blank row and the element rows.</summary>
        internal List<string[]> Table(SectionType section)
        {
            var fields = Enumerable.Range(0, Definition.GetFieldCount()).Select(Definition.GetField).Where(f => !f.IsHidden).ToList();
            if (section == SectionType.Header) return new List<string[]> { new[] { Name } };
            if (section != SectionType.Body) return new List<string[]>();
            var table = new List<string[]> { fields.Select(f => f.ColumnHeading).ToArray(), fields.Select(f => "").ToArray() };
            table.AddRange(Definition.Rows().Select(r => fields.Select(f => Definition.CellText(r, f)).ToArray()));
            if (Definition.ShowGrandTotal) table.Add(fields.Select((f, i) => i == 0 ? "Grand total: " + Definition.Rows().Sum(r => r.Count) : "").ToArray());
            return table;
        }

        public string GetCellText(SectionType section, int row, int column)
        {
            var table = Table(section);
            if (row < 0 || row >= table.Count || column < 0 || column >= table[row].Length) throw new Exceptions.ArgumentException("The cell is outside the section.");
            return table[row][column];
        }

        /// <summary>Writes the schedule as delimited text into folder/name.</summary>
        public bool Export(string folder, string name, ViewScheduleExportOptions options)
        {
            string q = options.TextQualifier switch { ExportTextQualifier.Quote => "'", ExportTextQualifier.DoubleQuote => "\"", _ => "" };
            var rows = (options.Title ? Table(SectionType.Header) : new List<string[]>()).Concat(Table(SectionType.Body).Where((r, i) => i != 1 || options.HeadersFootersBlanks));
            File.WriteAllLines(Path.Combine(folder, name), rows.Select(r => string.Join(options.FieldDelimiter, r.Select(c => q + c + q))));
            return true;
        }
    }

    public static partial class DuplicateViewUtils
    {
        public static ViewSchedule DuplicateSchedule(Document sourceDocument, ViewSchedule schedule, Document targetDocument) => schedule.Duplicate(targetDocument);
    }
}
