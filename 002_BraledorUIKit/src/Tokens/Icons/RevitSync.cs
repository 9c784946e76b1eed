/*
 * Draws the Revit Sync icon by giving IconBase the alt text "Revit Sync" and, as ChildContent, a
 * clipped group of three paths plus the clip path the group uses.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Tokens.Icons;

public class RevitSync : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<IconBase>(0);
        __builder.AddComponentParameter(1, "Alt", "Revit Sync");
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // The group points at clip0_2328_1553, which the following call defines; each path
            // fills with currentColor.
            __builder2.AddMarkupContent(3, @"<g clip-path=""url(#clip0_2328_1553)""><path d=""M7.98135 13.1685H5.71008V17.386H4.01483V6.84207H8.31761C10.5889 6.84207 12.0125 8.02399 12.0125 10.0053C12.0125 11.5231 11.1808 12.5614 9.77309 12.9767L12.6363 17.386H10.6685L7.98135 13.1685ZM5.71009 11.7466H8.17337C9.56518 11.7466 10.2367 11.1872 10.2367 10.0212C10.2367 8.85516 9.56518 8.29575 8.17337 8.29575H5.71009V11.7466Z"" fill=""currentColor""></path>
        <path d=""M19.5179 9.61529H16.572L17.5911 8.59753L16.5291 7.53687L14.7591 9.30463L13.6971 10.3653L16.5291 13.1937L17.5911 12.1331L16.572 11.1153H19.5179V9.61529Z"" fill=""currentColor""></path>
        <path d=""M19.9529 14.4283L18.1829 12.6606L17.121 13.7213L18.14 14.739H15.208V16.239H18.14L17.121 17.2568L18.1829 18.3174L19.9529 16.5497L21.0149 15.489L19.9529 14.4283Z"" fill=""currentColor""></path></g>
    ");
            // Clip rectangle of 24 by 24 units moved 0.114014 units down, so the group is drawn
            // only inside that square.
            __builder2.AddMarkupContent(4, "<defs><clipPath id=\"clip0_2328_1553\"><rect width=\"24\" height=\"24\" fill=\"white\" transform=\"translate(0 0.114014)\"></rect></clipPath></defs>");
        }
        ));
        __builder.CloseComponent();
    }
}
