namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces
{
    public interface ISplashForm
    {
        /// <summary>
        /// These return void, so callers cannot wait for showing or hiding to finish.
        /// </summary>
        void ShowAsync();
        void HideAsync();
    }
}
