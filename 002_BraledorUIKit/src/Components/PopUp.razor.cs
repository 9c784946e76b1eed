/*
 * Shows a modal-style popup. While Show is true it renders a fixed overlay across the viewport,
 * with a narrow centred dialog that holds ChildContent above a single primary button. The button
 * raises OnButtonClick, and whether the popup stays open depends on the Show value the parent
 * supplies on its next render. HandleClose, when called, hides the popup locally before raising
 * OnClose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace Braledor.UIKit.Components
{
    /// <summary>
    /// A component for a simple modal dialog/popup.
    /// </summary>
    public class PopUp : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // With Show false, nothing but the style block is rendered, so no overlay covers the
            // page.
            if (Show)
            {
                __builder.OpenElement((0), "div");
                __builder.AddAttribute((1), "class", "popup-overlay");
                // A null value makes Blazor omit the style attribute, so the overlay keeps the
                // colour from the popup-overlay rule; with ShowOverlay false, the inline rule
                // clears the colour so only the dialog shows.
                __builder.AddAttribute((2), "style", !ShowOverlay ? "background: none;" : null);
                __builder.AddAttribute((3), "aria-hidden", "false");
                __builder.OpenElement((4), "div");
                __builder.AddAttribute((5), "class", "popup-container");
                __builder.AddAttribute((6), "role", "dialog");
                __builder.AddAttribute((7), "aria-labelledby", "popup-title");
                __builder.AddAttribute((8), "aria-describedby", "popup-content");
                __builder.OpenElement((9), "div");
                __builder.AddAttribute((10), "class", "popup-content body3");
                __builder.AddAttribute((11), "id", "popup-content");
                // ChildContent may be null, and then the content area renders empty.
                __builder.AddContent((12), ChildContent);
                __builder.CloseElement();
                __builder.AddMarkupContent((13), "\r\n            ");
                __builder.OpenElement((14), "div");
                __builder.AddAttribute((15), "class", "popup-actions");
                __builder.OpenElement((16), "button");
                __builder.AddAttribute((17), "class", "button-primary");
                // The click only forwards to OnButtonClick; it does not change Show.
                __builder.AddAttribute((18), "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnButtonClick));
                __builder.AddContent((19), ButtonText);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // The styles are emitted whether or not the popup is shown; position fixed with inset
            // 0 and z-index 9999 keep the overlay across and above the page.
            __builder.AddMarkupContent((20), "<style>\r\n    .popup-overlay {\r\n        position: fixed;\r\n        inset: 0;\r\n        width: 100vw;\r\n        height: 100vh;\r\n        background: var(--overlay-grayscale-800-48);\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        z-index: 9999;\r\n    }\r\n\r\n    .popup-container {\r\n        display: flex;\r\n        flex-direction: column;\r\n        width: 232px;\r\n        min-width: 232px;\r\n        max-width: 232px;\r\n        padding: var(--Padding-Padding-sm, 16px);\r\n        align-items: stretch;\r\n        gap: var(--Padding-Padding-lg, 32px);\r\n        border-radius: var(--Padding-xxxs, 2px);\r\n        background: var(--Backgrounds-Modal-Window-modal-background, #FFF);\r\n        box-shadow: 0px 4px 24px 0px rgba(38, 38, 38, 0.15);\r\n        position: relative;\r\n    }\r\n\r\n    .popup-content {\r\n        flex: 1;\r\n    }\r\n\r\n    .popup-actions {\r\n        display: flex;\r\n        justify-content: flex-end;\r\n        width: 100%;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Whether to show the popup.
        /// </summary>
        [Parameter]
        public bool Show { get; set; }

        /// <summary>
        /// Whether to show a dark overlay behind the popup.
        /// </summary>
        [Parameter]
        public bool ShowOverlay { get; set; } = true;

        /// <summary>
        /// Optional: Custom content to display inside the popup.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Text for the action button.
        /// </summary>
        [Parameter]
        public string ButtonText { get; set; } = "Action";

        /// <summary>
        /// Callback invoked when the action button is clicked.
        /// </summary>
        [Parameter]
        public EventCallback OnButtonClick { get; set; }

        /// <summary>
        /// Callback invoked when the popup is closed.
        /// </summary>
        [Parameter]
        public EventCallback OnClose { get; set; }

        private async Task HandleClose()
        {
            // Setting Show first means this component's own re-render after the handler hides the
            // popup even if the parent does not bind Show; a later parent render that passes Show
            // true shows it again.
            Show = false;
            await OnClose.InvokeAsync();
        }
    }
}
