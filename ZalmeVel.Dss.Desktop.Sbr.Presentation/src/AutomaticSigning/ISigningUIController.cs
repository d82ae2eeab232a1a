using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning
{
    public interface ISigningUIController
    {
        void StepDone();
        /// <summary>
        /// StepDone moves on from the current step; GoToStep names the target step directly.
        /// </summary>
        void GoToStep(AutomaticSigningSteps step);
    }
}
