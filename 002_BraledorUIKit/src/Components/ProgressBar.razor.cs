/*
 * Draws a thin progress track. With Percent set, an inner bar fills that share of the width; with
 * Percent null, a 30%-wide segment slides across endlessly. When IsVisible is false, an invisible
 * block with the same 4px height and margin stands in, so the surrounding layout does not jump.
 * IsVisible is not a parameter and changes only through Refresh, called on a component reference.
 */
using Microsoft.AspNetCore.Components;

namespace Braledor.UIKit.Components
{
    /// <summary>
    /// A sleek progress bar component for showing loading progress.
    /// </summary>
    public class ProgressBar : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (IsVisible)
            {
                __builder.OpenElement((0), "div");
                __builder.AddAttribute((1), "class", "progress-bar-outer");
                __builder.AddAttribute((2), "aria-hidden", "true");
                // HasValue, not the number, picks the mode, so a Percent of 0 still draws a
                // determinate, empty bar.
                if (Percent.HasValue)
                {
                    {
                        __builder.OpenElement((3), "div");
                        __builder.AddAttribute((4), "class", "progress-bar-inner");
                        // Invariant culture keeps the decimal point, so 37.5 becomes
                        // "width:37.5%;" rather than "37,5%" under a comma locale. Values are not
                        // clamped: 120 gives 120%, which the outer overflow:hidden clips.
                        __builder.AddAttribute((5), "style", "width:" + $"{Percent.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}%" + ";");
                        __builder.CloseElement();
                    }

                }
                else
                {
                    __builder.AddMarkupContent((6), "<div class=\"progress-bar-inner progress-bar-indeterminate\"></div>");
                }

                __builder.CloseElement();
            }
            else
            {
                // Placeholder: no visible progress bar, but preserves space
                __builder.AddMarkupContent((7), "<div class=\"progress-bar-placeholder\"></div>");
            }

            __builder.OpenElement((8), "style");
            __builder.AddMarkupContent((9), "\r\n.progress-bar-outer {\r\n    width: 100%;\r\n    height: 4px;\r\n    background: #D9D9D9;\r\n    border-radius: 4px;\r\n    overflow: hidden;\r\n    position: relative;\r\n    margin-bottom: 8px;\r\n    display: block;\r\n}\r\n.progress-bar-inner {\r\n    height: 100%;\r\n    background: var(--Extended-Colors-Info-500, #2563EB);\r\n    border-radius: 4px;\r\n    transition: width 0.3s cubic-bezier(.4,0,.2,1);\r\n}\r\n.progress-bar-indeterminate {\r\n    position: absolute;\r\n    left: 0;\r\n    width: 30%;\r\n    min-width: 60px;\r\n    animation: progress-bar-indeterminate-anim 1.2s infinite linear;\r\n}\r\n.progress-bar-placeholder {\r\n    width: 100%;\r\n    height: 4px;\r\n    margin-bottom: 8px;\r\n    /* No background, invisible but preserves space */\r\n}\r\n");
            __builder.AddContent((10), "@keyframes");
            // The segment's left edge runs from -30% to 100% of the track, so it enters from off
            // the left and leaves off the right every 1.2s.
            __builder.AddMarkupContent((11), " progress-bar-indeterminate-anim {\r\n    0% {\r\n        left: -30%;\r\n    }\r\n    50% {\r\n        left: 35%;\r\n    }\r\n    100% {\r\n        left: 100%;\r\n    }\r\n}\r\n");
            __builder.CloseElement();
        }

        /// <summary>
        /// The progress percentage (0-100). If null or undefined, the bar will animate constantly.
        /// </summary>
        [Parameter]
        public double? Percent { get; set; }

        /// <summary>
        /// Whether the progress bar is visible. If false, a placeholder is shown.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Method to trigger appearance/disappearance of the bar.
        /// </summary>
        /// <param name="isRefrshed"></param>
        public void Refresh(bool isRefrshed)
        {
            // Refresh(true) shows the bar and Refresh(false) swaps in the placeholder;
            // StateHasChanged re-renders at once, because no parameter change would trigger a
            // render.
            IsVisible = isRefrshed;
            StateHasChanged();
        }
    }
}
