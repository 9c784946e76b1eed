/*
 * Blazor component that renders one fixed h3 heading and takes no parameters or state.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Organisms;

public class ModalWindowElement : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<h3>Modal Window Elements</h3>");
    }
}
