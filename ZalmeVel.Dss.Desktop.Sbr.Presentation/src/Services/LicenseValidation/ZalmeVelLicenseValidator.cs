using System;
using NetLicense.Logic.Classes;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.LicenseValidation
{
    public interface IZalmeVelLicenseValidator
    {
        bool IsLicenseValid();
    }

    /// <summary>The licence check of the automatic flow: the same check as MainForm.ValidateLicense.</summary>
    public class ZalmeVelLicenseValidator : IZalmeVelLicenseValidator
    {
        public bool IsLicenseValid()
        {
            try
            {
                return LicenseValidator.IsValid(Environment.ExpandEnvironmentVariables(Constants.LicenseFilePath), Constants.ProductName, LicenseCertificate.Certificate);
            }
            catch (Exception)
            {
                // As in MainForm: any failure while reading or checking the licence counts as an invalid licence.
                return false;
            }
        }
    }
}
