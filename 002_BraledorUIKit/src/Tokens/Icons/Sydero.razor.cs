/*
 * Draws a multi-shape icon through IconBase with its own class and style instead of the default.
 * The shapes sit in a group clipped by a clip path defined in the same child content, and each
 * shape carries a fixed fill color. Its own style block changes only fill-opacity, so the colors
 * stay while hover raises the opacity from 0.87 to 1.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Braledor.UIKit.Tokens.Icons;

public class Sydero : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<IconBase>(0);
        builder.AddComponentParameter(1, nameof(IconBase.Alt), "Sydero");
        builder.AddComponentParameter(2, nameof(IconBase.UseDefaultStyle), false);
        // Passed as an unmatched attribute, this class reaches the svg through
        // AdditionalAttributes, and with the default style off CssClass returns only icon-sydero.
        builder.AddComponentParameter(3, "class", "icon-sydero");
        builder.AddAttribute(4, nameof(IconBase.ChildContent), (RenderFragment)(content =>
        {
            // The group's clip-path url refers to the id declared in the defs written next, so the
            // two must keep matching.
            content.AddMarkupContent(5, "<g clip-path=\"url(#clip0_845_3729)\"><path d=\"M15.7545 15.9024C15.7545 15.8182 15.8227 15.75 15.9069 15.75H21.7545C21.8925 15.75 22.0045 15.8619 22.0045 16V21.8476C22.0045 21.9318 21.9362 22 21.852 22C18.4844 22 15.7545 19.27 15.7545 15.9024Z\" fill=\"#FB923C\"></path>\r\n        <path d=\"M8.87946 16C8.87946 15.8619 8.99138 15.75 9.12946 15.75H14.977C15.0612 15.75 15.1295 15.8182 15.1295 15.9024C15.1295 19.27 12.3995 22 9.03189 22C8.94771 22 8.87946 21.9318 8.87946 21.8476V16Z\" fill=\"#FB923C\"></path>\r\n        <path d=\"M2.00446 15.9024C2.00446 15.8182 2.0727 15.75 2.15689 15.75H8.00446C8.14253 15.75 8.25446 15.8619 8.25446 16V21.8476C8.25446 21.9318 8.18621 22 8.10202 22C4.73443 22 2.00446 19.27 2.00446 15.9024Z\" fill=\"#FB923C\"></path>\r\n        <rect x=\"15.7545\" y=\"8.875\" width=\"6.25\" height=\"6.25\" rx=\"0.25\" fill=\"#FB923C\"></rect>\r\n        <rect x=\"2.00446\" y=\"8.875\" width=\"6.25\" height=\"6.25\" rx=\"0.25\" fill=\"#FB923C\"></rect>\r\n        <path d=\"M15.7545 2.15244C15.7545 2.06825 15.8227 2 15.9069 2C19.2745 2 22.0045 4.72997 22.0045 8.09756C22.0045 8.18175 21.9362 8.25 21.852 8.25H16.0045C15.8664 8.25 15.7545 8.13807 15.7545 8V2.15244Z\" fill=\"#FB923C\"></path>\r\n        <rect x=\"8.87946\" y=\"2\" width=\"6.25\" height=\"6.25\" rx=\"0.25\" fill=\"#FB923C\"></rect>\r\n        <path d=\"M2.00446 8.09756C2.00446 4.72997 4.73443 2 8.10202 2C8.18621 2 8.25446 2.06825 8.25446 2.15244V8C8.25446 8.13807 8.14253 8.25 8.00446 8.25H2.15689C2.07271 8.25 2.00446 8.18175 2.00446 8.09756Z\" fill=\"#FB923C\"></path></g>\r\n    ");
            // The clip region is a 20 by 20 square placed inside the 24 by 24 viewBox, so drawing
            // outside it is cut off.
            content.AddMarkupContent(6, "<defs><clipPath id=\"clip0_845_3729\"><rect width=\"20\" height=\"20\" fill=\"white\" transform=\"translate(2.00446 2)\"></rect></clipPath></defs>");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\r\n\r\n");
        builder.AddMarkupContent(8, "<style>\r\n    .icon-sydero:hover path {\r\n        fill-opacity: 1;\r\n    }\r\n\r\n    .icon-sydero path {\r\n        fill-opacity: 0.87;\r\n    }\r\n</style>");
    }
}
