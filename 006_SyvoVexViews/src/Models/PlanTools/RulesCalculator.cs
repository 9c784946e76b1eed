/*
 * Builds each selected door's mark text from the configured rule sequence, room by room.
 * ApplyRulesTo visits the rooms holding the given doors from largest to smallest (AdjustedArea,
 * then Area). It uses SortDoorsByAdjacentRoomArea to give each door a position for counter rules,
 * and GetDoorsExceptDoorsFromSmallerRooms to decide which doors a room keeps. Room lists,
 * RulesConfig and Settings are read from the shared RoomDoorSelectionViewModel; the only writes
 * are to each door's Rule.
 */
using System.Collections.Generic;
using System.Linq;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Views.Models.PlanTools.RDR;

namespace SyvoVex.Views.Models.PlanTools;

internal class RulesCalculator
{
    private RoomDoorSelectionViewModel _model;

    public RulesCalculator(RoomDoorSelectionViewModel model)
    {
        _model = model;
    }

    /// <summary>
    /// Returns the processed doors with Rule rewritten, one entry per door instance id.
    /// </summary>
    public List<DoorMarkNumberViewModel> ApplyRulesTo(IEnumerable<DoorMarkNumberViewModel> doors, bool isAutoApply = false)
    {
        var resultDoors = new List<DoorMarkNumberViewModel>();

        var groupDoorsByRooms = RoomDoorSelectionViewModel.GroupDoorsByRoomIds(doors);
        // A group keyed -1 matches only a room without a room id whose Number is "Unassigned".
        // Groups with no matching included room are dropped, so their doors get no rule. The query
        // is deferred and is re-run by Count() below.
        var roomDoorsByOrderedArea = groupDoorsByRooms
            .Select(g => _model.IncludedRoomDoors.FirstOrDefault(roomDoor =>
                roomDoor.RvtRoomId == null ? -1 ==  g.Key && roomDoor.Number == "Unassigned" : roomDoor.RvtRoomId.GetIntValue() == g.Key))
            .Where(r => r != null)
            .OrderByDescending(r => r.AdjustedArea)
            .ThenByDescending(r => r.Area);

        foreach (var roomDoorsByArea in roomDoorsByOrderedArea)
        {
            // A door's position in this list is the index passed to the rule values; a door
            // missing from it gets -1.
            var doorByArea = SortDoorsByAdjacentRoomArea(roomDoorsByArea.RvtRoomId?.GetIntValue() ?? -1, roomDoorsByArea.Doors);
            
            IEnumerable<DoorMarkNumberViewModel> doorsToApplyRules;
            bool isDoorBesidesBigRoomDoor = false;
            if (isAutoApply)
            {
                // Auto mode keeps only the doors not also in a smaller room, so a shared door is
                // handled by the smaller room; a single remaining door is treated as a lone door.
                doorsToApplyRules = GetDoorsExceptDoorsFromSmallerRooms(roomDoorsByArea.RvtRoomId?.GetIntValue() ?? -1, roomDoorsByArea.Doors).Intersect(doors);
                isDoorBesidesBigRoomDoor = doorsToApplyRules.Count() == 1;
            }
            else if (roomDoorsByOrderedArea.Count() > 1)
            {
                doorsToApplyRules = roomDoorsByArea.Doors.Intersect(doors);
                // With several rooms, a door counts as lone only if it is the one door this room
                // keeps after smaller rooms take theirs, and also the only selected one.
                isDoorBesidesBigRoomDoor = GetDoorsExceptDoorsFromSmallerRooms(roomDoorsByArea.RvtRoomId?.GetIntValue() ?? -1, roomDoorsByArea.Doors).Count == 1 && doorsToApplyRules.Count() == 1;
            }
            else
            {
                doorsToApplyRules = roomDoorsByArea.Doors.Intersect(doors);
            }

            foreach (var roomMarkedDoor in doorsToApplyRules)
            {
                var index = doorByArea.IndexOf(roomMarkedDoor);

                roomMarkedDoor.Rule = string.Empty;

                var ruleCount = _model.RulesConfig.Rules.Count;
                for (var i = 0; i < ruleCount; i++)
                {
                    var rule = _model.RulesConfig.Rules[i];
                    // Flags a delimiter that sits just before a counter, so both can be left out
                    // together.
                    var isFollowedByCounter = i + 1 < ruleCount && _model.RulesConfig.Rules[i + 1].Type == FieldType.Incrementer;

                    // For a lone door (the room has one door, or the flag above), the counter and
                    // the delimiter before it are skipped unless ShowIncrementerForSingleDoor is
                    // set; e.g. rules [text, delimiter, incrementer] give only the text value.
                    if (!(roomDoorsByArea.Doors.Count == 1 || isDoorBesidesBigRoomDoor)
                        || (rule.Type != FieldType.Incrementer && !(rule.Type == FieldType.Delimiter && isFollowedByCounter))
                        || _model.Settings.ShowIncrementerForSingleDoor)
                        roomMarkedDoor.Rule +=
                            PlanToolService.GetRuleValueFor(rule, roomMarkedDoor.RvtDoorInstance, index,
                                roomDoorsByArea.RvtRoom);
                }

                // Match current value if rule is empty
                if (roomMarkedDoor.Rule == string.Empty)
                    roomMarkedDoor.Rule = roomMarkedDoor.Current;

                resultDoors.Add(roomMarkedDoor);
            }
        }

        // Later, smaller rooms now come first, so the dedup below keeps, for each door id, the
        // entry added last.
        resultDoors.Reverse();

        var result = new List<DoorMarkNumberViewModel>();
        foreach (var door in resultDoors.Where(door => result.Any(d => d.RvtDoorInstance.Id == door.RvtDoorInstance.Id) == false))
            result.Add(door);

        return result;
    }

