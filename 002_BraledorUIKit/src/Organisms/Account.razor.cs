/*
 * Renders a fixed heading reading Account; it takes no parameters and keeps no state.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Organisms;

public class Account : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<h3>Account</h3>");
    }
}
