/*
 * Renders a loading skeleton for a body header: a title bar with one round icon slot, then two
 * description bars, all grey shapes with no text. The markup and its style block are fixed
 * content, so the component takes no parameters and each render produces the same output. Every
 * placeholder shape uses the same two-second pulsing animation.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Organisms;

public class BodyHeaderPlaceholder : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The last description bar has no width of its own but a 168px right margin, so it stops
        // short of the full-width bar above it and reads as the shorter final line of a paragraph.
        __builder.AddMarkupContent(0, "<div class=\"body-header\"><div class=\"body-header-title-row\"><div class=\"title-placeholder\"></div>\r\n        <div class=\"body-header-icons\"><div class=\"icon-placeholder\"></div></div></div>\r\n\r\n    <div class=\"body-header-description\"><div class=\"description-placeholder\"></div>\r\n        <div class=\"description-last-placeholder\"></div></div></div>\r\n\r\n\r\n");
        __builder.OpenElement(1, "style");
        __builder.AddMarkupContent(2, "\r\n    .body-header {\r\n        display: flex;\r\n        padding: 8px 16px;\r\n        flex-direction: column;\r\n        align-items: flex-start;\r\n        gap: 8px;\r\n    }\r\n\r\n    .body-header-title-row {\r\n        display: flex;\r\n        justify-content: space-between;\r\n        align-items: center;\r\n        align-self: stretch;\r\n        user-select: none;\r\n    }\r\n\r\n    .body-header-icons {\r\n        display: flex;\r\n        align-items: center;\r\n        gap: 8px;\r\n    }\r\n\r\n    .body-header-description {\r\n        width: 100%;\r\n        display: flex;\r\n        gap: 5px;\r\n        flex-direction: column;\r\n    }\r\n\r\n    .icon-placeholder {\r\n        flex-shrink: 0;\r\n        width: 20px;\r\n        height: 20px;\r\n        margin-top: 2px;\r\n        margin-left: 4px;\r\n        border-radius: 50%;\r\n        animation: placeholder-bg-animate 2000ms infinite;\r\n    }\r\n\r\n    .title-placeholder {\r\n        min-width: 0;\r\n        width: 110px;\r\n        height: 12.25px;\r\n        border-radius: 17.5px;\r\n        background: #E5E5E5;\r\n        animation: placeholder-bg-animate 2000ms infinite;\r\n    }\r\n\r\n    .description-placeholder {\r\n        min-width: 0;\r\n        width: 100%;\r\n        height: 10px;\r\n        border-radius: 17.5px;\r\n        background: #E5E5E5;\r\n        animation: placeholder-bg-animate 2000ms infinite;\r\n    }\r\n\r\n    .description-last-placeholder {\r\n        margin-right: 168px;\r\n        min-width: 0;\r\n        height: 10px;\r\n        border-radius: 17.5px;\r\n        background: #E5E5E5;\r\n        animation: placeholder-bg-animate 2000ms infinite;\r\n    }\r\n    ");
        // The keyframes pulse each shape from #E5E5E5 to #D4D4D4 and back; the icon placeholder
        // sets no background of its own, so it shows only this animated colour.
        __builder.AddContent(3, "@keyframes placeholder-bg-animate{0% {background-color: #E5E5E5;}50% {background-color: #D4D4D4;}100% {background-color: #E5E5E5;}}");
        __builder.CloseElement();
    }
}
