/*
 * Renders one radio-style toggle: a row with a round indicator, an optional label and optional
 * help text. Its classes and ARIA attributes come from Checked, Disabled and Error. A click
 * anywhere on the row runs OnClick, which flips Checked and reports the new value through
 * StateChanged, unless Disabled or PointerEventsNone is set. Checked is meant to be fed back by
 * the parent, so the local flip lasts only until the parent next supplies its own value. ListItem
 * sets PointerEventsNone to true so that its own row handles clicks and selection.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace Braledor.UIKit.Components
{
    /// <summary>
    /// A single custom radio button with label and help text support.
    /// </summary>
    public class RadioButton : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The row is a flex line: the 24px indicator box, which never shrinks, comes first,
            // followed by the label and the help text.
            __builder.OpenElement((0), "div");
            __builder.AddAttribute((1), "class", $"radio-row");
            // The handler sits on the outer row, so clicks on the label or help text toggle the
            // button just as clicks on the dot do.
            __builder.AddAttribute((2), "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClick));
            __builder.OpenElement((3), "div");
            __builder.AddAttribute((4), "class", "radio-hover");
            __builder.OpenElement((5), "div");
            __builder.AddAttribute((6), "class", "radio-outer");
            // GetRadioClass supplies the state classes that the style rules key on, such as "radio
            // checked disabled".
            __builder.OpenElement((7), "div");
            __builder.AddAttribute((8), "type", "button");
            __builder.AddAttribute((9), "class", ((string)(GetRadioClass())));
            // Bool-valued attributes like this one are written when true and left out when false.
            __builder.AddAttribute((10), "disabled", ((bool)(Disabled)));
            // aria-checked, by contrast, is always present as the explicit string "true" or
            // "false", matching Checked.
            __builder.AddAttribute((11), "aria-checked", Checked ? "true" : "false");
            __builder.AddAttribute((12), "aria-disabled", ((bool)(Disabled)));
            __builder.AddAttribute((13), "aria-invalid", ((bool)(Error)));
            __builder.AddAttribute((14), "role", "radio");
            __builder.AddMarkupContent((15), "<span class=\"radio-inner\"></span>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // A null or empty Label renders no label span at all, so the row shows only the dot
            // and any help text.
            if (!string.IsNullOrEmpty(Label))
            {
                // Header uses the h2 text style and Default uses body1; Error appends an error
                // class, so Header with Error gives "radio-label h2 error".
                if (LabelType == RadioLabelType.Header)
                {
                    __builder.OpenElement((16), "span");
                    __builder.AddAttribute((17), "class", $"radio-label h2{(Error ? " error" : "")}");
                    __builder.AddContent((18), Label);
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement((19), "span");
                    __builder.AddAttribute((20), "class", $"radio-label body1{(Error ? " error" : "")}");
                    __builder.AddContent((21), Label);
                    __builder.CloseElement();
                }
            }
            // Help text follows the label in the same flex row; the label takes the free space and
            // truncates with an ellipsis, while the help text keeps its width.
            if (!string.IsNullOrEmpty(HelpText))
            {
                __builder.OpenElement((22), "span");
                __builder.AddAttribute((23), "class", "radio-help body1");
                __builder.AddContent((24), HelpText);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent((25), "\r\n\r\n\r\n");
            // Hover effects are guarded by :not(:has(.disabled)), so a disabled button shows no
            // hover halo, and a header label gains heavier weight on hover only while enabled.
            __builder.AddMarkupContent((26), "<style>\r\n    .radio-row {\r\n        display: flex;\r\n        align-items: center;\r\n        width: 100%;\r\n        min-width: 0;\r\n        border-radius: 4px;\r\n        cursor: pointer;\r\n    }\r\n\r\n    .radio-outer {\r\n        width: 24px;\r\n        height: 24px;\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        flex-shrink: 0;\r\n        box-sizing: border-box;\r\n        padding: 2px;\r\n    }\r\n\r\n    .radio {\r\n        width: 20px;\r\n        height: 20px;\r\n        border-radius: 50%;\r\n/*         border: 1px solid var(--Radio-radio-border, #A3A3A3); */        background: var(--Radio-radio-background-off-default, #FFF);\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        padding: 0;\r\n        outline: none;\r\n        box-sizing: border-box;\r\n    }\r\n\r\n    .radio-outer:focus-visible {\r\n        outline: 1px dashed var(--Radio-radio-border-focused, #FB923C);\r\n        outline-offset: 0px;\r\n    }\r\n\r\n/*     .radio-row:hover:not(:has(.disabled)) .radio {\r\n        width: 18px;\r\n        height: 18px;\r\n        box-shadow: 0px 0px 5px 0px #FDBA74;\r\n    }\r\n\r\n    .radio-row:hover .radio:not(.disabled):not(.checked) .radio-inner {\r\n        outline: 1px solid var(--Radio-Button-radiobutton-border-hover, #FB923C);\r\n    } */\r\n\r\n    .radio-inner {\r\n        width: 12px;\r\n        height: 12px;\r\n        border-radius: 50%;\r\n        outline: 1px solid var(--Radio-radio-border, #A3A3A3);\r\n        background: none;\r\n        outline-offset: 3px;\r\n    }\r\n\r\n    .radio.checked .radio-inner {\r\n        background: var(--Radio-radio-background-on-default, #141414);\r\n        outline: 1px solid var(--Radio-radio-background-on-default, #141414);\r\n    }\r\n\r\n    .radio.disabled {\r\n        border: 1px solid var(--Radio-radio-background-disable, #E5E5E5);\r\n        background: var(--Radio-radio-background-disable, #E5E5E5);\r\n        cursor: not-allowed;\r\n    }\r\n\r\n    .radio-row:has(.disabled) {\r\n        cursor: not-allowed;\r\n    }\r\n\r\n    .radio.disabled:not(.checked) .radio-inner {\r\n        opacity: 0;\r\n    }\r\n\r\n    .radio.disabled.checked .radio-inner {\r\n        background: var(--Radio-Button-radiobutton-border-selected-disabled, #737373);\r\n        outline: 1px solid var(--Radio-radio-background-disable, #E5E5E5);\r\n    }\r\n\r\n    .radio.error.checked .radio-inner {\r\n        background: var(--Radio-radio-error-border, #DC2626);\r\n        outline: 1px solid var(--Radio-radio-error-border, #DC2626);\r\n    }\r\n\r\n    .radio.error:not(.checked) .radio-inner {\r\n        outline: 1px solid var(--Radio-radio-error-border, #DC2626);\r\n    }\r\n\r\n    .radio-label {\r\n        margin-left: 8px;\r\n        margin-right: 0;\r\n        flex: 1 1 0;\r\n        min-width: 0;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        white-space: nowrap;\r\n        user-select: none;\r\n    }\r\n\r\n    .radio-label.error {\r\n        color: var(--Radio-radio-label-error, #DC2626);\r\n    }\r\n\r\n    .radio-help {\r\n        color: var(--Text-text-disable, #737373);\r\n        flex-shrink: 0;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        white-space: nowrap;\r\n        user-select: none;\r\n    }\r\n\r\n/*     .radio-row:hover:not(.disabled) {\r\n        background: var(--Checkbox-checkbox-background-hover, #F5F5F5);\r\n    } */\r\n\r\n    /* Updated selector to only apply when no .disabled child exists */\r\n    .radio-row:hover:not(:has(.disabled)) .radio-hover {\r\n        border-radius: 50%;\r\n        outline-offset: 0px;\r\n        outline: 4px solid var(--grayscale-100);\r\n        background-color: var(--grayscale-100);\r\n    }\r\n\r\n    .radio-row:hover .radio:not(.disabled) {\r\n        border: 1px solid var(--grayscale-100);\r\n    }\r\n\r\n    .radio-row:hover:not(:has(.disabled)) .radio-label.h2 {\r\n        /* Override h2 styles with h3 styles on hover */\r\n        font-weight: var(--Typography-h3-font-weight, 600);\r\n    }\r\n\r\n    .pointer-events-none {\r\n        pointer-events: none;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Whether the radio button is disabled.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
        /// Whether the radio button is in an error state.
        /// </summary>
        [Parameter]
        public bool Error { get; set; }

        /// <summary>
        /// The label to display next to the radio button.
        /// </summary>
        [Parameter]
        public string Label { get; set; }

        /// <summary>
        /// Optional help text to display next to the label/radio button.
        /// </summary>
        [Parameter]
        public string HelpText { get; set; }

        /// <summary>
        /// Whether the radio button is checked (controlled externally).
        /// </summary>
        [Parameter]
        public bool Checked { get; set; }

        /// <summary>
        /// A callback that is invoked when the state changes.
        /// </summary>
        [Parameter]
        public EventCallback<bool> StateChanged { get; set; }

        /// <summary>
        /// Selects the label's typography: Default maps to body1 and Header to h2.
        /// </summary>
        [Parameter]
        public RadioLabelType LabelType { get; set; } = RadioLabelType.Default;

        /// <summary>
        /// When true, OnClick ignores clicks even on an enabled button, leaving the enclosing
        /// element to handle selection, as ListItem does.
        /// </summary>
        [Parameter]
        public bool PointerEventsNone { get; set; }

        private async Task OnClick()
        {
            // Disabled and PointerEventsNone both stop the toggle before Checked changes, so
            // StateChanged is not raised.
            if (Disabled || PointerEventsNone)
                return;
            // Unlike a native radio, a click on a checked button unchecks it: true becomes false,
            // and StateChanged receives false.
            if (!Checked)
            {
                Checked = true;
                // Checked is updated before StateChanged runs, so the handler and any re-render it
                // causes already see the new value.
                await StateChanged.InvokeAsync(Checked);
            }
            else if (Checked)
            {
                Checked = false;
                await StateChanged.InvokeAsync(Checked);
            }
        }

        /// <summary>
        /// Builds the class list in a fixed order; Checked and Error true with Disabled false gives
        /// "radio checked error".
        /// </summary>
        private string GetRadioClass()
        {
            var cls = "radio";
            cls += Checked ? " checked" : "";
            if (Disabled) cls += " disabled";
            if (Error) cls += " error";
            return cls;
        }
        /// <summary>
        /// Nested inside RadioButton, so outside code refers to it as RadioButton.RadioLabelType.
        /// </summary>
        public enum RadioLabelType
        {
            Default,
            Header
        }
    }

}
