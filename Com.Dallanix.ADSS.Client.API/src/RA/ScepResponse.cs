using System;
using System.IO;
using System.Text;
using System.Xml;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Cms;

using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Util;

using X509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace Com.Dallanix.ADSS.Client.API.RA
{
    /// <summary>
    /// Holds one SCEP reply, whose content type determines whether it yields a CA certificate, a
    /// CA/RA chain or a capability list.
    /// </summary>
    public class ScepResponse : Response
    {
        /// <summary>
        /// These values are compared with the reply's content type in Parse; text/plain carries the
        /// capability list.
        /// </summary>
        public static String RES_CONTENT_TYPE_PKCSRES = "application/x-pki-message";
        public static String RES_CONTENT_TYPE_CACERT = "application/x-x509-ca-cert";
        public static String RES_CONTENT_TYPE_CARACERT = "application/x-x509-ca-ra-cert";
        public static String RES_CONTENT_TYPE_CACAPS = "text/plain";

        private String m_strContentType;
        private AsymmetricKeyParameter m_objDecryptionKey;    // (optional)

        private String m_strTransactionID;
        private Int32 m_iMessageType;
        private DateTime m_dtSigningTime;
        private Byte[] m_byteSenderNonce;
        private Byte[] m_byteRecipientNonce;
        private Int32 m_iPkiStatus;
        private Int32 m_iFailInfo;
        private X509Certificate[] m_objIssuedCerts;

        private X509Certificate m_objCaRaCertificate;
        private Byte[] m_bytePKCS7;
        private String m_strCACaps;

        /// <summary>
        /// The content type chosen here decides which branch Parse takes; the decryption key may be
        /// null.
        /// </summary>
        public ScepResponse(X509Certificate[] a_objSigningCertificates, AsymmetricKeyParameter a_objDecryptionKey, String a_strContentType)
            : base(a_objSigningCertificates)
        {
            m_objDecryptionKey = a_objDecryptionKey;
            m_strContentType = a_strContentType;
        }

        /// <summary>
        /// Builds a response that already carries an error, for use when no reply could be
        /// obtained.
        /// </summary>
        public ScepResponse(String a_strErrorMessage, Exception ex)
            : base(a_strErrorMessage, ex)
        {
        }


        /// <summary>
        /// This method extracts the recipient nonce from the parsed response.
        /// </summary>
        /// <returns>The recipient nonce.</returns>
        public Byte[] GetRecipientNonce()
        {
            return m_byteRecipientNonce;
        }

        /// <summary>
        /// This method extracts the sender nonce from the parsed response.
        /// </summary>
        /// <returns>The sender nonce.</returns>
        public Byte[] GetSenderNonce()
        {
            return m_byteSenderNonce;
        }

        /// <summary>
        /// This method extracts the time when the response was signed from the parsed response.
        /// </summary>
        /// <returns>The signing time.</returns>
        public DateTime GetSigningTime()
        {
            return m_dtSigningTime;
        }

        /// <summary>
        /// This method extracts the Fail Info flag from the parsed response.
        /// </summary>
        /// <returns>The Fail Info flag.</returns>
        public Int32 GetFailInfo()
        {
            return m_iFailInfo;
        }

        /// <summary>
        /// This method extracts the Message Type flag from the parsed response.
        /// </summary>
        /// <returns>The Message Type flag.</returns>
        public Int32 GetMessageType()
        {
            return m_iMessageType;
        }

        /// <summary>
        /// This method extracts the PKI Status flag from the parsed response.
        /// </summary>
        /// <returns>The PKI Status flag.</returns>
        public Int32 GetPkiStatus()
        {
            return m_iPkiStatus;
        }

        public X509Certificate[] GetIssuedCerts()
        {
            return m_objIssuedCerts;
        }

        /// <summary>
        /// This method extracts the transaction Id from the parsed response.
        /// </summary>
        /// <returns>The transaction ID.</returns>
        public String GetTransactionID()
        {
            return m_strTransactionID;
        }

        /// <summary>
        /// This method extracts the ca/ra certificate from the parsed response.
        /// </summary>
        /// <returns>The ca/ra certificate.</returns>
        public X509Certificate GetCaRaCertificate()
        {
            return m_objCaRaCertificate;
        }

        /// <summary>
        /// This method extracts the PKCS7 (pkinout) from the parsed response.
        /// </summary>
        /// <returns>The PKCS7.</returns>
        public Byte[] GetPKCS7()
        {
            return m_bytePKCS7;
        }

        /// <summary>
        /// This method extracts the caps from the parsed response.
        /// </summary>
        /// <returns>The caps.</returns>
        public String GetCACaps()
        {
            return m_strCACaps;
        }

        /// <summary>
        /// This function parses the SCEP response and take further actions depending
        /// on the content type.
        /// </summary>
        /// <param name="a_objMessage">HTTP message.</param>
        public override void Parse(Object a_objMessage)
        {
            try
            {
                // Status starts as FAILED and becomes SUCCESS only when a branch below that sets
                // it finishes reading the body, so a null or unhandled content type leaves the
                // reply marked as failed.
                m_strResponseStatus = "FAILED";

                // Content types are matched ignoring case, so "Application/X-PKI-Message" selects
                // the same branch as the lowercase constant.
                if (m_strContentType != null && m_strContentType.Equals(RES_CONTENT_TYPE_PKCSRES, StringComparison.InvariantCultureIgnoreCase))
                {
                    // CertRep (RFC 8894): a SignedData whose signed attributes carry the SCEP
                    // fields; on SUCCESS its content is enveloped for the requester and holds a
                    // certs-only SignedData with the issued certificates.
                    CmsSignedData objSignedData = new CmsSignedData(((HTTPMessage)a_objMessage).GetBody());
                    SignerInformation objSigner = null;
                    foreach (SignerInformation objInfo in objSignedData.GetSignerInfos().GetSigners())
                    {
                        objSigner = objInfo;
                    }
                    System.Collections.IEnumerator objSignerCerts = objSignedData.GetCertificates("Collection").GetMatches(objSigner.SignerID).GetEnumerator();
                    if (!objSignerCerts.MoveNext() || !objSigner.Verify((Org.BouncyCastle.X509.X509Certificate)objSignerCerts.Current))
                    {
                        throw new System.Security.Cryptography.CryptographicException("SCEP response signature is not valid");
                    }
                    AttributeTable objAttributes = objSigner.SignedAttributes;
                    Func<String, Asn1Encodable> scepAttribute = (oid) => objAttributes[new DerObjectIdentifier("2.16.840.1.113733.1.9." + oid)] == null
                        ? null : objAttributes[new DerObjectIdentifier("2.16.840.1.113733.1.9." + oid)].AttrValues[0];
                    m_strTransactionID = ((IAsn1String)scepAttribute("7")).GetString();
                    m_iMessageType = Int32.Parse(((IAsn1String)scepAttribute("2")).GetString());
                    m_iPkiStatus = Int32.Parse(((IAsn1String)scepAttribute("3")).GetString());
                    if (scepAttribute("4") != null)
                    {
                        m_iFailInfo = Int32.Parse(((IAsn1String)scepAttribute("4")).GetString());
                    }
                    m_byteSenderNonce = Asn1OctetString.GetInstance(scepAttribute("5")).GetOctets();
                    m_byteRecipientNonce = Asn1OctetString.GetInstance(scepAttribute("6")).GetOctets();
                    if (objAttributes[CmsAttributes.SigningTime] != null)
                    {
                        m_dtSigningTime = Time.GetInstance(objAttributes[CmsAttributes.SigningTime].AttrValues[0]).Date;
                    }
                    if (m_iPkiStatus == 0)
                    {
                        foreach (RecipientInformation objRecipient in new CmsEnvelopedData((byte[])objSignedData.SignedContent.GetContent()).GetRecipientInfos().GetRecipients())
                        {
                            System.Collections.ArrayList objCerts = new System.Collections.ArrayList();
                            foreach (Org.BouncyCastle.X509.X509Certificate objCert in new CmsSignedData(objRecipient.GetContent(m_objDecryptionKey)).GetCertificates("Collection").GetMatches(null))
                            {
                                objCerts.Add(new X509Certificate(objCert.GetEncoded()));
                            }
                            m_objIssuedCerts = (X509Certificate[])objCerts.ToArray(typeof(X509Certificate));
                        }
                    }
                    // pkiStatus 0 is SUCCESS, 3 PENDING and 2 FAILURE (with failInfo).
                    m_strResponseStatus = m_iPkiStatus == 0 ? "SUCCESS" : m_iPkiStatus == 3 ? "PENDING" : "FAILED";
                    if (m_iPkiStatus == 2)
                    {
                        this.SetError("SCEP request failed, failInfo : " + m_iFailInfo, null);
                    }
                }
                else if (m_strContentType != null && m_strContentType.Equals(RES_CONTENT_TYPE_CACERT, StringComparison.InvariantCultureIgnoreCase))
                {
                    // A body that is not a valid certificate makes this constructor throw a
                    // CryptographicException, which is a SystemException and is caught below.
                    m_objCaRaCertificate = new X509Certificate(((HTTPMessage)a_objMessage).GetBody());
                    m_strResponseStatus = "SUCCESS";
                }
                else if (m_strContentType != null && m_strContentType.Equals(RES_CONTENT_TYPE_CARACERT, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The CA/RA chain is kept exactly as received and is not parsed here;
                    // PublishPKCS7 writes these bytes unchanged.
                    m_bytePKCS7 = ((HTTPMessage)a_objMessage).GetBody();
                    m_strResponseStatus = "SUCCESS";
                }
                else if (m_strContentType != null && m_strContentType.Equals(RES_CONTENT_TYPE_CACAPS, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The capability list is decoded as ASCII, so any byte above 0x7F becomes '?'.
                    m_strCACaps = Encoding.ASCII.GetString(((HTTPMessage)a_objMessage).GetBody());
                    m_strResponseStatus = "SUCCESS";
                }
            }
            catch (SystemException ex)
            {
                // A message that is not an HTTPMessage fails the cast with an
                // InvalidCastException, also caught here; exceptions outside SystemException
                // propagate to the caller.
                m_strResponseStatus = "FAILED";
                this.SetError("Failed to parse SCEP Response : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// This function writes the ca/ra certificate to the specified file.
        /// </summary>
        /// <param name="a_strDestinationPath">The file path.</param>
        public void PublishCertificate(String a_strDestinationPath)
        {
            FileStream objFileStream = new FileStream(a_strDestinationPath, FileMode.Create);
            // Writes the DER encoding of the CA/RA certificate; FileMode.Create truncates an
            // existing file at this path.
            objFileStream.Write(m_objCaRaCertificate.GetRawCertData(), 0, m_objCaRaCertificate.GetRawCertData().Length);
            objFileStream.Close();
        }

        /// <summary>
        /// This function writes the ca/ra certificate to the specified stream.
        /// </summary>
        /// <param name="a_objOutStream">The output stream.</param>
        public void PublishCertificate(MemoryStream a_objOutStream)
        {
            // Writes at the stream's current position and leaves the stream open and unrewound; a
            // CA certificate must have been parsed first, or m_objCaRaCertificate is null.
            a_objOutStream.Write(m_objCaRaCertificate.GetRawCertData(), 0, m_objCaRaCertificate.GetRawCertData().Length);
        }

        /// <summary>
        /// This function writes all the issued certificates in the specified directory.
        /// </summary>
        /// <param name="a_strDirectoryPath">The directory path.</param>
        public void PublishIssuedCerts(String a_strDirectoryPath)
        {
            // A null or empty certificate array writes no files.
            if (m_objIssuedCerts != null && m_objIssuedCerts.Length > 0)
            {
                for (Int32 i = 0; i < m_objIssuedCerts.Length; i++)
                {
                    // Files are named by array index, e.g. issued-certificate0.cer and
                    // issued-certificate1.cer for two certificates, and FileMode.Create overwrites
                    // any existing file of the same name.
                    String l_strCertFile = a_strDirectoryPath + "/" + "issued-certificate" + i + ".cer";
                    FileStream l_certFileStream = new FileStream(l_strCertFile, FileMode.Create);
                    l_certFileStream.Write(m_objIssuedCerts[i].GetRawCertData(), 0, m_objIssuedCerts[i].GetRawCertData().Length);
                    l_certFileStream.Close();
                }
            }
        }

        /// <summary>
        /// This function writes all the parsed pkcs7 in the specified file.
        /// </summary>
        /// <param name="a_strDestinationPath">The filename.</param>
        public void PublishPKCS7(String a_strDestinationPath)
        {
            FileStream objFileStream = new FileStream(a_strDestinationPath, FileMode.Create);
            // Requires a prior application/x-x509-ca-ra-cert reply, since only that branch fills
            // m_bytePKCS7.
            objFileStream.Write(m_bytePKCS7, 0, m_bytePKCS7.Length);
            objFileStream.Close();
        }

        /// <summary>
        /// This function writes all the parsed pkcs7 in the specified stream.
        /// </summary>
        /// <param name="a_objOutStream">The output stream.</param>
        public void PublishPKCS7(MemoryStream a_objOutStream)
        {
            a_objOutStream.Write(m_bytePKCS7, 0, m_bytePKCS7.Length);
        }

        /// <summary>
        /// This function returns XML document.
        /// This function is not supported by SCEP as its in the listed responses there is
        /// no XMl response.
        /// </summary>
        /// <returns>The XML document.</returns>
        public override XmlDocument ToXML()
        {
            // Returns a fixed Error document rather than throwing, so callers that expect XML
            // still get a parseable result.
            return Util.Util.CreateDocument(Encoding.ASCII.GetBytes("<Error>This function only works for XML based protocols. SCEP doesn't support XML format</Error>"));
        }
    }
}
