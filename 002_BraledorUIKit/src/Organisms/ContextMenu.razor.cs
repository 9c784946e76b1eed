/*
 * Renders only a fixed "Context Menu" heading, with no parameters, state or behaviour.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Organisms;

public class ContextMenu : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<h3>Context Menu</h3>");
    }
}
