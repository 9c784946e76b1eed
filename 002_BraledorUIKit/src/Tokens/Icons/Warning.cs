/*
 * Draws the warning icon by passing the alt text "Warning" and one SVG path, filled with
 * currentColor, to IconBase as its ChildContent, so the icon takes the surrounding text color.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Tokens.Icons;

public class Warning : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<IconBase>(0);
        __builder.AddComponentParameter(1, "Alt", "Warning");
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(3, @"<path d=""M12 3.082L11.344 4.207L2.34399 19.793L1.711 20.918H22.289L21.656 19.793L12.656 4.207L12 3.082ZM12 6.082L19.688 19.418H4.312L12 6.082ZM11.25 11.168V15.668H12.75V11.168H11.25ZM11.25 16.418V17.918H12.75V16.418H11.25Z"" fill=""currentColor""></path>");
        }
        ));
        __builder.CloseComponent();
    }
}
