/*
 * Renders UIKit Blazor components to static HTML with HtmlRenderer and checks the markup. It
 * covers button classes and disabled state, alert buttons and hidden state, the progress bar width
 * under a comma-decimal culture, the step set headers and the accordion placeholder's selector.
 * Each render gets its own service provider with logging, and that is all the renderer is given.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Braledor.UIKit.Components;
using Braledor.UIKit.Organisms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace SyvoVex.Tests.UIKit
{
    public class UIKitRenderTests
    {
        /// <summary>
        /// Rendering runs on the renderer's dispatcher. Parameters are passed by name, so a
        /// misspelt key fails at render time rather than at compile time.
        /// </summary>
        private static async Task<string> Render<T>(Dictionary<string, object> parameters) where T : IComponent
        {
            var services = new ServiceCollection().AddLogging().BuildServiceProvider();
            // await using disposes the renderer asynchronously once the HTML string has been
            // taken.
            await using var renderer = new HtmlRenderer(services, services.GetRequiredService<ILoggerFactory>());
            return await renderer.Dispatcher.InvokeAsync(async () =>
                (await renderer.RenderComponentAsync<T>(ParameterView.FromDictionary(parameters))).ToHtmlString());
        }

        [Fact]
        public async Task Button_ShowsItsTextTypeAndDisabledState()
        {
            // The Ghost type maps to the button-ghost class, and type="button" keeps the button
            // from submitting a form.
            var html = await Render<Button>(new() { ["Text"] = "Save", ["Disabled"] = true, ["Type"] = Button.ButtonType.Ghost });

            Assert.Equal("<button class=\"button button-ghost\" disabled type=\"button\">Save</button>", html);
            // Without Disabled, the attribute is left out entirely rather than rendered with a
            // false value.
            Assert.DoesNotContain("disabled", await Render<Button>(new() { ["Text"] = "Save" }));
        }

        [Fact]
        public async Task Alert_DisablesButtonsWithoutActionAndWidensShortOnes()
        {
            var html = await Render<Alert>(new()
            {
                ["Show"] = true,
                ["Title"] = "Upload finished",
                ["Buttons"] = new List<Alert.AlertButton>
                {
                    new() { Text = "OK", Action = () => Task.CompletedTask },
                    new() { Text = "Later", Type = Button.ButtonType.Outline }
                }
            });

            Assert.Contains("<h1 class=\"h1\">Upload finished</h1>", html);
            // OK has an action, so it stays enabled, takes the default primary type and gets
            // button-wide.
            Assert.Contains("<button class=\"button button-primary button-wide\" type=\"button\">OK</button>", html);
            // Later has no action, so it is disabled and keeps its outline class without widening.
            Assert.Contains("<button class=\"button button-outline\" disabled type=\"button\">Later</button>", html);
        }

        [Fact]
        public async Task Alert_WithoutButtonsOffersClose_AndHiddenRendersNoDialog()
        {
            // Whitespace around Close is allowed, since the markup may break lines there.
            Assert.Matches(@"<button class=""button button-primary"" type=""button"">\s*Close\s*</button>", await Render<Alert>(new() { ["Show"] = true, ["Title"] = "Note" }));
            // Without Show the alert is hidden, so no dialog element is rendered.
            Assert.DoesNotContain("role=\"dialog\"", await Render<Alert>(new() { ["Title"] = "Note" }));
        }

        [Fact]
        public async Task ProgressBar_WidthIsValidCssInACommaDecimalCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // nb-NO formats 12.5 as 12,5, which is not valid CSS, yet the width must still come
            // out with a dot.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("nb-NO");
            try
            {
                Assert.Contains("style=\"width:12.5%;\"", await Render<ProgressBar>(new() { ["Percent"] = 12.5 }));
            }
            finally
            {
                // Restores the culture so later code on this thread sees the original one.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task StepSet_TakesTheNavigatingHook()
        {
            // A no-op OnNavigating callback checks that the component accepts the parameter and
            // still renders its headers.
            var html = await Render<StepSet>(new() { ["OnNavigating"] = EventCallback.Factory.Create<StepNavigatingEventArgs>(this, _ => { }) });

            Assert.Contains("class=\"step-headers\"", html);
        }

        [Theory]
        [InlineData(SelectionMode.Multiple, "checkbox-placeholder")]
        [InlineData(SelectionMode.Single, "radio-placeholder")]
        [InlineData(SelectionMode.None, "empty-description")]
        public async Task AccordionItemPlaceholder_DrawsTheSelectorOfItsSelectionMode(SelectionMode mode, string expected)
        {
            // No arrow placeholder is requested, so the arrow div must be absent.
            var html = await Render<AccordionItemPlaceholder>(new() { ["SelectionMode"] = mode, ["ShowArrowPlaceholder"] = false });

            // None swaps the selector for a description. Single gives
            // accordion-item-placeholder-selector radio-placeholder, and None gives
            // accordion-item-placeholder-description empty-description.
            Assert.Contains($"class=\"accordion-item-placeholder-{(mode == SelectionMode.None ? "description" : "selector")} {expected}\"", html);
            Assert.DoesNotContain("<div class=\"arrow-placeholder\">", html);
        }
    }
}
