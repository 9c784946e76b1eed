/*
 * Draws a skeleton row of pulsing grey blocks shaped like a list row. For Multiple it draws a
 * small square and a bar, for Single a round dot and a bar, and otherwise a single shorter bar.
 * ListItem renders it while its label, help text and disabled state are still loading, and passes
 * its selection mode and its pixel height as a CSS length. The height reaches the element twice:
 * once as an inline style and once inside the class rule.
 */
using Microsoft.AspNetCore.Components;
using Braledor.UIKit.Organisms;
using System;
using System.Linq;

namespace Braledor.UIKit.Components
{
    public class ListItemPlaceholder : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement((0), "div");
            __builder.AddAttribute((1), "class", "list-item-placeholder");
            __builder.AddAttribute((2), "style", ((string)(GetHeightStyle())));
            // Each selector shape pairs with its own description class, checkbox-description or
            // radio-description, so the bar's top and left margins differ per mode.
            if(SelectionMode == global::Braledor.UIKit.Organisms.SelectionMode.Multiple)
            {__builder.AddMarkupContent((3), "<div class=\"list-item-placeholder-selector checkbox-placeholder\"></div>\r\n        <div class=\"list-item-placeholder-description checkbox-description\"></div>");
            }
            else if (SelectionMode == global::Braledor.UIKit.Organisms.SelectionMode.Single)
            {
                __builder.AddMarkupContent((4), "<div class=\"list-item-placeholder-selector radio-placeholder\"></div>\r\n        <div class=\"list-item-placeholder-description radio-description\"></div>");
            }
            else
            {
                // With no selector the bar spans 80% of the width, and its inline margins override
                // the shared left margin from the description rule.
                __builder.AddMarkupContent((5), "<div class=\"list-item-placeholder-description\" style=\"margin-left:0; margin-top:8px; width: 80%;\"></div>");
            }

            __builder.CloseElement();
            __builder.AddMarkupContent((6), "\r\n\r\n\r\n");
            __builder.OpenElement((7), "style");
            __builder.AddMarkupContent((8), "\r\n    .list-item-placeholder {\r\n        display: flex;\r\n        gap: 8px;\r\n        flex-direction: row;\r\n        width: 100%;\r\n        height: ");
            // ItemHeight is written exactly as given, so it must already carry a unit; ListItem
            // turns an ItemHeight of 40 into "40px".
            __builder.AddContent((9), ItemHeight);
            __builder.AddMarkupContent((10), ";\r\n        box-sizing: border-box;\r\n    }\r\n\r\n    .list-item-placeholder-selector {\r\n        background: #E5E5E5;\r\n        animation: placeholder-bg-animate 2000ms infinite;\r\n    }\r\n\r\n    .checkbox-placeholder {\r\n        flex-shrink: 0;\r\n        width: 19px;\r\n        height: 19px;\r\n        margin-top: 3px;\r\n        margin-left: 3px;\r\n        border-radius: 4px;\r\n    }\r\n\r\n    .radio-placeholder {\r\n        flex-shrink: 0;\r\n        width: 20px;\r\n        height: 20px;\r\n        margin-top: 2px;\r\n        margin-left: 2px;\r\n        border-radius: 50%;\r\n    }\r\n\r\n    .list-item-placeholder-description {\r\n        margin-right: 24px;\r\n        flex: 1 1 0%;\r\n        min-width: 0;\r\n        height: 12px;\r\n        border-radius: 17.5px;\r\n        background: #E5E5E5;\r\n        animation: placeholder-bg-animate 2000ms infinite;\r\n        margin-left: 3px;\r\n    }\r\n\r\n    .checkbox-description {\r\n        margin-top: 7px;\r\n        margin-left: 3px;\r\n    }\r\n\r\n    .radio-description {\r\n        margin-top: 6px;\r\n        margin-left: 2px;\r\n    }\r\n\r\n    ");
            // The keyframes cycle the block backgrounds from light grey to a slightly darker grey
            // and back every 2000ms, which gives the pulsing effect.
            __builder.AddContent((11), "@keyframes placeholder-bg-animate{0% {background-color: #E5E5E5;}50% {background-color: #D4D4D4;}100% {background-color: #E5E5E5;}}");
            __builder.CloseElement();
        }
        [Parameter]
        public global::Braledor.UIKit.Organisms.SelectionMode SelectionMode { get; set; } = global::Braledor.UIKit.Organisms.SelectionMode.None;
        [Parameter]
        public string ItemHeight { get; set; }

        /// <summary>
        /// Returns null for a null or blank height, so Blazor leaves the style attribute off;
        /// "40px" gives "height: 40px;".
        /// </summary>
        private string GetHeightStyle()
        {
            if (string.IsNullOrWhiteSpace(ItemHeight))
                return null;

            return $"height: {ItemHeight};";
        }
    }
}
