/*
 * A control that sets its own DataContext to itself, so its XAML binds directly to the settable
 * Rooms sequence.
 */
namespace SyvoVex.Views.PlanTools.Warnings;

using System.Collections.Generic;
using Models.PlanTools.RDR;

public partial class RoomsTableWarningControl
{
    public IEnumerable<RoomDoorViewModel> Rooms { get; set; }

    public RoomsTableWarningControl()
    {
        InitializeComponent();
        DataContext = this;
    }
}
