/*
 * Draws a plus sign by handing IconBase the alt text "Plus" and one SVG path as its ChildContent;
 * the path fills with currentColor, so it takes the CSS text color around it.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Tokens.Icons;

/// <summary>
/// Icon
/// </summary>
public class Plus : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<IconBase>(0);
        __builder.AddComponentParameter(1, "Alt", "Plus");
        __builder.AddAttribute(2, "ChildContent", ((Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(3, "<path d=\"M11.25 3.75V11.25H3.75V12.75H11.25V20.25H12.75V12.75H20.25V11.25H12.75V3.75H11.25Z\" fill=\"currentColor\"></path>");
        })
        ));
        __builder.CloseComponent();
    }
}
