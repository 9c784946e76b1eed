/*
 * Renders one tab header inside a cascaded TabSet and registers with that set during
 * initialization. The header holds the label, an optional badge and an indicator shown on the
 * active tab. It is drawn only while the set holds more than one tab; otherwise only the style
 * block is emitted. Clicking the header, or pressing Enter or Space on it, asks the set to
 * activate this tab. The set then re-renders and shows this tab's ChildContent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace Braledor.UIKit.Components
{
    public class Tab : ComponentBase
    {
        private const string ActiveIndicatorMarkup =
            "<div class=\"tab-header-indicator\"><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"92\" height=\"14\" viewBox=\"0 0 92 14\" fill=\"none\"><path d=\"M2.5 14C2.5 12.3431 3.84315 11 5.5 11H86.5C88.1569 11 89.5 12.3431 89.5 14H2.5Z\" fill=\"currentColor\"></path></svg></div>";

        private const string StyleMarkup =
            "<style>\r\n    .tab-header {\r\n        display: flex;\r\n        flex-grow: 1;\r\n        flex-basis: 1;\r\n        padding: 0px 16px;\r\n        flex-direction: column;\r\n        justify-content: flex-end;\r\n        align-items: center;\r\n        align-self: stretch;\r\n        color: var(--Text-text-mask, #525252);\r\n    }\r\n\r\n        .tab-header:focus-visible {\r\n            outline-offset: -1px;\r\n        }\r\n\r\n        .tab-header:hover {\r\n            cursor: pointer;\r\n            color: var(--Text-text-header, #141414);\r\n        }\r\n\r\n        .tab-header.active {\r\n            color: var(--Text-text-header, #141414);\r\n        }\r\n\r\n    .tab-header-content {\r\n        display: flex;\r\n        padding: 12px 0px;\r\n        justify-content: center;\r\n        align-items: center;\r\n        gap: 4px;\r\n        position: relative;\r\n    }\r\n\r\n    .tab-header-label {\r\n        color: inherit;\r\n        text-wrap: nowrap;\r\n        text-align: center;\r\n        user-select: none;\r\n        width: min-content;\r\n    }\r\n\r\n    .tab-header-indicator {\r\n        position: absolute;\r\n        bottom: 0px;\r\n        width: 91px;\r\n        height: 14px;\r\n        color: inherit;\r\n    }\r\n\r\n    .tab-header-badge {\r\n        display: flex;\r\n        min-width: 16px;\r\n        max-width: 34px;\r\n        padding: 0px 4px;\r\n        justify-content: center;\r\n        align-items: center;\r\n        border-radius: 100px;\r\n        background: var(--Backgrounds-background-negative, #DC2626);\r\n        color: var(--Text-text-inverse, #FFF);\r\n        text-align: center;\r\n        user-select: none;\r\n    }\r\n</style>";

        [CascadingParameter]
        public TabSet? ContainerTabSet { get; set; }

        [Parameter]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// This delegate is invoked on every render, so the badge reflects the current value
        /// without the tab having to be re-parameterized.
        /// </summary>
        [Parameter]
        public Func<int?>? BadgeValue { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This is a lifted comparison: with no set, null > 1 is false and no header is drawn.
            // With exactly one tab, the header is hidden as well.
            if (ContainerTabSet?.Count > 1)
            {
                var isActive = ContainerTabSet?.ActiveTab == this;

                builder.OpenElement(0, "div");
                // An inactive tab gets "tab-header " with a trailing space, because a null string
                // concatenates as empty.
                builder.AddAttribute(1, "class", "tab-header " + (isActive ? "active" : null));
                // tabindex 0 puts the header in the keyboard focus order so that the onkeydown
                // handler can fire.
                builder.AddAttribute(2, "tabindex", "0");
                // Creating the callback with this as receiver makes Blazor re-render this Tab
                // after the handler runs.
                builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivateTab));
                builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDown));

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "tab-header-content");

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "tab-header-label h2");
                builder.AddContent(9, Title);
                builder.CloseElement();

                var badge = BadgeValue?.Invoke();
                // A nullable comparison: a null, zero or negative value hides the badge. Example:
                // a delegate returning 3 shows "3", while one returning 0 or null shows nothing.
                if (badge > 0)
                {
                    builder.OpenElement(10, "div");
                    builder.AddAttribute(11, "class", "tab-header-badge h4");
                    builder.AddContent(12, badge.Value);
                    builder.CloseElement();
                }

                if (isActive)
                {
                    builder.AddMarkupContent(13, ActiveIndicatorMarkup);
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            // Emitted on every render, even when no header is drawn, so each tab instance adds its
            // own copy of these rules.
            builder.AddMarkupContent(14, StyleMarkup);
        }

        protected override void OnInitialized()
        {
            // Registration order sets the list order, and the first tab to register becomes the
            // active one.
            ContainerTabSet?.AddTab(this);
        }

        private void ActivateTab()
        {
            ContainerTabSet?.SetActiveTab(this);
        }

        private void HandleKeyDown(KeyboardEventArgs e)
        {
            // Enter, or a Key value of a single space, activates the tab.
            if (e.Key == "Enter" || e.Key == " ")
            {
                ActivateTab();
            }
        }
    }
}
