/*
 * Renders a smaller icon through IconBase, without the icon-base class or its style block.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Tokens.Icons;

public class External : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<IconBase>(0);
        builder.AddComponentParameter(1, nameof(IconBase.Alt), "External");
        // Width and height become 20 while the viewBox stays 0 0 24 24, so the drawing scales to
        // 20/24, about 0.83 pixel per unit.
        builder.AddComponentParameter(2, nameof(IconBase.Size), 20);
        builder.AddComponentParameter(3, nameof(IconBase.UseDefaultStyle), false);
        builder.AddAttribute(4, nameof(IconBase.ChildContent), (RenderFragment)(content =>
        {
            // With no icon-base rules, this path is drawn in currentColor at full opacity.
            content.AddMarkupContent(5, "<path d=\"M13.5 3.75V5.25H17.67L8.45996 14.461L9.54004 15.539L18.75 6.328V10.5H20.25V3.75H13.5ZM3.75 6.75V20.25H17.25V10.5L15.75 12V18.75H5.25V8.25H12L13.5 6.75H3.75Z\" fill=\"currentColor\"></path>");
        }));
        builder.CloseComponent();
    }
}
