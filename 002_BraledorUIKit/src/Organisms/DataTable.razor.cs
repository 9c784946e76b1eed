/*
 * Renders only a fixed "Data Table" heading, with no parameters, state or behaviour.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Organisms;

public class DataTable : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<h3>Data Table</h3>");
    }
}
