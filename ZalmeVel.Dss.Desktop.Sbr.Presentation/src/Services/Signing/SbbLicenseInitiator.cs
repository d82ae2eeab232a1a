namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    public interface ISbbLicenseInitiator
    {
        void Init();
    }

    /// <summary>
    /// Sets up the signing library before the first signature. The signatures are made with
    /// System.Security.Cryptography.Xml, which takes no licence key, so there is nothing to set up.
    /// </summary>
    public class SbbLicenseInitiator : ISbbLicenseInitiator
    {
        public void Init()
        {
        }
    }
}
