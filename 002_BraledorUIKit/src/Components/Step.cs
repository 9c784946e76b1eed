/*
 * Renders one entry of a step header row: a left connector line, a state indicator, a right
 * connector line and the title, then a middle line that spans the gap to the next step, followed
 * by an inline style block. During initialization the step registers with the cascaded StepSet.
 * The set then assigns IsComplete, IsFirstStep and IsLastStep. Each render reads those flags and
 * checks whether the set's ActiveStep is this instance. The step's ChildContent is not drawn here;
 * StepSet renders it in its content area while this step is active.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace Braledor.UIKit.Components
{
    public class Step : ComponentBase
    {
        /// <summary>
        /// Fixed markup placed inside the indicator for a step that is complete but not active. It
        /// is inserted verbatim through AddMarkupContent, so the renderer treats it as a single
        /// block rather than diffing it element by element.
        /// </summary>
        private const string CompleteIndicatorMarkup =
            "<div class=\"complete-indicator\"><svg style=\"display:block;\" viewBox=\"0 0 8 7\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M7.46852 0.414346C7.79197 0.673103 7.84441 1.14507 7.58565 1.46852L4.15708 5.75423C4.0312 5.91159 3.84729 6.01167 3.6468 6.03191C3.44631 6.05216 3.2461 5.99088 3.09129 5.86188L0.519865 3.71902C0.201658 3.45385 0.158665 2.98092 0.423838 2.66272C0.689011 2.34451 1.16193 2.30152 1.48014 2.56669L3.46377 4.21971L6.41435 0.531476C6.67311 0.208029 7.14508 0.155588 7.46852 0.414346Z\" fill=\"white\"></path></svg></div>";

        /// <summary>
        /// Emitted at the end of every Step render, so each step instance adds its own copy of
        /// these rules. The active and inactive progress-line classes chosen during the render get
        /// their colors here.
        /// </summary>
        private const string StyleMarkup =
            "<style>\r\n\r\n    .step {\r\n        width: 48px;\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        gap: 8px;\r\n    }\r\n\r\n    .step-container {\r\n        align-self: stretch;\r\n        display: flex;\r\n        justify-content: center;\r\n        align-items: center;\r\n        gap: 6px;\r\n        width: 100%;\r\n    }\r\n\r\n    .step-indicator {\r\n        display: flex;\r\n        justify-content: center;\r\n        align-items: center;\r\n        position: relative;\r\n        z-index: 1;\r\n        width: 12px;\r\n        height: 12px;\r\n    }\r\n\r\n        .step-indicator.complete {\r\n            width: 12px;\r\n            height: 12px;\r\n            background: var(--Stepper-stepper-inprogress, #141414);\r\n            border-radius: 9999px;\r\n            position: relative;\r\n            display: flex;\r\n            justify-content: center;\r\n            align-items: center;\r\n        }\r\n\r\n    .complete-indicator {\r\n        position: absolute;\r\n        width: 7.5px;\r\n        height: 5.786px;\r\n        right: 2.25px;\r\n        bottom: 2.964px;\r\n    }\r\n\r\n    .step-name.no-trim {\r\n        white-space: normal;\r\n        overflow: visible;\r\n        text-overflow: clip;\r\n        text-transform: uppercase;\r\n        user-select: none;\r\n    }\r\n\r\n    .progress-line-container {\r\n        flex: 1 1 0;\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        justify-content: center;\r\n        height: 2px;\r\n    }\r\n\r\n        .progress-line-container.begin {\r\n            justify-content: flex-start;\r\n        }\r\n\r\n        .progress-line-container.end {\r\n            justify-content: flex-end;\r\n        }\r\n\r\n    .progress-middle-container {\r\n        flex: 1 1 0;\r\n        padding-top: 5px;\r\n        padding-bottom: 29px;\r\n        display: flex;\r\n        align-items: center;\r\n    }\r\n\r\n    .progress-line {\r\n        height: 2px;\r\n        width: 100%;\r\n    }\r\n\r\n        .progress-line.begin {\r\n            border-top-left-radius: 2px;\r\n            border-bottom-left-radius: 2px;\r\n        }\r\n\r\n        .progress-line.middle {\r\n            flex: 1 1 0;\r\n        }\r\n\r\n        .progress-line.end {\r\n            border-top-right-radius: 2px;\r\n            border-bottom-right-radius: 2px;\r\n        }\r\n\r\n        .progress-line.active {\r\n            background: var(--Stepper-stepper-inprogress, #141414);\r\n        }\r\n\r\n        .progress-line.inactive {\r\n            background: var(--Stepper-stepper-disabled, #E5E5E5);\r\n        }\r\n\r\n</style>";

        /// <summary>
        /// Supplied by an enclosing StepSet. When it is null, the step never registers, isActive is
        /// always false, and the step renders as an inactive one.
        /// </summary>
        [CascadingParameter]
        public StepSet? ContainerStepSet { get; set; }
        /// <summary>
        /// These three flags are not parameters. StepSet.UpdateStepStates overwrites them from list
        /// position whenever a step registers or the active step changes.
        /// </summary>
        public bool IsComplete { get; set; }
        public bool IsFirstStep { get; set; }
        public bool IsLastStep { get; set; }

        [Parameter]
        public string Title { get; set; } = string.Empty;

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public bool NextEnabled { get; set; } = true;

        [Parameter]
        public Func<bool>? IsNextDisabledFunc { get; set; }

        [Parameter]
        public Func<bool>? IsBackDisabledFunc { get; set; }

        /// <summary>
        /// Each read invokes the delegate again, so the value reflects current state rather than a
        /// cached one. Without a delegate, both properties report false.
        /// </summary>
        public bool IsNextDisabled => IsNextDisabledFunc?.Invoke() ?? false;
        public bool IsBackDisabled => IsBackDisabledFunc?.Invoke() ?? false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This is a reference comparison with the set's active step. It is false when there is
            // no set, because the null-conditional yields null.
            var isActive = ContainerStepSet?.ActiveStep == this;

            // Sequence numbers are fixed per source position, and each conditional branch keeps
            // its own numbers, so the renderer's diff can match elements across renders whichever
            // branch ran.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "step");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "step-container");

            // The left connector is drawn for every step except the first. It is lit once the step
            // has been reached, meaning it is active or complete. Example: with three steps and
            // index 1 active, step 1's left line is active, step 2's is inactive, and step 0 has
            // none.
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "progress-line-container end");
            if (!IsFirstStep)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "progress-line end " + (isActive || IsComplete ? "active" : "inactive"));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n\r\n        ");

            builder.OpenElement(9, "div");
            // In the class name, "complete" takes precedence over "active", but the branch below
            // still gives an active step the ring rather than the completion markup.
            builder.AddAttribute(10, "class", "step-indicator " + (IsComplete ? "complete" : isActive ? "active" : "inactive"));
            // A completed, non-active step shows the fixed completion markup. Every other case
            // draws the 12x12 ring, whose fill separates active (#141414) from inactive (#E5E5E5).
            if (IsComplete && !isActive)
            {
                builder.AddMarkupContent(11, CompleteIndicatorMarkup);
            }
            else
            {
                builder.OpenElement(12, "svg");
                builder.AddAttribute(13, "width", "12");
                builder.AddAttribute(14, "height", "12");
                builder.AddAttribute(15, "viewBox", "0 0 12 12");
                builder.AddAttribute(16, "fill", "none");
                builder.AddAttribute(17, "xmlns", "http://www.w3.org/2000/svg");
                builder.OpenElement(18, "path");
                builder.AddAttribute(19, "fill-rule", "evenodd");
                builder.AddAttribute(20, "clip-rule", "evenodd");
                builder.AddAttribute(21, "d", "M6 8C7.10457 8 8 7.10457 8 6C8 4.89543 7.10457 4 6 4C4.89543 4 4 4.89543 4 6C4 7.10457 4.89543 8 6 8ZM6 12C9.31371 12 12 9.31371 12 6C12 2.68629 9.31371 0 6 0C2.68629 0 0 2.68629 0 6C0 9.31371 2.68629 12 6 12Z");
                builder.AddAttribute(22, "fill", isActive ? "#141414" : "#E5E5E5");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n\r\n        ");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "progress-line-container begin");
            // The right connector is omitted on the last step and is lit only once this step is
            // complete. In the three-step example, step 0's right line is active while step 1's is
            // inactive.
            if (!IsLastStep)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "progress-line begin " + (IsComplete ? "active" : "inactive"));
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n    ");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "step-name no-trim subtitle4");
            builder.AddContent(31, Title);
            builder.CloseElement();

            builder.CloseElement();

            // This is emitted after the outer step div has closed, so it becomes a sibling that
            // fills the space before the next step. It follows the same complete-only rule and is
            // skipped after the last step.
            if (!IsLastStep)
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "progress-middle-container");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "progress-line middle " + (IsComplete ? "active" : "inactive"));
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.AddMarkupContent(36, StyleMarkup);
        }

        protected override void OnInitialized()
        {
            // Registering here means the step's list index follows the order in which steps
            // initialize. That index drives the first, last and complete flags.
            ContainerStepSet?.AddStep(this);
        }

        /// <summary>
        /// Asks the set to make this step active, which does nothing there if it already is, then
        /// re-renders this step.
        /// </summary>
        private void ActivateStep()
        {
            ContainerStepSet?.SetActiveStep(this);
            StateHasChanged();
        }

        private void HandleKeyDown(KeyboardEventArgs e)
        {
            // Enter, or a Key value of a single space, activates the step.
            if (e.Key == "Enter" || e.Key == " ")
            {
                ActivateStep();
            }
        }
    }
}
