// Part of the ADSS server stand-in (see AdssServer.cs): the decryption service. A DecryptRequest
// carries a CMS EnvelopedData (Base64Data) or an XML-Enc document (Base64XML) made for the test
// signer's certificate; it is decrypted with that key and sent back in OutputDocuments.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace AdssServer
{
    public class DecryptionService
    {
        private const string EncNs = "urn:oasis:names:tc:dss:1.0:profiles:encryption:schema#";
        private readonly TestCa m_ca;

        public DecryptionService(TestCa ca) { m_ca = ca; }

        public bool Serve(Exchange ex)
        {
            XmlElement req = ex.SoapPayload;
            if (req == null || req.LocalName != "DecryptRequest" || req.NamespaceURI != EncNs) return false;
            string result, output = "";
            try
            {
                XmlElement data = Verifier.First(req, "Base64Data"), xml = Verifier.First(req, "Base64XML");
                if (data == null && xml == null) throw new FormatException("no document to decrypt");
                byte[] plain = data != null ? DecryptCms(Convert.FromBase64String(data.InnerText)) : DecryptXml(Convert.FromBase64String(xml.InnerText));
                result = "<Result><ResultMajor>urn:oasis:names:tc:dss:1.0:resultmajor:Success</ResultMajor><ResultMinor>urn:oasis:names:tc:dss:1.0:resultminor:OnAllDocuments</ResultMinor></Result>";
                output = "<OutputDocuments><Document><Base64Data>" + Convert.ToBase64String(plain) + "</Base64Data></Document></OutputDocuments>";
            }
            catch (Exception e)
            {
                result = "<Result><ResultMajor>urn:oasis:names:tc:dss:1.0:resultmajor:RequesterError</ResultMajor><ResultMinor>urn:oasis:names:tc:dss:1.0:resultminor:GeneralError</ResultMinor><ResultMessage>"
                    + Verifier.Esc("Decryption failed: " + e.Message) + "</ResultMessage></Result>";
            }
            ex.ReplySoap("<ns2:DecryptResponse xmlns:ns2=\"" + EncNs + "\" xmlns=\"" + Verifier.DssNs + "\" Profile=\"" + Verifier.Esc(req.GetAttribute("Profile"))
                + "\" RequestID=\"" + Verifier.Esc(req.GetAttribute("RequestID")) + "\">" + result + output + "</ns2:DecryptResponse>");
            return true;
        }

        private byte[] DecryptCms(byte[] enveloped)
        {
            CmsEnvelopedData cms = new CmsEnvelopedData(enveloped);
            RecipientID me = new RecipientID { Issuer = m_ca.SignerCert.IssuerDN, SerialNumber = m_ca.SignerCert.SerialNumber };
            RecipientInformation recipient = cms.GetRecipientInfos().GetFirstRecipient(me);
            if (recipient == null) throw new CmsException("the document is not encrypted for this server's key");
            return recipient.GetContent(m_ca.SignerKey.Private);
        }

        private byte[] DecryptXml(byte[] document)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(document).TrimStart('\uFEFF'));
            RSA rsa = DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)m_ca.SignerKey.Private);
            EncryptedXml exml = new EncryptedXml(doc);
            XmlElement[] encrypted = doc.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl).Cast<XmlElement>().ToArray();
            if (encrypted.Length == 0) throw new CryptographicException("the document carries no EncryptedData");
            foreach (XmlElement element in encrypted)
            {
                EncryptedData data = new EncryptedData();
                data.LoadXml(element);
                EncryptedKey key = data.KeyInfo.OfType<KeyInfoEncryptedKey>().Select(k => k.EncryptedKey).FirstOrDefault();
                if (key == null) throw new CryptographicException("EncryptedData carries no EncryptedKey");
                // the key was wrapped for this server's RSA key; a key wrapped for another one fails here
                byte[] secret = EncryptedXml.DecryptKey(key.CipherData.CipherValue, rsa, key.EncryptionMethod.KeyAlgorithm == EncryptedXml.XmlEncRSAOAEPUrl);
                SymmetricAlgorithm alg = data.EncryptionMethod.KeyAlgorithm == EncryptedXml.XmlEncTripleDESUrl ? (SymmetricAlgorithm)TripleDES.Create() : Aes.Create();
                alg.Key = secret;
                exml.ReplaceData(element, exml.DecryptData(data, alg));
            }
            return Encoding.UTF8.GetBytes(doc.OuterXml);
        }
    }
}
