// Part of the ADSS server stand-in (see AdssServer.cs): the checks behind the verification family.
// CMS (attached, detached with the content or with its hash), PDF (each signature field through
// the iTextSharp port) and XML signatures (System.Security.Cryptography.Xml), then the signer's
// certificate against the test CA: issued by it, in its validity period, not revoked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.X509;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace AdssServer
{
    public partial class Verifier
    {
        /// <summary>Verifies one signature of the given document type (PKCS7, CMS, CAdES, PDF, XML, XAdES...).</summary>
        public Outcome VerifySignature(string id, string type, byte[] signature, byte[] content, byte[] hash)
        {
            Outcome o = new Outcome { Id = id };
            string t = (type ?? "").ToUpperInvariant();
            try
            {
                if (t == "PDF" && hash == null || t != "PDF" && signature.Length > 4 && Encoding.ASCII.GetString(signature, 0, 4) == "%PDF")
                    VerifyPdf(o, signature);
                else if (t == "XML" || t == "XADES" || signature.Length > 0 && signature[0] == '<')
                    VerifyXml(o, signature);
                else
                    VerifyCms(o, signature, content, hash);
            }
            catch (Exception e)
            {
                o.Valid = false;
                o.Reason = "Signature could not be verified: " + e.Message;
                return o;
            }
            if (o.Valid && o.Cert != null) o.Valid = m_ca.IsTrusted(o.Cert, out o.Reason);
            return o;
        }

        /// <summary>Validates a DER certificate against the test CA.</summary>
        public Outcome ValidateCertificate(string id, byte[] der)
        {
            Outcome o = new Outcome { Id = id, Type = "X509" };
            try { o.Cert = new X509CertificateParser().ReadCertificate(der); }
            catch (Exception e) { o.Reason = "Certificate could not be parsed: " + e.Message; return o; }
            if (o.Cert == null) { o.Reason = "Certificate could not be parsed"; return o; }
            o.Valid = m_ca.IsTrusted(o.Cert, out o.Reason);
            return o;
        }

        private static void VerifyCms(Outcome o, byte[] signature, byte[] content, byte[] hash)
        {
            o.Type = "CMS";
            CmsSignedData cms = new CmsSignedData(signature);
            if (hash != null)
            {
                // detached signature checked against the hash the client computed: the hash stands
                // for the content under whatever digest algorithm the signer used
                Hashtable hashes = new Hashtable();
                foreach (SignerInformation s in cms.GetSignerInfos().GetSigners()) hashes[s.DigestAlgOid] = hash;
                cms = new CmsSignedData(hashes, signature);
            }
            else if (cms.SignedContent == null)
            {
                if (content == null) throw new CmsException("detached signature sent without its content");
                cms = new CmsSignedData(new CmsProcessableByteArray(content), signature);
            }
            ICollection signers = cms.GetSignerInfos().GetSigners();
            if (signers.Count == 0) throw new CmsException("no signer");
            IX509StoreCompat certs = new IX509StoreCompat(cms);
            foreach (SignerInformation s in signers)
            {
                X509Certificate cert = certs.Find(s.SignerID);
                if (cert == null) { o.Reason = "Signer certificate not found in the signature"; return; }
                o.Cert = cert;
                if (!s.Verify(cert)) { o.Reason = "Signature value does not match the signed content"; return; }
                Org.BouncyCastle.Asn1.Cms.Attribute st = s.SignedAttributes == null ? null : s.SignedAttributes[CmsAttributes.SigningTime];
                if (st != null) o.SigningTime = Org.BouncyCastle.Asn1.Cms.Time.GetInstance(st.AttrValues[0]).Date;
            }
            o.Valid = true;
        }

        /// <summary>The certificates of a SignedData, looked up by signer id.</summary>
        private class IX509StoreCompat
        {
            private readonly Org.BouncyCastle.X509.Store.IX509Store m_store;
            public IX509StoreCompat(CmsSignedData cms) { m_store = cms.GetCertificates("Collection"); }
            public X509Certificate Find(SignerID id) { return m_store.GetMatches(id).Cast<X509Certificate>().FirstOrDefault(); }
        }

        private static void VerifyPdf(Outcome o, byte[] pdf)
        {
            o.Type = "PDF";
            PdfReader reader = new PdfReader(pdf);
            AcroFields fields = reader.AcroFields;
            List<string> names = fields.GetSignatureNames().ToList();
            if (names.Count == 0) { o.Reason = "Document carries no signature"; return; }
            foreach (string name in names)
            {
                iTextSharp.text.pdf.PdfPkcs7 pk = fields.VerifySignature(name);
                o.Cert = new X509CertificateParser().ReadCertificate(pk.SigningCertificate.GetEncoded());
                o.SigningTime = pk.SignDate;
                if (!pk.Verify()) { o.Reason = "Signature " + name + " does not match the signed bytes"; return; }
            }
            if (!fields.SignatureCoversWholeDocument(names.Last())) { o.Reason = "Document was changed after it was signed"; return; }
            o.Valid = true;
        }

        private static void VerifyXml(Outcome o, byte[] xml)
        {
            o.Type = "XML";
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(xml).TrimStart('\uFEFF'));
            XmlNodeList sigs = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (sigs.Count == 0) { o.Reason = "Document carries no XML signature"; return; }
            foreach (XmlElement sig in sigs)
            {
                SignedXml signed = new SignedXml(doc);
                signed.LoadXml(sig);
                X509Certificate2 cert = signed.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
                if (cert == null) { o.Reason = "XML signature carries no certificate"; return; }
                o.Cert = new X509CertificateParser().ReadCertificate(cert.RawData);
                if (!signed.CheckSignature(cert, true)) { o.Reason = "XML signature does not match the signed data"; return; }
            }
            o.Valid = true;
        }

        /// <summary>An OCSP response of the test CA on the certificate (unknown when another CA issued it).</summary>
        private byte[] Ocsp(X509Certificate c)
        {
            BasicOcspRespGenerator gen = new BasicOcspRespGenerator(m_ca.CaCert.GetPublicKey());
            CertificateID certId = new CertificateID(CertificateID.HashSha1, m_ca.CaCert, c.SerialNumber);
            string reason;
            bool ours = c.IssuerDN.Equivalent(m_ca.CaCert.SubjectDN);
            DateTime revoked;
            if (!ours) gen.AddResponse(certId, new UnknownStatus());
            else if (m_ca.Revoked.TryGetValue(c.SerialNumber, out revoked)) gen.AddResponse(certId, new RevokedStatus(revoked, 0));
            else gen.AddResponse(certId, m_ca.IsTrusted(c, out reason) ? CertificateStatus.Good : (CertificateStatus)new UnknownStatus());
            BasicOcspResp basic = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", m_ca.CaKey.Private, m_ca.Random), new[] { m_ca.CaCert }, DateTime.UtcNow);
            return new OCSPRespGenerator().Generate(OCSPRespGenerator.Successful, basic).GetEncoded();
        }
    }
}
