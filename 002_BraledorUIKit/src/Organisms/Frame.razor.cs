/*
 * Draws a bordered box with a caption set into its top edge, like a fieldset legend, and places
 * child content in a scrolling body below it. The top row has three pieces: a short left border
 * stub, the caption, and a right border that stretches across the remaining width. The body
 * supplies the left, right and bottom borders. The Error flag adds an error class to all three
 * bordered pieces, which switches their borders from grey to red.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Organisms;

public class Frame : ComponentBase
{
    [Parameter]
    public string? Header { get; set; }

    [Parameter]
    public RenderFragment? HeaderTemplate { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public bool Error { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "frame");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "frame-top");
        __builder.OpenElement(4, "div");
        // When Error is false, the null concatenates as an empty string, which leaves
        // "frame-top-left-border " with a trailing space. When it is true, the class list becomes
        // "frame-top-left-border error" and matches the red rule in the style block.
        __builder.AddAttribute(5, "class", "frame-top-left-border " + (Error ? "error" : null));
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\r\n        ");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "frame-top-container");
        __builder.OpenElement(9, "div");
        __builder.AddAttribute(10, "class", "frame-top-header");
        // HeaderTemplate takes precedence over Header. If neither is set, or Header is empty, the
        // caption div is still rendered but stays empty, and the top row keeps its fixed 16px
        // height.
        if (HeaderTemplate != null)
        {
            __builder.AddContent(11, HeaderTemplate);
        }
        else if (!string.IsNullOrEmpty(Header))
        {
            __builder.AddContent(12, Header);
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\r\n        ");
        __builder.OpenElement(14, "div");
        // The right segment has flex: 1 0 0 in the styles, so it grows to fill whatever width the
        // caption leaves, and together with the left stub it closes the top border.
        __builder.AddAttribute(15, "class", "frame-top-right-border " + (Error ? "error" : null));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(16, "\r\n    ");
        __builder.OpenElement(17, "div");
        __builder.AddAttribute(18, "class", "frame-content " + (Error ? "error" : null));
        // A null ChildContent renders nothing here, but the body keeps its borders and still fills
        // the frame's height.
        __builder.AddContent(19, ChildContent);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\r\n");
        // The body scrolls vertically, its direct div children are kept from shrinking, and the
        // WebKit scrollbar track is pulled up 8px with a negative margin. The caption is 10px Work
        // Sans in upper case.
        __builder.AddMarkupContent(21, "<style>\r\n    .frame {\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: flex-start;\r\n        flex: 1 0 0;\r\n        align-self: stretch;\r\n        height: 100%;\r\n    }\r\n\r\n    .frame-top {\r\n        display: flex;\r\n        height: 16px;\r\n        justify-content: center;\r\n        align-items: flex-end;\r\n        align-self: stretch;\r\n    }\r\n\r\n    .frame-top-left-border {\r\n        width: 12px;\r\n        height: 8px;\r\n        border-radius: 4px 0px 0px 0px;\r\n        border-top: 1px solid var(--Backgrounds-bar-background, #D4D4D4);\r\n        border-left: 1px solid var(--Backgrounds-bar-background, #D4D4D4);\r\n    }\r\n    .frame-top-left-border.error {\r\n        border-top: 1px solid var(--Backgrounds-background-negative, #DC2626);\r\n        border-left: 1px solid var(--Backgrounds-background-negative, #DC2626);\r\n    }\r\n\r\n    .frame-top-right-border {\r\n        height: 8px;\r\n        flex: 1 0 0;\r\n        border-radius: 0px 4px 0px 0px;\r\n        border-top: 1px solid var(--Backgrounds-bar-background, #D4D4D4);\r\n        border-right: 1px solid var(--Backgrounds-bar-background, #D4D4D4);\r\n    }\r\n    .frame-top-right-border.error {\r\n        border-top: 1px solid var(--Backgrounds-background-negative, #DC2626);\r\n        border-right: 1px solid var(--Backgrounds-background-negative, #DC2626);\r\n    }\r\n\r\n    .frame-top-container {\r\n        display: flex;\r\n        padding: 0px 4px;\r\n        align-items: flex-start;\r\n        gap: 8px;\r\n    }\r\n\r\n    .frame-top-header {\r\n        color: var(--Text-text-header, #141414);\r\n        font-family: \"Work Sans\";\r\n        font-size: 10px;\r\n        font-style: normal;\r\n        font-weight: 500;\r\n        line-height: 12px; /* 120% */\r\n        letter-spacing: -0.25px;\r\n        text-transform: uppercase;\r\n        user-select: none;\r\n    }\r\n\r\n    .frame-content {\r\n        display: flex;\r\n        padding: 4px 12px 12px 16px;\r\n        width: 100%;\r\n        height: 100%;\r\n        align-items: flex-start;\r\n        gap: 8px;\r\n        flex-direction: column;\r\n        overflow-y: auto;\r\n        border-radius: 0px 0px 4px 4px;\r\n        border-right: 1px solid var(--Backgrounds-bar-background, #D4D4D4);\r\n        border-bottom: 1px solid var(--Backgrounds-bar-background, #D4D4D4);\r\n        border-left: 1px solid var(--Backgrounds-bar-background, #D4D4D4);\r\n    }\r\n    .frame-content.error {\r\n        border-right: 1px solid var(--Backgrounds-background-negative, #DC2626);\r\n        border-bottom: 1px solid var(--Backgrounds-background-negative, #DC2626);\r\n        border-left: 1px solid var(--Backgrounds-background-negative, #DC2626);\r\n    }\r\n\r\n    .frame-content > div {\r\n        flex-shrink: 0\r\n    }\r\n\r\n    .frame-content::-webkit-scrollbar {\r\n        width: 6px;\r\n        height: 6px;\r\n        border: 0;\r\n    }\r\n\r\n    .frame-content::-webkit-scrollbar-thumb {\r\n        border-radius: 8px;\r\n        background: var(--Backgrounds-background-secondary, #262626);\r\n        border: 0;\r\n    }\r\n\r\n    .frame-content::-webkit-scrollbar-track {\r\n        margin-top: -8px;\r\n        border-radius: 8px;\r\n        border: 0;\r\n        background: #D4D4D4;\r\n    }\r\n</style>");
    }
}
