/*
 * Signs an XmlDocument in place with an enveloped XML signature and checks such a signature later.
 * One SignedXml, created in the constructor over the document, serves both steps. Sign adds a
 * whole-document reference, the signer's certificate chain and the computed Signature element to
 * the root. Verify loads the first Signature element into that same SignedXml and tests it against
 * the certificates the element carries.
 */
using System;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Signature
{
    public class XMLSigningManager
    {
        private XmlDocument m_objDocument;
        private SignedXml m_objSignedXml;
        private Reference m_objReference;
        private KeyInfo m_objKeyInfo;

        public XMLSigningManager(XmlDocument a_objDocument)
        {
            m_objDocument = a_objDocument;
            m_objSignedXml = new SignedXml(m_objDocument);
        }

        public void Sign(X509Certificate2 a_objCertificate)
        {
            XmlDsigEnvelopedSignatureTransform signatureEnvelopeTransform = new XmlDsigEnvelopedSignatureTransform();

            // Uri "" covers the whole document, and the enveloped transform leaves the Signature
            // element out of the digest, so appending it to the root afterwards does not change
            // what was signed.
            m_objReference = new Reference();
            m_objReference.Uri = "";
            m_objReference.AddTransform(signatureEnvelopeTransform);

            m_objSignedXml.AddReference(m_objReference);

            // WholeChain puts the certificate and its chain into KeyInfo, which is where
            // CheckSignatureWithTrustedCertificate later looks for certificates.
            KeyInfoX509Data keyInfoX509 = new KeyInfoX509Data(a_objCertificate, X509IncludeOption.WholeChain);
            
            m_objKeyInfo = new KeyInfo();
            m_objKeyInfo.AddClause(keyInfoX509);

            // The certificate must hold a private key, since SigningKey is what ComputeSignature
            // signs with.
            m_objSignedXml.SigningKey = a_objCertificate.PrivateKey;
            m_objSignedXml.KeyInfo = m_objKeyInfo;
            m_objSignedXml.ComputeSignature();
            
            XmlElement signature = m_objSignedXml.GetXml();
            
            // The element from GetXml belongs to another document, so it is imported before it is
            // appended as the root's last child.
            m_objDocument.DocumentElement.AppendChild(m_objDocument.ImportNode(signature, true));                        
        }

        public void Verify()
        {            
            XmlNodeList signatureNodes = m_objDocument.GetElementsByTagName("Signature");
            m_objSignedXml.LoadXml((XmlElement)signatureNodes[0]);            

            if (!CheckSignatureWithTrustedCertificate())
            {
                throw new Exception("Signature verification failed");
            }            
        }

        private bool CheckSignatureWithTrustedCertificate()
        {
            foreach (KeyInfoClause objClause in m_objSignedXml.KeyInfo)
            {
                KeyInfoX509Data objX509Data = objClause as KeyInfoX509Data;
                if (objX509Data == null || objX509Data.Certificates == null)
                {
                    continue;
                }
                foreach (X509Certificate objCertificate in objX509Data.Certificates)
                {
                    // With false, CheckSignature also validates the certificate itself, not only
                    // the signature value.
                    if (m_objSignedXml.CheckSignature(new X509Certificate2(objCertificate), false))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
