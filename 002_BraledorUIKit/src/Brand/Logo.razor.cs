/*
 * Renders the brand logo as a div with an inline SVG drawing inside it, followed by a small style
 * block. The div's inline width and height come from the Width and Height parameters. The SVG is
 * sized to 100% of the div, so those two parameters alone set the displayed size, and the drawing
 * is scaled to fit its viewBox. The markup and CSS are fixed strings, so between renders only the
 * style attribute can change.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Brand;

/// <summary>
/// Brand Logo, drawn as an orange SVG icon.
/// </summary>
public class Logo : ComponentBase
{
    /// <summary>
    /// Sets the CSS width of the logo.
    /// </summary>
    [Parameter]
    public string Width { get; set; } = "16px";

    /// <summary>
    /// Sets the CSS height of the logo.
    /// </summary>
    [Parameter]
    public string Height { get; set; } = "16px";

    /// <summary>
    /// Builds the render tree by hand. The integer passed with each call is a sequence number that
    /// Blazor's diffing uses to match output between renders, so each one must stay a constant tied
    /// to its own call site.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Outer wrapper; its class links it to the .braledor-logo rule emitted at the end of this
        // method.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "braledor-logo");
        // Width and Height are inserted as given, so they must be valid CSS lengths. The defaults
        // give "width:16px; height:16px;", and Width "2rem" with Height "32px" gives "width:2rem;
        // height:32px;". A null parameter becomes an empty string here, leaving "width:;", which
        // the browser ignores.
        __builder.AddAttribute(2, "style", "width:" + Width + "; height:" + Height + ";");
        // Added as raw markup, so it is not HTML-encoded. The shapes are drawn twice, first with
        // fill #F37021 and then again with fill #F97316, and later SVG content paints over earlier
        // content. Each pass also adds semi-transparent, multiply-blended copies of two shapes,
        // filled with gradients that the defs block declares and the paths find by their url(#...)
        // ids.
        __builder.AddMarkupContent(3,
            "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100%\" height=\"100%\" viewBox=\"0 0 15 16\" fill=\"none\"><path d=\"M10.7688 1.86133L13.3697 3.35681C13.3697 3.35681 14.1767 3.92525 14.1767 4.976V8.12825L7.12796 3.91115L10.7688 1.86133Z\" fill=\"#F37021\"></path>\r\n" +
            "        <path d=\"M0.462417 12.4941L3.33226 14.1853L6.9481 12.1652L0.698573 8.44766C0.698573 8.44766 0.0573549 7.95595 0.0307678 8.55571C0.00574465 9.15547 -0.128755 12.0713 0.460853 12.4941H0.462417Z\" fill=\"#F37021\"></path>\r\n" +
            "        <path d=\"M3.33228 14.1853L6.23027 15.8577C6.23027 15.8577 7.17802 16.3009 8.35254 15.6228C9.52707 14.9432 13.3212 12.7509 13.3212 12.7509C13.3212 12.7509 14.1908 12.0947 14.1751 11.329C14.1595 10.5632 14.1751 8.12976 14.1751 8.12976L3.33228 14.1853Z\" fill=\"#F37021\"></path>\r\n" +
            "        <path d=\"M8.46202 0.544335L7.85678 0.199827C7.85678 0.199827 7.02632 -0.304409 5.99255 0.289086C4.96035 0.88258 0.506231 3.43977 0.506231 3.43977C0.506231 3.43977 -0.114656 3.76706 0.417086 4.09747C0.948828 4.42789 2.77239 5.51935 2.77239 5.51935C2.77239 5.51935 3.42143 5.98444 4.26126 5.51935C5.1011 5.05427 10.7688 1.8613 10.7688 1.8613L8.46202 0.544335Z\" fill=\"#F37021\"></path>\r\n" +
            "        <path style=\"mix-blend-mode:multiply\" opacity=\"0.4\" d=\"M10.7688 1.86133L13.3697 3.35681C13.3697 3.35681 14.1767 3.92525 14.1767 4.976V8.12825L7.12796 3.91115L10.7688 1.86133Z\" fill=\"url(#paint0_linear_55_2076)\"></path>\r\n" +
            "        <path style=\"mix-blend-mode:multiply\" opacity=\"0.4\" d=\"M0.462417 12.4941L3.33226 14.1853L6.9481 12.1652L0.698573 8.44766C0.698573 8.44766 0.0573549 7.95595 0.0307678 8.55571C0.00574465 9.15547 -0.128755 12.0713 0.460853 12.4941H0.462417Z\" fill=\"url(#paint1_linear_55_2076)\"></path>\r\n" +
            "        <path d=\"M10.7688 1.86133L13.3697 3.35681C13.3697 3.35681 14.1767 3.92525 14.1767 4.976V8.12825L7.12796 3.91115L10.7688 1.86133Z\" fill=\"#F97316\"></path>\r\n" +
            "        <path d=\"M0.462417 12.4941L3.33226 14.1853L6.9481 12.1652L0.698573 8.44766C0.698573 8.44766 0.0573549 7.95595 0.0307678 8.55571C0.00574465 9.15547 -0.128755 12.0713 0.460853 12.4941H0.462417Z\" fill=\"#F97316\"></path>\r\n" +
            "        <path d=\"M3.33228 14.1853L6.23027 15.8577C6.23027 15.8577 7.17802 16.3009 8.35254 15.6228C9.52707 14.9432 13.3212 12.7509 13.3212 12.7509C13.3212 12.7509 14.1908 12.0947 14.1751 11.329C14.1595 10.5632 14.1751 8.12976 14.1751 8.12976L3.33228 14.1853Z\" fill=\"#F97316\"></path>\r\n" +
            "        <path d=\"M8.46202 0.544335L7.85678 0.199827C7.85678 0.199827 7.02632 -0.304409 5.99255 0.289086C4.96035 0.88258 0.506231 3.43977 0.506231 3.43977C0.506231 3.43977 -0.114656 3.76706 0.417086 4.09747C0.948828 4.42789 2.77239 5.51935 2.77239 5.51935C2.77239 5.51935 3.42143 5.98444 4.26126 5.51935C5.1011 5.05427 10.7688 1.8613 10.7688 1.8613L8.46202 0.544335Z\" fill=\"#F97316\"></path>\r\n" +
            "        <path style=\"mix-blend-mode:multiply\" opacity=\"0.4\" d=\"M10.7688 1.86133L13.3697 3.35681C13.3697 3.35681 14.1767 3.92525 14.1767 4.976V8.12825L7.12796 3.91115L10.7688 1.86133Z\" fill=\"url(#paint2_linear_55_2076)\"></path>\r\n" +
            "        <path style=\"mix-blend-mode:multiply\" opacity=\"0.4\" d=\"M0.462417 12.4941L3.33226 14.1853L6.9481 12.1652L0.698573 8.44766C0.698573 8.44766 0.0573549 7.95595 0.0307678 8.55571C0.00574465 9.15547 -0.128755 12.0713 0.460853 12.4941H0.462417Z\" fill=\"url(#paint3_linear_55_2076)\"></path>\r\n" +
            "        <defs><linearGradient id=\"paint0_linear_55_2076\" x1=\"14.1751\" y1=\"4.99479\" x2=\"7.12796\" y2=\"4.99479\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"white\"></stop>\r\n" +
            "                <stop offset=\"1\"></stop></linearGradient>\r\n" +
            "            <linearGradient id=\"paint1_linear_55_2076\" x1=\"0.00105281\" y1=\"11.2225\" x2=\"6.9481\" y2=\"11.2225\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"white\"></stop>\r\n" +
            "                <stop offset=\"1\"></stop></linearGradient>\r\n" +
            "            <linearGradient id=\"paint2_linear_55_2076\" x1=\"14.1751\" y1=\"4.99479\" x2=\"7.12796\" y2=\"4.99479\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"white\"></stop>\r\n" +
            "                <stop offset=\"1\"></stop></linearGradient>\r\n" +
            "            <linearGradient id=\"paint3_linear_55_2076\" x1=\"0.00105281\" y1=\"11.2225\" x2=\"6.9481\" y2=\"11.2225\" gradientUnits=\"userSpaceOnUse\"><stop offset=\"0\" stop-color=\"white\"></stop>\r\n" +
            "                <stop offset=\"1\"></stop></linearGradient></defs></svg>");
        // Closes the div, so the newline and style block that follow are its siblings, not its
        // children.
        __builder.CloseElement();
        __builder.AddMarkupContent(4, "\r\n");
        // Written with every Logo instance. Flex centering keeps the SVG in the middle of the box,
        // and flex-shrink: 0 stops a flex parent from squeezing the logo below its set size.
        __builder.AddMarkupContent(5,
            "<style>\r\n" +
            "    .braledor-logo {\r\n" +
            "        display: flex;\r\n" +
            "        justify-content: center;\r\n" +
            "        align-items: center;\r\n" +
            "        flex-shrink: 0;\r\n" +
            "    }\r\n" +
            "</style>");
    }
}
