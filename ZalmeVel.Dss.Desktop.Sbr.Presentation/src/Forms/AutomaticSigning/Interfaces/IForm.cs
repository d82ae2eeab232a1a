namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces
{
    /// <summary>
    /// A window the signing controller shows.
    /// </summary>
    public interface IForm
    {
        void Show();
    }
}
