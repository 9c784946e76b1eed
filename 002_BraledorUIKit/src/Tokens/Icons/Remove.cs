/*
 * Draws the remove icon by giving IconBase the alt text "Remove" and, as ChildContent, a group of
 * two paths plus the clip path definition that group refers to.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Tokens.Icons;

public class Remove : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<IconBase>(0);
        __builder.AddComponentParameter(1, "Alt", "Remove");
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // The group is clipped by the clipPath with id clip0_340_2329, which the next call
            // defines. SVG resolves url(#id) references regardless of order, so the definition may
            // come after its use. Both paths fill with currentColor.
            __builder2.AddMarkupContent(3, @"<g clip-path=""url(#clip0_340_2329)""><path d=""M12.97 3.52701C14.6458 3.52701 16.284 4.02394 17.6773 4.95497C19.0707 5.88599 20.1567 7.20929 20.798 8.75753C21.4393 10.3058 21.6071 12.0094 21.2802 13.653C20.9532 15.2966 20.1463 16.8064 18.9613 17.9913C17.7763 19.1763 16.2666 19.9833 14.623 20.3102C12.9794 20.6371 11.2757 20.4693 9.72751 19.828C8.17927 19.1867 6.85597 18.1007 5.92494 16.7074C4.99392 15.314 4.49698 13.6758 4.49698 12C4.5041 9.75502 5.39908 7.60401 6.98653 6.01656C8.57399 4.4291 10.725 3.53413 12.97 3.52701ZM12.97 2.02701C10.9975 2.02701 9.06933 2.61191 7.42928 3.70776C5.78923 4.80361 4.51097 6.36118 3.75613 8.18351C3.0013 10.0058 2.8038 12.0111 3.18861 13.9456C3.57342 15.8802 4.52326 17.6572 5.91801 19.052C7.31276 20.4467 9.08977 21.3966 11.0243 21.7814C12.9589 22.1662 14.9642 21.9687 16.7865 21.2139C18.6088 20.459 20.1664 19.1808 21.2622 17.5407C22.3581 15.9007 22.943 13.9725 22.943 12C22.943 9.355 21.8923 6.81833 20.022 4.94803C18.1517 3.07773 15.615 2.02701 12.97 2.02701Z"" fill=""currentColor""></path>
        <path d=""M17 9.03L15.939 7.97L12.97 10.939L9.99996 7.97L8.93896 9.03L11.909 12L8.93896 14.97L9.99996 16.03L12.97 13.06L15.94 16.03L17 14.97L14.03 12L17 9.03Z"" fill=""currentColor""></path></g>
    ");
            // Clip rectangle of 24 by 24 units, shifted 0.969971 units along x; parts of the group
            // outside it are not drawn.
            __builder2.AddMarkupContent(4, "<defs><clipPath id=\"clip0_340_2329\"><rect width=\"24\" height=\"24\" fill=\"white\" transform=\"translate(0.969971)\"></rect></clipPath></defs>");
        }
        ));
        __builder.CloseComponent();
    }
}
