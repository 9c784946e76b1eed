/*
 * Renders one fixed heading as the whole output of this token component, which takes no
 * parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Tokens;

public class Grid : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Grid Token</h3>");
    }
}
