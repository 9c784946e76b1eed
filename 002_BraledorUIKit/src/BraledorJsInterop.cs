/*
 * Wraps a JavaScript module for Blazor callers: the module is imported on the first Prompt or
 * BeforeStartAsync call, reused for later calls, and released on disposal.
 */
using Microsoft.JSInterop;

namespace Braledor.UIKit;

public class BraledorJsInterop : IAsyncDisposable {
    private readonly Lazy<Task<IJSObjectReference>> moduleTask;

    public BraledorJsInterop(IJSRuntime jsRuntime)
    {
        // Lazy holds off the import until first use, and later calls await this same task instead
        // of importing again.
        moduleTask = new (() => jsRuntime.InvokeAsync<IJSObjectReference>("import", 
            "./_content/Braledor.UIKit/braledorJsInterop.js").AsTask());
    }

    public async ValueTask<string> Prompt(string message)
    {
        var module = await moduleTask.Value;
        var result = await module.InvokeAsync<string>("showPrompt", message);
        return result;
    }

    public async ValueTask BeforeStartAsync()
    {
        var module = await moduleTask.Value;
        await module.InvokeVoidAsync("beforeStart");
    }

    public async ValueTask DisposeAsync() {
        // Skips disposal when no method ever ran, so disposing never starts an import.
        if (moduleTask.IsValueCreated) {
            var module = await moduleTask.Value;
            await module.DisposeAsync();
        }
    }
}
