/*
 * Moves the signing flow to the step whose enum value is one higher, so the enum's declaration
 * order is the step order; Finished, Error and Cancelled are terminal and throw ArgumentException.
 */
using System;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util
{
    static class StepUtil
    {
        public static AutomaticSigningSteps NextStep(AutomaticSigningSteps currentStep)
        {
            if (currentStep == AutomaticSigningSteps.Finished || currentStep == AutomaticSigningSteps.Error || currentStep == AutomaticSigningSteps.Cancelled)
            {
                throw new ArgumentException($"There is no {nameof(NextStep)} for {currentStep}");
            }
            var nextStepValue = (int)currentStep + 1;
            return (AutomaticSigningSteps)nextStepValue;
        }
    }
}
