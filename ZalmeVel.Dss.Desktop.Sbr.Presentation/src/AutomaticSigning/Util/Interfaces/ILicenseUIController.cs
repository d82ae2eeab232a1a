namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces
{
    public interface ILicenseUIController
    {
        /// <summary>
        /// Shows the form with the license information.
        /// </summary>
        void ShowLicenseForm();
    }
}
