/*
 * Hosts a sequence of Step components. It cascades itself to its child content, renders that
 * content in a header, renders the active step's ChildContent in a scrollable area, and appends a
 * style block. Each Step calls AddStep while initializing, and the first one to register becomes
 * active. After a registration or an activation, UpdateStepStates recomputes every step's
 * complete, first and last flags by list index. NavigateToNextStep and NavigateToPreviousStep
 * raise OnNavigating first and stop if a handler marks the args Handled. NavigateToStep skips that
 * event, and SetActiveStep re-renders and raises OnActiveStepChanged only when the step actually
 * changes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace Braledor.UIKit.Components
{
    public class StepSet : ComponentBase
    {
        private const string StyleMarkup =
            "<style>  \r\n    .step-headers {  \r\n        display: flex;  \r\n        height: 68px;  \r\n        padding: 24px 18px 8px 18px;  \r\n        align-items: flex-start;  \r\n        flex-shrink: 0;  \r\n        align-self: stretch;\r\n        width: 100%;\r\n    }  \r\n\r\n    .step-content {  \r\n        width: 100%;\r\n        height: 100%;\r\n        flex-grow: 1;\r\n        display: flex;\r\n        flex-direction: column;\r\n        min-height: 0;\r\n        overflow-y: auto;\r\n    }\r\n\r\n        .step-content::-webkit-scrollbar {\r\n            width: 6px;\r\n            height: 6px;\r\n            border: 0;\r\n        }\r\n\r\n        .step-content::-webkit-scrollbar-thumb {\r\n            border-radius: 8px;\r\n            background: var(--Backgrounds-background-secondary, #262626);\r\n            border: 0;\r\n        }\r\n\r\n        .step-content::-webkit-scrollbar-track {\r\n            border-radius: 8px;\r\n            border: 0;\r\n            background: #D4D4D4;\r\n        }\r\n</style>";

        /// <summary>
        /// Registration order defines each step's index, both for the flag update and for next and
        /// previous navigation.
        /// </summary>
        private List<Step> Steps { get; } = new List<Step>();

        /// <summary>
        /// Assigning this property directly bypasses SetActiveStep, so the step flags are not
        /// recomputed and OnActiveStepChanged is not raised.
        /// </summary>
        public Step? ActiveStep { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public EventCallback<Step> OnActiveStepChanged { get; set; }

        /// <summary>
        /// Event raised before navigation between steps. Allows cancellation.
        /// </summary>
        [Parameter]
        public EventCallback<StepNavigatingEventArgs> OnNavigating { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The cascade lets each child Step find this set through its ContainerStepSet
            // parameter.
            builder.OpenComponent<CascadingValue<StepSet>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(3, "header");
                content.AddAttribute(4, "class", "step-headers");
                content.AddContent(5, ChildContent);
                content.CloseElement();
                content.AddMarkupContent(6, "  \r\n    ");
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "step-content");
                // Only the active step's content renders. A null active step or null content
                // renders nothing.
                content.AddContent(9, ActiveStep?.ChildContent);
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(10, "  \r\n\r\n\r\n");
            builder.AddMarkupContent(11, StyleMarkup);
        }

        public void AddStep(Step step)
        {
            Steps.Add(step);
            // The first step to register becomes active through SetActiveStep, which also raises
            // OnActiveStepChanged. Later registrations keep the active step but rerun the flag
            // update, because Count grew. For example, when a third step registers, the second
            // step loses IsLastStep and the new one gains it.
            if (ActiveStep == null)
            {
                SetActiveStep(step);
            }
            else
            {
                UpdateStepStates(ActiveStep);
                StateHasChanged();
            }
        }

        public void SetActiveStep(Step step)
        {
            // This is a reference comparison. Re-selecting the current step does nothing, so there
            // is no re-render and no callback.
            if (ActiveStep != step)
            {
                ActiveStep = step;
                UpdateStepStates(step);
                StateHasChanged();
                // Raised only after ActiveStep and all step flags are updated, with the new step
                // as the argument.
                OnActiveStepChanged.InvokeAsync(ActiveStep);
            }
        }

        private void UpdateStepStates(Step activeStep)
        {
            // IndexOf returns -1 when the given step is not in the list, and then no step is
            // marked complete. Example: with four steps and index 2 active, steps 0 and 1 are
            // complete while 2 and 3 are not; IsFirstStep is set only on 0 and IsLastStep only on
            // 3.
            int activeIndex = Steps.IndexOf(activeStep);
            for (int i = 0; i < Steps.Count; i++)
            {
                Steps[i].IsComplete = i < activeIndex;
                Steps[i].IsFirstStep = i == 0;
                Steps[i].IsLastStep = i == (Steps.Count - 1);
            }
        }

        /// <summary>
        /// Navigates to the next step with async await pattern and cancellation support.
        /// </summary>
        public async void NavigateToNextStep()
        {
            if (ActiveStep != null)
            {
                var currentIndex = Steps.IndexOf(ActiveStep);
                // TargetIndex is computed without a range check. On the last of three steps it is
                // 3, so handlers can see a target past the end; the bounds check below decides
                // whether a move happens.
                var args = new StepNavigatingEventArgs
                {
                    Step = ActiveStep,
                    Direction = StepNavigationDirection.Next,
                    TargetIndex = currentIndex + 1
                };

                if (OnNavigating.HasDelegate)
                {
                    // Awaited so that a handler can set Handled before the check below reads it.
                    await OnNavigating.InvokeAsync(args);
                }

                if (args.Handled)
                {
                    return; // Navigation was handled/cancelled by an external controller.
                }

                // The lower bound matters when the active step is not in the list. IndexOf then
                // gives -1, and without this bound the set would jump to step 0.
                if (currentIndex >= 0 && currentIndex < Steps.Count - 1)
                {
                    SetActiveStep(Steps[currentIndex + 1]);
                }
            }
        }

        /// <summary>
        /// Navigates to the previous step with async await pattern and cancellation support.
        /// </summary>
        public async void NavigateToPreviousStep()
        {
            if (ActiveStep != null)
            {
                var currentIndex = Steps.IndexOf(ActiveStep);
                // On the first step TargetIndex is -1. Handlers still run, and the check below
                // keeps the first step active.
                var args = new StepNavigatingEventArgs
                {
                    Step = ActiveStep,
                    Direction = StepNavigationDirection.Back,
                    TargetIndex = currentIndex - 1
                };

                if (OnNavigating.HasDelegate)
                {
                    await OnNavigating.InvokeAsync(args);
                }

                if (args.Handled)
                {
                    return;
                }

                // This also covers IndexOf returning -1, so no move happens when the active step
                // is not registered.
                if (currentIndex > 0)
                {
                    SetActiveStep(Steps[currentIndex - 1]);
                }
            }
        }

        /// <summary>
        /// Navigates directly to a specific step by index without triggering navigating events.
        /// </summary>
        public void NavigateToStep(int index)
        {
            // Out-of-range indexes are ignored. OnNavigating is not raised here, but
            // OnActiveStepChanged still is when the step changes.
            if (index >= 0 && index < Steps.Count)
            {
                SetActiveStep(Steps[index]);
            }
        }
    }

    /// <summary>
    /// Direction of navigation between steps.
    /// </summary>
    public enum StepNavigationDirection
    {
        /// <summary>Moving forward to the next step.</summary>
        Next,
        /// <summary>Moving backward to the previous step.</summary>
        Back
    }
}
