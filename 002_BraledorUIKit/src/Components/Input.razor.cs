/*
 * Renders a labelled single-line text field whose Value is two-way bindable through ValueChanged,
 * with an optional left icon, a clear button and a helper line beneath. Typing goes through
 * OnInputChanged, which updates the local Value and raises ValueChanged only when the text
 * differs, while ClearInput empties the field. Focus and blur toggle a private Focused flag and
 * forward the event to OnFocusEvent or OnBlurEvent when a handler is set. The Focused flag drives
 * the wrapper's focused class and hides the InputMask placeholder. The helper line shows the error
 * message, otherwise the helper text, otherwise an invisible filler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Braledor.UIKit.Tokens.Icons;
using System.Threading.Tasks;

namespace Braledor.UIKit.Components
{
    public class Input : ComponentBase
    {
        [Parameter] public string Label { get; set; }
        [Parameter] public RenderFragment Icon { get; set; }
        [Parameter] public string HelperText { get; set; }
        /// <summary>
        /// Used only as placeholder text while the field is unfocused; no masking of the typed
        /// value is done here.
        /// </summary>
        [Parameter] public string InputMask { get; set; }
        [Parameter] public bool Error { get; set; }
        [Parameter] public bool Disabled { get; set; }

        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }

        [Parameter] public string ErrorMessage { get; set; }
        [Parameter] public bool ShowWarningIcon { get; set; }
        [Parameter] public EventCallback<FocusEventArgs> OnBlurEvent { get; set; }
        [Parameter] public EventCallback<FocusEventArgs> OnFocusEvent { get; set; }
        /// <summary>
        /// When true, the helper row is not rendered at all, so the component loses that row's
        /// height.
        /// </summary>
        [Parameter] public bool HideInputHelper { get; set; }
        /// <summary>
        /// Component-local state, set only by HandleFocus and HandleBlur, never by the parent.
        /// </summary>
        private bool Focused { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "input-root");

            if (!string.IsNullOrEmpty(Label))
            {
                builder.OpenElement(2, "label");
                builder.AddAttribute(3, "class", "input-label h3");
                builder.AddContent(4, Label);
                builder.CloseElement();
            }

            builder.OpenElement(5, "div");
            // Unset flags leave extra spaces in the class string, for example "input-wrapper
            // input-error  input-focused". The CSS keeps the focused border from overriding the
            // error or disabled styles.
            builder.AddAttribute(6, "class", $"input-wrapper {(Error ? "input-error" : "")} {(Disabled ? "input-disabled" : "")} {(Focused ? "input-focused" : "")}");

            if (Icon != null)
            {
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "input-icon-left");
                builder.AddContent(9, Icon);
                builder.CloseElement();
            }

            builder.OpenElement(10, "input");
            builder.AddAttribute(11, "class", "input-field body1");
            // The value is pushed from Value on each render, and oninput reports every keystroke
            // instead of waiting for change on blur.
            builder.AddAttribute(12, "value", Value);
            builder.AddAttribute(13, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputChanged));
            // A null placeholder is omitted, so the mask text disappears while the user is typing.
            builder.AddAttribute(14, "placeholder", Focused ? null : InputMask);
            builder.AddAttribute(15, "disabled", Disabled);
            builder.AddAttribute(16, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFocus));
            builder.AddAttribute(17, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleBlur));
            builder.AddAttribute(18, "aria-invalid", Error);
            builder.AddAttribute(19, "aria-label", Label);
            builder.CloseElement();

            // The clear button appears only when there is text and the field is enabled.
            if (!string.IsNullOrEmpty(Value) && !Disabled)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "input-icon-right");
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearInput));
                builder.AddAttribute(23, "aria-label", "Clear input");
                builder.OpenComponent<Close>(24);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            if (!HideInputHelper)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "input-helper " + (Error ? "input-helper-error" : ""));

                // The error branch needs both Error and a non-empty ErrorMessage. Error with no
                // message falls through to HelperText, which is then shown in the error colour.
                if (Error && !string.IsNullOrEmpty(ErrorMessage))
                {
                    builder.OpenElement(27, "span");
                    builder.AddAttribute(28, "class", "input-warning-icon");
                    // The icon span is always emitted in this branch, so the message keeps the
                    // same indent whether or not the warning icon is shown.
                    if (ShowWarningIcon)
                    {
                        builder.OpenComponent<Warning>(29);
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(30, "\r\n                ");
                    builder.OpenElement(31, "span");
                    builder.AddContent(32, ErrorMessage);
                    builder.CloseElement();
                }
                else if (!string.IsNullOrEmpty(HelperText))
                {
                    builder.OpenElement(33, "span");
                    builder.AddContent(34, HelperText);
                    builder.CloseElement();
                }
                else
                {
                    // An invisible non-breaking space keeps the helper row's height, so the layout
                    // does not jump when a message appears or clears.
                    builder.AddMarkupContent(35, "<span style=\"visibility:hidden;\">&nbsp;</span>");
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(36, "\r\n\r\n\r\n");
            builder.AddMarkupContent(37, "<style scoped>\r\n    .input-root {\r\n        display: flex;\r\n        flex-direction: column;\r\n        width: 100%;\r\n    }\r\n\r\n    .input-label {\r\n        overflow: hidden;\r\n        color: var(--Dropdown-dropdown-label-active, #141414);\r\n        text-overflow: ellipsis;\r\n        margin-bottom: 4px;\r\n        margin-top: 0px;\r\n    }\r\n\r\n    .input-wrapper {\r\n        display: flex;\r\n        gap: 8px;\r\n        align-items: center;\r\n        padding: 6px 12px;\r\n        transition: border-color 0.2s, box-shadow 0.2s;\r\n        position: relative;\r\n        border-radius: 4px;\r\n        border: 1px solid var(--Search-search-border-active, #D4D4D4);\r\n        background: var(--Search-search-background-active, #FFF);\r\n    }\r\n\r\n        .input-wrapper.input-error {\r\n            border: 1px solid var(--Search-search-border-error, #DC2626);\r\n        }\r\n\r\n        .input-wrapper.input-focused:not(.input-error):not(.input-disabled) {\r\n            border: 1px solid var(--Input-Colors-input-border-hover, #141414);\r\n        }\r\n\r\n        .input-wrapper.input-disabled {\r\n            border: 1px solid var(--Input-Colors-input-background-disabled, #E5E5E5);\r\n            background: var(--Search-search-background-disabled, #E5E5E5);\r\n        }\r\n\r\n        .input-wrapper:hover:not(.input-disabled):not(.input-error):not(.input-focused) {\r\n            border: 1px solid var(--Search-search-border-hover, #141414);\r\n        }\r\n\r\n    .input-icon-left {\r\n        display: flex;\r\n        align-items: center;\r\n        width: 16px;\r\n        height: 16px;\r\n    }\r\n\r\n    .input-icon-right {\r\n        display: flex;\r\n        align-items: center;\r\n        width: 16px;\r\n        height: 16px;\r\n    }\r\n\r\n    .input-field {\r\n        flex: 1 1 0%;\r\n        height: 20px;\r\n        border: none;\r\n        outline: none;\r\n        background: transparent;\r\n        color: var(--Search-search-mask-pressed, #141414);\r\n        min-width: 0;\r\n        caret-color: auto; /* default caret color */\r\n        user-select: none;\r\n    }\r\n\r\n    .input-wrapper.input-error .input-field {\r\n        caret-color: var(--Search-search-border-error, #DC2626);\r\n    }\r\n\r\n        .input-field:disabled {\r\n            background: transparent;\r\n            color: var(--Search-search-mask-disabled, #737373);\r\n            cursor: not-allowed;\r\n        }\r\n\r\n    .input-helper {\r\n        font-size: 1.0rem;\r\n        color: #737373;\r\n        margin-top: 0.3rem;\r\n        min-height: 1.2rem;\r\n        display: flex;\r\n        align-items: center;\r\n    }\r\n\r\n    .input-helper-error {\r\n        color: var(--Search-search-border-error, #DC2626);\r\n    }\r\n\r\n    .input-warning-icon {\r\n        display: flex;\r\n        align-items: center;\r\n        margin-right: 8px;\r\n        width: 12px;\r\n        height: 12px;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Sets the flag before awaiting the parent's handler. Because the callback's receiver is
        /// this component, it re-renders afterward and the placeholder and focused class update.
        /// </summary>
        private async Task HandleFocus(FocusEventArgs e)
        {
            Focused = true;
            if (OnFocusEvent.HasDelegate)
            {
                await OnFocusEvent.InvokeAsync(e);
            }
        }

        private async Task HandleBlur(FocusEventArgs e)
        {
            Focused = false;
            if (OnBlurEvent.HasDelegate)
            {
                await OnBlurEvent.InvokeAsync(e);
            }
        }

        /// <summary>
        /// A null e.Value becomes a null newValue. Comparing with the current Value first means
        /// ValueChanged fires only on a real change.
        /// </summary>
        private async Task OnInputChanged(ChangeEventArgs e)
        {
            var newValue = e.Value?.ToString();
            if (Value != newValue)
            {
                Value = newValue;
                await ValueChanged.InvokeAsync(newValue);
            }
        }

        /// <summary>
        /// Sets the local Value so the field empties at once, even before the parent passes back a
        /// new Value.
        /// </summary>
        private async Task ClearInput()
        {
            Value = string.Empty;
            await ValueChanged.InvokeAsync(Value);
        }

        private void OnFocus(FocusEventArgs e)
        {
        }
    }
}
