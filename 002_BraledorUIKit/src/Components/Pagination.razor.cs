/*
 * Renders only a fixed level-three heading with the text Pagination; it has no parameters or
 * state.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Components
{
    public class Pagination : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent((0), "<h3>Pagination</h3>");
        }
    }
}
