using System.Collections.Generic;
using System.Linq;
using SyvoVex.Models;

namespace SyvoVex.Views.Models.PlanTools.RDR;

/// <summary>
/// Fills the RDR change report from the rooms of the selection step: each door, room number and
/// room name whose value now differs from the one read when the tool opened.
/// </summary>
public static class RvtChangesExtensions
{
    public static void UpdateDoorChanges(this RvtChanges changes, IEnumerable<RoomDoorViewModel> roomDoors)
    {
        // A door shown in several rooms is listed once.
        changes.MarkNumberChanges = roomDoors.SelectMany(room => room.Doors)
            .Where(door => door.IsInHostModel && door.InitialValue != door.Current)
            .GroupBy(door => door.RvtDoorInstance.Id)
            .Select(group => new RvtChangeViewModel { Prev = group.First().InitialValue, New = group.First().Current })
            .ToList();
    }

    public static void UpdateRoomChanges(this RvtChanges changes, IEnumerable<RoomDoorViewModel> roomDoors)
    {
        var rooms = roomDoors.Where(room => room.RvtRoom != null && room.IsInHostModel).ToList();
        changes.RoomNumberChanges = rooms.Where(room => room.RoomNumberUnchanged != room.Number)
            .Select(room => new RvtChangeViewModel { Prev = room.RoomNumberUnchanged, New = room.Number }).ToList();
        changes.RoomNameChanges = rooms.Where(room => room.RoomNameUnchanged != room.Name)
            .Select(room => new RvtChangeViewModel { Prev = room.RoomNameUnchanged, New = room.Name }).ToList();
    }
}
