/*
 * Renders four of the kit's components outside any browser and prints each one's HTML under its
 * type name. HtmlRenderer needs a service provider and a logger factory, so a minimal provider is
 * built with logging only.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Braledor.UIKit.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

// Renders a few of the kit's components with parameters and prints their HTML.
var services = new ServiceCollection().AddLogging().BuildServiceProvider();
// await using disposes the renderer when the top-level program ends.
await using var renderer = new HtmlRenderer(services, services.GetRequiredService<ILoggerFactory>());

// Rendering has to run on the renderer's dispatcher, so the render and the ToHtmlString call are
// wrapped in InvokeAsync. The dictionary keys must match the component's parameter names.
async Task Print<T>(Dictionary<string, object> parameters) where T : IComponent
{
    var html = await renderer.Dispatcher.InvokeAsync(async () =>
        (await renderer.RenderComponentAsync<T>(ParameterView.FromDictionary(parameters))).ToHtmlString());
    Console.WriteLine($"--- {typeof(T).Name} ---\n{html}\n");
}

await Print<Button>(new() { ["Text"] = "Save", ["Type"] = Button.ButtonType.Outline });
await Print<Checkbox>(new() { ["Label"] = "Include doors", ["State"] = Checkbox.CheckboxState.Checked });
await Print<Alert>(new()
{
    ["Show"] = true,
    ["Title"] = "Upload finished",
    ["Buttons"] = new List<Alert.AlertButton> { new() { Text = "OK", Action = () => Task.CompletedTask } }
});
// An empty dictionary renders the component with its default parameters.
await Print<Divider>(new());
