/*
 * Draws the refresh icon by passing the alt text "Refresh" and a single SVG path to IconBase,
 * which receives the path as its ChildContent fragment.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Tokens.Icons;

public class Refresh : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<IconBase>(0);
        __builder.AddComponentParameter(1, "Alt", "Refresh");
        // The lambda is a RenderFragment that runs when IconBase renders its child content. It
        // writes into the builder it is handed (__builder2), not the outer one.
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // Filled with currentColor, so the icon follows the CSS color of its surroundings.
            __builder2.AddMarkupContent(3, @"<path d=""M12 3C9.61386 3.00265 7.32623 3.95171 5.63898 5.63896C3.95172 7.32622 3.00265 9.61386 3 12H4.5C4.50121 10.35 5.0465 8.74647 6.05139 7.43779C7.05629 6.1291 8.4647 5.18832 10.0584 4.76118C11.6522 4.33404 13.3423 4.44439 14.867 5.07512C16.3917 5.70585 17.6658 6.82177 18.492 8.25H15.75V9.75H21V4.5H19.5V7.055C18.6844 5.80998 17.5718 4.78745 16.2625 4.07957C14.9532 3.37168 13.4884 3.00068 12 3ZM19.5 12C19.4988 13.65 18.9535 15.2535 17.9486 16.5622C16.9437 17.8709 15.5353 18.8117 13.9416 19.2388C12.3478 19.666 10.6577 19.5556 9.13303 18.9249C7.60835 18.2941 6.3342 17.1782 5.508 15.75H8.25V14.25H3V19.5H4.5V16.945C5.56208 18.563 7.11815 19.7949 8.93668 20.4575C10.7552 21.12 12.739 21.1777 14.593 20.6221C16.447 20.0665 18.0721 18.9271 19.2265 17.3736C20.3809 15.8201 21.0029 13.9355 21 12H19.5Z"" fill=""currentColor""></path>");
        }
        ));
        __builder.CloseComponent();
    }
}
