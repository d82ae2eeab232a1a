/*
 * Sign builds a detached XML signature. Each document's Content stream is digested under a
 * reference named by its escaped file name. A XAdES QualifyingProperties block, built by
 * SignedProperties, is placed in an Object inside the signature and covered by a reference of its
 * own. QualifyingSignedXml is needed because that Object is not in the XmlDocument while the
 * signature is computed, so the "#SignedProperties-<id>" reference must be resolved from the
 * element held in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ZalmeVel.Dss.Desktop.Sbr.Shared.SbrSignaturePolicy;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    /// <summary>
    /// Makes one detached XML signature (XAdES-BES with the policy's identifier) over the audit statement, the
    /// financial statement and the extra files, each referenced by its file name. The result is the signature file,
    /// positioned at its start.
    /// </summary>
    public class SbrAssuranceSignatureService
    {
        /// <summary>
        /// The Add helper in SignedProperties gives elements in this namespace the xades prefix and
        /// all others the ds prefix.
        /// </summary>
        private const string XadesNamespace = "http://uri.etsi.org/01903/v1.3.2#";

        /// <summary>
        /// The certificate must carry an RSA private key: GetRSAPrivateKey returns null otherwise,
        /// and ComputeSignature cannot sign without a key.
        /// </summary>
        public Stream Sign(SbrAssuranceSignatureModel model)
        {
            X509Certificate2 certificate = model.Certificate.Certificate;
            // The audit statement always comes first, then the financial statement, then the
            // extras. A null ExtraFilesToSign counts as empty, but both statements are required
            // because each one's Content is read.
            var documents = new[] { model.AuditStatement, model.FinancialStatement }.Concat(model.ExtraFilesToSign ?? new List<IDocumentModel>()).ToList();
            // "N" gives 32 hex digits without hyphens; the signature id and the properties id
            // share this random part.
            string id = Guid.NewGuid().ToString("N");

            // PreserveWhitespace keeps the saved properties exactly as they were digested, so a
            // verifier recomputes the same SignedProperties digest.
            var xml = new XmlDocument { PreserveWhitespace = true };
            var signedProperties = SignedProperties(xml, "Signature-" + id, "SignedProperties-" + id, certificate, model.Policy);
            var signedXml = new QualifyingSignedXml(xml, signedProperties) { SigningKey = certificate.GetRSAPrivateKey() };
            signedXml.Signature.Id = "Signature-" + id;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            // EscapeDataString turns "jaar rekening.xbrl" into "jaar%20rekening.xbrl"; that
            // escaped name is what a verifier must resolve to the same bytes.
            foreach (var document in documents)
            {
                // Detached: the digest is taken from the content, the reference names the file.
                signedXml.AddReference(new Reference(document.Content) { Uri = Uri.EscapeDataString(document.Filename), DigestMethod = SignedXml.XmlDsigSHA256Url });
            }

            // SelectNodes(".") on the QualifyingProperties root, the parent of SignedProperties,
            // yields a list holding just that element, which becomes the Object's content.
            signedXml.AddObject(new DataObject { Data = signedProperties.ParentNode.SelectNodes(".") });
            // The Type marks this as the XAdES SignedProperties reference. Exclusive
            // canonicalization keeps its digest independent of namespace declarations on enclosing
            // elements.
            var propertiesReference = new Reference("#" + signedProperties.GetAttribute("Id")) { DigestMethod = SignedXml.XmlDsigSHA256Url, Type = "http://uri.etsi.org/01903#SignedProperties" };
            propertiesReference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(propertiesReference);

            var keyInfo = new KeyInfo();
            // Embeds the signing certificate itself, not its chain, so a verifier can read the
            // public key from the signature.
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.KeyInfo = keyInfo;
            // Digests every reference; the "#SignedProperties-…" one is found through
            // QualifyingSignedXml.GetIdElement.
            signedXml.ComputeSignature();

            // The document is empty until here. The signature element becomes its root, and its
            // Object carries the QualifyingProperties.
            xml.AppendChild(xml.ImportNode(signedXml.GetXml(), true));
            var result = new MemoryStream();
            xml.Save(result);
            // Rewound so the caller reads the signature file from its start.
            result.Position = 0;
            return result;
        }

        /// <summary>The XAdES SignedProperties (inside their QualifyingProperties): signing time, certificate and policy.</summary>
        private static XmlElement SignedProperties(XmlDocument xml, string signatureId, string propertiesId, X509Certificate2 certificate, ISignaturePolicy policy)
        {
            // Creates an element, sets its text when given and appends it when a parent is given;
            // a null parent yields the detached root.
            XmlElement Add(XmlElement parent, string name, string ns = XadesNamespace, string text = null)
            {
                var element = xml.CreateElement(ns == XadesNamespace ? "xades" : "ds", name, ns);
                if (text != null) element.InnerText = text;
                parent?.AppendChild(element);
                return element;
            }

            var root = Add(null, "QualifyingProperties");
            root.SetAttribute("Target", "#" + signatureId);
            var signedProperties = Add(root, "SignedProperties");
            signedProperties.SetAttribute("Id", propertiesId);
            var signatureProperties = Add(signedProperties, "SignedSignatureProperties");
            // Written in UTC as xs:dateTime with a Z suffix.
            Add(signatureProperties, "SigningTime", text: XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc));

            var cert = Add(Add(signatureProperties, "SigningCertificate"), "Cert");
            var certDigest = Add(cert, "CertDigest");
            Add(certDigest, "DigestMethod", SignedXml.XmlDsigNamespaceUrl).SetAttribute("Algorithm", SignedXml.XmlDsigSHA256Url);
            using (var sha256 = SHA256.Create())
            {
                // SHA-256 of the DER-encoded certificate, which ties the signature to this exact
                // certificate.
                Add(certDigest, "DigestValue", SignedXml.XmlDsigNamespaceUrl, Convert.ToBase64String(sha256.ComputeHash(certificate.RawData)));
            }
            var issuerSerial = Add(cert, "IssuerSerial");
            Add(issuerSerial, "X509IssuerName", SignedXml.XmlDsigNamespaceUrl, certificate.Issuer);
            // GetSerialNumber returns little-endian bytes, as BigInteger expects, and the appended
            // zero byte keeps the value positive. For example, bytes {0x80} alone read as -128,
            // while {0x80, 0x00} read as 128.
            Add(issuerSerial, "X509SerialNumber", SignedXml.XmlDsigNamespaceUrl, new System.Numerics.BigInteger(certificate.GetSerialNumber().Concat(new byte[] { 0 }).ToArray()).ToString());

            // Three nested elements in one line: SignaturePolicyIdentifier, then
            // SignaturePolicyId, then SigPolicyId.
            var policyId = Add(Add(Add(signatureProperties, "SignaturePolicyIdentifier"), "SignaturePolicyId"), "SigPolicyId");
            Add(policyId, "Identifier", text: policy.Identifier);
            Add(policyId, "Description", text: policy.Description);
            return signedProperties;
        }

        /// <summary>Finds the SignedProperties, which lie in an Object of the signature, not in the document.</summary>
        private class QualifyingSignedXml : SignedXml
        {
            private readonly XmlElement _signedProperties;

            public QualifyingSignedXml(XmlDocument document, XmlElement signedProperties) : base(document)
            {
                _signedProperties = signedProperties;
            }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                // Only the held SignedProperties id is answered from memory; any other id goes to
                // the default lookup in the document.
                return idValue == _signedProperties.GetAttribute("Id") ? _signedProperties : base.GetIdElement(document, idValue);
            }
        }
    }
}
