/*
 * Decides whether one family instance from a linked model would show up in a schedule of the host
 * document, by combining a phase check with each of the schedule's filters. A caller builds one
 * object per element, giving it the link instance, the schedule and optional pairs of phase names.
 * DoesPass runs the phase check first, then dispatches each ScheduleFilter on its field's type to
 * find the matching parameter on the element, its family type, the link type or instance, a
 * from/to room, or the link's project information. That parameter and the filter become a Revit
 * FilterRule evaluated by ElementParameterFilter. Checks on the API assembly version choose
 * between reflection-based calls and an older path that reads phase pairs from a temporarily
 * modified schedule and matches phases by Levenshtein distance.
 */
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SyvoVex.Services.Common;

namespace SyvoVex.Services;

/// <summary>
/// Holds the context for one element; all fields are fixed at construction, so checking another
/// element needs a new instance.
/// </summary>
public class ElementFilter
{
    /// <summary>
    /// phasePairs may be null; then the phase check skips the name comparison and uses the link's
    /// phase mapping instead.
    /// </summary>
    public ElementFilter(
        RevitLinkInstance instance,
        ViewSchedule schedule,
        FamilyInstance element,
        List<Tuple<string, string>> phasePairs)
    {
        _instance = instance;
        _schedule = schedule;
        _element = element;
        // The link document serves phase lookups and project information; the host document, taken
        // from the schedule, is where schedule field parameter ids are resolved.
        _linkDocument = _instance.GetLinkDocument();
        _document = _schedule.Document;
        _phasePairs = phasePairs;
    }

    public FamilyInstance GetElement()
    {
        return _element;
    }

    public bool DoesPass()
    {
        // The phase check runs first and All stops at the first failing filter; a schedule with no
        // filters leaves the phase check as the only condition.
        return DoesPassPhaseFilter() && _schedule.Definition.GetFilters().All(DoesPassFilter);
    }

    private bool DoesPassFilter(ScheduleFilter filter)
    {
        // The field is looked up by the filter's FieldId, so a filter's outcome depends on where
        // that field's data lives, not on the filter itself.
        var field = _schedule.Definition.GetField(filter.FieldId);

        switch (field.FieldType)
        {
            // Filter by Element/Instance parameters
            case ScheduleFieldType.Instance:
            case ScheduleFieldType.ElementType:
                return DoesPassInstanceFilter(field, filter);
            // Filter by Revit Link Type parameters            
            case ScheduleFieldType.RevitLinkType:
                return DoesPassRevitLinkTypeFilter(field, filter);
            // Filter by Revit Link Instance parameters
            case ScheduleFieldType.RevitLinkInstance:
                return DoesPassRevitLinkInstanceFilter(field, filter);
            // Filter by FromRoom parameters
            case ScheduleFieldType.FromRoom:
                return DoesPassFromRoomFilter(field, filter);
            // Filter by ToRoom parameters
            case ScheduleFieldType.ToRoom:
                return DoesPassToRoomFilter(field, filter);
            // Filter by ProjectInfo parameters
            case ScheduleFieldType.ProjectInfo:
                return DoesPassProjectInfoFilter(field, filter);
            // Fields that do not depend on the element's parameters always pass
            case ScheduleFieldType.Count:
            case ScheduleFieldType.Formula:
            case ScheduleFieldType.Percentage:
            case (ScheduleFieldType)20:
                return true;
            // Any field type not listed above makes the filter fail, which also fails the element
            // in DoesPass.
            default:
                return false;
        }
    }

    private bool DoesPassPhaseFilter()
    {
        // Use own method in older Revit versions
        if (typeof(RevitLinkType).Assembly.GetName().Version < Version.Parse("19.0.0.0") && _phasePairs != null)
        {
            try
            {
                var createdPhaseId = _element.get_Parameter(BuiltInParameter.PHASE_CREATED).AsElementId();
                // The creation phase is looked up by id in the host document first, then in the
                // link document; if neither holds a Phase the name stays null and matches no pair
                // unless a pair's first item is also null.
                var phaseCreatedName = (_document.GetElement(createdPhaseId) as Phase)?.Name ??
                                       (_linkDocument.GetElement(_element.get_Parameter(BuiltInParameter.PHASE_CREATED).AsElementId()) as
                                           Phase)?.Name;
                var demolishedPhaseId = _element.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED).AsElementId();
                // A missing demolition phase becomes "None", so it matches pairs whose second item
                // is that text.
                var phaseDemolishedName = (_document.GetElement(demolishedPhaseId) as Phase ??
                                           _linkDocument.GetElement(demolishedPhaseId) as Phase)?.Name ?? "None";

                // Passes only when some pair matches both names exactly, e.g. ("Existing", "None")
                // matches an element created in Existing and never demolished.
                return _phasePairs.Any(phasePair => phasePair.Item1 == phaseCreatedName &&
                                                    phasePair.Item2 == phaseDemolishedName);
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                // Any failure while reading the phase parameters is logged and the element is let
                // through rather than dropped.
                return true;
            }
        }

