namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces
{
    /// <summary>
    /// Certificate choice: Start shows the choice modally; afterwards IsReady tells whether the
    /// user confirmed and Thumbprint names the chosen certificate.
    /// </summary>
    public interface ISignatureForm
    {
        bool IsReady { get; }
        string Thumbprint { get; }
        void Start();
    }
}
