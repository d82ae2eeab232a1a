using System;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces
{
    public interface ISuccessForm : IForm
    {
        /// <summary>Raised once the window has closed.</summary>
        event EventHandler Closed;
        void Setup(string title, string message, string faLogo);
    }
}
