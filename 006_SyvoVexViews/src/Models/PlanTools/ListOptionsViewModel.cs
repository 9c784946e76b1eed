using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SyvoVex.Views.Models.PlanTools.RDR;

namespace SyvoVex.Views.Models.PlanTools
{
    /// <summary>
    /// The list of the selection step's rooms, to pick the one to show (highlight) and edit; the
    /// caller's CloseCommand takes the highlighted room when the list closes.
    /// </summary>
    public class ListOptionsViewModel
    {
        private readonly RoomDoorSelectionViewModel _model;

        public ListOptionsViewModel(RoomDoorSelectionViewModel model)
        {
            _model = model;
        }

        public List<RoomDoorViewModel> Rooms => _model.RoomDoors.Where(room => !room.IsSingleDoorsCommonRoom).ToList();

        public ICommand CloseCommand { get; set; }
    }
}
