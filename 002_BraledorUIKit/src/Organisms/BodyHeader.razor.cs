/*
 * Renders a section header: a title row with the Title text at one end and an icon slot at the
 * other, then an optional description line, then the CSS for these classes. The description comes
 * from the ChildContent fragment when one is given, and otherwise from the Description string.
 * Because of that choice, the two never appear together.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Organisms;

public class BodyHeader : ComponentBase
{
    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public string? Description { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public RenderFragment? Icons { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "body-header");

        // Title row; its CSS uses space-between to push the title and the icon box to opposite
        // ends, and fixes the row at 24px high.
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "body-header-title-row");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "h2");
        __builder.AddContent(6, Title);
        __builder.CloseElement();
        __builder.AddMarkupContent(7, "\r\n        ");
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "class", "body-header-icons");
        // The icons div is written even when Icons is null, leaving an empty box at the end of the
        // row.
        if (Icons != null)
        {
            __builder.AddContent(10, Icons);
        }
        __builder.CloseElement();
        __builder.CloseElement();

        // ChildContent takes priority over Description. Description is used only when it holds a
        // non-whitespace character, so null, "" or "   " produce no description div at all. The
        // two branches use distinct sequence numbers, so switching between them makes the diff
        // treat the div as a different element.
        if (ChildContent != null)
        {
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "body3 body-header-description");
            __builder.AddContent(13, ChildContent);
            __builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(Description))
        {
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "body3 body-header-description");
            __builder.AddContent(16, Description);
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.AddMarkupContent(17, "\r\n");
        __builder.AddMarkupContent(18,
            "<style>\r\n" +
            "    .body-header {\r\n" +
            "        display: flex;\r\n" +
            "        padding: 8px 16px;\r\n" +
            "        flex-direction: column;\r\n" +
            "        align-items: flex-start;\r\n" +
            "        gap: 8px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .body-header-title-row {\r\n" +
            "        height: 24px;\r\n" +
            "        display: flex;\r\n" +
            "        justify-content: space-between;\r\n" +
            "        align-items: center;\r\n" +
            "        align-self: stretch;\r\n" +
            "        user-select: none;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .body-header-icons {\r\n" +
            "        display: flex;\r\n" +
            "        align-items: center;\r\n" +
            "        gap: 8px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .body-header-description {\r\n" +
            "        align-self: stretch;\r\n" +
            "        user-select: none;\r\n" +
            "    }\r\n" +
            "</style>");
    }
}
