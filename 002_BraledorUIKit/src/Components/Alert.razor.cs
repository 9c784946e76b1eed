/*
 * Renders a modal alert by building its render tree by hand. When Show is true it emits an overlay
 * holding a dialog with a close icon, the brand logo, Title, ChildContent, an optional learn-more
 * link and a row of buttons. It then always appends its own style block. The close icon and the
 * fallback Close button go through HandleClose, which sets Show to false and raises OnClose. A
 * learn-more click is passed to OnLearnMoreClicked through HandleLinkClick. Each caller-supplied
 * AlertButton runs its own Action through HandleButtonClick, so the parent decides what each
 * button does.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Braledor.UIKit.Components
{
    /// <summary>
    /// Stateless apart from its parameters, so what is rendered is a direct function of Show,
    /// Buttons, LearnMoreUrl and OnLearnMoreClicked at each render.
    /// </summary>
    public class Alert : ComponentBase
    {
        /// <summary>
        /// CSS emitted as raw markup at the end of every render; the overlay is a fixed,
        /// full-viewport flex box with a high z-index, and the card is pinned to 320px wide.
        /// </summary>
        private const string AlertStyles = "<style>\r\n    .popup-overlay {\r\n        position: fixed;\r\n        inset: 0;\r\n        width: 100vw;\r\n        height: 100vh;\r\n        background: var(--overlay-grayscale-800-48);\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        z-index: 9999;\r\n    }\r\n\r\n    .alert {\r\n        display: inline-flex;\r\n        min-width: 320px;\r\n        max-width: 320px;\r\n        flex-direction: column;\r\n        justify-content: center;\r\n        align-items: center;\r\n        border-radius: 2px;\r\n        background: var(--Backgrounds-Modal-Window-modal-background, #FFF);\r\n        box-shadow: 0px 4px 24px 0px rgba(38, 38, 38, 0.15);\r\n    }\r\n\r\n    .alert-logo {\r\n        display: flex;\r\n        justify-content: center;\r\n        align-items: center;\r\n    }\r\n\r\n    .alert-buttons {\r\n        display: flex;\r\n        justify-content: center;\r\n        align-items: center;\r\n        gap: 16px;\r\n    }\r\n\r\n    .alert-header {\r\n        display: flex;\r\n        padding: 8px;\r\n        justify-content: flex-end;\r\n        align-items: flex-start;\r\n        gap: 10px;\r\n        align-self: stretch;\r\n    }\r\n\r\n    .alert-content {\r\n        display: flex;\r\n        padding: 0px 24px 24px 24px;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        gap: 32px;\r\n        align-self: stretch;\r\n    }\r\n\r\n    .alert-content-body {\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        gap: 8px;\r\n    }\r\n\r\n    .alert-body {\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        gap: 16px;\r\n        text-align: center;\r\n        user-select: none;\r\n    }\r\n\r\n    .alert-footer {\r\n        display: flex;\r\n        width: 100%;\r\n        flex-direction: column;\r\n        justify-content: flex-end;\r\n        align-items: center;\r\n        gap: 10px;\r\n    }\r\n\r\n    .close-button {\r\n        cursor: pointer;\r\n    }\r\n</style>";

        [Parameter]
        public string Title { get; set; }

        /// <summary>
        /// Read only by BuildRenderTree; when false, nothing but the style block is rendered.
        /// </summary>
        [Parameter]
        public bool Show { get; set; } // To control visibility of the Alert

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public EventCallback OnClose { get; set; }

        /// <summary>
        /// When null or empty, a single primary Close button wired to HandleClose is rendered
        /// instead.
        /// </summary>
        [Parameter]
        public List<AlertButton> Buttons { get; set; } // List of buttons to display
        /// <summary>
        /// When false, an inline background: none overrides the overlay colour, but the fixed
        /// full-screen container is still rendered around the dialog.
        /// </summary>
        [Parameter]
        public bool ShowOverlay { get; set; } = true; // Set true to show a dark overlay behind the alert, false to show without overlay

        /// <summary>
        /// Attaching a delegate here is enough to show the learn-more link even when LearnMoreUrl
        /// is blank; it receives the text and URL tuple that the Link component reports.
        /// </summary>
        [Parameter]
        public EventCallback<(string linkText, string linkUrl)> OnLearnMoreClicked { get; set; }

        /// <summary>
        /// Passed to the Link component as its Url; a non-blank value alone makes the link appear.
        /// </summary>
        [Parameter]
        public string LearnMoreUrl { get; set; } = string.Empty; // URL for the "Learn more" link

        /// <summary>
        /// Sequence numbers are fixed literals tied to source position so the renderer can diff
        /// successive renders; new elements need their own literal numbers rather than computed
        /// ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Show)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "popup-overlay");
                // A null attribute value makes Blazor omit the style attribute, so the overlay
                // background from the class stays in effect.
                builder.AddAttribute(2, "style", ShowOverlay ? null : "background: none;");
                builder.AddAttribute(3, "aria-hidden", "false");

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "alert");
                builder.AddAttribute(6, "role", "dialog");

                // Header with the close icon
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "alert-header");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "close-button");
                // The close icon has no handler of its own; the click lands on this wrapper div.
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClose));
                builder.OpenComponent<Braledor.UIKit.Tokens.Icons.Close>(12);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                // Whitespace text node between header and content, matching the spacing of the
                // markup layout.
                builder.AddMarkupContent(13, "\r\n            ");

                // Content: logo, title, body and optional link
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "alert-content");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "alert-logo");
                // The brand logo is always shown at a fixed 62px by 62px.
                builder.OpenComponent<Braledor.UIKit.Brand.Logo>(18);
                builder.AddComponentParameter(19, "Width", "62px");
                builder.AddComponentParameter(20, "Height", "62px");
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(21, "\r\n                ");

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "alert-content-body");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "alert-body");
                builder.OpenElement(26, "h1");
                builder.AddAttribute(27, "class", "h1");
                builder.AddContent(28, Title);
                builder.CloseElement();
                builder.AddMarkupContent(29, "\r\n                        ");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "body1");
                builder.AddContent(32, ChildContent);
                builder.CloseElement();
                builder.CloseElement();

                // The link is shown if either input is present; for example, LearnMoreUrl "" with
                // OnLearnMoreClicked bound still shows it, with an empty Url.
                if (!string.IsNullOrWhiteSpace(LearnMoreUrl) || OnLearnMoreClicked.HasDelegate)
                {
                    builder.OpenElement(33, "span");
                    builder.AddAttribute(34, "style", "font-size: 14px; line-height: 16px; height: 16px; display: inline-block;");
                    builder.OpenComponent<Link>(35);
                    builder.AddComponentParameter(36, "Text", "LEARN MORE");
                    builder.AddComponentParameter(37, "ShowIcon", true);
                    builder.AddComponentParameter(38, "Url", LearnMoreUrl);
                    // Link clicks come back through HandleLinkClick so the tuple reaches
                    // OnLearnMoreClicked.
                    builder.AddComponentParameter(39, "OnLinkClicked", EventCallback.Factory.Create<(string, string)>(this, HandleLinkClick));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                // Closes alert-content-body only; alert-content stays open, so the footer below is
                // nested inside it and gets its 32px gap.
                builder.CloseElement();
                builder.AddMarkupContent(40, "\r\n                ");

                // Footer with the buttons
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "alert-footer");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "alert-buttons");
                // Any() guards against an empty list, which would otherwise render an empty button
                // row.
                if (Buttons != null && Buttons.Any())
                {
                    // Every iteration reuses sequence numbers 45 to 51, so the diff pairs buttons
                    // by position in the list.
                    foreach (var button in Buttons)
                    {
                        builder.OpenComponent<Button>(45);
                        builder.AddComponentParameter(46, "Type", button.Type);
                        // foreach gives each iteration its own button variable, so each lambda
                        // runs that button's own Action.
                        builder.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleButtonClick(button.Action)));
                        // A button whose Action is null is rendered disabled.
                        builder.AddComponentParameter(48, "Disabled", button.Action == null);
                        // Text shorter than four characters, such as "OK" (length 2), gets the
                        // wider padding; Length is read directly, so Text must not be null.
                        builder.AddComponentParameter(49, "UseLongerPadding", button.Text.Length < 4);
                        builder.AddAttribute(50, "ChildContent", (RenderFragment)(content => content.AddContent(51, button.Text)));
                        builder.CloseComponent();
                    }
                }
                else
                {
                    builder.OpenComponent<Button>(52);
                    builder.AddComponentParameter(53, "Type", Button.ButtonType.Primary);
                    builder.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClose));
                    // The fallback Close button's label is static markup, with surrounding
                    // whitespace kept from the template.
                    builder.AddAttribute(55, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(56, "\r\n                                Close\r\n                            ")));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
                // Closes alert-content; the next two calls close the dialog and then the overlay.
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            // Added outside the Show check, so the style block is present whether or not the alert
            // is visible.
            builder.AddMarkupContent(57, AlertStyles);
        }

        /// <summary>
        /// Passes the link's tuple through unchanged; if nothing is bound, the InvokeAsync call
        /// does nothing.
        /// </summary>
        private async Task HandleLinkClick((string linkText, string linkUrl) linkData)
        {
            await OnLearnMoreClicked.InvokeAsync(linkData);
        }

        /// <summary>
        /// Describes one footer button; the list order in Buttons is the display order.
        /// </summary>
        public class AlertButton
        {
            public Button.ButtonType Type { get; set; }
            /// <summary>
            /// A null Action renders the button disabled, and HandleButtonClick skips it.
            /// </summary>
            public Func<Task> Action { get; set; }
            public string Text { get; set; } = string.Empty;
        }

        /// <summary>
        /// The callback was created with this component as receiver, so Blazor re-renders it after
        /// this handler, which hides the alert even without an OnClose delegate; a parent that
        /// keeps passing Show as true will show it again on its next render.
        /// </summary>
        private async Task HandleClose()
        {
            Show = false;  // Close the alert
            await OnClose.InvokeAsync();  // Trigger OnClose event callback if assigned
        }

        /// <summary>
        /// Runs the action only; it neither closes the alert nor raises OnClose, so a dismissing
        /// button must do that in its own Action.
        /// </summary>
        private async Task HandleButtonClick(Func<Task> action)
        {
            if (action != null)
            {
                await action();
            }
        }
    }
}
