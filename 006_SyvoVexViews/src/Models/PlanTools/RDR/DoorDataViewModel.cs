// Ignore Spelling: rdr Zenvatro

using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes.Extensions;
using SyvoVex.Views.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace SyvoVex.Views.Models.PlanTools.RDR;

/// <summary>
/// Holds the doors shown for renumbering, fills their values through RulesCalculator, sorts them by
/// rule or current value, and writes each door's Override into the Revit DOOR_NUMBER parameter.
/// </summary>
public class DoorDataViewModel : INotifyPropertyChanged
{
    private RulesCalculator _rulesCalculator;
    private List<DoorMarkNumberViewModel>? _checkedDoors;
    private RoomDoorSelectionViewModel _mainModel;
    private RulesConfigModel? _rulesConfig;

    public event PropertyChangedEventHandler? PropertyChanged;

    public List<DoorMarkNumberViewModel>? CheckedDoors
    {
        get => _checkedDoors;
        set
        {
            // If any door belongs to a single-doors common room, the list is stored as given;
            // otherwise the rules are applied to it with the flag false and the result is stored.
            if (value.Any(d => d.Room.IsSingleDoorsCommonRoom))
            {
                _checkedDoors = value;
            }
            else
            {
                _checkedDoors = _rulesCalculator.ApplyRulesTo(value, false);
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CheckedDoors)));
        }
    }

    /// <summary>
    /// Kept for the life of the view model because it is attached to each update transaction and
    /// afterwards asked to add postfixes to duplicate marks.
    /// </summary>
    private DuplicateValuePreprocessor _duplicateValuePreprocessor = new();

    public DoorDataViewModel(RoomDoorSelectionViewModel mainModel)
    {
        _rulesCalculator = new RulesCalculator(mainModel);
        _mainModel = mainModel;
    }

    public RulesConfigModel? RulesConfig
    {
        get => _rulesConfig;
        set
        {
            _rulesConfig = value;
            _rulesCalculator.ApplyRulesTo(CheckedDoors, false);
        }
    }

    private SortOrder _byRuleOrder;

    public SortOrder ByRuleOrder
    {
        get => _byRuleOrder;
        set
        {
            _byRuleOrder = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ByRuleOrder)));
        }
    }

    /// <summary>
    /// Automatically applies rules to the doors based on the current configuration.
    /// </summary>
    public void AutoApplyAll()
    {
        LoggerService.LogInfo("RDR: Auto-apply execution started.");

        // Takes the doors of included rooms that are not single-doors common rooms.
        var checkedRvtDoors = _mainModel.IncludedRoomDoors.Where(r => !r.IsSingleDoorsCommonRoom)
            .SelectMany(room => room.Doors);

        // Only doors in the host model are passed to the rules, with the flag true. The result
        // goes to the backing field directly, so the CheckedDoors setter does not apply the rules
        // a second time.
        _checkedDoors = _rulesCalculator.ApplyRulesTo(checkedRvtDoors.Where(door => door.IsInHostModel), true);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CheckedDoors)));
        // After the rules are applied, the new values are written to Revit straight away.
        if (UpdateDoorDataCommand.CanExecute(null))
            UpdateDoorDataCommand.Execute(null);
    }

    private SortOrder _byCurrentOrder;

    public SortOrder ByCurrentOrder
    {
        get => _byCurrentOrder;
        set
        {
            _byCurrentOrder = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ByCurrentOrder)));
        }
    }

    /// <summary>
    /// Gets the command to sort doors by their rule column.
    /// </summary>
    public ICommand OrderByRuleCommand => new Views.Models.Common.Command(
        (o) =>
        {
            // Clicking toggles the order: from None or Descending it becomes Ascending, otherwise
            // Descending. The other column is reset to None so only one column shows a sort state.
            if (ByRuleOrder == SortOrder.None || ByRuleOrder == SortOrder.Descending)
            {
                _checkedDoors = _checkedDoors.OrderByAlphaNumeric(door => door.Rule).ToList();
                ByRuleOrder = SortOrder.Ascending;
                ByCurrentOrder = SortOrder.None;
            }
            else
            {
                // Descending is the reverse of the ascending alphanumeric order.
                _checkedDoors = _checkedDoors.OrderByAlphaNumeric(door => door.Rule).Reverse().ToList();
                ByRuleOrder = SortOrder.Descending;
                ByCurrentOrder = SortOrder.None;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CheckedDoors)));
        },
        (o) => CheckedDoors?.Any() == true);

    /// <summary>
    /// Works like OrderByRuleCommand but sorts on Current, and resets ByRuleOrder.
    /// </summary>
    public ICommand OrderByCurrentCommand => new Views.Models.Common.Command(
        (o) =>
        {
            if (ByCurrentOrder == SortOrder.None || ByCurrentOrder == SortOrder.Descending)
            {
                _checkedDoors = _checkedDoors.OrderByAlphaNumeric(door => door.Current).ToList();
                ByCurrentOrder = SortOrder.Ascending;
                ByRuleOrder = SortOrder.None;
            }
            else
            {
                _checkedDoors = _checkedDoors.OrderByAlphaNumeric(door => door.Current).Reverse().ToList();
                ByCurrentOrder = SortOrder.Descending;
                ByRuleOrder = SortOrder.None;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CheckedDoors)));
        },
        (o) => CheckedDoors?.Any() == true);

    /// <summary>
    /// Gets the command to update door data in Revit based on the current model.
    /// </summary>
    public Views.Models.Common.Command UpdateDoorDataCommand => new Views.Models.Common.Command(UpdateDoorData, null);

    private void UpdateDoorData(object? obj)
    {
        // The transaction needs a Revit document, which is taken from the first host-model door
        // that has one; if there is none, the method does nothing.
        Document? document = CheckedDoors.FirstOrDefault(d => d.IsInHostModel && d.RvtDoorInstance?.Document != null)
            ?.RvtDoorInstance?.Document;
        if (document == null)
            return;
        using (var tr = new Transaction(document, "Set Door Number Parameter"))
        {
            var failureOptions = tr.GetFailureHandlingOptions();
            // Failures raised while committing go through the shared duplicate-value preprocessor.
            failureOptions.SetFailuresPreprocessor(_duplicateValuePreprocessor);
            tr.SetFailureHandlingOptions(failureOptions);
            tr.Start();
            // This is a lazy query, so it is evaluated again in the loop after commit.
            var checkedDoors = CheckedDoors.Where(d => d.IsInHostModel);

            foreach (var door in checkedDoors)
            {
                door.RvtDoorInstance.get_Parameter(BuiltInParameter.DOOR_NUMBER).Set(door.Override);
            }

            tr.Commit();
            // Current is set to Override only after a confirmed commit, so a rolled-back
            // transaction leaves the shown values matching the model.
            if (tr.GetStatus() == TransactionStatus.Committed)
            {
                foreach (var door in checkedDoors)
                {
                    door.Current = door.Override;
                }
            }
        }

        if (CheckedDoors.Any())
        {
            //applying postfixes to doors that are placed on top of each other
            if (_duplicateValuePreprocessor.ApplyDuplicatePostfixes(CheckedDoors.Select(d => d.RvtDoorInstance.Id)
                    .ToList()))
            {
                foreach (var door in CheckedDoors)
                {
                    if (door.IsInHostModel)
                    {
                        door.Current =
                            ParameterService.GetElementParameterValue(door.RvtDoorInstance.Document,
                                door.RvtDoorInstance, new ElementId(BuiltInParameter.DOOR_NUMBER));
                    }
                }
            }
        }

        // Change tracking is rebuilt from all room doors so that the summary report sees the new
        // door marks. This step is skipped only when the early return above was taken.
        _mainModel.RvtChanges.UpdateDoorChanges(_mainModel.RoomDoors);
    }
}
