/*
 * Lists the certificates in the current user's personal store that an ICertificateValidator
 * accepts, and finds one by thumbprint. Every lookup reopens the store and filters again, so a
 * certificate added or removed since the last call shows up on the next one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    public interface ICertificateSelector
    {
        /// <summary>The certificates of the current user's personal store that the validator accepts.</summary>
        IList<X509Certificate2> GetCertificates();

        /// <summary>The accepted certificate with this thumbprint, or null when it is not there (e.g. card removed).</summary>
        X509Certificate2 GetCertificate(string thumbprint);

        /// <summary>
        /// True exactly when GetCertificate finds the thumbprint; a null or empty thumbprint gives
        /// false.
        /// </summary>
        bool IsAvailable(string thumbprint);
    }

    public interface ICertificateValidator
    {
        bool IsValid(X509Certificate2 certificate);
    }

    /// <summary>Accepts every certificate.</summary>
    public class AllowEverythingValidator : ICertificateValidator
    {
        public bool IsValid(X509Certificate2 certificate)
        {
            return true;
        }
    }

    /// <summary>Selects certificates from the CurrentUser\My store.</summary>
    public class CertificateSelector : ICertificateSelector
    {
        private readonly ICertificateValidator _validator;

        /// <summary>
        /// Without a validator every certificate in the store is accepted.
        /// </summary>
        public CertificateSelector() : this(new AllowEverythingValidator())
        {
        }

        public CertificateSelector(ICertificateValidator validator)
        {
            _validator = validator;
        }

        public IList<X509Certificate2> GetCertificates()
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // OpenExistingOnly makes Open throw instead of creating the store when it is absent.
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            try
            {
                // ToList runs the validator filter before the finally closes the store.
                return store.Certificates.Cast<X509Certificate2>().Where(_validator.IsValid).ToList();
            }
            finally
            {
                store.Close();
            }
        }

        public X509Certificate2 GetCertificate(string thumbprint)
        {
            // Spaces are removed and case is ignored, so "ab cd 12" matches a Thumbprint of
            // "ABCD12". A null or empty thumbprint returns null without opening the store.
            return string.IsNullOrEmpty(thumbprint)
                ? null
                : GetCertificates().FirstOrDefault(c => string.Equals(c.Thumbprint, thumbprint.Replace(" ", string.Empty), System.StringComparison.OrdinalIgnoreCase));
        }

        public bool IsAvailable(string thumbprint)
        {
            return GetCertificate(thumbprint) != null;
        }
    }
}
