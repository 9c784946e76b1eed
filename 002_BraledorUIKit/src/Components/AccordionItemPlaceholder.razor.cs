/*
 * Holds the parameters of an accordion item placeholder: its SelectionMode, and
 * ShowArrowPlaceholder, which defaults to true.
 */
using Microsoft.AspNetCore.Components;
using Braledor.UIKit.Organisms;

namespace Braledor.UIKit.Components
{
    public partial class AccordionItemPlaceholder : ComponentBase
    {
        [Parameter]
        public SelectionMode SelectionMode { get; set; }

        [Parameter]
        public bool ShowArrowPlaceholder { get; set; } = true;
    }
}
