/*
 * Renders a generic single-choice dropdown by building the render tree in code. It has a header
 * that can be clicked or worked from the keyboard, showing the selected item or a placeholder.
 * While open, a virtualized listbox of Items appears below the header. Both the open state and the
 * selection are two-way bindable. SetDropdownOpenAsync is the only place the component itself
 * changes IsDropdownOpen, and OnSelectItem closes the list before reporting a new choice through
 * SelectedItemChanged. Clicks, Enter/Space/Escape on the header or an item, and blur of the root
 * all go through these two methods. The component's styles are emitted as a style block after the
 * markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Braledor.UIKit.Tokens.Icons;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Braledor.UIKit.Components
{
    /// <summary>
    /// Items are compared with EqualityComparer&lt;TItem&gt;.Default, so a custom Equals on TItem
    /// decides which option counts as selected.
    /// </summary>
    public class Dropdown<TItem> : ComponentBase
    {
        [Parameter] public string Label { get; set; }
        [Parameter] public string Placeholder { get; set; }
        /// <summary>
        /// An ICollection is required because Count sizes the list container and the same
        /// collection is handed to Virtualize.
        /// </summary>
        [Parameter] public ICollection<TItem> Items { get; set; }
        /// <summary>
        /// When null, the header shows Placeholder instead of a label. The component never assigns
        /// this itself; a new choice only appears once the parent passes it back after
        /// SelectedItemChanged.
        /// </summary>
        [Parameter] public TItem SelectedItem { get; set; }
        [Parameter] public EventCallback<TItem> SelectedItemChanged { get; set; }
        [Parameter] public RenderFragment<TItem> ItemTemplate { get; set; }
        /// <summary>
        /// Used for both the header label and option text when no ItemTemplate is given.
        /// </summary>
        [Parameter] public Func<TItem, string> ItemLabelSelector { get; set; }
        [Parameter] public bool Error { get; set; }
        [Parameter] public bool Disabled { get; set; }
        /// <summary>
        /// Caps the list height, not the number of items: with more Items than this, the container
        /// scrolls.
        /// </summary>
        [Parameter] public int MaxVisibleItems { get; set; } = 5;

        /// <summary>
        /// Bindable together with IsDropdownOpenChanged. The component also writes it locally, so
        /// the open state stays in sync even when the parent does not bind it.
        /// </summary>
        [Parameter] public bool IsDropdownOpen { get; set; }
        [Parameter] public EventCallback<bool> IsDropdownOpenChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dropdown-root");
            // tabindex -1 lets the root receive focus without joining the tab order, so its blur
            // can close an open list through HandleFocusOut.
            builder.AddAttribute(2, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFocusOut));
            builder.AddAttribute(3, "tabindex", "-1");

            if (!string.IsNullOrEmpty(Label))
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "dropdown-label h3 mb-4");
                builder.AddContent(6, Label);
                builder.CloseElement();
            }

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", DropdownWrapperClass);
            // The whole header is the toggle. When Disabled, tabindex -1 takes it out of the tab
            // order, and each handler also returns early.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDropdown));
            builder.AddAttribute(10, "tabindex", Disabled ? "-1" : "0");
            builder.AddAttribute(11, "role", "button");
            builder.AddAttribute(12, "aria-haspopup", "listbox");
            builder.AddAttribute(13, "aria-expanded", IsDropdownOpen ? "true" : "false");
            // A null attribute value makes Blazor omit aria-disabled entirely rather than render
            // it as false.
            builder.AddAttribute(14, "aria-disabled", Disabled ? "true" : null);
            builder.AddAttribute(15, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleDropdownKeyDown));

            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "dropdown-selected body1");
            // A selected item shows its label; with no selection, the placeholder text is shown in
            // its own styled span.
            if (SelectedItem is not null)
            {
                builder.AddContent(18, SelectedItemLabel);
            }
            else
            {
                builder.OpenElement(19, "span");
                builder.AddAttribute(20, "class", "dropdown-placeholder");
                builder.AddContent(21, Placeholder);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(22, "\r\n        ");
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "dropdown-arrow");
            // The arrow icon mirrors the state: up while open, down while closed.
            if (IsDropdownOpen)
            {
                builder.OpenComponent<ArrowUp>(25);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ArrowDown>(26);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(27, "\r\n    ");
            builder.OpenElement(28, "div");
            // This relatively positioned wrapper anchors the absolutely positioned list container,
            // which the CSS places 4px below the header.
            builder.AddAttribute(29, "style", "position: relative;");
            // The list exists only while open, so Virtualize is created again on every open and
            // removed on close.
            if (IsDropdownOpen)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "dropdown-list-container");
                builder.AddAttribute(32, "role", "listbox");
                // overflow:auto makes this container the scroll viewport Virtualize measures. Its
                // height comes from DropdownListMaxHeightPx.
                builder.AddAttribute(33, "style", "max-height:" + DropdownListMaxHeightPx + "; overflow:auto;");

                builder.OpenComponent<Virtualize<TItem>>(34);
                builder.AddAttribute(35, "Items", Items);
                // ItemSize 32 must match itemHeight in DropdownListMaxHeightPx. Virtualize uses it
                // to estimate spacer heights, so changing only one of them misaligns scrolling.
                builder.AddAttribute(36, "ItemSize", 32f);
                builder.AddAttribute(37, "ChildContent", (RenderFragment<TItem>)(item => itemBuilder =>
                {
                    // Drives aria-selected; GetItemClass repeats the same test for the CSS class.
                    bool isSelected = SelectedItem is not null && EqualityComparer<TItem>.Default.Equals(SelectedItem, item);

                    itemBuilder.OpenElement(38, "div");
                    itemBuilder.AddAttribute(39, "class", GetItemClass(item));
                    // Each option's lambda captures its own item, so clicking it selects exactly
                    // that row.
                    itemBuilder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectItem(item)));
                    itemBuilder.AddAttribute(41, "tabindex", Disabled ? "-1" : "0");
                    itemBuilder.AddAttribute(42, "role", "option");
                    itemBuilder.AddAttribute(43, "aria-selected", isSelected ? "true" : "false");
                    itemBuilder.AddAttribute(44, "aria-disabled", Disabled ? "true" : null);
                    itemBuilder.AddAttribute(45, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => HandleItemKeyDown(e, item)));

                    // Option content is chosen in this order: ItemTemplate first, then
                    // ItemLabelSelector, then ToString. A null item renders as empty text.
                    if (ItemTemplate != null)
                    {
                        itemBuilder.AddContent(46, ItemTemplate(item));
                    }
                    else if (ItemLabelSelector != null)
                    {
                        itemBuilder.AddContent(47, ItemLabelSelector(item));
                    }
                    else
                    {
                        itemBuilder.AddContent(48, item?.ToString());
                    }
                    itemBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(49, "\r\n\r\n\r\n");
            builder.AddMarkupContent(50, "<style scoped>\r\n    .dropdown-root {\r\n        display: flex;\r\n        flex-direction: column;\r\n        width: 100%;\r\n        position: relative;\r\n        align-self: stretch;\r\n    }\r\n\r\n    .dropdown-label {\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        user-select: none;\r\n    }\r\n\r\n    .dropdown-wrapper {\r\n        display: flex;\r\n        padding: 4px 12px;\r\n        align-items: center;\r\n        gap: 8px;\r\n        border-radius: 4px;\r\n        border: 1px solid var(--Dropdown-dropdown-stroke-default, #D4D4D4);\r\n        background: var(--Dropdown-dropdown-background-default, #FFF);\r\n        color: var(--Dropdown-dropdown-label-active, #141414);\r\n        cursor: pointer;\r\n    }\r\n\r\n        .dropdown-wrapper.dropdown-error {\r\n            border-color: var(--Dropdown-dropdown-border-error, #DC2626);\r\n        }\r\n\r\n        .dropdown-wrapper.dropdown-disabled {\r\n            border-radius: 4px;\r\n            background: var(--Dropdown-dropdown-stroke-disabled, #E5E5E5);\r\n            border-color: var(--Dropdown-dropdown-stroke-disabled, #E5E5E5);\r\n            color: var(--Dropdown-dropdown-label-disabled, #737373);\r\n            cursor: not-allowed;\r\n        }\r\n\r\n        .dropdown-wrapper:hover:not(.dropdown-disabled):not(.dropdown-error) {\r\n            border: 1px solid var(--Dropdown-dropdown-stroke-hover, #141414);\r\n        }\r\n\r\n        .dropdown-wrapper:focus-visible:not(.dropdown-disabled) {\r\n            border: 1px solid var(--Dropdown-dropdown-stroke-hover, #141414);\r\n            outline: 1px dashed var(--Dropdown-dropdown-stroke-hover, #141414);\r\n            outline-offset: 0px;\r\n        }\r\n\r\n    .dropdown-selected {\r\n        flex: 1 1 0%;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        user-select: none;\r\n        color: inherit;\r\n    }\r\n\r\n    .dropdown-placeholder {\r\n        user-select: none;\r\n    }\r\n\r\n    .dropdown-arrow {\r\n        width: 24px;\r\n        height: 24px;\r\n    }\r\n\r\n    .dropdown-list-container {\r\n        position: absolute;\r\n        z-index: 10;\r\n        left: 0;\r\n        right: 0;\r\n        top: calc(100% + 4px);\r\n        display: flex;\r\n        padding: 8px 0px;\r\n        flex-direction: column;\r\n        align-items: flex-start;\r\n        align-self: stretch;\r\n        border-radius: 4px;\r\n        background: var(--Absolute-white, #FFF);\r\n        box-shadow: 0px 1px 6px 0px rgba(20, 20, 20, 0.16);\r\n        margin-bottom: 8px;\r\n    }\r\n\r\n    .dropdown-item {\r\n        flex-shrink: 0;\r\n        display: inline-flex;\r\n        width: 100%;\r\n        padding: 8px 16px;\r\n        align-items: center;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        cursor: pointer;\r\n        transition: background 0.2s;\r\n        user-select: none;\r\n    }\r\n\r\n        .dropdown-item:hover {\r\n            background: var(--Backgrounds-background-primary, #141414);\r\n            color: var(--Dropdown-dropdown-label-inverse, #FFF);\r\n        }\r\n\r\n        .dropdown-item:focus-visible {\r\n            outline: 1px dashed var(--Dropdown-dropdown-stroke-hover, #141414);\r\n            outline-offset: -1px;\r\n            border-right: 1px dashed var(--Dropdown-dropdown-stroke-hover, #141414);\r\n            border-left: 1px dashed var(--Dropdown-dropdown-stroke-hover, #141414);\r\n        }\r\n\r\n    .dropdown-list-container::-webkit-scrollbar {\r\n        width: 6px;\r\n        height: 6px;\r\n        border: 0;\r\n    }\r\n\r\n    .dropdown-list-container::-webkit-scrollbar-thumb {\r\n        border-radius: 8px;\r\n        background: var(--Backgrounds-background-secondary, #262626);\r\n        border: 0;\r\n    }\r\n\r\n    .dropdown-list-container::-webkit-scrollbar-track {\r\n        border-radius: 8px;\r\n        border: 0;\r\n        background: #D4D4D4;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// For example, Error and Disabled both true yield "dropdown-wrapper dropdown-error
        /// dropdown-disabled".
        /// </summary>
        private string DropdownWrapperClass =>
            "dropdown-wrapper" +
            (Error ? " dropdown-error" : "") +
            (Disabled ? " dropdown-disabled" : "");

        /// <summary>
        /// Uses the label selector first, then ToString, then an empty string. A selector that
        /// returns null therefore falls back to ToString.
        /// </summary>
        private string SelectedItemLabel
        {
            get
            {
                if (SelectedItem is null)
                    return "";
                var label = ItemLabelSelector?.Invoke(SelectedItem)
                    ?? SelectedItem?.ToString()
                    ?? "";
                return label;
            }
        }

        private string DropdownListMaxHeightPx
        {
            get
            {
                // For example, 12 items with MaxVisibleItems 5 give 5*32+16 = 176px, and 3 items
                // give 112px. Null or empty Items leave just the 16px of padding.
                int count = Math.Min(Items?.Count ?? 0, MaxVisibleItems);
                int itemHeight = 32;
                int paddingVertical = 16; // 8px top + 8px bottom
                return $"{(count * itemHeight) + paddingVertical}px";
            }
        }

        /// <summary>
        /// Flips the open state. Does nothing while Disabled.
        /// </summary>
        private async void ToggleDropdown()
        {
            if (Disabled) return;
            await SetDropdownOpenAsync(!IsDropdownOpen);
        }

        /// <summary>
        /// Does nothing when the state is already as requested, so IsDropdownOpenChanged fires only
        /// on a real change. The local field is set before the callback so the re-render shows the
        /// new state.
        /// </summary>
        private async Task SetDropdownOpenAsync(bool open)
        {
            if (IsDropdownOpen != open)
            {
                IsDropdownOpen = open;
                await IsDropdownOpenChanged.InvokeAsync(open);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Closes the list first, then reports the item only if it differs from SelectedItem.
        /// Choosing the current item again just closes the list.
        /// </summary>
        private async Task OnSelectItem(TItem item)
        {
            if (Disabled) return;
            await SetDropdownOpenAsync(false);
            if (!EqualityComparer<TItem>.Default.Equals(SelectedItem, item))
            {
                await SelectedItemChanged.InvokeAsync(item);
            }
        }

        private async void HandleDropdownKeyDown(KeyboardEventArgs e)
        {
            if (Disabled) return;

            // Space is matched by Key or by Code, so it works whichever property the browser
            // fills.
            if (e.Key == "Enter" || e.Key == " " || e.Code == "Space")
            {
                // Takes the same toggle path as a mouse click.
                ToggleDropdown();
                return;
            }

            // Escape only closes the list; on a closed list it has no effect.
            if (e.Key == "Escape" && IsDropdownOpen)
            {
                await SetDropdownOpenAsync(false);
                return;
            }
        }

        private async Task HandleItemKeyDown(KeyboardEventArgs e, TItem item)
        {
            if (Disabled) return;

            // Enter or Space on an option selects it, the same as clicking it.
            if (e.Key == "Enter" || e.Key == " " || e.Code == "Space")
            {
                await OnSelectItem(item);
                return;
            }

            // Escape on an option closes the list without changing the selection.
            if (e.Key == "Escape")
            {
                await SetDropdownOpenAsync(false);
                return;
            }
        }

        /// <summary>
        /// Closes an open list when the root loses focus; a closed list is left alone.
        /// </summary>
        private async void HandleFocusOut(FocusEventArgs e)
        {
            if (IsDropdownOpen)
            {
                await SetDropdownOpenAsync(false);
            }
        }

        /// <summary>
        /// For example, the selected item gets "dropdown-item body3 selected" and every other item
        /// gets "dropdown-item body3".
        /// </summary>
        private string GetItemClass(TItem item)
        {
            bool isSelected = SelectedItem is not null && EqualityComparer<TItem>.Default.Equals(SelectedItem, item);
            return "dropdown-item body3" + (isSelected ? " selected" : "");
        }
    }
}
