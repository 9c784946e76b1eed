/*
 * Renders only a fixed heading reading Tooltips; it takes no parameters and holds no state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Components
{
    public class Tooltips : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Tooltips</h3>");
        }
    }
}
