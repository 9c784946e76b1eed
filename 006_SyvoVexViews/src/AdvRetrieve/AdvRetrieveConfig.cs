/*
 * Extends the base retrieve settings with a data-option selection, a phase and phase filter, and a
 * delivery option that defaults to a new door schedule with a preset name.
 */
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Views.Import;

namespace SyvoVex.Views.AdvRetrieve;

public class AdvRetrieveConfig : RetrieveConfig
{
    public AdvRetrieveDataOptionsSelectionModel DataOptionsSelection { get; set; }
    public string Phase { get; set; }
    public string PhaseFilter { get; set; }
    public AdvRetrieveRetrievalOption RetrievalOption { get; set; } = AdvRetrieveRetrievalOption.NewDoorSchedule;
    public string NewScheduleName { get; set; } = "ZENVATRO Door Hardware Schedule";
}
