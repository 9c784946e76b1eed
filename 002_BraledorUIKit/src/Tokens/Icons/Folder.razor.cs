/*
 * Draws an icon through IconBase with a fixed label and one SVG path, using IconBase's default
 * size of 24 and its default hover style.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Tokens.Icons;

public class Folder : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<IconBase>(0);
        builder.AddComponentParameter(1, nameof(IconBase.Alt), "Folder");
        builder.AddAttribute(2, nameof(IconBase.ChildContent), (RenderFragment)(content =>
        {
            // The path fills with currentColor, so the icon follows the text color, and the
            // icon-base rules dim it to 0.87 opacity until hover.
            content.AddMarkupContent(3, "<path d=\"M3.75 1.60501V20.214L4.336 20.331L13.336 22.206L14.25 22.394V20.355H18.75V10.933L20.039 9.64401L20.25 9.41001V1.60501H3.75ZM10.594 3.10501H18.75V8.77701L17.461 10.066L17.25 10.3V18.855H14.25V12.175L14.039 11.941L12.75 10.655V3.64401L10.594 3.10501ZM5.25 3.31601L11.25 4.81601V11.285L11.461 11.519L12.75 12.808V20.566L5.25 18.996V3.31601Z\" fill=\"currentColor\"></path>");
        }));
        builder.CloseComponent();
    }
}
