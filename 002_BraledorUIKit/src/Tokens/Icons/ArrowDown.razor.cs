/*
 * Draws an icon by passing IconBase a fixed label and one SVG path as its child content, so the
 * svg wrapper, size and default hover styling all come from IconBase.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Tokens.Icons;

public class ArrowDown : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<IconBase>(0);
        builder.AddComponentParameter(1, nameof(IconBase.Alt), "Arrow Down");
        // The fragment continues the sequence numbers at 3 after the outer 0 to 2. Its path fills
        // with currentColor, so the icon takes the color of the surrounding text.
        builder.AddAttribute(2, nameof(IconBase.ChildContent), (RenderFragment)(content =>
        {
            content.AddMarkupContent(3, "<path d=\"M17.4 9.052H6.6C6.55049 9.05191 6.50206 9.06653 6.46087 9.09399C6.41967 9.12146 6.38756 9.16053 6.3686 9.20627C6.34964 9.25201 6.34469 9.30234 6.35438 9.3509C6.36406 9.39945 6.38794 9.44404 6.423 9.479L11.823 14.879C11.8462 14.9023 11.8738 14.9208 11.9042 14.9334C11.9346 14.946 11.9671 14.9524 12 14.9524C12.0329 14.9524 12.0654 14.946 12.0958 14.9334C12.1262 14.9208 12.1538 14.9023 12.177 14.879L17.577 9.479C17.612 9.44404 17.6359 9.39945 17.6456 9.3509C17.6553 9.30234 17.6503 9.25201 17.6314 9.20627C17.6124 9.16053 17.5803 9.12146 17.5391 9.09399C17.4979 9.06653 17.4495 9.05191 17.4 9.052Z\" fill=\"currentColor\"></path>");
        }));
        builder.CloseComponent();
    }
}
