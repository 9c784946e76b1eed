/*
 * Hosts Tab components. It cascades itself to its child content, renders that content in a header
 * row, and draws a divider only when more than one tab is registered. The active tab's
 * ChildContent renders in a scrollable content area. Tabs register through AddTab; a repeated
 * registration is not added twice, and the first registered tab becomes active. Count decides both
 * the divider here and whether each Tab draws its header.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace Braledor.UIKit.Components
{
    public class TabSet : ComponentBase
    {
        private const string StyleMarkup =
            "<style>\r\n    /* Tab Styles */\r\n    .tab-headers {\r\n        display: flex;\r\n        justify-content: space-between;\r\n        width: 100%;\r\n    }\r\n    \r\n    .tab-divider {\r\n        height: 1px;\r\n        width: 100%;\r\n        background: var(--Schemes-Surface-Container-Highest, #E6E0E9);\r\n    }\r\n\r\n    .tab-content {\r\n        width: 100%;\r\n        height: 100%;\r\n        flex-grow: 1;\r\n        display: flex;\r\n        flex-direction: column;\r\n        min-height: 0;\r\n        overflow-y: auto;\r\n    }\r\n\r\n\r\n        .tab-content::-webkit-scrollbar {\r\n        width: 6px;\r\n        height: 6px;\r\n        border: 0;\r\n    }\r\n\r\n    .tab-content::-webkit-scrollbar-thumb {\r\n        border-radius: 8px;\r\n        background: var(--Backgrounds-background-secondary, #262626);\r\n        border: 0;\r\n    }\r\n\r\n        .tab-content::-webkit-scrollbar-track {\r\n        border-radius: 8px;\r\n        border: 0;\r\n        background: #D4D4D4;\r\n    }\r\n</style>";

        /// <summary>
        /// Holds the registered tabs in registration order. AddTab adds each tab instance at most
        /// once.
        /// </summary>
        private readonly List<Tab> _tabs = new List<Tab>();

        public Tab? ActiveTab { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<TabSet>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(3, "div");
                content.AddAttribute(4, "class", "tab-headers");
                content.AddContent(5, ChildContent);
                content.CloseElement();
                // Example: with two tabs the divider appears, while with one tab both the divider
                // and the tab header are omitted.
                if (Count > 1)
                {
                    content.AddMarkupContent(6, "<div class=\"tab-divider\"></div>");
                }
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "tab-content");
                // A null active tab or null content leaves the content area empty.
                content.AddContent(9, ActiveTab?.ChildContent);
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(10, "\r\n\r\n\r\n");
            builder.AddMarkupContent(11, StyleMarkup);
        }

        public void AddTab(Tab tab)
        {
            if (!_tabs.Contains(tab))
            {
                _tabs.Add(tab);
            }
            // This check runs even when the tab was already present, so a re-registration can
            // still select it if nothing is active yet.
            if (ActiveTab == null)
            {
                SetActiveTab(tab);
            }
        }

        public void SetActiveTab(Tab tab)
        {
            // This is a reference comparison. Re-selecting the active tab skips the re-render;
            // otherwise the set re-renders so the content area switches.
            if (ActiveTab != tab)
            {
                ActiveTab = tab;
                StateHasChanged();
            }
        }

        public int Count => _tabs.Count;
    }
}
