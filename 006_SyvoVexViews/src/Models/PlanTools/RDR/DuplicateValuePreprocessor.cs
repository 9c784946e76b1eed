using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SyvoVex.Models;
using SyvoVex.Services;

namespace SyvoVex.Views.Models.PlanTools.RDR;

/// <summary>
/// Catches Revit's duplicate-value warnings (two doors with one Mark, two rooms with one Number) in
/// the transactions that write numbers. It notes the elements named by the warnings and, when the
/// RDR settings ask for it (IsEnabled), removes the warnings so that ApplyDuplicatePostfixes can
/// make the values unique by appending PostfixBase and an incrementer ("101-A", "101-B"...).
/// </summary>
public class DuplicateValuePreprocessor : IFailuresPreprocessor
{
    public static string PostfixBase { get; set; } = "-";
    public static bool IsEnabled { get; set; } = true;
    public static IncrementingType PostfixIncrementingType { get; set; } = IncrementingType.Alphabetic;

    private readonly List<ElementId> _duplicateIds = new List<ElementId>();
    private Document _document;

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        foreach (var message in failuresAccessor.GetFailureMessages())
        {
            if (message.GetFailureDefinitionId().Guid != BuiltInFailures.GeneralFailures.DuplicateValue.Guid)
                continue;

            _document = failuresAccessor.GetDocument();
            _duplicateIds.AddRange(message.GetFailingElementIds().Except(_duplicateIds));
            if (IsEnabled)
                failuresAccessor.DeleteWarning(message);
        }

        return FailureProcessingResult.Continue;
    }

    /// <summary>
    /// Appends postfixes to those of the given elements that a duplicate-value warning named.
    /// Returns true when any value was changed.
    /// </summary>
    public bool ApplyDuplicatePostfixes(List<ElementId> ids)
    {
        var duplicates = _duplicateIds.Where(ids.Contains).ToList();
        _duplicateIds.Clear();
        if (!IsEnabled || duplicates.Count == 0)
            return false;

        LoggerService.LogInfo($"RDR: appending postfixes to {duplicates.Count} duplicate values.");
        using (var transaction = new Transaction(_document, "Append Postfixes to Duplicate Values"))
        {
            transaction.Start();
            foreach (var element in duplicates.Select(_document.GetElement))
            {
                var number = element is Room ? BuiltInParameter.ROOM_NUMBER : BuiltInParameter.DOOR_NUMBER;
                var parameter = element.get_Parameter(number);
                var value = parameter.AsString();
                var taken = new FilteredElementCollector(_document).OfCategoryId(element.Category.Id)
                    .Select(e => e.get_Parameter(number)?.AsString()).ToHashSet();

                var index = 1;
                while (taken.Contains(value + PostfixBase + PlanToolService.GetIncrementerValue(PostfixIncrementingType, index)))
                    index++;
                parameter.Set(value + PostfixBase + PlanToolService.GetIncrementerValue(PostfixIncrementingType, index));
            }

            return transaction.Commit() == TransactionStatus.Committed;
        }
    }
}
