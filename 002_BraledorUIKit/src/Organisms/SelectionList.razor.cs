/*
 * Shows a titled, virtualized list inside a Frame and keeps a selection of its items in single,
 * multiple or no-selection mode. Items come either from the Items collection or from an
 * ItemProvider delegate, which stays wrapped until its first fetch completes so placeholder rows
 * can show in the meantime. A click, or Enter or Space on a row, passes the disabled check, raises
 * ItemClicked and then toggles the item in SelectedItems. SelectedItemsChanged fires for those
 * toggles and also for direct edits of SelectedItems, through a CollectionChanged subscription.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Braledor.UIKit.Components;
using CheckboxState = Braledor.UIKit.Components.Checkbox.CheckboxState;

namespace Braledor.UIKit.Organisms;

public class SelectionList<TItem> : ComponentBase, IDisposable
{
    [Parameter]
    public SelectionMode SelectionMode { get; set; } = SelectionMode.Multiple;

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public ICollection<TItem>? Items { get; set; }

    [Parameter]
    public RenderFragment<TItem>? ItemTemplate { get; set; }

    [Parameter]
    public EventCallback<IEnumerable<TItem>> SelectedItemsChanged { get; set; }

    [Parameter]
    public EventCallback<TItem> ItemClicked { get; set; }

    [Parameter]
    public ObservableCollection<TItem> SelectedItems { get; set; } = new();

    [Parameter]
    public Func<TItem, bool>? ItemSelectedSelector { get; set; }

    [Parameter]
    public int ItemHeight { get; set; } = 24;

    [Parameter]
    public Func<TItem, string>? GetLabel { get; set; }

    [Parameter]
    public Func<TItem, string>? GetHelpText { get; set; }

    [Parameter]
    public Func<TItem, bool>? GetDisabled { get; set; }

    [Parameter]
    public Func<TItem, Task<string>>? GetLabelAsync { get; set; }

    [Parameter]
    public Func<TItem, Task<string>>? GetHelpTextAsync { get; set; }

    [Parameter]
    public Func<TItem, Task<bool>>? GetDisabledAsync { get; set; }

    [Parameter]
    public int OverscanCount { get; set; } = 10;

    [Parameter]
    public RenderFragment? EmptyContent { get; set; }

    [Parameter]
    public string? EmptyMessage { get; set; }

    [Parameter]
    public int EmptyPlaceholderNumber { get; set; } = 6;

    [Parameter]
    public ItemsProviderDelegate<TItem>? ItemProvider { get; set; }

    /// <summary>
    /// Set once, after the first ItemProvider call returns, and never reset.
    /// </summary>
    private bool _itemProviderFirstCallCompleted;
    /// <summary>
    /// True as soon as an Items collection is given, so the loading block and the provider wrapper
    /// apply only to the provider-driven case.
    /// </summary>
    private bool ItemsInfoLoaded => Items is not null || _itemProviderFirstCallCompleted;
    /// <summary>
    /// The collection that currently holds the handler, kept so the handler can be detached when
    /// the parameter changes or the component is disposed.
    /// </summary>
    private ObservableCollection<TItem>? _prevSelectedItems;
    /// <summary>
    /// True while ToggleItemSelection edits SelectedItems, so the CollectionChanged handler ignores
    /// those edits and SelectedItemsChanged fires only once, from the toggle itself.
    /// </summary>
    private bool _updatingSelection;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "list-container");
        __builder.OpenComponent<Frame>(2);
        __builder.AddComponentParameter(3, "Header", Title);
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // Until the provider's first fetch returns, the empty-content block is drawn above the
            // Virtualize component. Virtualize itself is still rendered, because its request is
            // what completes the first fetch.
            if (!ItemsInfoLoaded && ItemProvider != null)
            {
                __builder2.AddMarkupContent(5, "<div class=\"empty-div-for-gap\"></div>\r\n            ");
                __builder2.OpenComponent<EmptyContent<TItem>>(6);
                __builder2.AddComponentParameter(7, "ChildContent", this.EmptyContent);
                __builder2.AddComponentParameter(8, "EmptyMessage", EmptyMessage);
                __builder2.AddComponentParameter(9, "EmptyPlaceholderNumber", EmptyPlaceholderNumber);
                __builder2.AddComponentParameter(10, "SelectionMode", this.SelectionMode);
                // ItemHeight becomes a CSS length here, so 24 turns into "24px". Virtualize gets
                // 24f as its ItemSize, and ListItem gets the raw int 24.
                __builder2.AddComponentParameter(11, "ItemHeight", ItemHeight.ToString() + "px");
                __builder2.CloseComponent();
            }
            __builder2.OpenComponent<Virtualize<TItem>>(12);
            __builder2.AddComponentParameter(13, "Items", Items);
            // Before the first fetch completes, the wrapper is passed so it can set the loaded
            // flag; after that, the caller's delegate is passed directly. If Items is set,
            // ItemProvider is passed even when it is null.
            __builder2.AddComponentParameter(14, "ItemsProvider", ItemsInfoLoaded ? ItemProvider : new ItemsProviderDelegate<TItem>(WrappedItemProvider));
            __builder2.AddComponentParameter(15, "ItemSize", (float)ItemHeight);
            __builder2.AddComponentParameter(16, "OverscanCount", OverscanCount);
            __builder2.AddAttribute(17, "ItemContent", (RenderFragment<TItem>)(item => __builder3 =>
            {
                __builder3.OpenComponent<ListItem<TItem>>(18);
                __builder3.AddComponentParameter(19, "Item", item);
                __builder3.AddComponentParameter(20, "SelectionMode", this.SelectionMode);
                __builder3.AddComponentParameter(21, "ItemHeight", ItemHeight);
                __builder3.AddComponentParameter(22, "ItemTemplate", ItemTemplate);
                __builder3.AddComponentParameter(23, "IsSelected", IsItemSelected(item));
                __builder3.AddComponentParameter(24, "IsSelectable", IsItemSelectable(item));
                __builder3.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create(this, () => OnItemClick(item)));
                __builder3.AddComponentParameter(26, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => OnItemKeyDown(e, item)));
                // These lookups prefer the async callbacks and fall back to the synchronous ones,
                // so a caller may supply either form.
                __builder3.AddComponentParameter(27, "GetLabelAsync", new Func<TItem, Task<string?>>(GetItemLabelAsync));
                __builder3.AddComponentParameter(28, "GetHelpTextAsync", new Func<TItem, Task<string?>>(GetItemHelpTextAsync));
                __builder3.AddComponentParameter(29, "GetDisabledAsync", new Func<TItem, Task<bool>>(GetItemDisabledAsync));
                __builder3.CloseComponent();
            }));
            __builder2.AddAttribute(30, "EmptyContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<EmptyContent<TItem>>(31);
                __builder3.AddComponentParameter(32, "ChildContent", this.EmptyContent);
                __builder3.AddComponentParameter(33, "EmptyMessage", EmptyMessage);
                __builder3.AddComponentParameter(34, "EmptyPlaceholderNumber", EmptyPlaceholderNumber);
                __builder3.AddComponentParameter(35, "SelectionMode", this.SelectionMode);
                __builder3.AddComponentParameter(36, "ItemHeight", ItemHeight.ToString() + "px");
                __builder3.CloseComponent();
            }));
            __builder2.AddAttribute(37, "Placeholder", (RenderFragment<PlaceholderContext>)(context => __builder3 =>
            {
                __builder3.OpenComponent<ListItemPlaceholder>(38);
                __builder3.AddComponentParameter(39, "SelectionMode", this.SelectionMode);
                __builder3.AddComponentParameter(40, "ItemHeight", ItemHeight.ToString() + "px");
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(41, "\r\n\r\n\r\n");
        __builder.AddMarkupContent(42, "<style>\r\n    .list-container {\r\n        overflow: auto;\r\n        height: 100%;\r\n        width: 100%;\r\n        min-height: 0px;\r\n    }\r\n</style>");
    }

    /// <summary>
    /// Calls the caller's provider. On the first return it marks the data as loaded and calls
    /// StateHasChanged, so the next render drops the loading block and passes ItemProvider
    /// directly. If the provider throws, the flag stays unset.
    /// </summary>
    private async ValueTask<ItemsProviderResult<TItem>> WrappedItemProvider(ItemsProviderRequest request)
    {
        if (ItemProvider is null)
        {
            return new ItemsProviderResult<TItem>(Array.Empty<TItem>(), 0);
        }

        var result = await ItemProvider(request);

        if (!_itemProviderFirstCallCompleted)
        {
            _itemProviderFirstCallCompleted = true;
            StateHasChanged();
        }

        return result;
    }

    /// <summary>
    /// When a selector is given, it alone decides selection and SelectedItems is not consulted.
    /// Otherwise Contains uses the default equality for TItem.
    /// </summary>
    private bool IsItemSelected(TItem item)
    {
        if (ItemSelectedSelector is not null)
        {
            return ItemSelectedSelector(item);
        }
        return SelectedItems.Contains(item);
    }

    private bool IsItemSelectable(TItem item) =>
        GetDisabled is null || !GetDisabled(item);

    private CheckboxState GetCheckboxState(TItem item) =>
        IsItemSelected(item) ? CheckboxState.Checked : CheckboxState.Unchecked;

    private async Task<string?> GetItemLabelAsync(TItem item)
    {
        if (GetLabelAsync is not null) return await GetLabelAsync(item);
        if (GetLabel is not null) return GetLabel(item);
        return null;
    }

    private async Task<string?> GetItemHelpTextAsync(TItem item)
    {
        if (GetHelpTextAsync is not null) return await GetHelpTextAsync(item);
        if (GetHelpText is not null) return GetHelpText(item);
        return null;
    }

    private async Task<bool> GetItemDisabledAsync(TItem item)
    {
        if (GetDisabledAsync is not null) return await GetDisabledAsync(item);
        return GetDisabled is not null && GetDisabled(item);
    }

    /// <summary>
    /// A disabled item raises nothing. ItemClicked fires before any selection change, so it also
    /// fires in None mode.
    /// </summary>
    private async Task OnItemClick(TItem item)
    {
        if (await GetItemDisabledAsync(item))
        {
            return;
        }
        await ItemClicked.InvokeAsync(item);
        if (SelectionMode == SelectionMode.None)
        {
            return;
        }
        await ToggleItemSelection(item);
    }

    private async Task OnItemKeyDown(KeyboardEventArgs args, TItem item)
    {
        if (args.Key == "Enter" || args.Key == " ")
        {
            await OnItemClick(item);
        }
    }

    private async Task ToggleItemSelection(TItem item)
    {
        // In Single mode, clicking the item that is already selected leaves it selected. Selecting
        // any other item first clears the collection, so at most one item remains.
        if (SelectionMode == SelectionMode.Single)
        {
            if (!IsItemSelected(item))
            {
                _updatingSelection = true;
                SelectedItems.Clear();
                SelectedItems.Add(item);
                _updatingSelection = false;
                await SelectedItemsChanged.InvokeAsync(SelectedItems);
            }
        }
        else if (SelectionMode == SelectionMode.Multiple)
        {
            // In Multiple mode, IsItemSelected, including any selector, decides whether the item
            // is removed or added.
            _updatingSelection = true;
            if (IsItemSelected(item))
            {
                SelectedItems.Remove(item);
            }
            else
            {
                SelectedItems.Add(item);
            }
            _updatingSelection = false;
            await SelectedItemsChanged.InvokeAsync(SelectedItems);
        }
    }

    private string GetItemClass(TItem item)
    {
        var cssClass = "";
        if (IsItemSelected(item))
        {
            cssClass += " selected";
        }
        if (GetDisabled != null && GetDisabled(item))
        {
            cssClass += " disabled";
        }
        return cssClass;
    }

    /// <summary>
    /// Each parameter update moves the handler from the previously subscribed collection to the
    /// current one. If the same instance is passed again, it is unsubscribed and then resubscribed,
    /// so only one subscription remains.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        if (_prevSelectedItems != null)
        {
            _prevSelectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
        }
        if (SelectedItems != null)
        {
            SelectedItems.CollectionChanged += OnSelectedItemsCollectionChanged;
            _prevSelectedItems = SelectedItems;
        }
    }

    /// <summary>
    /// Handles edits that code outside the toggle makes to SelectedItems, such as a parent adding
    /// or clearing items, and forwards them as SelectedItemsChanged.
    /// </summary>
    private async void OnSelectedItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_updatingSelection)
        {
            return;
        }
        // InvokeAsync runs the callback and the re-render on the component's dispatcher, because
        // the change may come from outside the render flow.
        await InvokeAsync(async () =>
        {
            await SelectedItemsChanged.InvokeAsync(SelectedItems);
            StateHasChanged();
        });
    }

    /// <summary>
    /// Detaches the handler so the collection, which the parent may keep, no longer calls into this
    /// component.
    /// </summary>
    public void Dispose()
    {
        if (_prevSelectedItems != null)
        {
            _prevSelectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
        }
    }
}
