/*
 * Renders only a fixed level-three heading with the text Scroll Bar; it has no parameters or
 * state.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Components
{
    public class ScrollBar : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent((0), "<h3>Scroll Bar</h3>");
        }
    }
}
