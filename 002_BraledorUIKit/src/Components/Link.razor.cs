/*
 * Renders an inline clickable text, with an optional external-link icon after it, that does not
 * navigate on its own. A click anywhere on the container raises OnLinkClicked with the (Text, Url)
 * pair and leaves any navigation to the handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Braledor.UIKit.Tokens.Icons;
using System.Threading.Tasks;

namespace Braledor.UIKit.Components
{
    public class Link : ComponentBase
    {
        /// <summary>
        /// These defaults are reported as they are when the parent does not set Text or Url.
        /// </summary>
        [Parameter] public string Text { get; set; } = "text";
        [Parameter] public string Url { get; set; } = "#";
        [Parameter] public bool ShowIcon { get; set; } = false;

        /// <summary>
        /// The tuple carries Text first, then Url.
        /// </summary>
        [Parameter] public EventCallback<(string,string)> OnLinkClicked { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "link-container");
            // The click handler sits on the container, so clicking either the text or the icon
            // triggers it.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "link link-text");
            builder.AddContent(5, Text);
            builder.CloseElement();

            // The icon sits in a 1em-high span. The CSS centres its svg absolutely, so the icon
            // does not add to the line height.
            if (ShowIcon)
            {
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "link-button");
                builder.OpenComponent<External>(8);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(9, "\r\n\r\n");
            builder.AddMarkupContent(10, "<style>\r\n    .link-container {\r\n        display: inline-flex;\r\n        align-items: center;\r\n        gap: 4px;\r\n        color: var(--text-link);\r\n        flex-wrap: nowrap;\r\n        cursor: pointer;\r\n        width: fit-content;\r\n        user-select: none;\r\n    }\r\n\r\n        .link-container:hover {\r\n            text-decoration: underline;\r\n        }\r\n\r\n    .link-text {\r\n        font-size: inherit;\r\n        line-height: 1;\r\n        height: 1em;\r\n    }\r\n\r\n    .link-button {\r\n        position: relative;\r\n        display: inline-block;\r\n        line-height: 1; /* Prevents extra vertical space */\r\n        height: 1em; /* Or set to your text size if needed */\r\n        vertical-align: middle;\r\n        overflow: visible; /* Allow icon to overflow */\r\n    }\r\n\r\n        .link-button svg {\r\n            position: absolute;\r\n            top: 50%;\r\n            transform: translate(0, -50%);\r\n            pointer-events: none;\r\n        }\r\n\r\n</style>");
        }

        /// <summary>
        /// With no delegate bound to OnLinkClicked, the invocation completes without doing
        /// anything.
        /// </summary>
        private async Task HandleClick()
        {
            await OnLinkClicked.InvokeAsync((Text, Url));
        }
    }
}
