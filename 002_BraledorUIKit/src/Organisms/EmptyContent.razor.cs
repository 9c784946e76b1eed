/*
 * Chooses what a list shows when it has nothing to display: caller-supplied content first,
 * otherwise a centred message, otherwise a column of item placeholders. The type parameter TItem
 * plays no part in the rendering, and the same style block is emitted in every case.
 */
using Microsoft.AspNetCore.Components;
using Braledor.UIKit.Components;

namespace Braledor.UIKit.Organisms;

public class EmptyContent<TItem> : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Parameter] public string? EmptyMessage { get; set; }

    [Parameter]
    public int EmptyPlaceholderNumber { get; set; } = 6;

    [Parameter] public SelectionMode SelectionMode { get; set; }

    [Parameter] public string? ItemHeight { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (ChildContent != null)
        {
            __builder.AddContent(0, ChildContent);
        }
        else if (!string.IsNullOrEmpty(EmptyMessage))
        {
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "list-item-empty subtitle5");
            __builder.AddContent(3, EmptyMessage);
            __builder.CloseElement();
        }
        else
        {
            // With the default of 6 this draws six ListItemPlaceholder rows, while zero or a
            // negative number draws none. Every row gets the same SelectionMode and ItemHeight,
            // which here is a CSS length string such as "24px".
            for (var i = 0; i < EmptyPlaceholderNumber; i++)
            {
                __builder.OpenComponent<ListItemPlaceholder>(4);
                __builder.AddComponentParameter(5, "SelectionMode", this.SelectionMode);
                __builder.AddComponentParameter(6, "ItemHeight", ItemHeight);
                __builder.CloseComponent();
            }
        }
        __builder.AddMarkupContent(7, "<style>\r\n    .list-item-empty {\r\n        margin-top: -16px;\r\n        padding-left: 32px;\r\n        padding-right: 32px;\r\n        display: flex;\r\n        height: 100%;\r\n        width: 100%;\r\n        align-items: center;\r\n        justify-content: center;\r\n        color: var(--Text-text-emtystates, #737373);\r\n        text-align: center;\r\n    }\r\n</style>");
    }
}
