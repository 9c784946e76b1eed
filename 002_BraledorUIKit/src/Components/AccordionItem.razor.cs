/*
 * Renders one generic accordion row whose header, subtitle and disabled flag come from optional
 * async callbacks run against the item each time parameters are set. Expansion and selection are
 * driven both by parent parameters and by clicks or Space/Enter key presses. Expansion is reported
 * through IsExpandedChanged and selection through OnSelectionChanged. The parameter path and the
 * click path share _prevIsSelected and _prevCheckboxState, so a selection change raised by a click
 * is not raised again when the parent passes the same values back.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using static Braledor.UIKit.Components.Checkbox;
using Braledor.UIKit.Organisms;

namespace Braledor.UIKit.Components
{
    public partial class AccordionItem<TItem> : ComponentBase
    {
        // Parameters
        [Parameter]
        public TItem Item { get; set; } = default!;

        [Parameter]
        public SelectionMode SelectionMode { get; set; }

        [Parameter]
        public RenderFragment<TItem>? ItemTemplate { get; set; }

        [Parameter]
        public bool IsSelected { get; set; } = false;

        [Parameter]
        public bool IsSelectable { get; set; } = false;

        [Parameter]
        public Func<TItem, Task<string>>? GetHeaderAsync { get; set; }

        [Parameter]
        public Func<TItem, Task<string>>? GetSubtitleAsync { get; set; }

        [Parameter]
        public Func<TItem, Task<bool>>? GetDisabledAsync { get; set; }

        [Parameter]
        public CheckboxState CheckboxState { get; set; } = CheckboxState.Unchecked;


        [Parameter]
        public bool IsExpanded { get; set; } = false;

        [Parameter]
        public EventCallback<bool> IsExpandedChanged { get; set; }

        [Parameter]
        public EventCallback<AccordionSelectionChangedEventArgs<TItem>> OnSelectionChanged { get; set; }

        [Parameter]
        public bool IsSelectionDisabled { get; set; } = false;

        private string _header = "";

        private string _subtitle = "";

        private bool _isDisabled;
        private bool _loaded = false;
        /// <summary>
        /// Incremented on every parameter set; a run whose captured value no longer matches has
        /// been overtaken by a newer run and discards its results.
        /// </summary>
        private int _parameterSetToken = 0;


        protected override async Task OnParametersSetAsync()
        {
            _loaded = false;
            var currentToken = ++_parameterSetToken;
            // A missing callback yields a null header or subtitle and a not-disabled item, so all
            // three tasks can always be awaited together.
            var headerTask = GetHeaderAsync?.Invoke(Item) ?? Task.FromResult<string>(null);
            var subtitleTask = GetSubtitleAsync?.Invoke(Item) ?? Task.FromResult<string>(null);
            var disabledTask = GetDisabledAsync?.Invoke(Item) ?? Task.FromResult(false);

            await Task.WhenAll(headerTask, subtitleTask, disabledTask);
            // Parameters may change again while the callbacks are awaited; only the latest run may
            // write the fields, so slow older results cannot overwrite newer ones.
            if (currentToken != _parameterSetToken)
                return;


            _header = headerTask.Result;
            _subtitle = subtitleTask.Result;
            _isDisabled = disabledTask.Result;
            _loaded = true;

            // Raises the event only when the parent changed the selection values since the last
            // run or click; e.g. IsSelected going from false to true fires once, while a re-render
            // with the same values does not.
            if (_prevIsSelected != IsSelected || _prevCheckboxState != CheckboxState)
            {
                if (OnSelectionChanged.HasDelegate)
                {
                    var args = new AccordionSelectionChangedEventArgs<TItem>
                    {
                        Item = Item,
                        SelectionMode = SelectionMode,
                        IsSelected = IsSelected,
                        CheckboxState = CheckboxState
                    };
                    await OnSelectionChanged.InvokeAsync(args);
                }
            }
            _prevIsSelected = IsSelected;
            _prevCheckboxState = CheckboxState;

            StateHasChanged();
        }



        // Kode for preventere unødvendig invokering av OnSelectionChanged pga endringer i parametre
        private bool _prevIsSelected;
        private CheckboxState _prevCheckboxState;

        private string GetItemClass()
        {
            // Classes are appended with a leading space, so Checked plus expanded gives " selected
            // expanded"; selection styling follows CheckboxState, not IsSelected.
            var itemClass = "";

            if (CheckboxState == CheckboxState.Checked)
            {
                itemClass += " selected";
            }
            if (_isDisabled) 
            {
                itemClass += " disabled";
            }

            if (IsExpanded)
            {
                itemClass += " expanded";
            }

            return itemClass;
        }

        // Handlers
        private async Task ToggleExpanded()
        {
            if (_isDisabled)
            {
                return;
            }

            // Flips the local copy first, then notifies the parent so a two-way bound IsExpanded
            // stays in step.
            IsExpanded = !IsExpanded;
            await IsExpandedChanged.InvokeAsync(IsExpanded);
        }

        private async Task OnSelectorClicked()
        {
            if (_isDisabled) 
            { 
                return;
            }

            // Endre CheckboxState
            bool newIsSelected = IsSelected;
            CheckboxState newCheckboxState = CheckboxState;

            // Multiple mode toggles on CheckboxState while Single mode toggles on IsSelected; any
            // other mode leaves both values unchanged but still raises the event below.
            if (SelectionMode == SelectionMode.Multiple)
            {
                if (CheckboxState == CheckboxState.Checked)
                {
                    newCheckboxState = CheckboxState.Unchecked;
                    newIsSelected = false;
                }
                else
                {
                    newCheckboxState = CheckboxState.Checked;
                    newIsSelected = true;
                }
            }
            else if (SelectionMode == SelectionMode.Single)
            {
                if (!IsSelected)
                {
                    newIsSelected = true;
                    newCheckboxState = CheckboxState.Checked;
                }
                else
                {
                    newIsSelected = false;
                    newCheckboxState = CheckboxState.Unchecked;
                }
            }

            IsSelected = newIsSelected;
            CheckboxState = newCheckboxState;
            // Recording the new values here means that when the parent passes them back as
            // parameters, OnParametersSetAsync sees no change and does not raise
            // OnSelectionChanged a second time.
            _prevIsSelected = newIsSelected;
            _prevCheckboxState = newCheckboxState;

            if (OnSelectionChanged.HasDelegate)
            {
                var args = new AccordionSelectionChangedEventArgs<TItem>
                {
                    Item = Item,
                    SelectionMode = SelectionMode,
                    IsSelected = newIsSelected,
                    CheckboxState = newCheckboxState
                };
                await OnSelectionChanged.InvokeAsync(args);
            }

            StateHasChanged();
        }

        private async Task SelectorOnKeyDown(KeyboardEventArgs e)
        {
            // Space and Enter act like a click so the selector works from the keyboard.
            if (e.Key == " " || e.Key == "Enter") 
            {
                await OnSelectorClicked();
            }
        }


        private async Task ToggleOnKeyDown(KeyboardEventArgs e)
        {
            if (e.Key == " " || e.Key == "Enter")
            {
                await ToggleExpanded();
            }
        }



        /// <summary>
        /// Payload sent with OnSelectionChanged, carrying the item and the selection values after
        /// the change.
        /// </summary>
        public class AccordionSelectionChangedEventArgs<T>
        {
            public T Item { get; set; } = default!;
            public SelectionMode SelectionMode { get; set; }
            public bool IsSelected { get; set; } = false;
            public CheckboxState CheckboxState { get; set; } = CheckboxState.Unchecked;
        }
    }
}
