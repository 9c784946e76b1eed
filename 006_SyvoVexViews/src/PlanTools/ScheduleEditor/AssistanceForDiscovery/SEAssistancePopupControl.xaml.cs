/*
 * Code-behind for a popup control whose content-update handler asks the PopupControlViewModel in
 * its DataContext to recompute the popup's position.
 */
using System;

namespace SyvoVex.Views.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    using Models.PlanTools.ScheduleEditor.AssistanceForDiscovery;

    /// <summary>
    /// Interaction logic for SEAssistancePopupControl.xaml
    /// </summary>
    public partial class SEAssistancePopupControl
    {
        public SEAssistancePopupControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when the DataContext is null or is not a PopupControlViewModel.
        /// </summary>
        public void ContentUpdated(object sender, EventArgs e)
        {
            var viewModel = DataContext as PopupControlViewModel;
            viewModel?.UpdatePopupPosition();
        }
    }
}
