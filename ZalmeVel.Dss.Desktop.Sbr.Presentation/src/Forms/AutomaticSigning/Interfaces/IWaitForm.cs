using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces
{
    public interface IWaitForm : IForm
    {
        /// <summary>
        /// Init supplies state and controller; Setup sets the shown texts, including faLogo.
        /// </summary>
        void Init(IAutomaticSigningState state, ISigningUIController controller);
        void Setup(string title, string message, string faLogo);
    }
}
