// Part of the ADSS server stand-in (see AdssServer.cs): SCEP (RFC 8894) on .../scep with the
// "operation" query: GetCACert, GetCACaps and PKIOperation (POST body or GET "message"). A
// PKCSReq is decrypted with the test CA's key and issued; GetCert returns a certificate the
// stand-in issued. The CertRep is signed by the CA and enveloped for the requester's certificate.
using System;
using System.Collections;
using System.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;
using IssuerAndSerialNumber = Org.BouncyCastle.Asn1.Cms.IssuerAndSerialNumber;

namespace AdssServer
{
    public class ScepService
    {
        private const string ScepOid = "2.16.840.1.113733.1.9.";
        private const int BadMessageCheck = 1, BadRequest = 2, BadCertId = 4;
        private readonly CertificationService m_certs;

        public ScepService(CertificationService certs) { m_certs = certs; }

        public bool Serve(Exchange ex)
        {
            if (!ex.Path.EndsWith("/scep", StringComparison.OrdinalIgnoreCase)) return false;
            string op = ex.Request.QueryString["operation"] ?? "PKIOperation";
            if (op == "GetCACert") ex.ReplyBytes(m_certs.Ca.CaCert.GetEncoded(), "application/x-x509-ca-cert");
            else if (op == "GetCACaps") ex.ReplyText("AES\nPOSTPKIOperation\nSHA-256\nSCEPStandard\n", "text/plain");
            else if (op == "PKIOperation")
                ex.ReplyBytes(CertRep(ex.Request.HttpMethod == "GET" ? Convert.FromBase64String(ex.Request.QueryString["message"]) : ex.Body), "application/x-pki-message");
            else { ex.Status = 400; ex.ReplyText("Unknown SCEP operation: " + op, "text/plain"); }
            return true;
        }

        private byte[] CertRep(byte[] message)
        {
            CmsSignedData signed = new CmsSignedData(message);
            SignerInformation signer = signed.GetSignerInfos().GetSigners().Cast<SignerInformation>().First();
            X509Certificate requester = signed.GetCertificates("Collection").GetMatches(signer.SignerID).Cast<X509Certificate>().FirstOrDefault();
            AttributeTable attrs = signer.SignedAttributes;
            int failInfo = -1;
            byte[] certsOnly = null;
            try
            {
                if (requester == null || !signer.Verify(requester)) { failInfo = BadMessageCheck; throw new CmsException("request signature is not valid"); }
                byte[] data = null;
                foreach (RecipientInformation r in new CmsEnvelopedData((byte[])signed.SignedContent.GetContent()).GetRecipientInfos().GetRecipients())
                    data = r.GetContent(m_certs.Ca.CaKey.Private);
                string type = ((IAsn1String)attrs[new DerObjectIdentifier(ScepOid + "2")].AttrValues[0]).GetString();
                X509Certificate cert = null;
                // Only PKCSReq (19) and GetCert (21) are served here. RenewalReq, CertPoll and
                // GetCRL, which RFC 8894 also defines, fall to the last branch and get a failure
                // CertRep with badRequest.
                if (type == "19")
                {
                    Pkcs10CertificationRequest csr = CertificationService.ReadCsr(data);
                    cert = m_certs.Issue(csr.GetCertificationRequestInfo().Subject, csr.GetPublicKey());
                }
                else if (type == "21")
                {
                    IssuerAndSerialNumber id = IssuerAndSerialNumber.GetInstance(Asn1Object.FromByteArray(data));
                    lock (m_certs.Issued) m_certs.Issued.TryGetValue(id.SerialNumber.Value, out cert);
                    if (cert == null || !cert.IssuerDN.Equivalent(id.Name)) { failInfo = BadCertId; throw new CmsException("unknown certificate"); }
                }
                else { failInfo = BadRequest; throw new CmsException("unsupported messageType " + type); }
                certsOnly = m_certs.Pkcs7(cert);
            }
            catch (Exception) { if (failInfo < 0) failInfo = BadRequest; }

            Asn1EncodableVector v = new Asn1EncodableVector();
            v.Add(Attr("7", attrs[new DerObjectIdentifier(ScepOid + "7")].AttrValues[0]));
            v.Add(Attr("2", new DerPrintableString("3")));
            v.Add(Attr("3", new DerPrintableString(certsOnly != null ? "0" : "2")));
            if (certsOnly == null) v.Add(Attr("4", new DerPrintableString(failInfo.ToString())));
            v.Add(Attr("5", new DerOctetString(Guid.NewGuid().ToByteArray())));
            v.Add(Attr("6", attrs[new DerObjectIdentifier(ScepOid + "5")].AttrValues[0]));
            byte[] content = new byte[0];
            if (certsOnly != null)
            {
                CmsEnvelopedDataGenerator env = new CmsEnvelopedDataGenerator();
                env.AddKeyTransRecipient(requester);
                content = env.Generate(new CmsProcessableByteArray(certsOnly), CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();
            }
            CmsSignedDataGenerator gen = new CmsSignedDataGenerator();
            gen.AddSigner(m_certs.Ca.CaKey.Private, m_certs.Ca.CaCert, CmsSignedGenerator.DigestSha256, new AttributeTable(v), null);
            gen.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new ArrayList { m_certs.Ca.CaCert })));
            return gen.Generate(CmsSignedGenerator.Data, new CmsProcessableByteArray(content), true).GetEncoded();
        }

        private static Attribute Attr(string id, Asn1Encodable value) { return new Attribute(new DerObjectIdentifier(ScepOid + id), new DerSet(value)); }
    }
}
