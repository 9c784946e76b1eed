/*
 * Draws an icon through IconBase with a fixed label and one SVG path as child content, leaving the
 * svg wrapper, sizing and default styling to IconBase.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Tokens.Icons;

public class ArrowUp : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<IconBase>(0);
        builder.AddComponentParameter(1, nameof(IconBase.Alt), "Arrow Up");
        // No Size is passed, so IconBase's default of 24 applies and the drawing fills the whole
        // 24 by 24 viewBox at one unit per pixel.
        builder.AddAttribute(2, nameof(IconBase.ChildContent), (RenderFragment)(content =>
        {
            content.AddMarkupContent(3, "<path d=\"M6.6 14.948H17.4C17.4495 14.9481 17.4979 14.9335 17.5391 14.906C17.5803 14.8786 17.6124 14.8395 17.6314 14.7937C17.6503 14.748 17.6553 14.6977 17.6456 14.6491C17.6359 14.6006 17.612 14.556 17.577 14.521L12.177 9.12101C12.13 9.07423 12.0663 9.04797 12 9.04797C11.9337 9.04797 11.87 9.07423 11.823 9.12101L6.423 14.521C6.38794 14.556 6.36406 14.6006 6.35438 14.6491C6.34469 14.6977 6.34964 14.748 6.3686 14.7937C6.38756 14.8395 6.41967 14.8786 6.46087 14.906C6.50206 14.9335 6.55049 14.9481 6.6 14.948Z\" fill=\"currentColor\"></path>");
        }));
        builder.CloseComponent();
    }
}
