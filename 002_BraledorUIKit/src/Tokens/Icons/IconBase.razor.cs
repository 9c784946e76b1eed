/*
 * Renders the svg wrapper shared by the icon components: a label, a size, child SVG markup and any
 * extra attributes go in. The class merges a caller's class with icon-base when the default style
 * is on, and in that case a style block is written after the svg.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Tokens.Icons;

public class IconBase : ComponentBase
{
    /// <summary>
    /// Example: class icon-close with UseDefaultStyle true gives "icon-close icon-base", and with
    /// false gives "icon-close". With no class and false the result is empty. Trim drops the
    /// leading space left by an empty caller class.
    /// </summary>
    private string CssClass 
    {
        get 
        {
            if (AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out var additionalClass))
            {
                return UseDefaultStyle 
                    ? $"{additionalClass} icon-base".Trim() 
                    : $"{additionalClass}".Trim();
            }

            return UseDefaultStyle 
                ? "icon-base" 
                : string.Empty;
        }
    }

    [Parameter]
    public string Alt { get; set; }

    [Parameter]
    public int Size { get; set; } = 24;

    [Parameter]
    public bool UseDefaultStyle { get; set; } = true;

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "aria-label", Alt);
        builder.AddAttribute(2, "role", "img");
        builder.AddAttribute(3, "width", Size);
        builder.AddAttribute(4, "height", Size);
        builder.AddAttribute(5, "fill", "none");
        builder.AddAttribute(6, "viewBox", "0 0 24 24");
        // Captured attributes come after the fixed ones, so a caller can replace them. The class
        // added next replaces any captured class with the merged CssClass.
        builder.AddMultipleAttributes(7, AdditionalAttributes);
        builder.AddAttribute(8, "class", CssClass);
        builder.AddContent(9, ChildContent);
        builder.CloseElement();

        if (UseDefaultStyle)
        {
            builder.AddMarkupContent(10, "<style>\r\n        .icon-base:hover path {\r\n            fill: currentColor;\r\n            fill-opacity: 1;\r\n        }\r\n\r\n        .icon-base path {\r\n            fill: currentColor;\r\n            fill-opacity: 0.87;\r\n        }\r\n    </style>");
        }
    }
}
