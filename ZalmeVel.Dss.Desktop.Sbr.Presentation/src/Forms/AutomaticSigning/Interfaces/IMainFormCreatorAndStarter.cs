using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces
{
    public interface IMainFormCreatorAndStarter
    {
        /// <summary>
        /// Runs on the UI thread: sets mainForm to a hidden main form, calls controller.StepDone once
        /// its handle exists and runs the message loop until that form closes.
        /// </summary>
        void CreateAndStart(IAutomaticSigningState state, ISigningUIController controller, ref IMainForm mainForm);
    }
}