        return DoesLinkedElementPassPhaseFilter(_instance, _schedule, _element);
    }

    /// <summary>
    /// Static twin of the instance phase check that builds its own pair list from the schedule
    /// instead of receiving one.
    /// </summary>
    public static bool DoesPassPhaseFilter(Element element, ViewSchedule schedule, RevitLinkInstance instance, bool needTransaction = false)
    {
        var phasePairs = new List<Tuple<string, string>>();
        var linkDocument = instance.GetLinkDocument();
        if (typeof(RevitLinkType).Assembly.GetName().Version < Version.Parse("19.0.0.0"))
        {
            // SubTransaction can only start inside an open transaction, while a Transaction needs
            // none open, so needTransaction picks the variant matching the caller's context.
            if (needTransaction)
            {
                phasePairs = GetPhasePairs(schedule);
            }
            else
            {
                phasePairs = GetPhasePairsSub(schedule);
            }
        }
        // Use own method in older Revit versions
        if (typeof(RevitLinkType).Assembly.GetName().Version < Version.Parse("19.0.0.0") && phasePairs != null)
        {
            try
            {
                var createdPhaseId = element.get_Parameter(BuiltInParameter.PHASE_CREATED).AsElementId();
                var phaseCreatedName = (schedule.Document.GetElement(createdPhaseId) as Phase)?.Name ??
                                       (linkDocument.GetElement(element.get_Parameter(BuiltInParameter.PHASE_CREATED).AsElementId()) as
                                           Phase)?.Name;
                var demolishedPhaseId = element.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED).AsElementId();
                var phaseDemolishedName = (schedule.Document.GetElement(demolishedPhaseId) as Phase ??
                                           linkDocument.GetElement(demolishedPhaseId) as Phase)?.Name ?? "None";

                return phasePairs.Any(phasePair => phasePair.Item1 == phaseCreatedName &&
                                                    phasePair.Item2 == phaseDemolishedName);
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return true;
            }
        }

        return DoesLinkedElementPassPhaseFilter(instance, schedule, element);
    }

    /// <summary>
    /// Does the element in a linked model pass view phase filter 
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="view"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    public static bool DoesLinkedElementPassPhaseFilter(RevitLinkInstance instance, View view, Element element)
    {
        // Any exception makes the element pass; unlike the other phase paths, nothing is logged
        // here.
        try
        {
            var linkInstancePhase = GetLinkInstancePhaseForView(instance, view);
            // Without a matching phase in the link the element is rejected outright.
            if (linkInstancePhase == null) return false;

            // if element is Room we check room's phase property and link's phase property
            if (element is Room 
                && linkInstancePhase.Id == element.get_Parameter(BuiltInParameter.ROOM_PHASE).AsElementId())
            {
                // A room whose own phase equals the mapped link phase passes at once, without the
                // phase filter of the view being consulted.
                return true;
            }

            // select only elements which can participate in phase filters
            var phaseSelector = new ElementPhaseStatusFilter(linkInstancePhase.Id, element.GetPhaseStatus(linkInstancePhase.Id));
            // The selector is built from the element's own status on the mapped phase.
            if(!phaseSelector.PassesFilter(element)) return false;

            // if there are no phase filters, we consider the element is a passing item.
            if (view.Document.GetElement(view.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER).AsElementId())
                is not PhaseFilter filter)
                return true;

            var phaseStatus = element.GetPhaseStatus(linkInstancePhase.Id);
            var statusesForElements = new List<ElementOnPhaseStatus>
            {
                ElementOnPhaseStatus.New,
                ElementOnPhaseStatus.Existing,
                ElementOnPhaseStatus.Demolished,
                ElementOnPhaseStatus.Future
            };
            // Only New, Existing, Demolished and Future continue; any other status is rejected
            // before the phase filter is asked.
            if (!statusesForElements.Contains(phaseStatus))
            {
                return false;
            }

            // The phase filter of the view decides per status; only the DontShow presentation
            // rejects the element.
            return filter.GetPhaseStatusPresentation(element.GetPhaseStatus(linkInstancePhase.Id)) != PhaseStatusPresentation.DontShow;
        }
        catch (Exception ex)
        {
            // phase based filtering of the elements in linked model is not supported in some RVT versions, 
            // in case of error we consider all elements suitable.
            return true;
        }
    }

    /// <summary>
    /// Translates the view's phase in the host document into a Phase of the link document; may
    /// return null.
    /// </summary>
    public static Phase GetLinkInstancePhaseForView(RevitLinkInstance instance, View view)
    {
        Phase phase = null;
        var masterDocument = instance.Document;
        var linkDocument = instance.GetLinkDocument();
        // The view's phase name is read only for the name-matching branch, but the cast runs on
        // every call.
        var phaseName = ((Phase)masterDocument.GetElement(view.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId())).Name;
        if (typeof(RevitLinkType).Assembly.GetName().Version >= Version.Parse("19.0.0.0"))
        {
            var linkType = masterDocument.GetElement(instance.GetTypeId()) as RevitLinkType;
            // GetPhaseMap is found by name at run time; its keys are host phase ids and its values
            // the link phase ids they map to, so the view phase id indexes it directly.
            var phaseMap = typeof(RevitLinkType).GetMethod("GetPhaseMap").Invoke(linkType, null) as IDictionary<ElementId, ElementId>;
            phase = linkDocument.GetElement(phaseMap[view.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId()]) as Phase;
        }
        else
        {
            // Picks the link phase whose name is nearest to the host phase name; OrderBy is
            // stable, so on equal distance the earlier phase in the link's Phases wins, and an
            // empty collection yields a default pair whose Value is null.
            phase = linkDocument.Phases.Cast<Phase>().Select(p => new  KeyValuePair<int, Phase>(LevenshteinDistance(p.Name, phaseName), p)).OrderBy(p => p.Key).FirstOrDefault().Value;
        }

        return phase;
    }

    /// <summary>
    /// Classic edit distance: the fewest single-character inserts, deletes or substitutions turning
    /// s into t, e.g. "Phase 1" to "Phase 2" is 1.
    /// </summary>
    public static int LevenshteinDistance(string s, string t)
    {
        var n = s.Length;
        var m = t.Length;
        var d = new int[n + 1, m + 1];

        // An empty string is that many inserts away from the other, so "" to "New" gives 3.
        if (n == 0) return m;
        if (m == 0) return n;

        // First column and row hold the cost of deleting or inserting every prefix character:
        // d[i,0] = i and d[0,j] = j.
        for (var i = 0; i <= n; d[i, 0] = i++) { }
        for (var j = 0; j <= m; d[0, j] = j++) { }

        for (var i = 1; i <= n; i++)
        {
            for (var j = 1; j <= m; j++)
            {
                // Matching characters carry the diagonal value over at no cost; a mismatch adds
                // one substitution.
                var cost = t[j - 1] == s[i - 1] ? 0 : 1;
                // Each cell takes the cheapest of a delete (from above), an insert (from the left)
                // or a substitution/match (diagonal); e.g. "New" to "Now" ends with d[3,3] = 1.
                d[i, j] = Math.Min(
                    Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                    d[i - 1, j - 1] + cost);
            }
        }
        // The bottom-right cell holds the distance for the full strings.
        return d[n, m];
    }

    private bool DoesPassRevitLinkTypeFilter(ScheduleField field, ScheduleFilter filter)
    {
        // The link type is fetched from the host document, where the link instance lives; without
        // one the filter fails.
        var linkType = _document.GetElement(_instance.GetTypeId()) as RevitLinkType;
        if (linkType == null)
        {
            return false;
        }
        var parameterElement = _document.GetElement(field.ParameterId);
        // Ids above -1 are parameter elements, matched by definition plus the GUID for shared ones
        // (Guid.Empty otherwise); ids below -1 are built-in parameters; exactly -1 gives no
        // parameter.
        var parameter = field.ParameterId.GetIntValue() > -1
            ? linkType.GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(),
                parameterElement.GetType() == typeof(SharedParameterElement)
                    ? ((SharedParameterElement)parameterElement).GuidValue
                    : Guid.Empty)
            : field.ParameterId.GetIntValue() < -1
                ? linkType.get_Parameter((BuiltInParameter)field.ParameterId.GetIntValue())
                : null;
        return DoesParameterPassComparison(linkType, parameter, filter);
    }

    private bool DoesPassRevitLinkInstanceFilter(ScheduleField field, ScheduleFilter filter)
    {
        // Same id split as for link types, but project parameters are resolved on the instance by
        // definition alone, without a GUID.
        var parameter = field.ParameterId.GetIntValue() > -1
            ? _instance.get_Parameter(
                ((ParameterElement)_document.GetElement(field.ParameterId))
                .GetDefinition())
            : field.ParameterId.GetIntValue() < -1
                ? _instance.get_Parameter((BuiltInParameter)field.ParameterId.GetIntValue())
                : null;
        return DoesParameterPassComparison(_instance, parameter, filter);
    }

    private bool DoesPassInstanceFilter(ScheduleField field, ScheduleFilter filter)
    {
        // Starts on the instance; element is switched to the family type when the value has to
        // come from there, so the comparison runs on the element that owns the parameter.
        Element element = _element;
        var parameterElement = _document.GetElement(field.ParameterId);
        var parameter = GetParameterFromElement(_element, field, parameterElement);

        if (parameter == null)
        {
            // Fallback scan of all instance parameters for the field's id; SingleOrDefault throws
            // if more than one parameter shares that id.
            parameter = element?.Parameters?.Cast<Parameter>().SingleOrDefault(p => p.Id == field.ParameterId);
        }
        else if (filter.FilterType == ScheduleFilterType.HasParameter)
        {
            // A HasParameter filter only reaches this early return when the direct lookup found
            // the parameter.
            return DoesPassHasParameterFilter(parameter);
        }

        if (parameter == null || !parameter.HasValue)
        {
            // A parameter that is absent or holds no value on the instance is looked up on the
            // family type instead.
            parameter = GetParameterFromSymbol(_element, field, parameterElement);
            element = _element.Symbol;

            if (parameter == null)
            {
                parameter = element?.Parameters?.Cast<Parameter>().SingleOrDefault(p => p.Id == field.ParameterId);
            }

            // When neither instance nor type has a value, HasValue and HasNoValue are answered
            // directly; other filter types still go to the comparison, with a null parameter if
            // none was found.
            if ((parameter == null || !parameter.HasValue) && HandleSpecialFilterTypes(filter) is { } specialResult)
            {
                return specialResult;
            }
        }

        return DoesParameterPassComparison(element, parameter, filter);
    }

    /// <summary>
    /// Resolves the field on the instance with the same id split used throughout: above -1 by
    /// definition and GUID, below -1 as built-in, -1 gives null.
    /// </summary>
    private Parameter? GetParameterFromElement(FamilyInstance element, ScheduleField field, Element parameterElement)
    {
        if (field.ParameterId.GetIntValue() > -1)
        {
            var guid = parameterElement.GetType() == typeof(SharedParameterElement)
                ? ((SharedParameterElement)parameterElement).GuidValue
                : Guid.Empty;
            return element.GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(), guid);
        }

        return field.ParameterId.GetIntValue() < -1
            ? element.get_Parameter((BuiltInParameter)field.ParameterId.GetIntValue())
            : null;
    }

    /// <summary>
    /// Same resolution as for the instance, run against the family type in Symbol.
    /// </summary>
    private Parameter? GetParameterFromSymbol(FamilyInstance element, ScheduleField field, Element parameterElement)
    {
        if (field.ParameterId.GetIntValue() > -1)
        {
            var guid = parameterElement.GetType() == typeof(SharedParameterElement)
                ? ((SharedParameterElement)parameterElement).GuidValue
                : Guid.Empty;
            return element.Symbol!.GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(), guid);
        }

        return field.ParameterId.GetIntValue() < -1
            ? element.Symbol.get_Parameter((BuiltInParameter)field.ParameterId.GetIntValue())
            : null;
    }

    private bool? HandleSpecialFilterTypes(ScheduleFilter filter)
    {
        if (typeof(RevitLinkType).Assembly.GetName().Version >= Version.Parse("20.0.0.0"))
        {
            if (filter.FilterType == (ScheduleFilterType)Enum.Parse(typeof(ScheduleFilterType), "HasValue"))
                return false;

            if (filter.FilterType == (ScheduleFilterType)Enum.Parse(typeof(ScheduleFilterType), "HasNoValue"))
                return true;
        }

        return null;
    }

    private bool DoesPassHasParameterFilter(Parameter? parameter)
    {
        // Passes only for an existing parameter that is shared; a null parameter fails.
        return parameter is { IsShared: true };
    }

    private bool DoesPassFromRoomFilter(ScheduleField field, ScheduleFilter filter)
    {
        // An element without a from-room fails any FromRoom filter; the room is looked up again
        // for each use below.
        if (Extensions.FromRoom(_element) == null)
        {
            return false;
        }
        var parameterElement = _document.GetElement(field.ParameterId);
        var parameter = field.ParameterId.GetIntValue() > -1
            ? Extensions.FromRoom(_element)
                .GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(),
                    parameterElement.GetType() == typeof(SharedParameterElement)
                        ? ((SharedParameterElement)parameterElement).GuidValue
                        : Guid.Empty)
            : field.ParameterId.GetIntValue() < -1
                ? Extensions.FromRoom(_element).get_Parameter((BuiltInParameter)field.ParameterId.GetIntValue())
                : null;
        return DoesParameterPassComparison(Extensions.FromRoom(_element), parameter, filter);
    }

    private bool DoesPassToRoomFilter(ScheduleField field, ScheduleFilter filter)
    {
        // An element without a to-room fails any ToRoom filter.
        if (Extensions.ToRoom(_element) == null)
        {
            return false;
        }
        var parameterElement = _document.GetElement(field.ParameterId);
        var parameter = field.ParameterId.GetIntValue() > -1
            ? Extensions.ToRoom(_element)
                .GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(),
                    parameterElement.GetType() == typeof(SharedParameterElement)
                        ? ((SharedParameterElement)parameterElement).GuidValue
                        : Guid.Empty)
            : field.ParameterId.GetIntValue() < -1
                ? Extensions.ToRoom(_element).get_Parameter((BuiltInParameter)field.ParameterId.GetIntValue())
                : null;
        return DoesParameterPassComparison(Extensions.ToRoom(_element), parameter, filter);
    }

    private bool DoesPassProjectInfoFilter(ScheduleField field, ScheduleFilter filter)
    {
        // The parameter element is resolved in the host document while the value is read from the
        // link's project information, so for shared parameters the GUID ties the two documents
        // together.
        var parameterElement = _document.GetElement(field.ParameterId);
        var parameter = field.ParameterId.GetIntValue() > -1
            ? _linkDocument.ProjectInformation
                .GetParameterByDefintion(((ParameterElement)parameterElement).GetDefinition(),
                    parameterElement.GetType() == typeof(SharedParameterElement)
                        ? ((SharedParameterElement)parameterElement).GuidValue
                        : Guid.Empty)
            : field.ParameterId.GetIntValue() < -1
                ? _linkDocument.ProjectInformation.get_Parameter((BuiltInParameter)field.ParameterId.GetIntValue())
                : null;
        return DoesParameterPassComparison(_linkDocument.ProjectInformation, parameter, filter);
    }

    private bool DoesParameterPassComparison(Element? element, Parameter? parameter, ScheduleFilter filter)
    {
        // HasParameter is answered by existence and sharing alone, before any rule is built.
        if (filter.FilterType == ScheduleFilterType.HasParameter)
        {
            return DoesPassHasParameterFilter(parameter);
        }

        var filterRule = GetParameterFilterRule(filter, parameter);
        // Filter types or value kinds without a rule make the element fail.
        if (filterRule == null)
        {
            return false;
        }

        // The rule builders give NotEqual and the other Not* types the same evaluator as their
        // positive forms, so the filter type passed to Invert is what tells them apart here.
        return new ElementParameterFilter(filterRule).PassesFilter(element).Invert(filter.FilterType);
    }

    private FilterRule? GetParameterFilterRule(ScheduleFilter filter, Parameter? parameter)
    {
        // With no parameter the provider points at BuiltInParameter.INVALID, so the rule reads no
        // real value.
        var pvp = new ParameterValueProvider(parameter?.Id ?? new ElementId(BuiltInParameter.INVALID));

        // Activate special filter rules only when the Revit version supports them
        if (TryGetSpecialFilterRule(filter, pvp) is { } specialRule)
        {
            return specialRule;
        }

        // The value kind of the filter picks the rule family; a filter with none of the three
        // kinds gives no rule.
        if (filter.IsDoubleValue)
            return CreateDoubleFilterRule(filter, pvp);
        if (filter.IsIntegerValue)
            return CreateIntegerFilterRule(filter, pvp);
        if (filter.IsStringValue)
            return CreateStringFilterRule(filter, pvp);

        return null;
    }

    private FilterRule? TryGetSpecialFilterRule(ScheduleFilter filter, ParameterValueProvider pvp)
    {
        if (typeof(RevitLinkType).Assembly.GetName().Version >= Version.Parse("20.0.0.0"))
        {
            if (filter.FilterType == (ScheduleFilterType)Enum.Parse(typeof(ScheduleFilterType), "HasValue"))
            {
                // The methods are static, so the target passed to Invoke is ignored; the
                // provider's parameter id is the only argument.
                return typeof(ParameterFilterRuleFactory)
                    .GetMethod("CreateHasValueParameterRule", BindingFlags.Static | BindingFlags.Public, null, [typeof(ElementId)], null)
                    .Invoke(this, [pvp.Parameter]) as FilterRule;
            }
            if (filter.FilterType == (ScheduleFilterType)Enum.Parse(typeof(ScheduleFilterType), "HasNoValue"))
            {
                return typeof(ParameterFilterRuleFactory)
                    .GetMethod("CreateHasNoValueParameterRule", BindingFlags.Static | BindingFlags.Public, null, [typeof(ElementId)], null)
                    .Invoke(this, [pvp.Parameter]) as FilterRule;
            }
        }
        return null;
    }

    /// <summary>
    /// Numeric comparisons use a tolerance of 0.000001, so 2.0000004 counts as equal to 2.0;
    /// string-only filter types such as Contains get null and fail.
    /// </summary>
    private FilterRule? CreateDoubleFilterRule(ScheduleFilter filter, ParameterValueProvider pvp)
    {
        return filter.FilterType switch
        {
            ScheduleFilterType.Equal or ScheduleFilterType.NotEqual =>
                new FilterDoubleRule(pvp, new FilterNumericEquals(), filter.GetDoubleValue(), 0.000001),
            ScheduleFilterType.GreaterThan =>
                new FilterDoubleRule(pvp, new FilterNumericGreater(), filter.GetDoubleValue(), 0.000001),
            ScheduleFilterType.GreaterThanOrEqual =>
                new FilterDoubleRule(pvp, new FilterNumericGreaterOrEqual(), filter.GetDoubleValue(), 0.000001),
            ScheduleFilterType.LessThan =>
                new FilterDoubleRule(pvp, new FilterNumericLess(), filter.GetDoubleValue(), 0.000001),
            ScheduleFilterType.LessThanOrEqual =>
                new FilterDoubleRule(pvp, new FilterNumericLessOrEqual(), filter.GetDoubleValue(), 0.000001),
            _ => null
        };
    }

    /// <summary>
    /// Integer rules compare exactly; as for doubles, any filter type outside equality and ordering
    /// gives null.
    /// </summary>
    private FilterRule? CreateIntegerFilterRule(ScheduleFilter filter, ParameterValueProvider pvp)
    {
        return filter.FilterType switch
        {
            ScheduleFilterType.Equal or ScheduleFilterType.NotEqual =>
                new FilterIntegerRule(pvp, new FilterNumericEquals(), filter.GetIntegerValue()),
            ScheduleFilterType.GreaterThan =>
                new FilterIntegerRule(pvp, new FilterNumericGreater(), filter.GetIntegerValue()),
            ScheduleFilterType.GreaterThanOrEqual =>
                new FilterIntegerRule(pvp, new FilterNumericGreaterOrEqual(), filter.GetIntegerValue()),
            ScheduleFilterType.LessThan =>
                new FilterIntegerRule(pvp, new FilterNumericLess(), filter.GetIntegerValue()),
            ScheduleFilterType.LessThanOrEqual =>
                new FilterIntegerRule(pvp, new FilterNumericLessOrEqual(), filter.GetIntegerValue()),
            _ => null
        };
    }

    private FilterRule? CreateStringFilterRule(ScheduleFilter filter, ParameterValueProvider pvp)
    {
        // The constructor is chosen at run time by the FilterStringRule assembly version, so only
        // the signature present in the loaded API is ever called.
        var filterStringRuleType = typeof(FilterStringRule);

        // Revit 2022 introduced breaking changes to FilterStringRule signature
        return filterStringRuleType.Assembly.GetName().Version >= Version.Parse("22.0.0.0")
            ? CreateStringFilterRuleRevit2022(filter, pvp, filterStringRuleType)
            : CreateStringFilterRuleLegacy(filter, pvp, filterStringRuleType);
    }

    private FilterRule? CreateStringFilterRuleRevit2022(ScheduleFilter filter, ParameterValueProvider pvp, Type filterStringRuleType)
    {
        // Unsupported filter types give no evaluator and thus no rule.
        var evaluator = GetStringFilterEvaluator(filter.FilterType);
        if (evaluator == null)
            return null;

        // Revit 2022+ signature: (ParameterValueProvider, evaluator, ruleString)
        return (FilterRule)filterStringRuleType.GetConstructor([typeof(ParameterValueProvider), evaluator.GetType(), typeof(string)])!
            .Invoke([pvp, evaluator, filter.GetStringValue()]);
    }

    private FilterRule? CreateStringFilterRuleLegacy(ScheduleFilter filter, ParameterValueProvider pvp,Type filterStringRuleType)
    {
        var evaluator = GetStringFilterEvaluator(filter.FilterType);
        if (evaluator == null)
            return null;

        // Legacy signature: (ParameterValueProvider, evaluator, ruleString, caseSensitive)
        return (FilterRule)filterStringRuleType.GetConstructor([typeof(ParameterValueProvider), evaluator.GetType(), typeof(string), typeof(bool)])!
            .Invoke([pvp, evaluator, filter.GetStringValue(), true]);
    }

    /// <summary>
    /// Returned as object so both string-rule builders can use its runtime type in their
    /// constructor lookups; types with no string meaning give null.
    /// </summary>
    private object? GetStringFilterEvaluator(ScheduleFilterType filterType)
    {
        return filterType switch
        {
            ScheduleFilterType.Equal or ScheduleFilterType.NotEqual =>
                new FilterStringEquals(),
            ScheduleFilterType.GreaterThan =>
                new FilterStringGreater(),
            ScheduleFilterType.GreaterThanOrEqual =>
                new FilterStringGreaterOrEqual(),
            ScheduleFilterType.LessThan =>
                new FilterStringLess(),
            ScheduleFilterType.LessThanOrEqual =>
                new FilterStringLessOrEqual(),
            ScheduleFilterType.Contains or ScheduleFilterType.NotContains =>
                new FilterStringContains(),
            ScheduleFilterType.BeginsWith or ScheduleFilterType.NotBeginsWith =>
                new FilterStringBeginsWith(),
            ScheduleFilterType.EndsWith or ScheduleFilterType.NotEndsWith =>
                new FilterStringEndsWith(),
            _ => null
        };
    }

    /// <summary>
    /// Reads the distinct (creation phase, demolition phase) text pairs shown in the schedule,
    /// using a SubTransaction so it must run inside an open transaction; all schedule changes are
    /// rolled back afterwards.
    /// </summary>
    public static List<Tuple<string, string>> GetPhasePairsSub(ViewSchedule schedule)
    {
        using var transaction = new SubTransaction(schedule.Document);
        var phasePairs = new List<Tuple<string, string>>();
        try
        {
            transaction.Start();
            var createdPhaseColumnIndex = -1;
            var demolishedPhaseColumnIndex = -1;
            // Itemizing gives each element its own row instead of grouped rows.
            schedule.Definition.IsItemized = true;
            for (var columnIndex = 0; columnIndex < schedule.Definition.GetFieldCount(); columnIndex++)
            {
                var field = schedule.Definition.GetField(columnIndex);
                // Every field is unhidden so the field index can be used as the body column index
                // in GetCellText below.
                field.IsHidden = false;
                // createdPhaseColumnIndex ends up holding the PHASE_DEMOLISHED field and
                // demolishedPhaseColumnIndex the PHASE_CREATED field; the read below swaps them
                // back, so Item1 is creation text and Item2 demolition text.
                if (field.ParameterId == new ElementId(BuiltInParameter.PHASE_DEMOLISHED))
                    createdPhaseColumnIndex = columnIndex;
                else if (field.ParameterId == new ElementId(BuiltInParameter.PHASE_CREATED))
                    demolishedPhaseColumnIndex = columnIndex;
            }

            // PHASE_CREATED and PHASE_DEMOLISHED fields may not exist in the schedule
            // For example in Area Schedules
            if (createdPhaseColumnIndex == -1)
                createdPhaseColumnIndex = schedule.Definition.AddField(new SchedulableField(ScheduleFieldType.Instance,
                    new ElementId(BuiltInParameter.PHASE_DEMOLISHED))).FieldIndex;
            if (demolishedPhaseColumnIndex == -1)
                demolishedPhaseColumnIndex = schedule.Definition.AddField(new SchedulableField(ScheduleFieldType.Instance,
                    new ElementId(BuiltInParameter.PHASE_CREATED))).FieldIndex;

            // Table data reflects the edits above only after the refresh.
            schedule.RefreshData();
            var body = schedule.GetTableData().GetSectionData(SectionType.Body);
            for (var rowIndex = 0; rowIndex < body.NumberOfRows; rowIndex++)
            {
                phasePairs.Add(
                    new Tuple<string, string>(schedule.GetCellText(SectionType.Body, rowIndex, demolishedPhaseColumnIndex),
                        schedule.GetCellText(SectionType.Body, rowIndex, createdPhaseColumnIndex)));
            }

            // The first two body rows are dropped and duplicate pairs collapse to one, e.g. three
            // rows reading ("New", "None") yield a single pair.
            phasePairs = phasePairs
                .Skip(2)
                .GroupBy(x => new
                {
                    x.Item1,
                    x.Item2
                })
                .Select(x => x.First()).ToList();
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
            // Null tells the phase check to fall back to the link phase mapping.
            phasePairs = null;
        }
        finally
        {
            // Rolling back in finally discards the itemizing, unhiding and added fields whether or
            // not reading succeeded.
            transaction.RollBack();
        }

        return phasePairs;
    }

    /// <summary>
    /// Same reading as GetPhasePairsSub, but through a full Transaction, so it needs no transaction
    /// to be open and is rolled back the same way.
    /// </summary>
    public static List<Tuple<string, string>> GetPhasePairs(ViewSchedule schedule)
    {
        using var transaction = new Transaction(schedule.Document);
        var phasePairs = new List<Tuple<string, string>>();
        try
        {
            transaction.Start("GetPhasePairs transaction");
            var createdPhaseColumnIndex = -1;
            var demolishedPhaseColumnIndex = -1;
            // Itemizing gives each element its own row instead of grouped rows.
            schedule.Definition.IsItemized = true;
            for (var columnIndex = 0; columnIndex < schedule.Definition.GetFieldCount(); columnIndex++)
            {
                var field = schedule.Definition.GetField(columnIndex);
                // Unhiding every field keeps field indices usable as body column indices in
                // GetCellText.
                field.IsHidden = false;
                // The column variables hold swapped fields here too; the tuple below reads them in
                // reverse, giving creation text first and demolition text second.
                if (field.ParameterId == new ElementId(BuiltInParameter.PHASE_DEMOLISHED))
                    createdPhaseColumnIndex = columnIndex;
                else if (field.ParameterId == new ElementId(BuiltInParameter.PHASE_CREATED))
                    demolishedPhaseColumnIndex = columnIndex;
            }

            // PHASE_CREATED and PHASE_DEMOLISHED fields may not exist in the schedule
            // For example in Area Schedules
            if (createdPhaseColumnIndex == -1)
                createdPhaseColumnIndex = schedule.Definition.AddField(new SchedulableField(ScheduleFieldType.Instance,
                    new ElementId(BuiltInParameter.PHASE_DEMOLISHED))).FieldIndex;
            if (demolishedPhaseColumnIndex == -1)
                demolishedPhaseColumnIndex = schedule.Definition.AddField(new SchedulableField(ScheduleFieldType.Instance,
                    new ElementId(BuiltInParameter.PHASE_CREATED))).FieldIndex;

            schedule.RefreshData();
            var body = schedule.GetTableData().GetSectionData(SectionType.Body);
            for (var rowIndex = 0; rowIndex < body.NumberOfRows; rowIndex++)
            {
                phasePairs.Add(
                    new Tuple<string, string>(schedule.GetCellText(SectionType.Body, rowIndex, demolishedPhaseColumnIndex),
                        schedule.GetCellText(SectionType.Body, rowIndex, createdPhaseColumnIndex)));
            }

            // Drops the first two body rows and keeps one copy of each distinct pair.
            phasePairs = phasePairs
                .Skip(2)
                .GroupBy(x => new
                {
                    x.Item1,
                    x.Item2
                })
                .Select(x => x.First()).ToList();
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
            phasePairs = null;
        }
        finally
        {
            // All schedule edits made above are discarded, leaving the schedule as it was.
            transaction.RollBack();
        }

        return phasePairs;
    }

    /// <summary>
    /// The link instance whose link type, parameters and phase map are consulted.
    /// </summary>
    private readonly RevitLinkInstance _instance;
    /// <summary>
    /// The schedule whose filters and phase view settings define what passes.
    /// </summary>
    private readonly ViewSchedule _schedule;
    /// <summary>
    /// The element from the linked model being tested.
    /// </summary>
    private readonly FamilyInstance _element;
    private readonly Document _linkDocument;
    /// <summary>
    /// The schedule's own document, where field parameter ids and the link type are resolved.
    /// </summary>
    private readonly Document _document;
    /// <summary>
    /// Null skips the name-pair phase check on older API versions.
    /// </summary>
    private readonly List<Tuple<string, string>>? _phasePairs;
}
