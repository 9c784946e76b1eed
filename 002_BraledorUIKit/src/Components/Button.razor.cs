/*
 * Renders one native button whose CSS class comes from Type and UseLongerPadding, with either
 * ChildContent or Text as its content. Mouse clicks and Enter or Space key presses go through
 * private handlers. These drop the event while Disabled and otherwise raise OnClick or OnKeyPress
 * respectively.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;


namespace Braledor.UIKit.Components
{
    public class Button : ComponentBase
    {
        public enum ButtonType
        {
            Primary,
            Outline,
            Ghost,
            Additional
        }

        [Parameter]
        public ButtonType Type { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string? Text { get; set; } // Optional text property

        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        [Parameter]
        public EventCallback<KeyboardEventArgs> OnKeyPress { get; set; }

        [Parameter]
        public bool UseLongerPadding { get; set; } = false;

        /// <summary>
        /// For example, Ghost with UseLongerPadding true gives "button button-ghost button-wide";
        /// Primary and any unmatched value fall to button-primary.
        /// </summary>
        private string ButtonClass => Type switch
        {
            ButtonType.Outline => "button button-outline",
            ButtonType.Ghost => "button button-ghost",
            ButtonType.Additional => "button button-additional",
            _ => "button button-primary"
        } + (UseLongerPadding ? " button-wide" : "");

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", ButtonClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
            builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDown));
            // Blazor omits a false boolean attribute, so disabled appears only when Disabled is
            // true.
            builder.AddAttribute(4, "disabled", Disabled);
            // type="button" keeps the element from submitting an enclosing form.
            builder.AddAttribute(5, "type", "button");

            // Child content wins over the plain text
            if (ChildContent != null)
            {
                builder.AddContent(6, ChildContent);
            }
            else if (!string.IsNullOrEmpty(Text))
            {
                builder.AddContent(7, Text);
            }
            builder.CloseElement();
        }

        private async Task HandleClick(MouseEventArgs e)
        {
            if (!Disabled)
            {
                await OnClick.InvokeAsync(e);
            }
        }

        private async Task HandleKeyDown(KeyboardEventArgs e)
        {
            // Only Enter and the space character pass this check, and they raise OnKeyPress, not
            // OnClick.
            if (!Disabled && (e.Key == "Enter" || e.Key == " "))
            {
                await OnKeyPress.InvokeAsync(e);
            }
        }
    }
}
