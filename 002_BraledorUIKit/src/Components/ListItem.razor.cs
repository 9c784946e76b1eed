using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Braledor.UIKit.Organisms;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Braledor.UIKit.Components
{
    ///<summary>
    /// A flexible list item component that supports single selection via RadioButton, multiple selection via Checkbox, or single non-interactive display.
    /// It handles asynchronous fetching of text content via delegates, Enabled state, accessibility attributes, and mouse/keyboard events.
    /// You must add an @key attribute in whatever Razor template you use!
    ///</summary>    
    public class ListItem<TItem> : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (!_loaded)
            {
                __builder.OpenComponent<global::Braledor.UIKit.Components.ListItemPlaceholder>((0));
                __builder.AddComponentParameter((1), "SelectionMode", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Braledor.UIKit.Organisms.SelectionMode>(SelectionMode)) ));
                __builder.AddComponentParameter((2), "ItemHeight", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(ItemHeight.ToString()+"px")) ));
            __builder.CloseComponent();
            }
            else
            {
            __builder.OpenElement((3), "div");
            __builder.AddAttribute((4), "class", "list-item " + GetItemClass());
            __builder.AddAttribute((5), "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClick));
            __builder.AddAttribute((6), "onkeydown", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, OnKeyDown));
            __builder.AddAttribute((7), "tabindex", IsSelectable ? "0" : "-1");
            __builder.AddAttribute((8), "role", SelectionMode == global::Braledor.UIKit.Organisms.SelectionMode.None ? "listitem"
                    : SelectionMode == global::Braledor.UIKit.Organisms.SelectionMode.Single ? "option"
                    : "checkbox");
            __builder.AddAttribute((9), "aria-selected", IsSelected.ToString().ToLower());
            if (SelectionMode == global::Braledor.UIKit.Organisms.SelectionMode.Multiple)
            {
                __builder.OpenComponent<global::Braledor.UIKit.Components.Checkbox>((10));
                __builder.AddComponentParameter((11), "State", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Braledor.UIKit.Components.Checkbox.CheckboxState>(IsSelected? global::Braledor.UIKit.Components.Checkbox.CheckboxState.Checked : global::Braledor.UIKit.Components.Checkbox.CheckboxState.Unchecked)) ));
                __builder.AddComponentParameter((12), "Disabled", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_isDisabled)) ));
                __builder.AddComponentParameter((13), "Label", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(DisplayLabel)) ));
                __builder.AddComponentParameter((14), "HelpText", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_helpText)) ));
                __builder.AddComponentParameter((15), "PointerEventsNone", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)) ));
            __builder.CloseComponent();
            }
            else if (SelectionMode == global::Braledor.UIKit.Organisms.SelectionMode.Single)
            {
                __builder.OpenComponent<global::Braledor.UIKit.Components.RadioButton>((16));
                __builder.AddComponentParameter((17), "Checked", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(IsSelected)) ));
                __builder.AddComponentParameter((18), "Disabled", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_isDisabled)) ));
                __builder.AddComponentParameter((19), "Label", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(DisplayLabel)) ));
                __builder.AddComponentParameter((20), "HelpText", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_helpText)) ));
                __builder.AddComponentParameter((21), "PointerEventsNone", ((object)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true)) ));
            __builder.CloseComponent();
            }
            if (ItemTemplate != null)
            {
                __builder.AddContent((22), ItemTemplate(Item));
            }
            else if(SelectionMode == global::Braledor.UIKit.Organisms.SelectionMode.None)
            {
                __builder.OpenElement((23), "span");
                __builder.AddAttribute((24), "class", "list-item-text");
                __builder.AddContent((25), Item?.ToString());
                __builder.CloseElement();
            }
            __builder.CloseElement();
            }
            __builder.OpenElement((26), "style");
            __builder.AddMarkupContent((27), "\r\n    .list-container {\r\n        overflow: auto;\r\n        height: 100%;\r\n        width: 100%;\r\n    }\r\n\r\n    .list-item {\r\n        width: 100%;\r\n        cursor: pointer;\r\n        border-radius: 4px;\r\n    }\r\n\r\n        .list-item.disabled {\r\n            cursor: not-allowed;\r\n        }\r\n\r\n    .list-item-text {\r\n        flex: 1;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        white-space: nowrap;\r\n    }\r\n\r\n    .list-item {\r\n        height: ");
            __builder.AddContent((28), ItemHeight.ToString() + "px");
            __builder.AddMarkupContent((29), ";\r\n        box-sizing: border-box;\r\n    }\r\n");
            __builder.CloseElement();
        }

        /// <summary>
        /// The item data.
        /// </summary>
        [Parameter]
        public TItem Item { get; set; }

        /// <summary>
        /// The selection mode: none, single, or multiple.
        /// </summary>
        [Parameter]
        public SelectionMode SelectionMode { get; set; }

        /// <summary>
        /// The height of the Item in pixels. If you change ListSize then set this value appropriately.
        /// </summary>
        [Parameter]
        public int ItemHeight { get; set; }

        /// <summary>
        /// Optional custom template for full rendering.
        /// </summary>
        [Parameter]
        public RenderFragment<TItem> ItemTemplate { get; set; }

        /// <summary>
        /// Whether the item is selected.
        /// </summary>
        [Parameter]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Whether the item can be selected
        /// </summary>
        [Parameter]
        public bool IsSelectable { get; set; }


        /// <summary>
        /// Callback when clicked.
        /// </summary>
        [Parameter]
        public EventCallback OnClick { get; set; }

        /// <summary>
        /// Callback when a key is pressed.
        /// </summary>
        [Parameter]
        public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

        /// <summary>
        /// Async delegate to get the label for the item. Will override the ToString() of the item if set.
        /// </summary>
        [Parameter]
        public Func<TItem, Task<string>> GetLabelAsync { get; set; }

        /// <summary>
        /// Async delegate to get the help text for the item.
        /// </summary>
        [Parameter]
        public Func<TItem, Task<string>> GetHelpTextAsync { get; set; }

        /// <summary>
        /// Async delegate to get the enabled state for the item.
        /// </summary>
        [Parameter]
        public Func<TItem, Task<bool>> GetDisabledAsync { get; set; }

        // Display label: if custom is empty, fall back to ToString()
        private string _label = "";
        private string _helpText = "";
        private string DisplayLabel => string.IsNullOrWhiteSpace(_label) ? Item?.ToString() : _label;
        private bool _isDisabled;
        private bool _loaded = false;

        /// <summary>
        /// Invokes the async delegates to have all data items fetched before switching from the placeholder to the item.
        /// </summary>
        private int _parameterSetToken = 0;
        protected override async Task OnParametersSetAsync()
        {
            _loaded = false;
            int currentToken = ++_parameterSetToken;

            var labelTask = GetLabelAsync?.Invoke(Item) ?? Task.FromResult<string>(null);
            var helpTextTask = GetHelpTextAsync?.Invoke(Item) ?? Task.FromResult<string>(null);
            var disabledTask = GetDisabledAsync?.Invoke(Item) ?? Task.FromResult<bool>(false);

            await Task.WhenAll(labelTask, helpTextTask, disabledTask);

            if (currentToken == _parameterSetToken)
            {
                _label = labelTask.Result;
                _helpText = helpTextTask.Result;

                _isDisabled = disabledTask.Result;

                _loaded = true;
                StateHasChanged();
            }
        }

        private string GetItemClass()
        {
            var baseClass = "";
            if (IsSelected)
                baseClass += " selected";
            if (_isDisabled)
                baseClass += " disabled";
            return baseClass;
        }
    }
}
