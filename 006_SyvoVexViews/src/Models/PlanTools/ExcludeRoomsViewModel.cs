using System.Linq;
using SyvoVex.Models;

namespace SyvoVex.Views.Models.PlanTools
{
    /// <summary>
    /// The optional RDR step (setting ShowRoomsToExcludeStep) listing the rooms of the view, each of
    /// which may be excluded from the renumbering; Apply hands the choice to the selection step.
    /// </summary>
    public class ExcludeRoomsViewModel : IRDNStepViewModel
    {
        private readonly RoomDoorSelectionViewModel _selection;

        public ExcludeRoomsViewModel(RoomDoorSelectionViewModel selection)
        {
            _selection = selection;
            ExcludeRoomsConfig.Load(_selection.AllRoomDorsOnView.Keys
                .Select(room => new ExcludeRoomModel(room.RvtRoomIdIntegerValue, room.NumberName, _selection.ExcludedRoomDoors.Contains(room), false))
                .ToList());
        }

        public ExcludeRoomsConfigModel ExcludeRoomsConfig { get; } = new ExcludeRoomsConfigModel();

        public void Apply()
        {
            _selection.ExcludeRoomsById(ExcludeRoomsConfig.ExcludedRoomViewModels
                .GroupBy(room => room.RoomId)
                .ToDictionary(group => group.Key, group => group.First().IsExcluded));
        }

        public bool CanNext => true;
        public bool CanPrevious => true;
        public bool CanSave => false;
        public bool CanLoad => false;
    }
}
