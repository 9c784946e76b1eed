using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Views.Models.Common;

namespace RDN
{
    /// <summary>
    /// RDR works in a plan view: on a sheet, the user picks one of the plans placed on it, which is
    /// then opened as the active view. Cancelling leaves the sheet active.
    /// </summary>
    public class OpenPlanViewModel
    {
        private readonly UIDocument _uiDocument;

        public OpenPlanViewModel(UIDocument uiDocument)
        {
            _uiDocument = uiDocument;
            var document = uiDocument.Document;
            Plans = (uiDocument.ActiveView as ViewSheet)?.GetAllViewports()
                .Select(id => document.GetElement((document.GetElement(id) as Viewport).ViewId))
                .OfType<ViewPlan>()
                .OrderBy(plan => plan.Name)
                .ToList() ?? new List<ViewPlan>();
            SelectedPlan = Plans.FirstOrDefault();
        }

        public List<ViewPlan> Plans { get; }

        public ViewPlan SelectedPlan { get; set; }

        public ICommand OpenCommand => new Command(o =>
        {
            _uiDocument.ActiveView = SelectedPlan;
            (o as Window)?.Close();
        }, o => SelectedPlan != null);

        public ICommand CancelCommand => new Command(o => (o as Window)?.Close());
    }
}
