// Stand-in for Revit's API (element filters and parameter filter rules of Autodesk.Revit.DB): each rule
// reads the element's parameter and compares it as Revit does (strings ordinal, case-sensitive; doubles
// within an epsilon).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }
        public ElementId Parameter { get; }
        internal Parameter Find(Element element) => element?.GetOrderedParameters().FirstOrDefault(p => p.Id == Parameter);
    }

    public abstract partial class FilterRule
    {
        internal ParameterValueProvider Provider { get; set; }
        /// <summary>Does the parameter's value satisfy the rule?</summary>
        internal abstract bool Matches(Parameter parameter);
        /// <summary>
        /// A null element gives false in this stub, unlike Revit, where a null argument to
        /// ElementPasses throws an ArgumentNullException.
        /// </summary>
        public bool ElementPasses(Element element) { var p = Provider?.Find(element); return p != null && Matches(p); }
    }

    public abstract partial class FilterStringRuleEvaluator { internal abstract bool Compare(string value, string rule); }
    public partial class FilterStringEquals : FilterStringRuleEvaluator { internal override bool Compare(string v, string r) => v == r; }
    public partial class FilterStringContains : FilterStringRuleEvaluator { internal override bool Compare(string v, string r) => v.Contains(r); }
    public partial class FilterStringBeginsWith : FilterStringRuleEvaluator { internal override bool Compare(string v, string r) => v.StartsWith(r, StringComparison.Ordinal); }
    public partial class FilterStringEndsWith : FilterStringRuleEvaluator { internal override bool Compare(string v, string r) => v.EndsWith(r, StringComparison.Ordinal); }
    public partial class FilterStringGreater : FilterStringRuleEvaluator { internal override bool Compare(string v, string r) => string.CompareOrdinal(v, r) > 0; }
    public partial class FilterStringGreaterOrEqual : FilterStringRuleEvaluator { internal override bool Compare(string v, string r) => string.CompareOrdinal(v, r) >= 0; }
    public partial class FilterStringLess : FilterStringRuleEvaluator { internal override bool Compare(string v, string r) => string.CompareOrdinal(v, r) < 0; }
    public partial class FilterStringLessOrEqual : FilterStringRuleEvaluator { internal override bool Compare(string v, string r) => string.CompareOrdinal(v, r) <= 0; }

    public abstract partial class FilterNumericRuleEvaluator
    {
        internal abstract bool Compare(int sign);
        internal static FilterNumericRuleEvaluator For(ScheduleFilterType type) => type switch
        {
            ScheduleFilterType.GreaterThan => new FilterNumericGreater(),
            ScheduleFilterType.GreaterThanOrEqual => new FilterNumericGreaterOrEqual(),
            ScheduleFilterType.LessThan => new FilterNumericLess(),
            ScheduleFilterType.LessThanOrEqual => new FilterNumericLessOrEqual(),
            _ => new FilterNumericEquals(),
        };
    }
    public partial class FilterNumericEquals : FilterNumericRuleEvaluator { internal override bool Compare(int s) => s == 0; }
    public partial class FilterNumericGreater : FilterNumericRuleEvaluator { internal override bool Compare(int s) => s > 0; }
    public partial class FilterNumericGreaterOrEqual : FilterNumericRuleEvaluator { internal override bool Compare(int s) => s >= 0; }
    public partial class FilterNumericLess : FilterNumericRuleEvaluator { internal override bool Compare(int s) => s < 0; }
    public partial class FilterNumericLessOrEqual : FilterNumericRuleEvaluator { internal override bool Compare(int s) => s <= 0; }

    public partial class FilterStringRule : FilterRule
    {
        private readonly FilterStringRuleEvaluator _evaluator;
        private readonly string _value;
        public FilterStringRule(ParameterValueProvider provider, FilterStringRuleEvaluator evaluator, string ruleString) { Provider = provider; _evaluator = evaluator; _value = ruleString; }
        public string RuleString => _value;
        internal override bool Matches(Parameter p) => _evaluator.Compare(p.AsString() ?? p.AsValueString() ?? "", _value ?? "");
        internal static FilterStringRuleEvaluator Evaluator(ScheduleFilterType type) => type switch
        {
            ScheduleFilterType.Contains or ScheduleFilterType.NotContains => new FilterStringContains(),
            ScheduleFilterType.BeginsWith or ScheduleFilterType.NotBeginsWith => new FilterStringBeginsWith(),
            ScheduleFilterType.EndsWith or ScheduleFilterType.NotEndsWith => new FilterStringEndsWith(),
            ScheduleFilterType.GreaterThan => new FilterStringGreater(),
            ScheduleFilterType.GreaterThanOrEqual => new FilterStringGreaterOrEqual(),
            ScheduleFilterType.LessThan => new FilterStringLess(),
            ScheduleFilterType.LessThanOrEqual => new FilterStringLessOrEqual(),
            _ => new FilterStringEquals(),
        };
    }

    public partial class FilterDoubleRule : FilterRule
    {
        private readonly FilterNumericRuleEvaluator _evaluator;
        private readonly double _value, _epsilon;
        public FilterDoubleRule(ParameterValueProvider provider, FilterNumericRuleEvaluator evaluator, double value, double epsilon) { Provider = provider; _evaluator = evaluator; _value = value; _epsilon = epsilon; }
        internal override bool Matches(Parameter p)
        {
            double v = p.StorageType == StorageType.Integer ? p.AsInteger() : p.AsDouble();
            return _evaluator.Compare(Math.Abs(v - _value) <= _epsilon ? 0 : Math.Sign(v - _value));
        }
    }

    public partial class FilterIntegerRule : FilterRule
    {
        private readonly FilterNumericRuleEvaluator _evaluator;
        private readonly int _value;
        public FilterIntegerRule(ParameterValueProvider provider, FilterNumericRuleEvaluator evaluator, int value) { Provider = provider; _evaluator = evaluator; _value = value; }
        internal override bool Matches(Parameter p) => p.StorageType == StorageType.Integer && _evaluator.Compare(p.AsInteger().CompareTo(_value));
    }

    /// <summary>Rules testing only whether the parameter has a value.</summary>
    public partial class HasValueFilterRule : FilterRule
    {
        private readonly bool _hasValue;
        internal HasValueFilterRule(ElementId parameter, bool hasValue) { Provider = new ParameterValueProvider(parameter); _hasValue = hasValue; }
        internal override bool Matches(Parameter p) => (p.HasValue && (p.AsValueString() ?? "") != "") == _hasValue;
    }

    public static partial class ParameterFilterRuleFactory
    {
        public static FilterRule CreateHasValueParameterRule(ElementId parameter) => new HasValueFilterRule(parameter, true);
        public static FilterRule CreateHasNoValueParameterRule(ElementId parameter) => new HasValueFilterRule(parameter, false);
    }

    public partial class ElementParameterFilter : ElementFilter
    {
        private readonly IList<FilterRule> _rules;
        private readonly bool _inverted;
        public ElementParameterFilter(FilterRule rule, bool inverted = false) : this(new List<FilterRule> { rule }, inverted) { }
        public ElementParameterFilter(IList<FilterRule> rules, bool inverted = false) { _rules = rules; _inverted = inverted; }
        /// <summary>
        /// A null element gives false in this stub, unlike Revit, where PassesFilter throws an
        /// ArgumentNullException for a null argument.
        /// </summary>
        public override bool PassesFilter(Element element) => element != null && _rules.All(r => r.ElementPasses(element)) != _inverted;
    }

    public partial class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<long> _ids;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { _ids = categories.Select(c => (long)c).ToHashSet(); }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) { _ids = categoryIds.Select(c => c.Value).ToHashSet(); }
        public override bool PassesFilter(Element element) => element.Category != null && _ids.Contains(element.Category.Id.Value);
    }

    public partial class ElementMulticlassFilter : ElementFilter
    {
        private readonly IList<Type> _types;
        /// <summary>
        /// Any list of types is taken here, and a null element simply fails, unlike Revit, which
        /// throws an ArgumentException for element types that exist in its API but not in its
        /// native model, such as Room.
        /// </summary>
        public ElementMulticlassFilter(IList<Type> types) { _types = types; }
        public override bool PassesFilter(Element element) => _types.Any(t => t.IsInstanceOfType(element));
    }

    /// <summary>Passes elements in the main model or in the given design option.</summary>
    public partial class ElementDesignOptionFilter : ElementFilter
    {
        private readonly ElementId _option;
        public ElementDesignOptionFilter(ElementId designOptionId) { _option = designOptionId; }
        public override bool PassesFilter(Element element) => element.DesignOptionId == ElementId.InvalidElementId || element.DesignOptionId == _option;
    }
}
