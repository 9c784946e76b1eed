/*
 * Renders a custom checkbox row: a styled box showing a tick or dash SVG for the current State, an
 * optional label and help text, and its own style block. Clicking anywhere on the row goes through
 * OnClick, which advances State and reports the new value through StateChanged. Pressing Space or
 * Enter when keyboard toggling is on also goes through OnClick. Because State and StateChanged
 * form a pair, State can be bound two-way. Disabled and PointerEventsNone both stop a change on
 * either path, since key presses are routed through OnClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Braledor.UIKit.Components
{
    public class Checkbox : ComponentBase
    {
        /// <summary>
        /// White tick in an 8 by 8 box, inserted as raw markup only when State is Checked.
        /// </summary>
        private const string CheckedIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"8\" height=\"8\" viewBox=\"0 0 8 8\" fill=\"none\"><path d=\"M1 5L2.84615 7L7 1\" stroke=\"white\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"></path></svg>";

        /// <summary>
        /// Horizontal dash, 8 wide and 2 tall, matching the size the stylesheet gives the svg span
        /// for the intermediate class.
        /// </summary>
        private const string IndeterminateIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"8\" height=\"2\" viewBox=\"0 0 8 2\" fill=\"none\"><path d=\"M1 1H7\" stroke=\"white\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"></path></svg>";

        /// <summary>
        /// Selectors key on the class names built by GetCheckboxClass; the Indeterminate state is
        /// styled through the class name "intermediate", so the enum and CSS names differ.
        /// </summary>
        private const string CheckboxStyles = "<style>\r\n.checkbox-row {\r\n    display: flex;\r\n    align-items: center;\r\n    width: 100%;\r\n    min-width: 0;\r\n    border-radius: 4px;\r\n        cursor: pointer;\r\n}\r\n\r\n.pointer-events-none {\r\n    pointer-events: none;\r\n}\r\n\r\n.checkbox-outer {\r\n    width: 24px;\r\n    height: 24px;\r\n    display: flex;\r\n    align-items: center;\r\n    justify-content: center;\r\n    flex-shrink: 0;\r\n    box-sizing: border-box;\r\n    padding: 3px;\r\n}\r\n\r\n.checkbox {\r\n    width: 18px;\r\n    height: 18px;\r\n    border-radius: 4px;\r\n    border: 1px solid var(--Checkbox-checkbox-border, #A3A3A3);\r\n    background: var(--Checkbox-checkbox-background-off-default, #FFF);\r\n    display: flex;\r\n    align-items: center;\r\n    justify-content: center;\r\n    padding: 0;\r\n    transition: border 0.2s, background 0.2s, background-color 0.3s ease, color 0.3s ease;\r\n    outline: none;\r\n    box-sizing: border-box;\r\n}\r\n\r\n/* Focus style */\r\n.checkbox:focus-visible {\r\n    outline: 1px dashed var(--Checkbox-checkbox-border-focused, #FB923C);\r\n    outline-offset: 2px;\r\n}\r\n\r\n/* Unchecked hover */\r\n.checkbox:not(.checked):not(.intermediate):not(.disabled):hover {\r\n    /* border: 1px solid var(--Checkbox-checkbox-border, #A3A3A3);\r\n    background: var(--Checkbox-checkbox-background-off-hover, #E5E5E5); */\r\n}\r\n\r\n/* Checked & Intermediate default */\r\n.checkbox.checked,\r\n.checkbox.intermediate {\r\n    border: 1px solid var(--Checkbox-checkbox-background-on-default, #141414);\r\n    background: var(--Checkbox-checkbox-background-on-default, #141414);\r\n}\r\n\r\n/* Checked & Intermediate hover */\r\n.checkbox.checked:not(.disabled):hover,\r\n.checkbox.intermediate:not(.disabled):hover {\r\n    border: 1px solid var(--Checkbox-checkbox-background-on-hover, #262626);\r\n    background: var(--Checkbox-checkbox-background-on-hover, #262626);\r\n}\r\n\r\n/* Disabled unchecked & disabled checked/intermediate */\r\n.checkbox.disabled {\r\n    border: 1px solid var(--Checkbox-checkbox-background-disable, #E5E5E5);\r\n    background: var(--Checkbox-checkbox-background-disable, #E5E5E5);\r\n    opacity: 0.5;\r\n    cursor: not-allowed;\r\n}\r\n\r\n    .checkbox-row:has(.disabled) {\r\n        cursor: not-allowed;\r\n    }\r\n\r\n/* Error default (unchecked) */\r\n.checkbox.error:not(.checked):not(.intermediate) {\r\n    border: 1px solid var(--Checkbox-checkbox-error-border, #DC2626);\r\n    background: var(--Checkbox-checkbox-background-off-default, #FFF);\r\n}\r\n\r\n/* Error checked & intermediate */\r\n.checkbox.error.checked,\r\n.checkbox.error.intermediate {\r\n    border: 1px solid var(--Checkbox-checkbox-error-border, #DC2626);\r\n    background: var(--Checkbox-checkbox-error-border, #DC2626);\r\n}\r\n\r\n/* Checkbox SVG */\r\n.checkbox-svg {\r\n    display: flex;\r\n    align-items: center;\r\n    justify-content: center;\r\n    width: 8px;\r\n    height: 8px;\r\n    /* transition: opacity 0.3s ease, transform 0.3s ease; */\r\n}\r\n\r\n/* Intermediate SVG size */\r\n.checkbox.intermediate .checkbox-svg {\r\n    width: 8px;\r\n    height: 2px;\r\n    /* transition: opacity 0.3s ease, transform 0.3s ease; */\r\n}\r\n\r\n/* Disabled stroke for SVG */\r\n.checkbox.disabled .checkbox-svg svg path {\r\n    stroke: var(--Checkbox-checkbox-selection-disable, #737373);\r\n    /* transition: stroke 0.3s ease; */\r\n}\r\n\r\n/* Add smooth transitions for hover and active states */\r\n.checkbox:not(.disabled):hover .checkbox-svg,\r\n.checkbox:not(.disabled):active .checkbox-svg {\r\n    /* transform: scale(1.1); */\r\n    opacity: 1;\r\n}\r\n\r\n/* Add smooth transitions for state changes */\r\n.checkbox.checked .checkbox-svg,\r\n.checkbox.intermediate .checkbox-svg {\r\n    /* transform: scale(1); */\r\n    opacity: 1;\r\n}\r\n\r\n/* Unchecked state */\r\n.checkbox:not(.checked):not(.intermediate) .checkbox-svg {\r\n    /* transform: scale(0.9); */\r\n    opacity: 0.5;\r\n}\r\n\r\n/* Label and help text styles */\r\n.checkbox-label {\r\n    margin-left: 8px;\r\n    margin-right: 0;\r\n    flex: 1 1 0;\r\n    min-width: 0;\r\n    overflow: hidden;\r\n    text-overflow: ellipsis;\r\n    white-space: nowrap;\r\n    user-select: none;\r\n}\r\n\r\n/* Error state for label */\r\n.checkbox-label.error{\r\n    color: var(--Checkbox-checkbox-label-error, #DC2626);\r\n}\r\n\r\n.checkbox-help {\r\n    color: var(--Text-text-disable, #737373);\r\n    flex-shrink: 0;\r\n    overflow: hidden;\r\n    text-overflow: ellipsis;\r\n    white-space: nowrap;\r\n    user-select: none;\r\n}\r\n\r\n    .checkbox-row:hover:not(:has(.disabled)) .checkbox-outer {\r\n        border-radius: 50%;\r\n        outline-offset: -1px;\r\n        outline: 5px solid var(--grayscale-100);\r\n        background-color: var(--grayscale-100);\r\n    }\r\n\r\n.checkbox-row:hover:not(:has(.disabled)) .checkbox-label.h2 {\r\n    /* Override h2 styles with h3 styles on hover */\r\n    font-weight: var(--Typography-h3-font-weight, 600);\r\n}\r\n</style>";

        public enum CheckboxState
        {
            Unchecked,
            Checked,
            /// <summary>
            /// Reported to assistive technology as aria-checked "mixed".
            /// </summary>
            Indeterminate // Middle state
        }

        public enum CheckboxLabelType
        {
            Default, // Use body1 text class for the label
            Header    // Use h2 text class for the label
        }

        /// <summary>
        /// Overwritten locally by OnClick before StateChanged fires, so the box shows the new state
        /// even when no parent binds it.
        /// </summary>
        [Parameter]
        public CheckboxState State { get; set; }

        [Parameter]
        public EventCallback<CheckboxState> StateChanged { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool Error { get; set; }

        [Parameter]
        public string? Label { get; set; }

        [Parameter]
        public string? HelpText { get; set; }

        /// <summary>
        /// Defaults to true, so a plain click cycles through all three states unless this is turned
        /// off.
        /// </summary>
        [Parameter]
        public bool AllowIndeterminate { get; set; } = true;

        /// <summary>
        /// Off by default; the box only becomes focusable and reacts to keys when this is on and
        /// Disabled is false.
        /// </summary>
        [Parameter]
        public bool KeyboardToggleEnabled { get; set; }

        /// <summary>
        /// Checked only in OnClick, where it turns both clicks and key presses into no-ops.
        /// </summary>
        [Parameter]
        public bool PointerEventsNone { get; set; }

        /// <summary>
        /// Header renders the label with the h2 class, which the stylesheet makes heavier on row
        /// hover.
        /// </summary>
        [Parameter]
        public CheckboxLabelType LabelType { get; set; } = CheckboxLabelType.Default;

        /// <summary>
        /// Maps State to the ARIA value: Checked is "true", Indeterminate is "mixed", and Unchecked
        /// is "false".
        /// </summary>
        private string AriaChecked => State switch
        {
            CheckboxState.Checked => "true",
            CheckboxState.Indeterminate => "mixed",
            _ => "false"
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "checkbox-row");
            // The handler sits on the whole row, so clicks on the label or help text also change
            // the state.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "checkbox-outer");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "class", GetCheckboxClass());
            builder.AddAttribute(8, "disabled", Disabled);
            builder.AddAttribute(9, "aria-checked", AriaChecked);
            builder.AddAttribute(10, "aria-disabled", Disabled);
            builder.AddAttribute(11, "aria-invalid", Error);
            // Adds either nothing or the tabindex and onkeydown pair; one AddMultipleAttributes
            // call keeps a single sequence number for both cases.
            builder.AddMultipleAttributes(12, GetKeyboardAttributes());

            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "checkbox-svg");
            // Unchecked leaves the svg span empty.
            if (State == CheckboxState.Checked)
            {
                builder.AddMarkupContent(15, CheckedIcon);
            }
            else if (State == CheckboxState.Indeterminate)
            {
                builder.AddMarkupContent(16, IndeterminateIcon);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (!string.IsNullOrEmpty(Label))
            {
                // The label carries the error class too, so its colour follows Error as well as
                // the box's.
                var errorClass = Error ? " error" : "";
                if (LabelType == CheckboxLabelType.Header)
                {
                    builder.OpenElement(17, "span");
                    builder.AddAttribute(18, "class", "checkbox-label h2" + errorClass);
                    builder.AddContent(19, Label);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(20, "span");
                    builder.AddAttribute(21, "class", "checkbox-label body1" + errorClass);
                    builder.AddContent(22, Label);
                    builder.CloseElement();
                }
            }

            // Help text is independent of Label and renders even when Label is empty.
            if (!string.IsNullOrEmpty(HelpText))
            {
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "checkbox-help body1");
                builder.AddContent(25, HelpText);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(26, "\r\n\r\n\r\n");
            // The style block follows the row on every render, whatever the state.
            builder.AddMarkupContent(27, CheckboxStyles);
        }

        /// <summary>
        /// With AllowIndeterminate the cycle is Unchecked to Checked to Indeterminate to Unchecked;
        /// without it, Checked goes to Unchecked and anything else, including Indeterminate, goes
        /// to Checked.
        /// </summary>
        private async Task OnClick()
        {
            if (Disabled || PointerEventsNone)
                return;
            State = AllowIndeterminate
                ? (State == CheckboxState.Unchecked ? CheckboxState.Checked
                : State == CheckboxState.Checked ? CheckboxState.Indeterminate
                : CheckboxState.Unchecked)
                : (State == CheckboxState.Checked ? CheckboxState.Unchecked : CheckboxState.Checked);

            // Raised after State is set so the parent receives the new value; this component
            // re-renders afterwards because the callback targets it.
            await StateChanged.InvokeAsync(State);
        }

        /// <summary>
        /// Only attached when keyboard toggling is enabled; "Spacebar" covers the older key name
        /// some browsers report for Space.
        /// </summary>
        private async Task OnKeyDown(KeyboardEventArgs e)
        {
            if (Disabled) return;
            if (e.Key == " " || e.Key == "Spacebar" || e.Key == "Enter")
            {
                await OnClick();
            }
        }

        /// <summary>
        /// Builds a fresh dictionary on each render; it is empty when toggling is off or the box is
        /// disabled, leaving the div out of the tab order.
        /// </summary>
        private Dictionary<string, object> GetKeyboardAttributes()
        {
            var attrs = new Dictionary<string, object>();
            if (KeyboardToggleEnabled && !Disabled)
            {
                attrs["tabindex"] = "0";
                attrs["onkeydown"] = EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown);
            }
            return attrs;
        }

        /// <summary>
        /// For example, Indeterminate, disabled and with Error gives "checkbox intermediate
        /// disabled error".
        /// </summary>
        private string GetCheckboxClass()
        {
            var classes = "checkbox";
            classes += State == CheckboxState.Checked ? " checked" :
                      State == CheckboxState.Indeterminate ? " intermediate" : "";

            if (Disabled) classes += " disabled";
            if (Error) classes += " error";  // Add error class if Error is true

            return classes;
        }
    }
}
