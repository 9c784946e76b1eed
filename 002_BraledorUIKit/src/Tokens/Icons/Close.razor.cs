/*
 * Builds an icon that turns off IconBase's default style and brings its own: a class, plus a style
 * block that sets path opacity for the rest, hover and active states and shows a pointer cursor.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Tokens.Icons;

public class Close : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<IconBase>(0);
        builder.AddComponentParameter(1, nameof(IconBase.Alt), "Close");
        builder.AddComponentParameter(2, nameof(IconBase.UseDefaultStyle), false);
        // class is not a declared IconBase parameter, so it is captured into AdditionalAttributes,
        // and with UseDefaultStyle false CssClass returns just icon-close.
        builder.AddComponentParameter(3, "class", "icon-close");
        builder.AddAttribute(4, nameof(IconBase.ChildContent), (RenderFragment)(content =>
        {
            // The path sets no fill, so its color comes entirely from the icon-close rules below.
            content.AddMarkupContent(5, "<g><path d=\"M5.41003 4.45001L4.33997 5.52801L10.92 12.114L4.33997 18.7L5.41003 19.778L12 13.192L18.59 19.778L19.66 18.7L13.08 12.114L19.66 5.52801L18.59 4.45001L12 11.036L5.41003 4.45001Z\"></path></g>");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\r\n\r\n");
        builder.AddMarkupContent(7, "<style>\r\n    .icon-close path {\r\n        fill: currentColor;\r\n        fill-opacity: 0.54;\r\n    }\r\n\r\n    .icon-close:hover path {\r\n        fill: currentColor;\r\n        fill-opacity: 0.87;\r\n    }\r\n\r\n    .icon-close:active path {\r\n        fill: currentColor;\r\n        fill-opacity: 1;\r\n    }\r\n\r\n    .icon-close {\r\n        cursor: pointer\r\n    }\r\n</style>");
    }
}
