/*
 * Base for each automatic signing step: a derived class supplies StartInternal, and Start runs it
 * and reports the outcome to the shared signing UI controller. Services are resolved once in the
 * constructor, and the state object is shared with the other steps.
 */
using System;
using System.Threading.Tasks;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC;
using ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities
{
    public abstract class SigningStepBase : ISigningStep
    {
        protected abstract Task StartInternal();

        private ISigningUIController Controller { get; }
        protected IServiceClientFactory ClientFactory { get; }
        protected IAutomaticSigningState State { get; }
        protected YouSignSbrArguments Arguments => State.StartupArguments;

        protected SigningStepBase(IResolver resolutionRoot)
        {
            Controller = resolutionRoot.Get<ISigningUIController>();
            State = resolutionRoot.Get<IAutomaticSigningState>();
            ClientFactory = resolutionRoot.Get<IServiceClientFactory>();
        }


        public async Task Start()
        {
            // Any exception, including one thrown by StepDone itself, is stored in State.Error and
            // sends the flow to the Error step, so the failure is handled here rather than by the
            // caller of Start.
            try
            {
                await StartInternal();
                Controller.StepDone();
            }
            catch (Exception e)
            {
                State.Error = e;
                Controller.GoToStep(AutomaticSigningSteps.Error);
            }
        }
    }
}