    public List<DoorMarkNumberViewModel> SortDoorsByAdjacentRoomArea(int currentRoomId, IEnumerable<DoorMarkNumberViewModel> doors)
    {
        var sortedList = new List<DoorMarkNumberViewModel>();

        var groupDoorsByRooms = RoomDoorSelectionViewModel.GroupDoorsByRoomIds(doors);

        // 根据房间面积排序门的遍历顺序
        var roomDoorsToExcludeCurrentRoom = new List<RoomDoorViewModel>();

        foreach (var roomId in groupDoorsByRooms.Keys) // group已是同一房间内门的集合，忽略(room, door)元组
        {
            // Key -1 and the current room's own group are skipped; a group whose room is not in
            // RoomDoors adds no doors here.
            if (roomId != currentRoomId && roomId != -1)
            {
                var roomDoor = _model.RoomDoors.FirstOrDefault(r => (r.RvtRoomId?.GetIntValue() ?? -1) == roomId);
                if (roomDoor != null)
                {
                    roomDoorsToExcludeCurrentRoom.Add(roomDoor);
                }
            }
        }

        // 按 AdjustedArea 降序，再按 Area 降序 排序
        roomDoorsToExcludeCurrentRoom = roomDoorsToExcludeCurrentRoom
            .OrderByDescending(r => r.AdjustedArea)
            .ThenByDescending(r => r.Area)
            .ToList();

        foreach (var roomDoor in roomDoorsToExcludeCurrentRoom)
        {
            // 将排序好的门加入结果列表
            sortedList.AddRange(groupDoorsByRooms[roomDoor.RvtRoomId?.GetIntValue() ?? -1]);
        }

        if (groupDoorsByRooms.ContainsKey(currentRoomId) || groupDoorsByRooms.ContainsKey(-1))
        {
            // Puts every input door not yet placed in front, in input order; e.g. doors [A,B,C]
            // with [B] from other rooms give [A,C,B].
            sortedList = doors.Except(sortedList).Concat(sortedList).ToList();
        }

        return sortedList;
    }

    /// <summary>
    /// 获得比当前房间小的门外所有其他门的集合
    /// </summary>
    public List<DoorMarkNumberViewModel> GetDoorsExceptDoorsFromSmallerRooms(int currentRoomId, IEnumerable<DoorMarkNumberViewModel> doors)
    {
        var groupDoorsByRooms = RoomDoorSelectionViewModel.GroupDoorsByRoomIds(doors);

        // 根据房间面积排序门的遍历顺序
        var roomDoors = new List<RoomDoorViewModel>();
        foreach (var roomId in groupDoorsByRooms.Keys) // group已是同一房间内门的集合，忽略(room, door)元组
        {
            var roomDoor = _model.IncludedRoomDoors.FirstOrDefault(r => (r.RvtRoomId?.GetIntValue() ?? -1) == roomId);
            if (roomDoor != null)
            {
                roomDoors.Add(roomDoor);
            }
        }

        // 按 AdjustedArea 降序，再按 Area 降序 排序
        roomDoors = roomDoors
            .OrderByDescending(r => r.AdjustedArea)
            .ThenByDescending(r => r.Area)
            .ToList();

        // First throws if no included room matches currentRoomId; here key -1 matches any room
        // without an id.
        var currentRoomDoorIndex = roomDoors.IndexOf(roomDoors.First(r => (r.RvtRoomId?.GetIntValue() ?? -1) == currentRoomId));
        var roomDoorsFromBigRoom = roomDoors.Take(currentRoomDoorIndex + 1).ToList();
        var roomDoorsAfter = roomDoors.Skip(currentRoomDoorIndex + 1).ToList();

        var doorsFromSmallRooms = roomDoorsAfter.SelectMany(r => r.Doors);

        var sortedList = new List<DoorMarkNumberViewModel>();

        foreach (var roomDoor in roomDoorsFromBigRoom)
            // 将排序好的门加入结果列表
            sortedList.AddRange(groupDoorsByRooms[roomDoor.RvtRoomId?.GetIntValue() ?? -1]);
        // Drops doors that also belong to a smaller room, comparing instance ids as ints against
        // each smaller room's full Doors list.
        sortedList = sortedList
            .Where(d => doorsFromSmallRooms.Any(dSmall => dSmall.RvtDoorInstance.Id.GetIntValue() == d.RvtDoorInstance.Id.GetIntValue()) == false)
            .ToList();
        return sortedList;
    }
}
