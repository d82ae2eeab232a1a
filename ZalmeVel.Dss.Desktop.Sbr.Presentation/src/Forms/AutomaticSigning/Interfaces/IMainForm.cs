using System;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces
{
    /// <summary>
    /// The main form as the automatic flow uses it: the owner of the UI thread.
    /// </summary>
    public interface IMainForm
    {
        object Invoke(Delegate method);
        void Close();
    }
}
