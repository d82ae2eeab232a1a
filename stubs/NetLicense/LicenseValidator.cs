// Stand-in for the licensing library's licence file check (NetLicense.Logic.Classes.LicenseValidator): a licence file
// is an XML document <License><Product/><ExpirationDate/></License> with an enveloped XML signature over the whole
// document, made with the private key of the certificate the caller passes.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace NetLicense.Logic.Classes
{
    public static class LicenseValidator
    {
        /// <summary>True when the file is signed by the certificate's key over the whole document, names the product and has not expired.</summary>
        public static bool IsValid(string licenseFile, string productName, X509Certificate2 certificate)
        {
            var license = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            license.Load(licenseFile);

            var signatures = license.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }
            var signedXml = new SignedXml(license);
            signedXml.LoadXml((XmlElement)signatures[0]);
            if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != string.Empty
                || !signedXml.CheckSignature(certificate, true))
            {
                return false;
            }

            var root = license.DocumentElement;
            return root.Name == "License"
                   && root["Product"]?.InnerText == productName
                   && XmlConvert.ToDateTime(root["ExpirationDate"]?.InnerText ?? string.Empty, XmlDateTimeSerializationMode.Local) >= DateTime.Today;
        }
    }
}
